/*
 * Hit-reaction behavior: plays the hit animation and reports Done once the sprite stops playing it
 * or switches to another animation.
 */
using UnityEngine;

public class TargetHit : TargetBehavior
{
	public TargetAnimation hit;
	
	bool done = false;
	
    public override void Setup()
    {
		done = false;
		Play(hit);
	}
	
    public override void UpdateBehavior()
    {		
		if (!done)
		{
			if (parent.sprite.isPlaying() && parent.sprite.lastAnimation == lastAnimation)
				return;
			done = true;
		}
    }
	
    public override bool Done()
    {
		return done;
	}
}
