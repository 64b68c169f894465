/*
 * Lets the player pick one interaction for a set object. Launch keeps, in the given order, the
 * interactions the tag has an action for, plus "item" whenever it is listed, and pushes the menu
 * next frame. Directions move the choice with wrap-around, SELECT passes it to onSelect, BACK
 * calls onExited, and Complete pops the menu.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class InteractionMenu : Menu {
	public Action<string> onSelect;
	public Action onExited;
	public Color highlightColor = Color.white;
	public BoxCollider2D activeRegion;

	public List<string> choices = new List<string>();
	public int choice;

	public void Launch(SetTag tag, string[] interactions, bool dpad) {
		choices.Clear();
		foreach (string interaction in interactions) {
			if (interaction == "item" || tag.ActionList.ContainsKey(interaction)) {
				choices.Add(interaction);
			}
		}
		choice = 0;
		MenuManager.PushMenuNextFrame(this);
	}

	public void Complete() {
		MenuManager.PopMenuIf(this);
	}

	public override void HandleInput(InputEvent inputEvent) {
		if (choices.Count > 0 && (inputEvent.HasFlag(InputFlag.LEFT) || inputEvent.HasFlag(InputFlag.UP))) {
			// For example, with three choices at 0: (0 + 3 - 1) % 3 = 2, the last.
			choice = (choice + choices.Count - 1) % choices.Count;
		}
		if (choices.Count > 0 && (inputEvent.HasFlag(InputFlag.RIGHT) || inputEvent.HasFlag(InputFlag.DOWN))) {
			choice = (choice + 1) % choices.Count;
		}
		if (inputEvent.HasFlag(InputFlag.SELECT) && choices.Count > 0) {
			onSelect(choices[choice]);
		}
		else if (inputEvent.HasFlag(InputFlag.BACK) || inputEvent.HasFlag(InputFlag.BACK_NO_KB)) {
			onExited();
		}
	}
}
