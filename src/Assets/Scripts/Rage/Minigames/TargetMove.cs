/*
 * Moves the target one grid step to a random neighboring cell using a PixelMover on the sprite. It
 * reports Done when the move ends or when no neighbor is available. The cell is claimed through
 * SwitchCells at the start of the move, so other non-overlapping targets see it as taken at once.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class TargetMove : TargetBehavior
{
	public bool vertical = true;
	public bool horizontal = true;
	public bool canOverlap = false;
	public float speed = 3f;
	
	PixelMover mover;
	
	bool done = false;
	
	public override void Reset()
	{
		done = false;
		base.Reset();
	}
	
	public override void Setup()
	{		
		// The mover is added once and reused; on reuse its old callback and queued moves are
		// dropped.
		if (mover == null)
			mover = parent.sprite.gameObject.AddComponent<PixelMover>();
		else
		{
			mover.endMoveCallback = null;
			mover.Clear();
		}
		
		TargetManager.MovementCell curr = TargetManager.Instance.CurrentCell(parent);
		if (curr == null)
		{	
			TargetManager.Instance.RegisterTarget(parent);
			curr = TargetManager.Instance.CurrentCell(parent);
		}

		List<TargetManager.MovementCell> neighbors = new List<TargetManager.MovementCell>();
		if (vertical)
		{
			// Without canOverlap, cells already holding any target are skipped.
			if (curr.up != null && (canOverlap || curr.up.targets.Count == 0))
				neighbors.Add(curr.up);
			if (curr.down != null && (canOverlap || curr.down.targets.Count == 0))
				neighbors.Add(curr.down);	
		}
		if (horizontal)
		{
			if (curr.left != null && (canOverlap || curr.left.targets.Count == 0))
				neighbors.Add(curr.left);
			if (curr.right != null && (canOverlap || curr.right.targets.Count == 0))
				neighbors.Add(curr.right);	
		}
		
		if (neighbors.Count == 0)
		{
			done = true;
			return;
		}
		
		TargetManager.MovementCell next = neighbors[(int)(UnityEngine.Random.value * 1000) % neighbors.Count];
		TargetManager.Instance.SwitchCells(parent, next);
		
		PixelMover.MovePoint point = new PixelMover.MovePoint();
		point.relative = true;
		point.point = next.position - curr.position;
		// speed is steps per second: speed 3 gives a one-third-second move.
		point.time = 1 / speed;
		mover.Move(point);
		mover.endMoveCallback = () =>
		{
			done = true;
		};
	}
	
	public override void OnHit()
	{
		// Pauses mid-move on a hit. Target calls OnResume when a returnToLast behavior hands back
		// to this one with resumeOnHit set.
		mover.paused = true;
	}
	
	public override void OnResume()
	{		
		mover.paused = false;
	}
	
	public override void UpdateBehavior()
	{
	}
	
    public override bool Done()
    {
		return done;
	}
}
