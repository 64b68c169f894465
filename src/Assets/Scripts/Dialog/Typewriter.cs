using UnityEngine;

public class Typewriter : MonoBehaviour {
	public static float textSpeed = 0.03f;
	public static bool textAdvance = false;
}
