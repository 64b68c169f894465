/*
 * Idle behavior that plays its idle animation and, when maxTimeForBehavior is zero, never ends on
 * its own.
 */
using UnityEngine;

public class TargetStatic : TargetBehavior
{	
	public TargetAnimation idle;

    public override void Setup()
    {
		Play(idle);		
	}
	
    public override void UpdateBehavior()
    {
		base.UpdateBehavior();
	}
	
	public override bool Done()
	{
		if (maxTimeForBehavior != 0)
			return base.Done();
		
		return false;
	}
}
