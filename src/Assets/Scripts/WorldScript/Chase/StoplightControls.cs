/*
 * A menu that edits one Stoplight: Launch keeps the light, tints the lamps and pushes the menu
 * next frame. A direction flag chooses a direction. SELECT toggles the chosen direction, re-tints
 * the lamps and reports the light's name plus the direction. BACK calls onExited, and popping is
 * left to Complete. RunTutorial opens a first passage and allows one toggle, of its direction
 * only, which opens the second; leaving opens the third.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

// edits the directions of one stoplight: a direction key chooses, SELECT toggles, BACK leaves
public class StoplightControls : Menu {
	static readonly Dictionary<InputFlag, string> directions = new Dictionary<InputFlag, string> {
		{ InputFlag.UP, "N" },
		{ InputFlag.RIGHT, "E" },
		{ InputFlag.DOWN, "S" },
		{ InputFlag.LEFT, "W" }
	};

	/// <summary>
	/// Both callbacks are called without a null check, so they must be set before input arrives.
	/// </summary>
	public Action<string> onToggled;
	public Action onExited;
	// the lamps of the light's directions, in N, E, S, W order
	public RagePixelSprite[] lamps = new RagePixelSprite[0];
	public string chosen = "N";

	Stoplight light;
	string tutorialDirection;
	string tutorialFile;
	string tutorialToggledNode;
	string tutorialExitNode;

	public void Launch(Stoplight stoplight) {
		light = stoplight;
		TintLamps();
		MenuManager.PushMenuNextFrame(this);
	}

	public void Complete() {
		MenuManager.PopMenuIf(this);
	}

	public void RunTutorial(string direction, string file, string node1, string node2, string node3) {
		tutorialDirection = chosen = direction;
		tutorialFile = file;
		tutorialToggledNode = node2;
		tutorialExitNode = node3;
		SceneManager.Instance.LoadDialog(file, node1, null);
	}

	void TintLamps() {
		for (int i = 0; i < lamps.Length; i++) {
			// Lamp i shows direction i of NESW, e.g. lamp 2 is S; more than four lamps makes
			// Substring throw.
			lamps[i].SetTintColor(light.IsOpen("NESW".Substring(i, 1)) ? light.openColor : light.closedColor);
		}
	}

	public override void HandleInput(InputEvent inputEvent) {
		foreach (KeyValuePair<InputFlag, string> direction in directions) {
			if (inputEvent.HasFlag(direction.Key)) {
				chosen = direction.Value;
			}
		}
		if (inputEvent.HasFlag(InputFlag.SELECT) && (tutorialDirection == null || (chosen == tutorialDirection && tutorialToggledNode != null))) {
			light.Toggle(chosen);
			TintLamps();
			// For example, a light named Cross toggled east reports "CrossE".
			onToggled(light.name + chosen);
			if (tutorialToggledNode != null) {
				SceneManager.Instance.LoadDialog(tutorialFile, tutorialToggledNode, null);
				tutorialToggledNode = null;
			}
		}
		else if (inputEvent.HasFlag(InputFlag.BACK) || inputEvent.HasFlag(InputFlag.BACK_NO_KB)) {
			if (tutorialDirection != null) {
				tutorialDirection = tutorialToggledNode = null;
				SceneManager.Instance.LoadDialog(tutorialFile, tutorialExitNode, null);
			}
			onExited();
		}
	}
}
