/*
 * Holds a serialized array of GameObjects; it has no behaviour.
 */
using UnityEngine;

public class CutsceneReference : MonoBehaviour
{
	public GameObject[] cutsceneObjects;
}
