/*
 * Drives the taxi chase through key presses and frames on a small grid of lights, and checks where
 * the taxi ends up and which callbacks fire. Each callback adds a word to done, so the asserts
 * read the order of outcomes: trapped, win, escape, and a fail that opens a dialogue before
 * resuming. The tests cover a turn of toggles, an escape with and without allowance, and the
 * tutorial.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// the taxi chase as a scene builds it:  D - A - C  over  S0 - E, the taxi starting at S0
public class ChaseTests : Room {
	readonly Dictionary<string, Stoplight> lights = new Dictionary<string, Stoplight>();
	readonly ChaseWidget chase;

	public ChaseTests() {
		// Each entry is name, x, y and the directions open at the start; S0 at (0, 0), with N and
		// E open, is where the taxi begins.
		foreach (string[] light in new[] { new[] { "S0", "0", "0", "NE" }, new[] { "A", "0", "100", "ESW" }, new[] { "C", "100", "100", "WS" }, new[] { "E", "100", "0", "WN" }, new[] { "D", "-100", "100", "E" } }) {
			Stoplight stoplight = Child(scene.rootObject, light[0], float.Parse(light[1]), float.Parse(light[2])).AddComponent<Stoplight>();
			stoplight.gameObject.AddComponent<RagePixelSprite>();
			stoplight.open = light[3];
			lights[light[0]] = stoplight;
		}
		lights["S0"].north = lights["A"];
		lights["S0"].east = lights["E"];
		lights["A"].south = lights["S0"];
		lights["A"].east = lights["C"];
		lights["A"].west = lights["D"];
		lights["C"].west = lights["A"];
		lights["C"].south = lights["E"];
		lights["E"].west = lights["S0"];
		lights["E"].north = lights["C"];
		lights["D"].east = lights["A"];
		lights["S0"].canReposition = true;

		chase = new GameObject("Chase").AddComponent<ChaseWidget>();
		chase.stoplights = new List<Stoplight>(lights.Values);
		chase.startingLight = lights["S0"];
		chase.Taxi = Child(null, "taxi").AddComponent<PixelMover>();
		chase.TaxiIndicator = Child(null, "taxiIndicator").AddComponent<RagePixelSprite>();
		chase.GoalIndicator = Child(null, "goalIndicator").AddComponent<RagePixelSprite>();
		chase.taxiMoving = Child(null, "taxiMoving");
		chase.indicators = new[] { Child(null, "one").AddComponent<RagePixelSprite>(), Child(null, "two").AddComponent<RagePixelSprite>() };
		chase.controls = new GameObject("Controls").AddComponent<StoplightControls>();
		chase.taxiSpeed = 1000;
		chase.playTutorial = false;
		chase.tutorialDialogueFile = "chase";
		chase.tutorialNode0 = "t0";
		chase.tutorialNode1 = "t1";
		chase.tutorialNode2 = "t2";
		chase.tutorialNode3 = "t3";
		chase.onWin = () => done.Add("win");
		chase.onTrapped = () => done.Add("trapped");
		chase.onEscape = () => done.Add("escape");
		chase.onFail = () => { done.Add("fail"); scene.LoadDialog("chase", "fail", null); };
		chase.onFailResume = () => done.Add("resume");
	}

	Vector3 Taxi {
		get { return chase.Taxi.transform.position; }
	}

	/// <summary>
	/// Points at the light and confirms to open its controls, then presses each direction and
	/// confirms, which is expected to toggle that direction.
	/// </summary>
	void Toggle(string light, params KeyCode[] directions) {
		Host.MoveMouse(lights[light].transform.position);
		Host.Frame();
		Press(KeyCode.Return);
		Host.Frame();
		foreach (KeyCode direction in directions) {
			Press(direction);
			Press(KeyCode.Return);
		}
	}

	/// <summary>
	/// The first Return is expected to show the line in full so it can be compared; the second
	/// closes it.
	/// </summary>
	void Dismiss(string text) {
		Press(KeyCode.Return);
		Assert.Equal(text, typewriter.Text.Trim());
		Press(KeyCode.Return);
	}

	[Fact]
	public void EachTurnTwoTogglesThenTheTaxiDrivesOnUntilTrapped() {
		Host.Frames(60);
		// The taxi is expected to have driven from S0 up to A at (0, 100).
		Assert.Equal(new Vector3(0, 100, 158), Taxi);
		Assert.Equal("S0", chase.Selected.item.name);
		Press(KeyCode.UpArrow);
		Press(KeyCode.Return);
		Host.Frame();
		Press(KeyCode.RightArrow);
		Press(KeyCode.Return);
		Assert.False(lights["A"].IsOpen("E"));
		Assert.False(chase.indicators[1].gameObject.activeSelf);
		Press(KeyCode.Return);
		Assert.True(lights["A"].IsOpen("E"));
		Assert.True(chase.indicators[1].gameObject.activeSelf);
		Press(KeyCode.Return);
		Press(KeyCode.Escape);
		Toggle("D", KeyCode.RightArrow);
		Assert.Equal(0, chase.toggleCount);
		Host.Frames(10);
		Assert.Equal(new Vector3(-100, 100, 158), Taxi);
		Assert.Same(lights["D"], chase.currentLight);

		Toggle("C", KeyCode.LeftArrow, KeyCode.DownArrow);
		Host.Frames(2);
		Assert.Equal(new[] { "trapped" }, done);
		Assert.True(chase.finished);
		Toggle("C", KeyCode.LeftArrow);
		// Once the chase is finished, a toggle on C is expected to change nothing: the last turn
		// closed its W and S, and it stays empty.
		Assert.Equal(string.Empty, lights["C"].open);
	}

	[Fact]
	public void AnEscapeWithinTheAllowanceRepositionsThenClosingTheStartWins() {
		Host.Frames(60);
		Toggle("A", KeyCode.UpArrow, KeyCode.RightArrow);
		// Opening A's N and closing its E lets the taxi leave through N, where A has no neighbour,
		// so Stoplight gives ESCAPE 100 units up, at (0, 200).
		Host.Frames(10);
		Assert.Equal(new[] { "fail" }, done);
		Assert.Equal(new Vector3(0, 200, 158), Taxi);
		Press(KeyCode.Return);
		Press(KeyCode.Return);
		Host.Frames(20);
		Assert.Equal(new[] { "fail", "resume" }, done);
		// After the fail dialogue is closed, the taxi is expected back at S0, the light marked
		// canReposition.
		Assert.Equal(new Vector3(0, 0, 158), Taxi);

		Toggle("S0", KeyCode.UpArrow, KeyCode.RightArrow);
		// Toggling S0's N and E leaves it with no open direction, which here is expected to end in
		// a win.
		Host.Frames(2);
		Assert.Equal(new[] { "fail", "resume", "win" }, done);
		Assert.True(chase.finished);
	}

	[Fact]
	public void AnEscapePastTheAllowanceEndsTheChase() {
		chase.failsAllowed = 0;
		Host.Frames(60);
		Toggle("A", KeyCode.UpArrow, KeyCode.RightArrow);
		// With no fails allowed, the escape is expected to end the chase at once, with no fail
		// dialogue and no frames needed.
		Assert.Equal(new[] { "escape" }, done);
		Assert.True(chase.finished);
	}

	[Fact]
	public void TheTutorialOnlyLetsTheSouthLightBeToggled() {
		chase.playTutorial = true;
		chase.firstDir = "E";
		Host.Frames(60);
		Assert.Equal(new Vector3(100, 0, 158), Taxi);
		Dismiss("Stop that taxi!");
		Host.Frames(30);
		Dismiss("Close the south light.");
		Assert.Same(chase.controls, MenuManager.ActiveMenu());

		Press(KeyCode.UpArrow);
		Press(KeyCode.Return);
		Assert.True(lights["E"].IsOpen("N"));
		Press(KeyCode.DownArrow);
		Press(KeyCode.Return);
		Assert.True(lights["E"].IsOpen("S"));
		Assert.False(chase.indicators[1].gameObject.activeSelf);
		Host.Frame();
		Dismiss("Good.");
		Press(KeyCode.Return);
		Assert.True(lights["E"].IsOpen("S") && chase.indicators[0].gameObject.activeSelf);
		Press(KeyCode.Escape);
		Host.Frames(10);
		// Stoplight tries the given direction, then N, E, S, W; at E, N is open and leads to C at
		// (100, 100), which is reached before the S just opened.
		Assert.Equal(new Vector3(100, 100, 158), Taxi);
		Dismiss("Now catch it.");
		Host.Frames(2);
		Assert.True(chase.takeInput);
	}
}
