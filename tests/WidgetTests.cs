/*
 * Wires each set widget's public fields by hand on the room Room builds, then advances frames
 * through Host with fixed time steps. It asserts the resulting positions, tints, text, sounds,
 * memory and active state. The covered widgets are doors, clipping, flicker, glyphs and map
 * markers, act titles, the GUI offset, the arc selector and memory-driven conditionals.
 */
using UnityEngine;
using Xunit;

public class WidgetTests : Room {
	static readonly Color red = new Color(1, 0, 0);
	static readonly Color blue = new Color(0, 0, 1);

	static RagePixelSprite Sprite(GameObject parent, string name, float x = 0, float y = 0) {
		return Child(parent, name, x, y).AddComponent<RagePixelSprite>();
	}

	[Fact]
	public void DoorsSlideOpenAndShutOnWholePixels() {
		// Replaces the room's clips so the door's open, close and click sounds can be found.
		AudioManager.Instance.clips = new[] { new AudioClip { name = "OpeningFX3" }, new AudioClip { name = "DoorsClose" }, new AudioClip { name = "DoorsClick" } };
		DoorWidget door = new GameObject("Doors").AddComponent<DoorWidget>();
		door.upper = Sprite(door.gameObject, "upper", 0, 10).gameObject;
		door.lower = Sprite(door.gameObject, "lower", 0, -10).gameObject;
		door.shouldClose = true;
		DoorWidget early = new GameObject("Early").AddComponent<DoorWidget>();
		early.upper = Sprite(early.gameObject, "upper", 0, 10).gameObject;
		early.lower = Sprite(early.gameObject, "lower", 0, -10).gameObject;
		// Opening before the first frame must survive that frame: upper is still at 81 afterwards.
		early.Open(true);
		Host.Frame();
		Assert.Equal(81, early.upper.transform.localPosition.y);

		door.shouldClose = false;
		Host.Frames(2, 0.1f);
		Assert.True(door.Moving);
		// After 0.2 s of opening, each half sits at a whole-pixel height of 52.
		Assert.Equal(52, door.upper.transform.localPosition.y);
		Assert.Equal(-52, door.lower.transform.localPosition.y);
		Host.Frames(4, 0.1f);
		Assert.False(door.Moving);
		// By 0.6 s both halves have stopped at 81 and -81.
		Assert.Equal(81, door.upper.transform.localPosition.y);
		Assert.Equal(-81, door.lower.transform.localPosition.y);

		door.shouldClose = true;
		Host.Frames(6, 0.1f);
		// Six more 0.1 s frames bring upper back to its starting height of 10.
		Assert.Equal(10, door.upper.transform.localPosition.y);
		Assert.Equal(new[] { "OpeningFX3", "DoorsClose", "DoorsClick" }, audio.played.ConvertAll(p => p.clip.name));
		// The opening sound plays at half volume.
		Assert.Equal(0.5f, audio.played[0].volume);

		door.Open(true);
		// With true, Open and Close jump to the end position without waiting for frames.
		Assert.Equal(81, door.upper.transform.localPosition.y);
		door.Close(true);
		Assert.Equal(-10, door.lower.transform.localPosition.y);
		door.Appear();
		Assert.Equal("appear", door.lower.GetComponent<RagePixelSprite>().lastAnimation);
	}

	[Fact]
	public void ClippingFollowsTheWidget() {
		ClippingWidget widget = Child(null, "Clip", 10, 20).AddComponent<ClippingWidget>();
		widget.clipShader = new Shader { name = "clip" };
		// The x and y components are offsets from the widget; z and w are the width and height.
		widget.clipping = new Vector4(1, 2, 30, 40);
		RagePixelSprite sprite = Sprite(Child(widget.gameObject, "group"), "sprite");
		Material original = sprite.GetComponent<Renderer>().material;
		Host.Frame();

		Material material = sprite.GetComponent<Renderer>().material;
		// The sprite gets a new material using the clip shader rather than its old one.
		Assert.NotSame(original, material);
		Assert.Same(widget.clipShader, material.shader);
		Assert.True(sprite.useCustomMaterial);
		// With the widget at (10, 20): x = 1 + 10 = 11, y = 2 + 20 = 22, z = 11 + 30 = 41 and w =
		// 22 + 40 = 62.
		Assert.Equal(new Vector4(11, 22, 41, 62), material.GetVector("_clipping"));
		widget.transform.position = new Vector3(0, 0, 0);
		Host.Frame();
		// At the origin: (1, 2, 1 + 30, 2 + 40).
		Assert.Equal(new Vector4(1, 2, 31, 42), sprite.GetComponent<Renderer>().material.GetVector("_clipping"));
		// The replaced material compares equal to null, as Unity does for destroyed objects.
		Assert.True(material == null);
	}

