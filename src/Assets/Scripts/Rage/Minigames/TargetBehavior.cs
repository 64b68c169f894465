/*
 * Base for the states a Target runs through. Each behavior lasts a random time between its min and
 * max, plays animations chosen by the target's hitpoints, and lists weighted switches to the
 * behaviors that may follow. Subclasses override Setup, UpdateBehavior and Done, and Target reads
 * the hit, death and return fields.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class TargetBehavior : MonoBehaviour
{
	public int hp;
	public float maxTimeForBehavior;
	public float minTimeForBehavior;
	protected float timeForBehavior;
	protected float timeInBehavior;
	public HitType hitType;

	public bool returnToLast;
	public List<BehaviorSwitch> behaviors;
	
	public TargetBehavior hitBehavior;
	public TargetBehavior deathBehavior;
	public bool resumeOnHit = false;
	public bool invulnerable = false;
	
	// Set at runtime by the target
	public Target parent;
	
	protected string lastAnimation = string.Empty;
	
	public virtual void Reset()
	{
		timeInBehavior = 0;
		// For example, min 1, max 3 and Random.value 0.25 give 1.5 seconds.
		timeForBehavior = (Random.value * (maxTimeForBehavior - minTimeForBehavior)) + minTimeForBehavior;
	}
	
	public virtual void Setup()
	{
		Reset();
	}
	
	public virtual void OnHit() {}
	public virtual void OnResume() {}
	
	public virtual string Play(TargetAnimation anim)
	{
		int bestHP = int.MinValue;
		string bestAnim = string.Empty;
		foreach (var element in anim.anims)
		{
			// Picks the entry with the largest hp not above the current hp, with ties going to the
			// later entry. With hp 2 and entries 0, 1 and 3, the entry for 1 plays; if none
			// qualifies, an empty name is played.
			if (element.hp <= hp && element.hp >= bestHP)
			{
				bestHP = element.hp;
				bestAnim = element.animation;
			}
		}
		lastAnimation = bestAnim;
		parent.sprite.PlayNamedAnimation(bestAnim);
		return bestAnim;
	}

	public virtual void UpdateBehavior()
	{
		timeInBehavior += Time.deltaTime;
	}
	
	public virtual bool Done()
	{		
		return timeInBehavior >= timeForBehavior;
	}
	
	[System.Serializable]
	public class BehaviorSwitch
	{
		public bool onlyAfterHit;
		public bool onlyWithoutHit;
		public int priority = 1;
		public TargetBehavior behavior;
	}
	
	[System.Serializable]
	public class TargetAnimation
	{
		[System.Serializable]
		public class AnimHP
		{
			public string animation;
			public int hp;
		}
		
		public List<AnimHP> anims;
	}
	
	[System.Serializable]
	public enum HitType
	{
		none,
		hit,
		destroy,
		bigDestroy,
	}
}
