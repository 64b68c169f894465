/*
 * Declares a component with empty Start and Update hooks.
 */
using UnityEngine;

public class TargetExit : MonoBehaviour
{
	void Start()
	{
	
	}
	
	void Update()
	{
	
	}
}
