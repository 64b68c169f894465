/*
 * Turns its GameObject on or off by EvaluatesTo each time Check runs, then returns the base Check
 * result.
 */
using UnityEngine;

public class ActiveOnConditional : SetOnConditional {
	public ActiveOnConditional() {
	}
	
	public override bool Check () {
		gameObject.SetActive( EvaluatesTo() );
		return base.Check();
	}
}
