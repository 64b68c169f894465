/*
 * Runs one shootable target as a chain of TargetBehavior components. TargetManager calls
 * UpdateTarget each frame while the minigame is active, and the target switches to a weighted
 * random follower once the current behavior reports Done. When ZapWidget fires, it calls Hit,
 * which counts down hitpoints and jumps to the current behavior's hit or death behavior.
 */
using UnityEngine;
using System.Collections.Generic;

public class Target : MonoBehaviour
{
	public TargetBehavior startingBehavior;
	public int hitpoints = 1;
	
	/// <summary>
	/// Boxes that shield the target: InCover is true when the target's CursorCollider contains any
	/// of them, and shots then pass it by.
	/// </summary>
	public List<BoxCollider2D> cover = new List<BoxCollider2D>();
	
	// the real animator
	public RagePixelSprite sprite;
	
	TargetBehavior currBehavior;
	TargetBehavior lastBehavior;
	
	public bool useRectangle = false;
	bool wasHit = false;
	
	void Start()
	{
		startingBehavior.Reset();
		SetBehavior(startingBehavior);
		
		if (useRectangle)
		{
			// With useRectangle, a target lacking a CursorCollider gets one backed by a new
			// BoxCollider2D, so ZapWidget tests it by collider overlap rather than by its
			// position.
			CursorCollider cc = gameObject.GetComponent<CursorCollider>();
			if (cc == null)
			{
				cc = gameObject.AddComponent<CursorCollider>();
				BoxCollider2D rect = gameObject.AddComponent<BoxCollider2D>();
				cc.Colliders.Add(rect);
			}
		}
		
		// RegisterTarget needs the guiObjects offset to find the nearest movement cell, and it
		// ignores duplicates, so the extra call from OnEnable does no harm.
		if (SceneManager.Instance.guiObjects != null)
			TargetManager.Instance.RegisterTarget(this);
	}
	
	void OnEnable()
	{
		TargetManager.Instance.RegisterTarget(this);
	}
	
	void OnDisable()
	{
		if (!Manager.ShuttingDown)
		{
			TargetManager.Instance.UnregisterTarget(this, false);
		}
	}
	
	void SetBehavior(TargetBehavior behavior)
	{
		if (behavior != null)
		{
			// Each behavior gets the target's current hitpoints, which Play uses to pick
			// hp-specific animations.
			behavior.hp = hitpoints;
			behavior.parent = this;
			behavior.Setup();
		}
		// lastBehavior is what a returnToLast behavior, such as a hit reaction, hands control back
		// to.
		lastBehavior = currBehavior;
		currBehavior = behavior;
	}
	
	public void UpdateTarget()
	{
		if (currBehavior == null || SceneManager.Instance.Paused)
			return;
		
		currBehavior.UpdateBehavior();
		if (currBehavior.Done())
			ChangeBehavior();
	}
	
	public void ChangeBehavior()
	{		
		if (currBehavior.returnToLast)
		{
			lastBehavior.hp = hitpoints;
			if (!lastBehavior.resumeOnHit)
				lastBehavior.Setup();
			else
				lastBehavior.OnResume();
			currBehavior = lastBehavior;
			return;
		}
		
		nextBehaviors = new List<TargetBehavior.BehaviorSwitch>();
		foreach (TargetBehavior.BehaviorSwitch behavior in currBehavior.behaviors)
		{
			// Each eligible switch joins the pool priority+1 times, giving a weighted pick:
			// priorities 0 and 2 give 1 and 3 entries, a 1-in-4 and 3-in-4 chance.
			if ((!behavior.onlyWithoutHit || !wasHit) && (!behavior.onlyAfterHit || wasHit))
			{
				for (int i=0; i<behavior.priority+1; i++)
				{
					nextBehaviors.Add(behavior);
				}
			}
		}
		// With no eligible switch the finished behavior stays, and Done is checked again next
		// frame.
		if (nextBehaviors.Count == 0)
			return;
			
		TargetBehavior next = (nextBehaviors[(int)(Random.value * 1000) % nextBehaviors.Count].behavior);
		next.Reset();
		SetBehavior(next);
	}
	
	List<TargetBehavior.BehaviorSwitch> nextBehaviors = null;
	public TargetBehavior.HitType CurrentHitType()
	{
		return currBehavior.hitType;
	}
	
	public bool InCover()
	{
		CursorCollider self = gameObject.GetComponent<CursorCollider>();
		foreach (BoxCollider2D bc in cover)
		{
			if (self.Contains(bc))
				return true;
		}
		return false;
	}
	
	public void Hit()
	{
		wasHit = true;
		// Invulnerable behaviors still mark the target as hit and notify the manager; only the
		// hitpoint loss is skipped.
		if (!currBehavior.invulnerable)
			hitpoints--;
		// Death takes precedence once hitpoints reach zero. OnHit lets the outgoing behavior react
		// first; for example, TargetMove pauses its mover.
		if (hitpoints <= 0 && currBehavior.deathBehavior != null)
		{
			currBehavior.OnHit();
			SetBehavior(currBehavior.deathBehavior);			
		}
		else if (currBehavior.hitBehavior != null)
		{
			currBehavior.OnHit();
			SetBehavior(currBehavior.hitBehavior);				
		}
		TargetManager.Instance.TargetHit(this);
	}
}
