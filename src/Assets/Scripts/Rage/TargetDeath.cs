/*
 * Plays the death animation, then unregisters the target as killed, firing onKill, and may
 * deactivate it. Done stays false, so no later behavior follows.
 */
using UnityEngine;

public class TargetDeath : TargetBehavior
{
	public TargetAnimation death;
	public bool removeFromScene;
	
    public override void Setup()
    {
		Play(death);
	}
	
    public override void UpdateBehavior()
    {
		if (parent.sprite.isPlaying() && parent.sprite.lastAnimation == lastAnimation)
			return;
		
		TargetManager.Instance.UnregisterTarget(parent, true);
		if (removeFromScene)
			parent.gameObject.SetActive(false);
	}
	
    public override bool Done()
    {
		return false;
	}
}
