/*
 * Drives the set menu and its helpers through keys, mouse moves and frames in a Room, where each
 * action made by Tag is expected to log name:action into done. The tests cover typed dialogue,
 * moving the selection by position, manual links and navigation arrows, and a text menu on an
 * item. They also cover the interaction and inventory menus, cursor hit rects, and quiet failure
 * on unknown names.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class MenuTests : Room {
	[Fact]
	public void DialogueIsTypedOutThenDismissed() {
		SetTag door = Tag("door", 100, 100, "look");
		door.ActionList["look"] = () => scene.LoadDialog("room", "door", () => done.Add("dismissed"));
		Memory.SetString("$knocks", "0");
		Assert.True(menu.BuildSetMenu("look"));
		Host.Frame();
		Press(KeyCode.RightArrow);
		Typewriter.textSpeed = 0.1f;
		typewriter.onFinishCallback = () => done.Add("finished");

		Press(KeyCode.Return);
		// At textSpeed 0.1, 0.35 s matches the first three characters, You, being shown.
		Host.Frame(0.35f);
		Assert.True(DialogManager.getInstance().Showing);
		Assert.Equal("You", typewriter.Text);
		Press(KeyCode.Return);
		// A Return during typing is expected to show the whole line at once.
		Assert.Equal("You knock 1 time.", typewriter.Text);
		Assert.Empty(done);
		Press(KeyCode.Return);
		Assert.False(DialogManager.getInstance().Showing);
		Assert.Equal(string.Empty, typewriter.Text);
		// Closing runs the typewriter's finish callback before the dialogue's own callback, and
		// hands input back to the set menu.
		Assert.Equal(new[] { "finished", "dismissed" }, done);
		Assert.Same(menu, MenuManager.ActiveMenu());

		Typewriter.textAdvance = true;
		scene.LoadDialog("room", "lamp", null);
		// With textAdvance on, the line is expected to finish and then close with no key pressed.
		Host.Frames(20, 0.1f);
		Assert.Equal("The lamp flickers.", typewriter.Text);
		Host.Frames(20, 0.1f);
		Assert.False(DialogManager.getInstance().Showing);

		DialogManager.getInstance().PrintText("<color=128,128,128>Old door</color>", true, true);
		Assert.Equal("Old door", typewriter.Text);
		Assert.True(typewriter.CanDisplayRollover());
		Typewriter.textAdvance = false;
		Typewriter.textSpeed = 0.03f;
	}

	[Fact]
	public void SetMenuMovesSelectionAndTriggersTheAction() {
		SetTag door = Tag("door", 100, 100, "look");
		SetTag lamp = Tag("lamp", 200, 100, "look");
		SetTag shelf = Tag("shelf", 110, 200, "look");
		Tag("window", 150, 100, "open");
		Tag("yard", 600, 100, "look");
		SetTag arrow = Tag("arrowUp", 390, 100);
		arrow.overrideTrigger = () => done.Add("scroll");
		gui.navigation.up = arrow;
		gui.navigation.left = Tag("arrowLeft", 10, 100, "scroll");
		gui.navigation.left.gameObject.SetActive(false);
		door.manualMenu.left = new[] { shelf };
		lamp.manualMenu.up = new SetTag[] { null };
		lamp.manualMenu.noLinkIfBlank = true;
		lamp.manualMenu.linkNavigationIfBlank = true;
		menu.activeRegion = Child(null, "region").AddComponent<BoxCollider2D>();
		menu.activeRegion.size = new Vector2(400, 300);
		menu.activeRegion.offset = new Vector2(200, 150);

		// window offers only open, so it is left out of this look menu; yard, at x 600, lies
		// outside the active region, which spans 0 to 400 by 0 to 300 around its origin object.
		Assert.True(menu.BuildSetMenu("look"));
		Host.Frame();
		Press(KeyCode.RightArrow);
		Assert.Equal("door", menu.Selected.item.name);
		Press(KeyCode.RightArrow);
		Assert.Equal("lamp", menu.Selected.item.name);
		Assert.Same(lamp.GetComponent<RagePixelSprite>(), menu.gameObject.GetComponentsInChildren<SpriteHighlight>()[0].sprite);
		Assert.Equal("toggle", audio.played[audio.played.Count - 1].clip.name);
		Press(KeyCode.UpArrow);
		// lamp's up link is a single null; with noLinkIfBlank and linkNavigationIfBlank set, Up is
		// expected to go to the navigation arrow instead.
		Assert.Equal("arrowUp", menu.Selected.item.name);
		Press(KeyCode.Q);
		Assert.Equal("lamp", menu.Selected.item.name);
		Press(KeyCode.Q);
		Assert.Equal("shelf", menu.Selected.item.name);
		Press(KeyCode.E);
		Press(KeyCode.LeftArrow);
		Assert.Equal("door", menu.Selected.item.name);
		Press(KeyCode.LeftArrow);
		// door's manual left link overrides position and leads to shelf, above it.
		Assert.Equal("shelf", menu.Selected.item.name);
		Press(KeyCode.Return);
		Assert.Equal(new[] { "shelf:look" }, done);

		Host.MoveMouse(new Vector2(205, 95));
		Host.Frame();
		Assert.Equal("lamp", menu.Selected.item.name);
		Host.Click();
		Host.Frame();
		Assert.Equal(new[] { "shelf:look", "lamp:look" }, done);
		Host.MoveMouse(new Vector2(600, 100));
		Host.Frame();
		// Hovering yard, outside the active region, is expected to clear the selection.
		Assert.Null(menu.Selected);
		Press(KeyCode.Z);
		Assert.Equal(2, done.Count);
		gui.navigation.left.gameObject.SetActive(true);
		Press(KeyCode.Z);
		// Z is expected to reach the left navigation arrow only while its object is active.
		Assert.Equal("arrowLeft:scroll", done[2]);
	}

	[Fact]
	public void DownFromATextMenuItemReturnsToTheSetMenu() {
		SetTag note = Tag("note", 100, 100, "look");
		TextMenu text = note.gameObject.AddComponent<TextMenu>();
		note.manualMenu.down = new[] { Tag("shelf", 150, 0, "look") };
		menu.BuildSetMenu("look");
		Host.Frame();
		Press(KeyCode.RightArrow);
		Host.Frame();
		Assert.Same(text, MenuManager.ActiveMenu());

		Press(KeyCode.DownArrow);
		Host.Frame();
		// TextMenu only checks links, so Down follows note's manual down link to shelf, and the
		// set menu takes input again.
		Assert.Equal("shelf", menu.Selected.item.name);
		Assert.Same(menu, MenuManager.ActiveMenu());
	}

	[Fact]
	public void InteractionMenuTriggersTheChosenActionOnce() {
		GameObject prefab = new GameObject("InteractionMenu");
		Host.RegisterPrefab("Menus/InteractionMenu", prefab);
		prefab.AddComponent<InteractionMenu>();
		SetTag door = Tag("door", 100, 100, "look", "use");
		door.descriptiveName = "Old door";
		Tag("arrow", 300, 100, "scroll");
		Tag("window", 400, 100, "open");
		menu.useInteractionMenu = true;
		menu.rollover = true;
		menu.interactions = new[] { "look", "use", "talk", "item" };

		Assert.True(menu.BuildSetMenu("look"));
		Host.Frame();
		Press(KeyCode.RightArrow);
		Assert.Equal("Old door", typewriter.Text);
		for (int i = 0; i < 2; i++) {
			Press(KeyCode.Return);
			Host.Frame();
			Assert.Same(menu.interactionMenu, MenuManager.ActiveMenu());
			// talk is left out because door has no such action, while item is expected to stay.
			Assert.Equal(new[] { "look", "use", "item" }, menu.interactionMenu.choices);
			Press(KeyCode.RightArrow);
			Press(KeyCode.Return);
		}
		Assert.Equal(new[] { "door:use", "door:use" }, done);
		Assert.Equal("true", Memory.GetString("$achPersist_Bar_Old door_use"));
		// After two uses, the persistent flag is set and the count is expected to be 1, not 2.
		Assert.Equal("1", Memory.GetString("$ach_use_count"));
		Assert.Same(menu, MenuManager.ActiveMenu());

		Press(KeyCode.Return);
		Host.Frame();
		Press(KeyCode.Escape);
		Assert.Same(menu, MenuManager.ActiveMenu());
		Press(KeyCode.RightArrow);
		Press(KeyCode.Return);
		// arrow offers scroll, which is not among the interactions, and is expected to trigger
		// straight away with no interaction menu.
		Assert.Equal("arrow:scroll", done[2]);

		menu.interactions = new[] { "look", "use", "talk" };
		Press(KeyCode.RightArrow);
		Press(KeyCode.Return);
		Host.Frame();
		// window offers only open, so with item gone from the interactions, no choice is left.
		Assert.Empty(menu.interactionMenu.choices);
		Press(KeyCode.RightArrow);
		Press(KeyCode.Return);
		Press(KeyCode.Escape);
		Assert.Same(menu, MenuManager.ActiveMenu());
		Assert.Equal(3, done.Count);
	}

	[Fact]
	public void InventoryItemsAreUsedOnTheObject() {
		GameObject prefab = new GameObject("InteractionMenu");
		Host.RegisterPrefab("Menus/InteractionMenu", prefab);
		prefab.AddComponent<InteractionMenu>();
		scene.inventoryMenu = new GameObject("Inventory").AddComponent<InventoryMenu>();
		Tag("door", 100, 100, "look", "key");
		menu.useInteractionMenu = true;
		menu.interactions = new[] { "look", "item" };
		Memory.SetString("$inventory", ",key,coin");
		menu.BuildSetMenu("look");
		Host.Frame();
		Press(KeyCode.RightArrow);

		foreach (KeyCode[] keys in new[] { new[] { KeyCode.Return }, new[] { KeyCode.RightArrow, KeyCode.Return } }) {
			Press(KeyCode.Return);
			Host.Frame();
			Press(KeyCode.RightArrow);
			Press(KeyCode.Return);
			Host.Frame();
			Assert.True(scene.inventoryMenu.isVisible);
			// The leading comma in $inventory yields no empty item; the list is key, then coin.
			Assert.Equal(new[] { "key", "coin" }, scene.inventoryMenu.items);
			foreach (KeyCode key in keys) {
				Press(key);
			}
			Assert.False(scene.inventoryMenu.isVisible);
		}
		// The first pass picks key, an action of door; the second moves to coin, which door lacks.
		Assert.Equal(new[] { "door:key" }, done);
		Assert.Equal("1", Memory.GetString("$ach_item_count"));
		Host.Frame();
		Press(KeyCode.Return);
		// Using coin is expected to bring up a refusal line once a frame has passed.
		Assert.Equal("That does not work.", typewriter.Text.Trim());
		Press(KeyCode.Return);

		Press(KeyCode.Return);
		Host.Frame();
		Press(KeyCode.RightArrow);
		Press(KeyCode.Return);
		Host.Frame();
		Press(KeyCode.Escape);
		Assert.False(scene.inventoryMenu.isVisible);
		Assert.Same(menu, MenuManager.ActiveMenu());
	}

	[Fact]
	public void CursorColliderReportsTheMouseOverItsRects() {
		CursorCollider cursor = Tag("door", 100, 100).GetComponent<CursorCollider>();
		cursor.Colliders[0].offset = new Vector2(10, 0);
		cursor.Colliders[0].size = new Vector2(20, 20);
		cursor.OnMouseEnter = go => done.Add("enter");
		cursor.OnMouseExit = go => done.Add("exit");
		cursor.OnMouseClick = go => done.Add("click");

		Host.MoveMouse(new Vector2(105, 100));
		Host.Frame();
		Host.Click();
		Host.Frame();
		Host.MoveMouse(new Vector2(95, 100));
		Host.Frame();
		// The rect is offset 10 to the right and is 20 wide, so it spans x 100 to 120: 105 enters
		// and 95 exits.
		Assert.Equal(new[] { "enter", "click", "exit" }, done);

		InputManager.SetInputBlocked(true);
		Host.MoveMouse(new Vector2(110, 100));
		Host.Frame();
		InputManager.SetInputBlocked(false);
		Assert.Equal(3, done.Count);

		cursor.activeRegion = Child(null, "region", 100, 100).AddComponent<BoxCollider2D>();
		cursor.activeRegion.size = new Vector2(10, 10);
		Host.MoveMouse(new Vector2(111, 100));
		Host.Frame();
		// The active region at (100, 100), 10 wide, ends at x 105, so 111, inside the rect, still
		// raises nothing.
		Assert.Equal(3, done.Count);

		Assert.True(cursor.Contains(new Vector3(119, 109, 0)));
		Assert.False(cursor.Contains(new Vector3(99, 100, 0)));
		Assert.True(cursor.Contains(cursor.activeRegion));
		CursorCollider other = Tag("lamp", 145, 100).GetComponent<CursorCollider>();
		Assert.False(cursor.Contains(other));
		other.transform.position = new Vector3(130, 100, 0);
		// Contains on another collider is expected to test overlap, which becomes true once lamp
		// moves from x 145 to 130.
		Assert.True(cursor.Contains(other));
	}

	[Fact]
	public void NothingToOfferAndUnknownNamesFailQuietly() {
		Tag("door", 100, 100, "look");
		Assert.False(menu.BuildSetMenu("taste"));
		Assert.False(menu.CanPush());

		StringWriter log = new StringWriter();
		TextWriter error = System.Console.Error;
		System.Console.SetError(log);
		AudioManager.Instance.PlaySound("nope");
		System.Console.SetError(error);
		Assert.Contains("nope", log.ToString());
		// An unknown clip name is expected to be reported on the error stream and to play nothing.
		Assert.Empty(audio.played);

		Assert.True(DialogManager.getInstance().CheckDialog("default", "inventory"));
		Assert.False(DialogManager.getInstance().CheckDialog("default", "nope"));
		Assert.False(DialogManager.getInstance().CheckDialog("nope", "inventory"));
	}
}
