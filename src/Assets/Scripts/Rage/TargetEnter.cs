/*
 * Declares a component with empty Start and Update hooks.
 */
using UnityEngine;

public class TargetEnter : MonoBehaviour
{
	void Start()
	{
	
	}
	
	void Update()
	{
	
	}
}
