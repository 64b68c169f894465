/*
 * Player-side HUD for the shooting minigame, in which ZapCell sprites act as a navigable menu with
 * a reticle. Firing on the selected cell hits every target that is out of cover and overlaps it.
 * BuildSetMenu turns the cells into menu items with mouse handlers, links them from SetTag
 * navigation data and, when given a grid, mirrors those links into TargetManager movement cells.
 * TriggerSelected plays one sound for the strongest HitType struck, Hit flashes the cells when the
 * player is shot, and Update shows health and charge from Memory variables.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

// controls hit sounds, targeting
public class ZapWidget : SetMenu
{	
	[Serializable]
	public class ZapCell
	{
		public GameObject sprite;
		/// <summary>
		/// Shifts both the reticle and the movement cell position away from the sprite's position.
		/// </summary>
		public Vector3 offset = Vector3.zero;
	}
	
	public ZapCell[] cells;
	
	public GameObject reticle;
	public GameObject UI;
	
	public RagePixelSprite health;
	public RagePixelSprite charge;
	
	public string healthVariable = string.Empty;
	public string chargeVariable = string.Empty;
	
	/// <summary>
	/// Set at the end of Setup; Update does nothing before that.
	/// </summary>
	bool setup = false;
	
	[Serializable]
	public class HitSound
	{
		public TargetBehavior.HitType hitType;
		public AudioClip sound;
		public float volume = 1;
	}
	
	public AudioClip playerHit;
	public float playerHitVolume = 1;
	
	bool takeInput = true;
	
	/// <summary>
	/// Filled in Start from hitSounds, one entry per HitType; a repeated hitType makes
	/// Dictionary.Add throw.
	/// </summary>
	Dictionary<TargetBehavior.HitType, HitSound> hitSoundDict = new Dictionary<TargetBehavior.HitType, HitSound>();
	
	public List<HitSound> hitSounds;
	
	public List<TargetManager.MovementCell> movementGrid;
	/// <summary>
	/// Maps each menu item to its own movement cell so the navigation links can be copied onto the
	/// cells.
	/// </summary>
	Dictionary<SetMenu.SetMenuItem, TargetManager.MovementCell> movementDict;
	
	void Start()
	{
		foreach (HitSound hs in hitSounds)
		{
			hitSoundDict.Add(hs.hitType, hs);
		}
	}
	
	public void Setup(bool push = true, List<TargetManager.MovementCell> _movementGrid = null)
	{
		TargetManager.Instance.zapWidget = this;
		// push false leaves the widget inactive, as TargetManager.Init does when it only needs the
		// grid.
		gameObject.SetActive(push);
		movementGrid = _movementGrid;
		if (!SceneManager.Instance.flipGUI)
		{
			UI.transform.position -= Vector3.right * 265;
		}
		BuildSetMenu(null, push);
		
		setup = true;
	}
	
	public override bool BuildSetMenu(string tag, bool push)
	{			
		// Movement cells are built only when a grid list was passed in; on a fresh widget without
		// one, movementDict stays null and the link copying below is skipped.
		if (movementGrid != null)
			movementDict = new Dictionary<SetMenu.SetMenuItem, TargetManager.MovementCell>();
		
		foreach (ZapCell zc in cells)
		{			
			SetMenu.SetMenuItem sm = new SetMenu.SetMenuItem();
			sm.item = zc.sprite.gameObject;
			
			if (movementGrid != null)
			{
				TargetManager.MovementCell mc = new TargetManager.MovementCell();
				// The cell position is the sprite's world position plus the cell offset;
				// TargetManager adds the guiObjects offset when it compares this against targets.
				mc.position = zc.sprite.gameObject.transform.position + zc.offset;
				movementDict.Add(sm, mc);
				movementGrid.Add(mc);
			}
		
			// add the right components
			CursorCollider cc = zc.sprite.GetComponent<CursorCollider>();
			// Cells without a CursorCollider get one backed by a new BoxCollider2D so hover, click
			// and hit tests work.
			if (cc == null)
			{
				BoxCollider2D rect = zc.sprite.gameObject.AddComponent<BoxCollider2D>();				
				cc = zc.sprite.gameObject.AddComponent<CursorCollider>();
				cc.Colliders.Add(rect);
			}
			
			cc.OnMouseEnter = (GameObject enteredObject) => 
			{				
				// Hovering selects the matching menu item and moves the reticle onto it.
				if (Enabled && takeInput)
				{
					foreach (var sme in menuItems)
					{
						if (sme.item == enteredObject)
						{
							selected = sme;
							HighlightSelection(true);
							break;
						}
					}
				}
			};
			cc.OnMouseExit = (GameObject exitedObject) => 
			{
				if (selected != null && takeInput)
				{
					selected.triggered = false;
					// Leaving the selected cell clears highlights, then reselects among the cells
					// still under the mouse, choosing the one with the smallest local z.
					if (selected.item == exitedObject && Enabled)
					{ 
						selected = null;
						foreach (var highlight in highlights)
						{
							highlight.Clear();
						}
						float min = float.MaxValue;
						foreach (SetMenuItem sme in menuItems)
						{
							if (sme.item.GetComponent<CursorCollider>() && sme.item.GetComponent<CursorCollider>().HasMouseOver())
							{
								if (min > sme.item.transform.localPosition.z)
								{
									min = sme.item.transform.localPosition.z;
									selected = sme;
								}
							}
						}

						if (selected != null)
							HighlightSelection(true);
					}
				}
			};
			cc.OnMouseClick = (GameObject clickedObject) => 
			{
				if (clickedObject == null || selected == null || selected.item == null)
					return;
				if (clickedObject == selected.item && Enabled && takeInput)
				{
					// A cell that has already fired fires again only when the dialog typewriter is
					// idle and its text is blank.
					if (!selected.triggered || (!DialogManager.getInstance().dialogTypewriter.typing && DialogManager.getInstance().dialogTypewriter.Text.Trim().Length == 0))
					{
						TriggerSelected();
					
						if (DialogManager.getInstance().dialogTypewriter != null)
							DialogManager.getInstance().dialogTypewriter.ignoreNextSet = false;
					}
				}
			};
			menuItems.Add(sm);
		}
		
		// Second pass, after every cell is an item: for each direction, the first SetTag that
		// resolves to an item becomes the link. With noLinkIfBlank, an unresolved tag also writes
		// null and the search goes on.
		foreach (SetMenu.SetMenuItem menu in menuItems)
		{
			SetTag tag2 = menu.item.GetComponent<SetTag>();
			foreach (SetTag st in tag2.manualMenu.up)
			{
				if (MenuItemFromTag(st) != null || tag2.manualMenu.noLinkIfBlank)
				{
					SetMenuItem newAssignment = MenuItemFromTag(st);			
					if (newAssignment != null || tag2.manualMenu.noLinkIfBlank)
					{
						menu.up = newAssignment;
						if (newAssignment != null)
							break;
					}
				}
			}
			foreach (SetTag st in tag2.manualMenu.down)
			{
				if (MenuItemFromTag(st) != null || tag2.manualMenu.noLinkIfBlank)
				{				
					SetMenuItem newAssignment = MenuItemFromTag(st);					
					if (newAssignment != null || tag2.manualMenu.noLinkIfBlank)
					{
						menu.down = newAssignment;
						if (newAssignment != null)
							break;
					}
				}
			}
			foreach (SetTag st in tag2.manualMenu.left)
			{
				if (MenuItemFromTag(st) != null || tag2.manualMenu.noLinkIfBlank)
				{
					SetMenuItem newAssignment = MenuItemFromTag(st);					
					if (newAssignment != null || tag2.manualMenu.noLinkIfBlank)
					{
						menu.left = newAssignment;
						if (newAssignment != null)
							break;
					}
				}
			}
			foreach (SetTag st in tag2.manualMenu.right)
			{
				if (MenuItemFromTag(st) != null || tag2.manualMenu.noLinkIfBlank)
				{
					SetMenuItem newAssignment = MenuItemFromTag(st);					
					if (newAssignment != null || tag2.manualMenu.noLinkIfBlank)
					{
						menu.right = newAssignment;
						if (newAssignment != null)
							break;
					}
				}
			}
			
			// linkNavigationIfBlank fills a direction that had tags but no resolved link with the
			// scene-wide navigation target for that direction.
			if (tag2.manualMenu.linkNavigationIfBlank)
			{
				if (menu.right == null && tag2.manualMenu.right.Length > 0)
				{
					menu.right = MenuItemFromTag(SceneManager.Instance.guiObjects.navigation.right);
				}
				if (menu.left == null && tag2.manualMenu.left.Length > 0)
				{
					menu.left = MenuItemFromTag(SceneManager.Instance.guiObjects.navigation.left);
				}
				if (menu.up == null && tag2.manualMenu.up.Length > 0)
				{
					menu.up = MenuItemFromTag(SceneManager.Instance.guiObjects.navigation.up);
				}
				if (menu.down == null && tag2.manualMenu.down.Length > 0)
				{
					menu.down = MenuItemFromTag(SceneManager.Instance.guiObjects.navigation.down);
				}
			}
			
			menu.neighbors = "U: " + (menu.up == null ? " " : menu.up.item.name)
								+ ", D: " + (menu.down == null ? " " : menu.down.item.name)
								+ ", L: " + (menu.left == null ? " " : menu.left.item.name)
								+ ", R: " + (menu.right == null ? " " : menu.right.item.name) + ", ";
			
			// Copies the menu links onto the movement cells so targets can move wherever the
			// reticle can navigate; every linked item must have an entry in movementDict.
			if (movementDict != null)
			{
				TargetManager.MovementCell mc = movementDict[menu];
				if (menu.left != null)
					mc.left = movementDict[menu.left];
				if (menu.right != null)
					mc.right = movementDict[menu.right];
				if (menu.up != null)
					mc.up = movementDict[menu.up];
				if (menu.down != null)
					mc.down = movementDict[menu.down];
			}
		}

		menuItems.Sort(new SetMenuSorter());
		
		if (menuItems.Count == 0 && !useInteractionMenu)	// Can happen if you disable all the objects that represent menu items.
			return false;
		
		SelectCenter();
		// After sorting, Selected is re-pointed at the item holding the same GameObject.
		if (this.Selected != null)
		{
			GameObject previous = Selected.item;			
			Selected = null;
			
			foreach (SetMenu.SetMenuItem menu in menuItems)
			{
				if (menu.item == previous)
				{
					Selected = menu;
					break;
				}
			}
		}
		
		MenuManager.PushMenuNextFrame(this);
		return true;
	}
	
	/// <summary>
	/// Called when a target's shot lands on the player: plays playerHit and the hit animation on
	/// every cell.
	/// </summary>
	public void Hit()
	{
		if (playerHit != null)
			AudioManager.Instance.PlaySound(playerHit.name, playerHitVolume);
		
		foreach(ZapCell cell in cells)
		{
			cell.sprite.gameObject.GetComponent<RagePixelSprite>().PlayNamedAnimation("hit");
		}
	}

	/// <summary>
	/// Each frame, the health and charge sprites play the animation named by their variable's
	/// current Memory value. The first time a bar is shown, its position is adjusted if the other
	/// bar is unused.
	/// </summary>
	public void Update()
	{
		if (!setup)
			return;
		
		// maybe set the health and charge
		if (healthVariable != string.Empty)
		{
			if (!health.gameObject.activeSelf)
			{
				health.gameObject.SetActive(true);
				
				if (chargeVariable == string.Empty)
				{
					health.gameObject.transform.localPosition -= Vector3.up * 8;
				}
			}
			
			health.PlayNamedAnimation(Memory.GetString(healthVariable));
		}
		
		if (chargeVariable != string.Empty)
		{
			if (!charge.gameObject.activeSelf)
			{
				charge.gameObject.SetActive(true);
				
				if (healthVariable == string.Empty)
				{
					charge.gameObject.transform.localPosition = Vector3.up * 7;
				}
			}
			
			charge.PlayNamedAnimation(Memory.GetString(chargeVariable));
		}
	}
	
	/// <summary>
	/// Refreshes every cell's CursorCollider before the menu becomes active.
	/// </summary>
	public override void OnPush()
	{
		foreach (SetMenu.SetMenuItem menu in menuItems)
			menu.item.GetComponent<CursorCollider>().Refresh();
		base.OnPush();
	}
	
	public override void HandleInput(InputEvent inputEvent)
	{	
		// previous restores the selection when a direction leads nowhere and CheckMenuLinks finds
		// no other menu to take the input.
		SetMenu.SetMenuItem previous = Selected;
		
		if (this.Selected != null)
		{
			if (inputEvent.HasFlag(InputFlag.SELECT))
			{
				TriggerSelected();
			}
	
			// Each pressed direction follows the current item's link, checked in the order left,
			// right, up, down; a missing link leaves Selected null.
			if (inputEvent.HasFlag(InputFlag.LEFT))
			{
				this.Selected = this.Selected.left;
				
				dpad = true;
			}
			if (inputEvent.HasFlag(InputFlag.RIGHT))
			{
				this.Selected = this.Selected.right;
				
				dpad = true;
			}
			if (inputEvent.HasFlag(InputFlag.UP))
			{
				this.Selected = this.Selected.up;
				
				dpad = true;
			}
			if (inputEvent.HasFlag(InputFlag.DOWN))
			{
				this.Selected = this.Selected.down;
				
				dpad = true;
			}
		}
		else if (menuItems.Count > 0 && dpad)
		{
			SelectCenter();
		}
		
		if (this.Selected == null)
		{
			HighlightSelection(true);
			
			// See if anything references us on navigation
			if (!CheckMenuLinks(inputEvent))
			{			
				if (previous == null)
				{
					if (menuItems.Count == 0)
						return;
					
					SelectCenter();
					previous = Selected;
				}
				
				Selected = previous;
		
				HighlightSelection(false);
			}
		}
		else if (Selected != previous)
		{
			// Moving to a new item clears its triggered flag, so a click on it fires at once.
			Selected.triggered = false;
			HighlightSelection(true);
		}
	}
	
	protected override void SetRollover(string item)
	{
		
	}

	/// <summary>
	/// Selects the first item whose GameObject name contains center; with none, Selected is left
	/// unchanged.
	/// </summary>
	void SelectCenter()
	{
		foreach (var sm in menuItems)
		{
			if (sm.item.name.Contains("center"))
			{
				Selected = sm;
				return;
			}
		}
	}
	
	protected override void TriggerSelected()
	{	 
		if (reticleSprite == null)
			reticleSprite = reticle.GetComponent<RagePixelSprite>();
		reticleSprite.PlayNamedAnimation("shoot");
		
		CursorCollider my = selected.item.GetComponent<CursorCollider>();		
		// Tracks the largest HitType value among the targets struck (none < hit < destroy <
		// bigDestroy), read before each Hit changes the behavior, so one sound plays per shot.
		int worstHit = (int)TargetBehavior.HitType.none;		
		if (TargetManager.Instance.onFire != null)
			TargetManager.Instance.onFire();
		for (int i = 0; i < TargetManager.Instance.targets.Count; i++)
		{		
			Target t = TargetManager.Instance.targets[i];
			if (t.InCover())
				continue;
			
			CursorCollider cc = t.GetComponent<CursorCollider>();
			// Targets with a CursorCollider are hit on collider overlap; others are hit when their
			// position lies inside the cell.
			if (cc != null)
			{
				if (my.Contains(cc))
				{		
					worstHit = Mathf.Max(worstHit, (int)t.CurrentHitType());
					t.Hit();
				}
			}
			else
			{
				if (my.Contains(t.transform.position))
				{
					worstHit = Mathf.Max(worstHit, (int)t.CurrentHitType());
					t.Hit();
				}
			}	
		}
		
		// When nothing was hit, no sound plays unless hitSounds maps HitType.none.
		if (hitSoundDict.ContainsKey((TargetBehavior.HitType)worstHit))
		{
			HitSound hs = hitSoundDict[(TargetBehavior.HitType)worstHit];
			AudioManager.Instance.PlaySound(hs.sound.name, hs.volume);
		}
	}
	
	RagePixelSprite reticleSprite;
	protected override void HighlightSelection(bool playSound)
	{
		// Parents the reticle to the selected cell's sprite at the cell offset and z of -1; with
		// no selection the reticle is hidden.
		if (selected != null)
		{
			foreach (ZapCell zp in cells)
			{
				if (zp.sprite.gameObject == selected.item)
				{
					reticle.transform.parent = zp.sprite.transform;
					reticle.transform.localPosition = new Vector3(zp.offset.x, zp.offset.y, -1);
					reticle.SetActive(true);
				}
			}
		}
		else
			reticle.SetActive(false);
	}
}
