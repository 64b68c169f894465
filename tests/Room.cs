/*
 * Builds the objects a room scene expects before any test body runs, and keeps the components
 * tests inspect in readonly fields. Tag adds clickable objects under the scene root whose actions
 * append "name:action" to done, and Press sends a key and then advances one frame.
 */
using System.Collections.Generic;
using UnityEngine;

// a room as a scene would load it: camera, managers, dialogue, a set root, GUI and a set menu
public abstract class Room : SceneTest {
	protected readonly SceneManager scene;
	protected readonly AudioSource audio;
	protected readonly Typewriter typewriter;
	protected readonly GUIObjects gui;
	protected readonly SetMenu menu;
	protected readonly List<string> done = new List<string>();

	protected Room() {
		// Parks the cursor at (-100, -100), away from the objects tests place near the origin.
		Host.MoveMouse(new Vector2(-100, -100));
		new GameObject("Main Camera").AddComponent<Camera>();
		GameObject managers = new GameObject("Managers");
		scene = managers.AddComponent<SceneManager>();
		managers.AddComponent<InputManager>();
		// The "toggle" clip is the one that menu.toggleSound names below.
		managers.AddComponent<AudioManager>().clips = new[] { new AudioClip { name = "toggle" }, new AudioClip { name = "creak" } };
		audio = managers.GetComponent<AudioSource>();
		typewriter = new GameObject("Dialog").AddComponent<DialogManager>().dialogTypewriter;
		scene.rootObject = new GameObject("Bar");
		gui = new GameObject("GUI").AddComponent<GUIObjects>();
		scene.guiObjects = gui;
		menu = new GameObject("SetMenu").AddComponent<SetMenu>();
		menu.toggleSound = "toggle";
		// Matches the name given to the scene root above.
		Memory.SetString("currentSet", "Bar");
	}

	// a set object whose actions record their names in done
	protected SetTag Tag(string name, float x, float y, params string[] actions) {
		GameObject go = Child(scene.rootObject, name, x, y);
		go.AddComponent<RagePixelSprite>();
		BoxCollider2D box = go.AddComponent<BoxCollider2D>();
		box.size = new Vector2(40, 40);
		go.AddComponent<CursorCollider>().Colliders.Add(box);
		SetTag tag = go.AddComponent<SetTag>();
		foreach (string action in actions) {
			// Each closure captures its own loop action, so Tag("door", 0, 0, "look") records
			// "door:look" when look fires.
			tag.ActionList[action] = () => done.Add(name + ":" + action);
		}
		return tag;
	}

	protected static void Press(KeyCode key) {
		Host.Press(key);
		Host.Frame();
	}
}
