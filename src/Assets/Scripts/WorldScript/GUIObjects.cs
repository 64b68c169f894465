/*
 * Settings of the GUI: an offset, and the four navigation arrow tags that SceneManager reads, each
 * possibly null.
 */
using UnityEngine;

public class GUIObjects : MonoBehaviour {
	[System.Serializable]
	public class Navigation {
		public SetTag up;
		public SetTag down;
		public SetTag left;
		public SetTag right;
	}

	public Vector2 offset;
	public Navigation navigation = new Navigation();
}
