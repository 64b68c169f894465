/*
 * Builds a navigable menu out of scene objects: BuildSetMenu gathers the objects for a tag (or for
 * every action when useInteractionMenu is set), adds the active scene arrows, and keeps those
 * inside activeRegion. Each kept object is wrapped in a SetMenuItem, given mouse callbacks and
 * linked to its nearest neighbours in four directions, and SetTag overrides can replace those
 * links. HandleInput moves Selected along the links or through the x-sorted list, and hands focus
 * to linked menus through CheckMenuLinks when the selection runs off an edge. HighlightSelection
 * draws overlays on the chosen item and TriggerSelected fires its action, either directly or
 * through an InteractionMenu and the inventory. menuItems stays empty until BuildSetMenu runs, so
 * input and highlighting depend on it having been called first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SetMenu : Menu {
	[System.Serializable]
	public class SetMenuItem {
		public GameObject item;
		/// <summary>
		/// Written on each build as "U: name, D: name, L: name, R: name, ", with a single space in
		/// place of a missing link. Nothing in this class reads it back.
		/// </summary>
		public string neighbors;

		public SetMenuItem left;
		public SetMenuItem right;
		public SetMenuItem up;
		public SetMenuItem down;
		/// <summary>
		/// Set by TriggerSelected. While it is true, a click fires again only when the dialog
		/// typewriter is idle and empty. Mouse exit, a change of selection and a closed interaction
		/// or inventory menu clear it.
		/// </summary>
		public bool triggered;
	}

	/// <summary>
	/// Orders entries by world x so the shoulder buttons step from left to right. Entries with a
	/// null wrapper or a null object compare as equal.
	/// </summary>
	protected class SetMenuSorter : IComparer<SetMenuItem> {
		public int Compare(SetMenuItem a, SetMenuItem b) {
			if (a == null ||
				b == null) {
				return 0;
			}
			if (a.item == null || b.item == null) {
				return 0;
			}

			var aPos = a.item.transform.position;
			return aPos.x.CompareTo(b.item.transform.position.x);
		}
	}

	/// <summary>
	/// An object counts as inside when its offset from this box's transform position lies within
	/// 0..size on both x and y (see InActiveRegion). When this is null, every object is inside.
	/// </summary>
	public BoxCollider2D activeRegion;
	public bool highlightSelection = true;
    public bool useInteractionMenu;

    /// <summary>
    /// Rebuilt by BuildSetMenu and sorted by x after the links are made. The shoulder-button
    /// stepping and the first/last defaults depend on that order.
    /// </summary>
    protected List<SetMenuItem> menuItems;

	/// <summary>
	/// Holds the entry that HighlightSelection last drew. It is used to detect a change, which
	/// plays the toggle sound and sends "unhighlight" to the entry that lost focus.
	/// </summary>
	protected SetMenuItem selected;
	protected SetMenuItem lastSelected;

    public string currentTag;

	public Dictionary<string, string> tagStrings = new Dictionary<string, string>();

	/// <summary>
	/// A pool of overlay children. It only grows, as AddHighlight adds one overlay per sprite
	/// needed, and every overlay is cleared before each redraw.
	/// </summary>
	protected List<SpriteHighlight> highlights;
	public bool highlightText = false;
	public bool showInfo = true;
	public Color highlightColor = Color.white;

	public InteractionMenu interactionMenu;

	public string[] interactions;

	/// <summary>
	/// True after keyboard or gamepad navigation, false after mouse enter or exit. It decides
	/// whether OnPush schedules a highlight, whether cursor colliders are refreshed when the
	/// interaction menu closes, and it is passed on to InteractionMenu.Launch.
	/// </summary>
	public bool dpad;

	public SetMenuItem Selected {
		get { return selected; }
		set { selected = value; }
	}

	/// <summary>
	/// When set, enabling the menu blanks the rollover line, and hovering or highlighting prints
	/// the item's descriptive name.
	/// </summary>
	public bool rollover;

	/// <summary>
	/// The first overlay is created before base.Awake, so highlighting always has at least one
	/// overlay to use.
	/// </summary>
	public override void Awake() {
		AddHighlight();
		menuItems = new List<SetMenuItem>();

		base.Awake();
	}

	public override bool Enabled {
		get {
			return base.Enabled;
		}
		set {
			base.Enabled = value;
			if (rollover && value) {
				SetRollover(string.Empty);
			}
		}
	}

	/// <summary>
	/// An item starting with "&lt;$" is read as a Memory key: "&lt;$key&gt;" loses its angle
	/// brackets, becomes "$key", is looked up, and has its quotes removed. The grey text is printed
	/// only when a typewriter exists, the scene is not paused, the typewriter accepts rollovers and
	/// no inventory is visible.
	/// </summary>
	protected virtual void SetRollover(string item) {
		if (item.StartsWith("<$")) {
			item = Memory.GetString(item.Replace("<", string.Empty).Replace(">", string.Empty).Trim());
			item = item.Replace("\"", string.Empty);
		}
		if (DialogManager.getInstance().dialogTypewriter != null && 
			!SceneManager.Instance.Paused &&
			DialogManager.getInstance().dialogTypewriter.CanDisplayRollover()) {
			if ((SceneManager.Instance.inventoryMenu == null ||
				!SceneManager.Instance.inventoryMenu.isVisible)) {
				DialogManager.getInstance().PrintText("<color=128,128,128><cap>" + item + "</color>", true, true);
			}
		}
	}

	void AddHighlight() {
		if (highlights == null) {
			highlights = new List<SpriteHighlight>();
		}
		var h = new GameObject("__Highlight", 
			typeof(SpriteHighlight)).GetComponent<SpriteHighlight>();
		h.transform.parent = transform;
		highlights.Add(h);
	}

	/// <summary>
	/// Rebuilds without pushing the menu. With fromScroll, a selection whose object was destroyed
	/// is kept so its position can be checked. If that old object had x &lt; 0, the last
	/// (rightmost) entry is chosen, otherwise the first; for example, x = -4 selects
	/// menuItems[Count-1].
	/// </summary>
	public void Reload(bool fromScroll = false) {
		var lastItem = Selected;
		if (Selected != null) {
			if (Selected.item == null) {
				if (!fromScroll) {
					Selected = null;
				}
			}
		}

		// BuildSetMenu re-points Selected at the new wrapper of the same object, or sets it to
		// null if the object is gone.
		BuildSetMenu(currentTag, false);

		if (fromScroll && menuItems.Count != 0) {
			if (lastItem != null &&
				lastItem.item != null) {
				if (lastItem.item.transform.position.x < 0) {
					Selected = menuItems[menuItems.Count - 1];
				} else {
					Selected = menuItems[0];
				}
			} else {
				Selected = menuItems[0];
			}
		} else if (InputManager.Instance.dpad) {
			// In d-pad mode, if the old object is not in the rebuilt list, the selection moves to
			// an old neighbour, checked in the order right, left, up, down. It becomes null if
			// that neighbour is gone as well.
			if (lastItem != null &&
				SetMenuItemFromGameObject(lastItem.item) == null) {
				if (lastItem.right != null) {
					selected = SetMenuItemFromGameObject(lastItem.right.item);
				} else if (lastItem.left != null) {
					selected = SetMenuItemFromGameObject(lastItem.left.item);
				} else if (lastItem.up != null) {
					selected = SetMenuItemFromGameObject(lastItem.up.item);
				} else if (lastItem.down != null) {
					selected = SetMenuItemFromGameObject(lastItem.down.item);
				}
			}
		}
		// The redraw plays no sound, and it only runs while this menu has focus.
		if (InputManager.Instance.dpad &&
			MenuManager.ActiveMenu() == this) {
			HighlightSelection(false);
		}
	}

	/// <summary>
	/// A linear search by object reference. It returns the first entry wrapping obj, or null.
	/// </summary>
	public SetMenuItem SetMenuItemFromGameObject(GameObject obj) {
		foreach (var item in menuItems) {
			if (item.item == obj) {
				return item;
			}
		}
		return null;
	}

	/// <summary>
	/// Returns false when nothing qualifies (unless useInteractionMenu is set), and menuItems has
	/// already been cleared by then. With push, the menu is queued for the next frame and, in d-pad
	/// mode, a default selection is highlighted.
	/// </summary>
	public virtual bool BuildSetMenu(string tag, bool push = true) {
		// Build a simple menu based on all SetItems with the current tag

		currentTag = tag;

		menuItems.Clear();
        List<GameObject> objectsForTag;
        if (useInteractionMenu)
        {
            objectsForTag = SceneManager.Instance.GetObjectsForAction("ALL_ACTIONS");
        }
        else
        {
            objectsForTag = SceneManager.Instance.GetObjectsForAction(tag);
        }

		// Active arrows are appended to the fetched list so they take part in navigation like any
		// tagged object.
		foreach (var arrowObj in SceneManager.Instance.Arrows) {
			if (arrowObj == null) {
				continue;
			}
			if (arrowObj.gameObject.activeInHierarchy) {
				objectsForTag.Add(arrowObj.gameObject);
			}
		}
		
		if (objectsForTag.Count == 0 && !useInteractionMenu) {
			return false;
		}

		foreach (GameObject obj in objectsForTag) {
			if (obj == null) {
				continue;
			}

			if (!InActiveRegion(obj)) {
				continue;
			}

			SetMenuItem menuItem = new SetMenuItem();
			menuItem.item = obj;
			CursorCollider cursorCollider = obj.GetComponent<CursorCollider>();
			// An object without a CursorCollider gets a new BoxCollider2D and a CursorCollider
			// with that collider registered, so mouse hover works on any tagged object.
			if (cursorCollider == null) {
				BoxCollider2D coll = obj.AddComponent<BoxCollider2D>();
				cursorCollider = obj.AddComponent<CursorCollider>();
				cursorCollider.Colliders.Add(coll);
			}

			cursorCollider.triggerOnHold = true;

			cursorCollider.activeRegion = activeRegion;
			// Does nothing unless this menu or one of its links is enabled. If only a link is
			// enabled, this menu is pushed next frame to take focus. The current selection is kept
			// when the mouse is still over it and its z is lower than the entered item's, so
			// overlapping items keep the lower-z one.
			cursorCollider.OnMouseEnter = (GameObject enteredObject) => {
				if (!Enabled &&
					!HasEnabledLink()) {
				} else {
					if (!Enabled) {
						MenuManager.PushMenuNextFrame(this);
					}
					dpad = false;
					foreach (var item in menuItems) {
						if (item.item == enteredObject) {
							if (Selected != null &&
								item != null &&
								Selected.item != null &&
								Selected.item.transform.position.z < item.item.transform.position.z &&
								Selected.item.GetComponent<CursorCollider>().HasMouseOver()) {
								break;
							}
							Selected = item;
							HighlightSelection();
							break;
						}
					}
				}
			};
			// Only reacts when the selected object is the one left. It then picks, among entries
			// still under the mouse, the one with the lowest local z; for example, entries at z 2
			// and 5 give the z 2 entry. If none remains and rollover is on, the rollover line is
			// blanked.
			cursorCollider.OnMouseExit = (GameObject exitedObject) => {
				if (Selected != null) {
					Selected.triggered = false;
					dpad = false;
					if (Selected.item == exitedObject) {
						if (!Enabled &&
						    !HasEnabledLink()) {
						} else {
							Selected = null;
							HighlightSelection();
							float min = float.MaxValue;
							foreach (var item in menuItems) {
								if (item.item.GetComponent<CursorCollider>() &&
								    item.item.GetComponent<CursorCollider>().HasMouseOver()) {
									if (min > item.item.transform.localPosition.z) {
										min = item.item.transform.localPosition.z;
										Selected = item;
									}
								}
							}
							if (Selected != null) {
								if(rollover) {
									SetTag setTag = selected.item.GetComponent<SetTag>();
									if (setTag != null) {
										SetRollover(setTag.descriptiveName != string.Empty ? setTag.descriptiveName : Selected.item.name);
									}
								}
								HighlightSelection();
							} else if (rollover) {
								SetRollover(string.Empty);
							}
						}
					}
				}
			};
			// A click acts only on the entry that is already selected; mouse enter sets that
			// selection first.
			cursorCollider.OnMouseClick = (GameObject clickedObject) => {
				if (Selected != null &&
					Selected.item != null &&
				    clickedObject == Selected.item) {
					if (!Enabled &&
					    !HasEnabledLink()) {
					} else {
						if (!Selected.triggered || 
							((!DialogManager.getInstance().dialogTypewriter.typing &&
							DialogManager.getInstance().dialogTypewriter.Text.Trim().Length == 0))) {
							TriggerSelected();
							if (DialogManager.getInstance().dialogTypewriter != null) {
								DialogManager.getInstance().dialogTypewriter.ignoreNextSet = false;
							}
						}
					}
				}
			};

			menuItems.Add(menuItem);
		}

		// Links are found pairwise, using the renderer bounds centre where there is one. A pair is
		// horizontal when |dx| > |dy| and vertical when |dy| > |dx|. When |dx| and |dy| differ by
		// less than 10 the pair counts in both directions. The nearest item along each axis wins.
		// Example: from (0,0), an item at (30,25) differs by 5, so it becomes a right and up
		// candidate, and it beats (40,0) for right because 30 < 40. A zero difference falls into
		// left or down.
		foreach (SetMenuItem item in menuItems) {
			float leftDir = float.MaxValue;
			float rightDir = float.MaxValue;
			float upDir = float.MaxValue;
			float downDir = float.MaxValue;
			var itemPos = item.item.transform.position;
			if (item.item.GetComponent<Renderer>() != null) {
				itemPos = item.item.GetComponent<Renderer>().bounds.center;
			}
			foreach (SetMenuItem item2 in menuItems) {
				if (item2 == item ||
				    item2.item == item.item) {
					continue;
				}
				var item2Pos = item2.item.transform.position;
				if (item2.item.GetComponent<Renderer>() != null) {
					item2Pos = item2.item.GetComponent<Renderer>().bounds.center;
				}
				var xDiff = item2Pos.x - itemPos.x;
				var yDiff = item2Pos.y - itemPos.y;
                var sameRank = Mathf.Abs(Mathf.Abs(xDiff) - Mathf.Abs(yDiff)) < 10.0f;
                var horizontal = Mathf.Abs(xDiff) > Mathf.Abs(yDiff);
                var vertical = Mathf.Abs(xDiff) < Mathf.Abs(yDiff);
                if (horizontal || sameRank)
                {
                    if (xDiff > 0)
                    {
                        if (xDiff < rightDir)
                        {
                            rightDir = xDiff;
                            item.right = item2;
                        }
                    }
                    else
                    {
                        if (-xDiff < leftDir)
                        {
                            leftDir = -xDiff;
                            item.left = item2;
                        }
                    }
                }
                if (vertical || sameRank)
                {
    				if (yDiff > 0) {
    					if (yDiff < upDir) {
    						upDir = yDiff;
    						item.up = item2;
    					}
    				} else {
    					if (-yDiff < downDir) {
    						downDir = -yDiff;
    						item.down = item2;
    					}
    				}
                }
			}
			// manual overrides
			SetTag itemTag = item.item.GetComponent<SetTag>();
			// Each manual list is scanned in order, and the first SetTag whose object is in this
			// menu wins. With noLinkIfBlank, entries not in the menu set the link to null, so if
			// none resolves the link ends null. itemTag is read without a null check here and in
			// InActiveRegion, so every item is expected to carry a SetTag.
			foreach (SetTag manualUp in itemTag.manualMenu.up) {
				if (MenuItemFromTag(manualUp) != null ||
					itemTag.manualMenu.noLinkIfBlank) {
					SetMenuItem smi = MenuItemFromTag(manualUp);
					if (smi != null ||
						itemTag.manualMenu.noLinkIfBlank) {
						item.up = smi;
						if (smi != null) {
							break;
						}
					}
				}
			}
			foreach (SetTag manualDown in itemTag.manualMenu.down) {
				if (MenuItemFromTag(manualDown) != null ||
					itemTag.manualMenu.noLinkIfBlank) {
					SetMenuItem smi = MenuItemFromTag(manualDown);
					if (smi != null ||
						itemTag.manualMenu.noLinkIfBlank) {
						item.down = smi;
						if (smi != null) {
							break;
						}
					}
				}
			}
			foreach (SetTag manualLeft in itemTag.manualMenu.left) {
				if (MenuItemFromTag(manualLeft) != null ||
					itemTag.manualMenu.noLinkIfBlank) {
					SetMenuItem smi = MenuItemFromTag(manualLeft);
					if (smi != null ||
						itemTag.manualMenu.noLinkIfBlank) {
						item.left = smi;
						if (smi != null) {
							break;
						}
					}
				}
			}
			foreach (SetTag manualRight in itemTag.manualMenu.right) {
				if (MenuItemFromTag(manualRight) != null ||
					itemTag.manualMenu.noLinkIfBlank) {
					SetMenuItem smi = MenuItemFromTag(manualRight);
					if (smi != null ||
						itemTag.manualMenu.noLinkIfBlank) {
						item.right = smi;
						if (smi != null) {
							break;
						}
					}
				}
			}
			// Directions that had manual entries but still ended null fall back to the scene's GUI
			// navigation objects. The fallback only works when those objects are entries of this
			// menu.
			if (itemTag.manualMenu.linkNavigationIfBlank) {
				if (item.right == null &&
					itemTag.manualMenu.right.Length > 0) {
					item.right = MenuItemFromTag(SceneManager.Instance.guiObjects.navigation.right);
				}
				if (item.left == null &&
					itemTag.manualMenu.left.Length > 0) {
					item.left = MenuItemFromTag(SceneManager.Instance.guiObjects.navigation.left);
				}
				if (item.up == null &&
					itemTag.manualMenu.up.Length > 0) {
					item.up = MenuItemFromTag(SceneManager.Instance.guiObjects.navigation.up);
				}
				if (item.down == null &&
					itemTag.manualMenu.down.Length > 0) {
					item.down = MenuItemFromTag(SceneManager.Instance.guiObjects.navigation.down);
				}
			}
			item.neighbors = "U: " + (item.up == null ? " " : item.up.item.name) + 
				", D: " + (item.down == null ? " " : item.down.item.name) +
				", L: " + (item.left == null ? " " : item.left.item.name) +
				", R: " + (item.right == null ? " " : item.right.item.name) + ", ";
		}

		// Sorting comes after linking. The links are object references, so reordering does not
		// change them.
		menuItems.Sort(new SetMenuSorter());

		// This second check catches builds where every candidate was null or filtered out by
		// region.
		if (menuItems.Count == 0 && !useInteractionMenu) {
			return false;
		}

		// Maps the old selection onto the rebuilt wrapper of the same object. If that object is no
		// longer in the menu, Selected becomes null.
		if (Selected != null) {
			var toSelect = Selected.item;
			Selected = null;
			foreach (var item in menuItems) {
				if (item.item == toSelect) {
					Selected = item;
					break;
				}
			}
		}

		if (push) {
			MenuManager.PushMenuNextFrame(this);
		}
		if (InputManager.Instance.dpad &&
			push) {
			if (Selected == null &&
				menuItems.Count != 0) {
				// With flipGUI the default is the rightmost entry instead of the leftmost.
				Selected = menuItems[SceneManager.Instance.flipGUI ? menuItems.Count - 1 : 0];
			}
			HighlightSelection(false);
		}
		return true;
	}

	protected SetMenuItem MenuItemFromTag(SetTag tag) {
		if (tag == null) {
			return null;
		}
		foreach (var item in menuItems) {
			if (item.item.gameObject == tag.gameObject) {
				return item;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Reports the same fixed mask as InputFlags.
	/// </summary>
	public override int GetInputFlags()
	{
		return InputFlags();
	}

	protected override int InputFlags() {
		return 7045151;
	}

    /// <summary>
    /// Objects whose SetTag has alwaysActive skip the region test. Bounds are inclusive. Example:
    /// region at (100,50) with size (200,100); an object at (150,160) gives dif.y = 110 &gt; 100,
    /// so it is excluded.
    /// </summary>
    public bool InActiveRegion(GameObject go)
    {
        if (activeRegion != null &&
            !go.GetComponent<SetTag>().alwaysActive)
        {
            Vector3 dif = go.transform.position - activeRegion.transform.position;
            if (dif.x < 0 ||
                dif.x > activeRegion.size.x ||
                dif.y < 0 ||
                dif.y > activeRegion.size.y)
            {
                return false;
            }
        }
        return true;
    }

	/// <summary>
	/// Returns -1 when nothing is selected.
	/// </summary>
	int GetSelectedIndex() {
		if (selected != null) {
			return menuItems.IndexOf(selected);
		}
		return -1;
	}

	public override void HandleInput(InputEvent inputEvent) {
		if (!Enabled) {
			return;
		}

        // In interaction mode, back tries to hand focus to the left link (the right link when
        // flipGUI is set). The selection is cleared only if that handoff succeeds.
        if (useInteractionMenu)
        {
            if (inputEvent.HasFlag(InputFlag.BACK) ||
                inputEvent.HasFlag(InputFlag.BACK_NO_KB))
            {
                if (SceneManager.Instance.flipGUI) {
                    if (CheckMenuLinks(new InputEvent((int)InputFlag.RIGHT))) {
                        Selected = null;
                    }
                } else if (CheckMenuLinks(new InputEvent((int)InputFlag.LEFT))) {
                    Selected = null;
                }
                return;
            }
        }
		if (inputEvent.HasFlag(InputFlag.RIGHT_TRIGGER_HOLD) ||
			inputEvent.HasFlag(InputFlag.LEFT_TRIGGER_HOLD))
		{
			SceneManager.Instance.CheckNavigationForInput(inputEvent);
			return;
		}
		// Kept so the selection can be restored when a move leads off an edge that has no linked
		// menu.
		var lastSelect = Selected;
		if (Selected != null) {
			if (inputEvent.HasFlag(InputFlag.SELECT)) {
				dpad = true;
				// Select fires only when no typewriter exists, the typewriter shows a rollover, or
				// it is idle with empty text. A press while dialog is printing is ignored.
				if (DialogManager.getInstance().dialogTypewriter == null ||
					(DialogManager.getInstance().dialogTypewriter.isRollover ||
					(!DialogManager.getInstance().dialogTypewriter.typing &&
					DialogManager.getInstance().dialogTypewriter.Text.Trim().Length == 0))) {
					TriggerSelected();
				}
			}
			if (inputEvent.HasFlag(InputFlag.LEFT)) {
				Selected = Selected.left;
				dpad = true;
			}
			if (inputEvent.HasFlag(InputFlag.RIGHT)) {
				Selected = Selected.right;
				dpad = true;
			}
			if (inputEvent.HasFlag(InputFlag.UP)) {
				Selected = Selected.up;
				dpad = true;
			}
			if (inputEvent.HasFlag(InputFlag.DOWN)) {
				Selected = Selected.down;
				dpad = true;
			}
			// The shoulder buttons step through the x-sorted list. Stepping past either end yields
			// null, which triggers the link check below.
			if (inputEvent.HasFlag(InputFlag.LEFT_SHOULDER)) {
				var index = GetSelectedIndex();
				if (index != -1) {
					index--;
					if (index >= 0) {
						Selected = menuItems[index];
					} else {
						Selected = null;
					}
				} else {
					Selected = null;
				}
				dpad = true;
			}
			if (inputEvent.HasFlag(InputFlag.RIGHT_SHOULDER)) {
				var index = GetSelectedIndex();
				if (index != -1) {
					index++;
					if (index < menuItems.Count) {
						Selected = menuItems[index];
					} else {
						Selected = null;
					}
				} else {
					Selected = null;
				}
				dpad = true;
			}
		} else if (menuItems.Count > 0 &&
			InputManager.Instance.dpad) {
			Selected = menuItems[SceneManager.Instance.flipGUI ? menuItems.Count - 1 : 0];
		}

		// A null selection after a move first tries a linked menu in that direction. Failing that,
		// the previous entry (or the default first/last entry) is restored silently. Example: LEFT
		// on the leftmost item with no left link leaves the selection where it was.
		if (Selected == null) {
			if (CheckMenuLinks(inputEvent) == false) {
				if (lastSelect == null) {
					if (menuItems.Count == 0) {
						return;
					}
					lastSelect = menuItems[SceneManager.Instance.flipGUI ? menuItems.Count - 1 : 0];
				}
				Selected = lastSelect;
				HighlightSelection(false);
			} else {
				HighlightSelection(false);
			}
		} else if (Selected != lastSelect) {
			Selected.triggered = false;
			HighlightSelection();
		}
	}

	public bool ContainsMenu(Menu menu) {
		foreach (var item in menuItems) {
			if (item.item == menu.gameObject) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Called when a nested menu, itself an entry here, is left in inputDir. The selection moves to
	/// that entry's neighbour in that direction. If Selected still equals that entry afterwards,
	/// the move is passed on through CheckMenuLinks; otherwise the new selection is highlighted and
	/// true is returned.
	/// </summary>
	public virtual bool ReturnFromMenu(Menu menu, InputFlag inputDir) {
		foreach (var item in menuItems) {
			if (item.item == menu.gameObject) {
				switch (inputDir) {
				case InputFlag.LEFT:
					if (item.left != null) {
						Selected = item.left;
					}
					break;
				case InputFlag.RIGHT:
					if (item.right != null) {
						Selected = item.right;
					}
					break;
				case InputFlag.DOWN:
					if (item.down != null) {
						Selected = item.down;
					}
					break;
				case InputFlag.UP:
					if (item.up != null) {
						Selected = item.up;
					}
					break;
				}
				if (Selected == item) {
					if (CheckMenuLinks(new InputEvent((int)inputDir))) {
						return true;
					} else {
						return false;
					}
				} else {
					HighlightSelection();
					return true;
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// Sends "unhighlight" to the entry losing focus when useInteractionMenu is set, then clears
	/// every overlay. Sound plays only when playSound is set and the selection changed. An entry
	/// holding a TextMenu gets linked back to this menu in all four directions and is pushed, and
	/// no overlays are drawn for it.
	/// </summary>
	protected virtual void HighlightSelection(bool playSound = true) {
		if (lastSelected != null &&
		    lastSelected != selected && useInteractionMenu &&
		    lastSelected.item != null) {
			SetTag setTag = lastSelected.item.GetComponent<SetTag>();
			if (setTag.ActionList.ContainsKey("unhighlight")) {
				setTag.Trigger("unhighlight");
			}
		}
		bool hasChanged = lastSelected != selected;
		lastSelected = selected;

		foreach (var h in highlights) {
			h.Clear();
		}
		if (Selected == null) {
			return;
		}
		if (Selected.item == null) {
			return;
		}

		if (Selected.item != null) {
			if (rollover &&
				useInteractionMenu) {
				SetTag tag = Selected.item.GetComponent<SetTag>();
                SetRollover(tag.descriptiveName != string.Empty ? tag.descriptiveName : Selected.item.name);
				if (tag.ActionList.ContainsKey("highlight") &&
				    playSound) {
					tag.Trigger("highlight");
				}
			}
			if (playSound &&
				hasChanged) {
				AudioManager.Instance.PlaySound(toggleSound);
			}
			if (Selected.item.GetComponent<TextMenu>() != null) {
				TextMenu selectedText = Selected.item.GetComponent<TextMenu>();
				selectedText.LinkMenu(this, InputFlag.LEFT);
				selectedText.LinkMenu(this, InputFlag.RIGHT);
				selectedText.LinkMenu(this, InputFlag.UP);
				selectedText.LinkMenu(this, InputFlag.DOWN);
				MenuManager.PushMenuNextFrame(selectedText);
				Enabled = true;
				return;
			} else {
				bool combineHighlights = false;
				bool showChildren = true;
				if (Selected.item.GetComponent<SetTag>() != null) {
					combineHighlights = Selected.item.GetComponent<SetTag>().combineHighlights;
					showChildren = !Selected.item.GetComponent<SetTag>().noChildHighlights;
				}
				// Collects the selected object's sprites, or only its own sprite when
				// noChildHighlights is set. Overlay objects and text sprites are left out.
				List<RagePixelSprite> highlightSprites = new List<RagePixelSprite>();
				if (showChildren) {
					var renderers = Selected.item.GetComponentsInChildren<RagePixelSprite>();
					foreach (var item in renderers) {
						if (!item.gameObject.name.Contains("__Highlight") &&
						    item.GetComponent<RagePixelText>() == null) {
							highlightSprites.Add(item);
						}
					}
				} else {
					if (Selected.item.GetComponent<RagePixelSprite>() != null) {
						highlightSprites.Add(Selected.item.GetComponent<RagePixelSprite>());
					}
				}
				// With combineHighlights, each overlay is offset by frontZ minus its sprite's z,
				// where frontZ is the largest z; sprites at z 1 and 3 get offsets 2 and 0.
				// Otherwise every offset is 0.
				if (highlightSprites.Count > 0) {
					float frontZ = float.MinValue;
					if (combineHighlights) {
						foreach (var hs in highlightSprites) {
							if (hs.transform.position.z > frontZ) {
								frontZ = hs.transform.position.z;
							}
						}
					} else {
						frontZ = 0;
					}
					// The pool is grown to at least one overlay per sprite. Spare overlays stay
					// cleared from the loop above.
					while (highlights.Count < highlightSprites.Count) {
						AddHighlight();
					}
					for (int i = 0; i < highlightSprites.Count; ++i) {
						highlights[i].Highlight(highlightSprites[i],
							highlightColor, 
                            combineHighlights ? (frontZ - highlightSprites[i].transform.position.z) : 0);
					}
				}
			}
			if (Selected.item.GetComponent<RagePixelText>() != null &&
				highlightText) {
				Selected.item.GetComponent<RagePixelText>().SetTintColor(highlightColor);
			}
		}
		// When the "virtualCursor" memory value is positive and tap mode is off, the virtual mouse
		// is moved to the item position plus its first collider's offset.
		if (Memory.GetFloat("virtualCursor") > 0 &&
		    Selected != null && 
		    Selected.item != null &&
		    !InputManager.Instance.replaceSelectWithTap) {
			CursorCollider coll = 
				Selected.item.GetComponent<CursorCollider>();
			if (coll != null &&
				coll.Colliders != null && 
			    coll.Colliders.Count > 0) {
				var offset = coll.Colliders[0].offset;
				InputManager.Instance.SetVirtualMousePosition(Selected.item.transform.position +
				                                              new Vector3(offset.x, offset.y, 0));
			}
		}
	}

	/// <summary>
	/// Without useInteractionMenu, the current tag's action fires directly. Otherwise nothing
	/// happens while the inventory is visible, a "scroll" action takes priority, and a busy
	/// typewriter cancels the trigger. In the remaining case an InteractionMenu is created on first
	/// use as a sibling of this menu, and its callbacks are replaced on each launch so they capture
	/// the current setTag.
	/// </summary>
	protected virtual void TriggerSelected() {
		Selected.triggered = true;
		SetTag setTag = Selected.item.GetComponent<SetTag>();
		if (setTag != null) {
			if (useInteractionMenu) {
                if (SceneManager.Instance.inventoryMenu != null && SceneManager.Instance.inventoryMenu.isVisible)
                {
                    return;
                }
				if (setTag.ActionList.ContainsKey("scroll")) {
					setTag.Trigger("scroll");
					return;
				} else {
                    if (DialogManager.getInstance().dialogTypewriter.typing) {
                        Selected.triggered = false;
                        return;
                    }
					if (interactionMenu == null) {
						interactionMenu = ((GameObject)Instantiate(Resources.Load("Menus/InteractionMenu"))).GetComponent<InteractionMenu>();
						interactionMenu.transform.parent = transform.parent;
                        interactionMenu.activeRegion = activeRegion;
					}
					// In mouse mode every cursor collider is refreshed, so hover state is
					// re-evaluated after the menu closes.
					interactionMenu.onExited = () => {
						interactionMenu.Complete();
						Selected.triggered = false;
						if (!dpad) {
						    foreach( var item in menuItems ) {
						        item.item.GetComponent<CursorCollider>().Refresh();
						    }
						}
					};
					// The "item" choice opens the inventory with this SetTag. Any other choice
					// records a first use, fires that action and closes the menu. itemDel and
					// setTag both come from the selected object, the first taken at choice time
					// and the second at launch.
					interactionMenu.onSelect = (string tag) => {
						var itemDel = selected.item.GetComponent<SetTag>();
						if (itemDel.ActionList.ContainsKey("unhighlight")) {
							itemDel.Trigger("unhighlight");
						}
						if (tag == "item") {
							var currSelected = Selected;
							interactionMenu.Complete();
							SceneManager.Instance.LoadInventoryWithSetTag(setTag);
							// When this SetTag has an action for the chosen item, that action
							// fires. Otherwise there is a 50% chance of the item's own default
							// dialog line, when one exists, and the generic "inventory" line in
							// every other case.
							SceneManager.Instance.inventoryMenu.onSelect = (string inventoryItem) => {
								Selected = currSelected;
								SceneManager.Instance.inventoryMenu.Complete(true);
								if (setTag.ActionList.ContainsKey(inventoryItem)) {
									// The key joins set, descriptive name and item; for example,
									// set "A", name "Door" and item "key" give
									// "$achPersist_A_Door_key". Only the first use per key raises
									// the counter "$ach_item_count".
									string achPersist = "$achPersist_" + Memory.GetString("currentSet") + "_" + itemDel.descriptiveName + "_" + inventoryItem;
									if (Memory.GetString(achPersist) != "true") {
										Memory.SetString(achPersist, "true", false);
										int count = 0;
										string val = Memory.GetString("$ach_" + tag + "_count");
										if (val != string.Empty) {
											// A value that fails to parse leaves count at 0, so
											// the stored counter becomes 1.
											int.TryParse(val, out count);
										}
										count++;
										Memory.SetString("$ach_" + tag + "_count", count.ToString(), false);
									}
									setTag.Trigger(inventoryItem);
								} else if(DialogManager.getInstance().CheckDialog("default", inventoryItem) && UnityEngine.Random.value > 0.5f) {
									LoadDialogFromMenu("default", inventoryItem);
								} else {
									LoadDialogFromMenu("default", "inventory");
								}
							};
							SceneManager.Instance.inventoryMenu.onExited = () => {
								Selected = currSelected;
								if (Selected != null) {
									Selected.triggered = false;
									SceneManager.Instance.inventoryMenu.Complete(true);
								}
							};
						} else {
							// Same first-use bookkeeping as the inventory path, here keyed by the
							// chosen interaction and counted under "$ach_" plus that interaction
							// plus "_count".
							string achPersist = "$achPersist_" + Memory.GetString("currentSet") + "_" + itemDel.descriptiveName + "_" + tag;
							if (Memory.GetString(achPersist) != "true") {
								Memory.SetString(achPersist, "true", false);
								int count = 0;
								string val = Memory.GetString("$ach_" + tag + "_count");
								if (val != string.Empty) {
									int.TryParse(val, out count);
								}
								count++;
								Memory.SetString("$ach_" + tag + "_count", count.ToString(), false);
							}
							setTag.Trigger(tag);
							interactionMenu.Complete();
						}
						if (Selected != null) {
							Selected.triggered = false;
						}
					};
					interactionMenu.highlightColor = highlightColor;
					interactionMenu.Launch(setTag, interactions, dpad);
				}
			} else {
				setTag.Trigger(currentTag);
			}
			// Runs in both modes. When TriggerClip returns false, the toggle sound plays instead.
			if (!setTag.TriggerClip(currentTag)) {
				AudioManager.Instance.PlaySound(toggleSound);
            }
        }
    }

	/// <summary>
	/// Waits until the end of the frame, clears the dialog text and resets triggered so that
	/// TriggerSelected runs on toSelect.
	/// </summary>
	IEnumerator SelectAndTrigger(SetMenuItem toSelect) {
		yield return new WaitForEndOfFrame();
		DialogManager.getInstance().dialogTypewriter.ClearText(false);
		Selected = toSelect;
		toSelect.triggered = false;
		TriggerSelected();
	}

	public override bool CanPush() {
		return menuItems.Count > 0;
	}

	/// <summary>
	/// An empty menu pops itself unless useInteractionMenu is set. In d-pad mode, an enabled and
	/// active menu highlights on the next frame.
	/// </summary>
	public override void OnPush() {
		if (menuItems.Count == 0 &&
            !useInteractionMenu) {
			Selected = null;
			MenuManager.PopMenuIf(this);
		} else if (dpad &&
			Enabled &&
			gameObject.activeSelf) {
			StartCoroutine(TryHighlightNextFrame());
		}
	}

	/// <summary>
	/// Gives up if neither this menu nor a link is enabled. Otherwise it defaults the selection to
	/// the first entry (the last with flipGUI), prints its rollover and highlights it with sound.
	/// </summary>
	IEnumerator TryHighlightNextFrame() {
		yield return new WaitForEndOfFrame();
		if (!Enabled &&
		    !HasEnabledLink()) {
			yield break;
		}
		if (selected == null &&
			menuItems.Count != 0) {
			selected = menuItems[SceneManager.Instance.flipGUI ? menuItems.Count - 1 : 0];
		}
        SetTag setTag = selected.item.GetComponent<SetTag>();
        if (setTag != null) {
            SetRollover(setTag.descriptiveName != string.Empty ? setTag.descriptiveName : Selected.item.name);
        }
		HighlightSelection();
	}

    /// <summary>
    /// The focused entry gets its "unhighlight" action and every overlay is cleared before the base
    /// class handles the pop.
    /// </summary>
    public override void OnPop()
    {
        if (selected != null && selected.item != null)
        {
            SetTag tag = selected.item.GetComponent<SetTag>();
            if (tag != null && tag.ActionList.ContainsKey("unhighlight")) {
                tag.Trigger("unhighlight");
            }
        }
        foreach (var h in highlights)
        {
            h.Clear();
        }
        base.OnPop();
    }
}
