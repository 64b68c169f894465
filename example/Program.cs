/*
 * Builds one bar room in code: a camera, the managers, a dialogue box, three items each with a
 * collider and a look action, and a set menu opened for look. It then presses the keys one at a
 * time, lets two simulated seconds pass after each, and prints which item is selected and what
 * dialogue text is on screen.
 */
using System;
using UnityEngine;

// plays the host's part for one room, as Unity would load it, then presses the keys it is given
public static class Program {
	/// <summary>
	/// Each item sits at height 100 under the room with a 40 by 40 box, and looking at it opens the
	/// bar dialogue at the passage named after it, e.g. "door".
	/// </summary>
	static SetTag Item(GameObject room, string name, float x) {
		GameObject item = new GameObject(name);
		item.transform.parent = room.transform;
		item.transform.position = new Vector3(x, 100, 0);
		item.AddComponent<RagePixelSprite>();
		BoxCollider2D box = item.AddComponent<BoxCollider2D>();
		box.size = new Vector2(40, 40);
		item.AddComponent<CursorCollider>().Colliders.Add(box);
		SetTag tag = item.AddComponent<SetTag>();
		tag.ActionList["look"] = () => SceneManager.Instance.LoadDialog("bar", name, null);
		return tag;
	}

	public static void Main(string[] args) {
		string[] keys = args.Length > 0 ? args : new[] { "RightArrow", "RightArrow", "Return", "Return", "LeftArrow", "Return", "Return", "RightArrow", "Return" };

		new GameObject("Main Camera").AddComponent<Camera>();
		GameObject managers = new GameObject("Managers");
		SceneManager scene = managers.AddComponent<SceneManager>();
		managers.AddComponent<InputManager>();
		managers.AddComponent<AudioManager>().clips = new[] { new AudioClip { name = "toggle" } };
		Typewriter typewriter = new GameObject("Dialog").AddComponent<DialogManager>().dialogTypewriter;
		scene.rootObject = new GameObject("Bar");
		scene.guiObjects = new GameObject("GUI").AddComponent<GUIObjects>();
		Item(scene.rootObject, "jukebox", 100);
		Item(scene.rootObject, "bartender", 200);
		Item(scene.rootObject, "door", 300);
		SetMenu menu = new GameObject("SetMenu").AddComponent<SetMenu>();
		menu.toggleSound = "toggle";

		menu.BuildSetMenu("look");
		Host.Frame();
		foreach (string key in keys) {
			// Each argument must be a KeyCode name such as Return; Enum.Parse throws on any other.
			Host.Press((KeyCode)Enum.Parse(typeof(KeyCode), key));
			Host.Frames(120);
			Console.WriteLine(key + ": selected " + (menu.Selected == null ? "nothing" : menu.Selected.item.name) + ", on screen: " + typewriter.Text.Trim());
		}
		Host.Quit();
	}
}
