/*
 * Keeps the stack of menus whose top gets input and has Enabled set. A push waits one frame,
 * disables the old top and moves the menu to the top if it is already stacked; a pop enables the
 * new top.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MenuManager : Manager {
	private static MenuManager instance;
	static MenuManager Instance {
		get { return GetInstance<MenuManager>(ref instance); }
	}

	readonly List<Menu> stack = new List<Menu>();

	protected override void Init() {}

	public static void PushMenuNextFrame(Menu menu) {
		Instance.StartCoroutine(Instance.PushNextFrame(menu));
	}

	IEnumerator PushNextFrame(Menu menu) {
		yield return null;
		// Null or refused menus are dropped after the wait.
		if (menu == null || !menu.CanPush()) {
			yield break;
		}
		Menu top = ActiveMenu();
		if (top != null) {
			top.Enabled = false;
		}
		stack.Remove(menu);
		stack.Add(menu);
		menu.Enabled = true;
		menu.OnPush();
	}

	public static void PopMenuIf(Menu menu) {
		if (!Instance.stack.Remove(menu)) {
			return;
		}
		menu.Enabled = false;
		menu.OnPop();
		Menu top = ActiveMenu();
		if (top != null) {
			top.Enabled = true;
		}
	}

	public static Menu ActiveMenu() {
		List<Menu> menus = Instance.stack;
		menus.RemoveAll(m => m == null);
		return menus.Count == 0 ? null : menus[menus.Count - 1];
	}
}
