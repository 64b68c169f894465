/*
 * OnPush reloads the items each time the menu is pushed, resets the choice and shows the menu, and
 * OnPop hides it. Directions move the choice with wrap-around, SELECT passes the item to onSelect,
 * and BACK calls onExited.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

// the items held: memory $inventory, a comma-separated list
public class InventoryMenu : Menu {
	public bool isVisible;
	public Action<string> onSelect;
	public Action onExited;

	public List<string> items = new List<string>();
	public int choice;

	public override void OnPush() {
		// The text from StripQuotes is split at commas with empty entries dropped, so key,,coin
		// gives key and coin.
		items = new List<string>(Utils.StripQuotes(Memory.GetString("$inventory")).Split(new char[] {','}, StringSplitOptions.RemoveEmptyEntries));
		choice = 0;
		isVisible = true;
	}

	public override void OnPop() {
		isVisible = false;
	}

	public void Complete(bool close) {
		MenuManager.PopMenuIf(this);
	}

	public override void HandleInput(InputEvent inputEvent) {
		if (items.Count > 0 && (inputEvent.HasFlag(InputFlag.LEFT) || inputEvent.HasFlag(InputFlag.UP))) {
			choice = (choice + items.Count - 1) % items.Count;
		}
		if (items.Count > 0 && (inputEvent.HasFlag(InputFlag.RIGHT) || inputEvent.HasFlag(InputFlag.DOWN))) {
			choice = (choice + 1) % items.Count;
		}
		if (inputEvent.HasFlag(InputFlag.SELECT) && items.Count > 0) {
			onSelect(items[choice]);
		}
		else if (inputEvent.HasFlag(InputFlag.BACK) || inputEvent.HasFlag(InputFlag.BACK_NO_KB)) {
			onExited();
		}
	}
}
