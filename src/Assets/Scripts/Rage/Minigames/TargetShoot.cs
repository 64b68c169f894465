/*
 * Firing behavior: once its timer runs out and the fire animation ends, it plays a random fire
 * sound and reports a hit on the player through TargetManager. If the target is in cover at setup
 * or on any later frame, it ends without firing.
 */
using UnityEngine;

// Targets that don't exist as long as the player is behind cover
// fire after a delay
public class TargetShoot : TargetBehavior
{	
	public TargetAnimation fire;
	public bool fired = false;
	public AudioClip[] fireSound;
	
	public override void Reset()
	{
		fired = false;
		base.Reset();
	}
	
    public override void Setup()
    {
		base.Setup();
		if (parent.InCover())
		{
			fired = true;
			return;
		}
		Play(fire);		
	}
	
    public override void UpdateBehavior()
    {	
		if (!fired && parent.InCover())
		{
			fired = true;
			return;
		}
		else if (!fired && timeInBehavior >= timeForBehavior)
		{
			// The shot lands only after the fire animation has finished.
			if (parent.sprite.isPlaying() && parent.sprite.lastAnimation == lastAnimation)
				return;
		
			if (fireSound != null && fireSound.Length != 0)
			{
				int index = (int)(UnityEngine.Random.value * 1000) % fireSound.Length;
				AudioManager.Instance.PlaySound(fireSound[index].name);
			}
			fired = true;
			TargetManager.Instance.RegisterHit(parent);
		}
		
		base.UpdateBehavior();
	}
	
	public override bool Done()
	{
		return fired;
	}
}
