/*
 * Base of the stacked menus: InputManager hands a menu input only while it tops MenuManager's
 * stack. Enabled, which is apart from the component's enabled, is set while the menu is on top.
 * Links tie a direction flag to another menu, and CheckMenuLinks follows one by popping this menu
 * and pushing the target.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class Menu : InputHandler {
	public string toggleSound = string.Empty;
	public string confirmSound = string.Empty;

	bool menuEnabled;
	Dictionary<InputFlag, Menu> links = new Dictionary<InputFlag, Menu>();

	public virtual void Awake() {}

	public virtual bool Enabled {
		get { return menuEnabled; }
		set { menuEnabled = value; }
	}

	public virtual bool CanPush() {
		return true;
	}

	public virtual void OnPush() {}

	public virtual void OnPop() {}

	public void LinkMenu(Menu menu, InputFlag direction) {
		links[direction] = menu;
	}

	// hands over to the menu linked in a direction of the event; true when it did
	public bool CheckMenuLinks(InputEvent inputEvent) {
		foreach (KeyValuePair<InputFlag, Menu> link in links) {
			if (!inputEvent.HasFlag(link.Key) || link.Value == null) {
				continue;
			}
			SetMenu setMenu = link.Value as SetMenu;
			// A SetMenu that holds this menu may refuse through ReturnFromMenu, and then the other
			// links are tried.
			if (setMenu != null && setMenu.ContainsMenu(this) && !setMenu.ReturnFromMenu(this, link.Key)) {
				continue;
			}
			MenuManager.PopMenuIf(this);
			// If popping already left the target on top, it is not pushed again, which would rerun
			// its OnPush.
			if (MenuManager.ActiveMenu() != link.Value) {
				MenuManager.PushMenuNextFrame(link.Value);
			}
			return true;
		}
		return false;
	}

	public bool HasEnabledLink() {
		foreach (Menu menu in links.Values) {
			if (menu != null && menu.Enabled) {
				return true;
			}
		}
		return false;
	}

	public void LoadDialogFromMenu(string file, string node) {
		SceneManager.Instance.LoadDialog(file, node, null);
	}
}