	[Fact]
	public void FlickerTintsEachSnapshotForItsTime() {
		RagePixelSprite sprite = Sprite(null, "light");
		Flicker flicker = sprite.gameObject.AddComponent<Flicker>();
		flicker.Snapshots = new[] { new Flicker.FlickerSnapshot { color = red, time = 0.2f }, new Flicker.FlickerSnapshot { color = blue, time = 0.1f } };

		Host.Frame(0.15f);
		// At 0.15 s the first snapshot's 0.2 s has not run out.
		Assert.Equal(red, sprite.tint);
		Host.Frame(0.15f);
		// At 0.30 s the clock is past red's 0.2 s, so the tint is blue.
		Assert.Equal(blue, sprite.tint);
		Host.Frame(0.15f);
		// The cycle lasts 0.2 + 0.1 = 0.3 s, so 0.45 s falls back into red.
		Assert.Equal(red, sprite.tint);
	}

	[Fact]
	public void GlyphsAndMarkersShowTheirState() {
		Glyph glyph = new GameObject("glyph").AddComponent<Glyph>();
		glyph.sprite = glyph.gameObject.AddComponent<RagePixelSprite>();
		glyph.activeColor = red;
		glyph.inactiveColor = blue;
		glyph.activeHighlightColor = Color.white;
		glyph.ToggleSelection();
		Assert.True(glyph.isActive);
		Assert.Equal(red, glyph.sprite.tint);
		glyph.HighlightSelection();
		Assert.Equal(Color.white, glyph.sprite.tint);
		// While locked, ToggleSelection leaves the glyph active.
		glyph.lockActive = true;
		glyph.ToggleSelection();
		Assert.True(glyph.isActive);
		glyph.lockActive = false;
		glyph.ToggleSelection();
		Assert.Equal(blue, glyph.sprite.tint);

		CharacterMapMarker marker = new GameObject("marker").AddComponent<CharacterMapMarker>();
		marker.sprite = marker.gameObject.AddComponent<RagePixelSprite>();
		marker.activeAnim = "walk";
		// An empty static animation leaves the active animation playing.
		marker.staticAnim = string.Empty;
		marker.PlayActive();
		marker.PlayStatic();
		Assert.Equal("walk", marker.sprite.lastAnimation);
	}

	[Fact]
	public void ActTitleAndGuiOffset() {
		RagePixelText title = new GameObject("title").AddComponent<RagePixelText>();
		// Each pair is a $chapter value and the title it should produce: empty gives Prologue, 3
		// gives Chapter 3, 7 gives Epilogue and 8 gives MAX.
		foreach (string[] act in new[] { new[] { "", "Prologue" }, new[] { "3", "Chapter 3" }, new[] { "7", "Epilogue" }, new[] { "8", "MAX" } }) {
			Memory.SetString("$chapter", act[0]);
			// A fresh ActWidget is made for each chapter, and it sets the title during the next
			// frame.
			Child(null, "act").AddComponent<ActWidget>().text = title;
			Host.Frame();
			Assert.Equal(act[1], title.Text);
		}

		gui.offset = new Vector2(5, -5);
		GameObject button = Child(null, "button", 10, 10);
		button.AddComponent<AddGUIOffset>();
		Host.Frame();
		// (10, 10) plus the GUI offset (5, -5) gives (15, 5).
		Assert.Equal(new Vector3(15, 5, 0), button.transform.position);
		scene.guiObjects = null;
		GameObject plain = Child(null, "plain", 10, 10);
		plain.AddComponent<AddGUIOffset>();
		Host.Frame();
		// With no GUI objects set on the scene, the position stays as placed.
		Assert.Equal(new Vector3(10, 10, 0), plain.transform.position);
	}

