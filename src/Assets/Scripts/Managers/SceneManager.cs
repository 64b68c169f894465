/*
 * Manager of the current set: rootObject holds the set's objects as children, and guiObjects holds
 * the navigation arrows. It lists objects and names for actions and passes dialogue and inventory
 * requests on to DialogManager and MenuManager.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SceneManager : Manager {
	private static SceneManager instance;
	public static SceneManager Instance {
		get { return GetInstance<SceneManager>(ref instance); }
		private set {}
	}

	public bool isDemo;
	public bool isBeta;
	public bool flipGUI;
	public GameObject rootObject;
	public GUIObjects guiObjects;
	public InventoryMenu inventoryMenu;

	public bool Paused { get; set; }

	// the navigation tags of guiObjects that are set
	public List<SetTag> Arrows {
		get {
			List<SetTag> arrows = new List<SetTag>();
			if (guiObjects != null) {
				// For example, with only left and right set, the list holds those two, in up,
				// down, left, right order.
				foreach (SetTag arrow in new SetTag[] { guiObjects.navigation.up, guiObjects.navigation.down, guiObjects.navigation.left, guiObjects.navigation.right }) {
					if (arrow != null) {
						arrows.Add(arrow);
					}
				}
			}
			return arrows;
		}
	}

	protected override void Init() {}

	public string GetActiveObjectString() {
		List<string> names = new List<string>();
		// Only direct children count, by their own active flag: with bartender switched off, the
		// Program room gives "jukebox,door".
		foreach (Transform child in rootObject.transform) {
			if (child.gameObject.activeSelf) {
				names.Add(child.gameObject.name);
			}
		}
		return string.Join(",", names.ToArray());
	}

	// the active set objects that answer the action; "ALL_ACTIONS": every one of them
	public List<GameObject> GetObjectsForAction(string action) {
		List<GameObject> objects = new List<GameObject>();
		// Objects in inactive branches are skipped, and the root's own tags count too. A tag with
		// overrideTrigger answers any action. In the Program room, "look" gives all three items
		// and "talk" gives none.
		foreach (SetTag tag in rootObject.GetComponentsInChildren<SetTag>()) {
			if (action == "ALL_ACTIONS" || tag.overrideTrigger != null || tag.ActionList.ContainsKey(action)) {
				objects.Add(tag.gameObject);
			}
		}
		return objects;
	}

	// the map set becomes current and every conditional object of the set is checked
	public void LoadMap() {
		Memory.SetString("currentSet", "map");
		Memory.ClearSceneLocals();
		foreach (SetOnConditional conditional in rootObject.GetComponentsInChildren<SetOnConditional>(true)) {
			conditional.Check();
		}
	}

	public void LoadDialog(string file, string node, Action callback, params bool[] options) {
		DialogManager.getInstance().LoadDialog(file, node, callback);
	}

	public void LoadInventoryWithSetTag(SetTag tag) {
		// When inventoryMenu is unset, the push stops after its wait on the null menu.
		MenuManager.PushMenuNextFrame(inventoryMenu);
	}

	// the trigger buttons scroll the set, as the navigation arrows do
	public void CheckNavigationForInput(InputEvent inputEvent) {
		// Held trigger flags come every frame, so a scroll is triggered in each frame the button
		// is held; unlike Arrows, this needs guiObjects set.
		if (inputEvent.HasFlag(InputFlag.RIGHT_TRIGGER_HOLD) && guiObjects.navigation.right != null && guiObjects.navigation.right.gameObject.activeInHierarchy) {
			guiObjects.navigation.right.Trigger("scroll");
		}
		if (inputEvent.HasFlag(InputFlag.LEFT_TRIGGER_HOLD) && guiObjects.navigation.left != null && guiObjects.navigation.left.gameObject.activeInHierarchy) {
			guiObjects.navigation.left.Trigger("scroll");
		}
	}
}