	static ActiveOnConditional Conditional(GameObject root, string name, params SetOnConditional.ConditionalItem[] items) {
		ActiveOnConditional conditional = Child(root, name).AddComponent<ActiveOnConditional>();
		conditional.Conditionals = items;
		return conditional;
	}

	static SetOnConditional.ConditionalItem When(string variable, SetOnConditional.ConditionalItem.Evaluator eval, string value) {
		return new SetOnConditional.ConditionalItem { variable = variable, eval = eval, value = value };
	}

	[Fact]
	public void ArcSelectorStepsTheArcAndReloadsTheMap() {
		ArcWidget arc = Child(scene.rootObject, "arc").AddComponent<ArcWidget>();
		arc.text = arc.gameObject.AddComponent<RagePixelText>();
		arc.tag = arc.gameObject.AddComponent<SetTag>();
		arc.arcSequence = new[] { "Quinn", "Sam" };
		// quinn should be active when $arc is Quinn, and sam whenever it is not.
		GameObject quinn = Conditional(scene.rootObject, "quinn", When("$arc", SetOnConditional.ConditionalItem.Evaluator.EQ, "Quinn")).gameObject;
		GameObject sam = Conditional(scene.rootObject, "sam", When("$arc", SetOnConditional.ConditionalItem.Evaluator.NEQ, "Quinn")).gameObject;
		// Lets the test check that a % key is cleared when the arc steps.
		Memory.SetString("%seen", "yes");
		Host.Frame();
		// With $arc unset, the text shows the first entry of the sequence.
		Assert.Equal("Quinn", arc.text.Text);

		// The look action moves $arc to the next name, sets currentSet to map, deletes %seen and
		// re-evaluates the conditionals.
		arc.tag.Trigger("look");
		Assert.Equal("Sam", Memory.GetString("$arc"));
		Assert.Equal("map", Memory.GetString("currentSet"));
		Assert.False(Memory.HasKey("%seen"));
		Assert.False(quinn.activeSelf);
		Assert.True(sam.activeSelf);
		// After the last entry, the sequence wraps back to the first.
		arc.tag.Trigger("look");
		Assert.Equal("Quinn", Memory.GetString("$arc"));
		Assert.True(quinn.activeSelf);
		Assert.False(sam.activeSelf);
	}

	[Fact]
	public void ConditionalsCompareMemoryValues() {
		Memory.SetString("$n", "5");
		Memory.SetString("$limit", "5");
		// With $n = 5 every item holds: 5 < 6, 5 <= 5, 5 > 4, and 5 >= $limit, which is read from
		// memory as 5.
		ActiveOnConditional all = Conditional(scene.rootObject, "all",
			When("$n", SetOnConditional.ConditionalItem.Evaluator.LT, "6"),
			When("$n", SetOnConditional.ConditionalItem.Evaluator.LTE, "5"),
			When("$n", SetOnConditional.ConditionalItem.Evaluator.GT, "4"),
			When("$n", SetOnConditional.ConditionalItem.Evaluator.GTE, "$limit"));
		ActiveOnConditional one = Conditional(scene.rootObject, "one",
			When("$n", SetOnConditional.ConditionalItem.Evaluator.NEQ, "5"),
			When("$n", SetOnConditional.ConditionalItem.Evaluator.GT, "5"));
		one.gameObject.SetActive(false);

		scene.LoadMap();
		Assert.True(all.gameObject.activeSelf);
		Assert.False(one.gameObject.activeSelf);
		// At 7, LT 6 and LTE 5 fail while GT 4 and GTE 5 hold, yet all goes inactive, so every
		// item must hold for the object to be active.
		Memory.SetString("$n", "7");
		scene.LoadMap();
		Assert.False(all.gameObject.activeSelf);
		Assert.True(one.gameObject.activeSelf);
		Memory.SetString("$n", "5");
		// Only 5 >= 6 fails here, which is enough to deactivate all.
		Memory.SetString("$limit", "6");
		scene.LoadMap();
		Assert.False(all.gameObject.activeSelf);
	}
}
