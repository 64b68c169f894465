/*
 * Drives the shooting gallery: a ZapGrid prefab of four linked cells (center, left, right and up),
 * targets placed on those cells, and the TargetManager events, each logged into done. Targets are
 * expected to pick their animation by hitpoints, since Anims gives each name the hp of its index.
 * The tests check the cell graph, aiming and firing, and hit and death behaviors. They also check
 * moving to a free cell and shooting back, pausing a move on a hit, cover, and the health display.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// the shooting gallery as a set's script starts it: the Menus/ZapGrid prefab, targets in the room, the events
public class RageTests : Room {
	readonly Dictionary<string, GameObject> cells = new Dictionary<string, GameObject>();

	public RageTests() {
		AudioManager.Instance.clips = new[] { new AudioClip { name = "ping" }, new AudioClip { name = "boom" }, new AudioClip { name = "ouch" } };
		GameObject grid = new GameObject("ZapGrid");
		Host.RegisterPrefab("Menus/ZapGrid", grid);
		ZapWidget zap = grid.AddComponent<ZapWidget>();
		List<ZapWidget.ZapCell> zapCells = new List<ZapWidget.ZapCell>();
		foreach (string[] cell in new[] { new[] { "center", "100", "100" }, new[] { "left", "60", "100" }, new[] { "right", "140", "100" }, new[] { "up", "100", "140" } }) {
			GameObject go = Tag(cell[0], float.Parse(cell[1]), float.Parse(cell[2])).gameObject;
			go.transform.parent = grid.transform;
			cells[cell[0]] = go;
			zapCells.Add(new ZapWidget.ZapCell { sprite = go });
		}
		// center links left, right and up; left and up link only back to center, so up has no up
		// link.
		Link("center", "left", "right", "up");
		cells["left"].GetComponent<SetTag>().manualMenu.right = new[] { cells["center"].GetComponent<SetTag>() };
		cells["up"].GetComponent<SetTag>().manualMenu.down = new[] { cells["center"].GetComponent<SetTag>() };
		zap.cells = zapCells.ToArray();
		zap.reticle = Child(grid, "reticle").AddComponent<RagePixelSprite>().gameObject;
		zap.UI = Child(grid, "UI");
		zap.health = Child(zap.UI, "health").AddComponent<RagePixelSprite>();
		zap.health.gameObject.SetActive(false);
		// Hits of type hit play ping, and destroying hits play boom; ouch is for the player being
		// hit.
		zap.hitSounds = new List<ZapWidget.HitSound> {
			new ZapWidget.HitSound { hitType = TargetBehavior.HitType.hit, sound = AudioManager.Instance.clips[0] },
			new ZapWidget.HitSound { hitType = TargetBehavior.HitType.destroy, sound = AudioManager.Instance.clips[1] }
		};
		zap.playerHit = AudioManager.Instance.clips[2];
	}

	void Link(string cell, string left, string right, string up) {
		SetTag.ManualMenu links = cells[cell].GetComponent<SetTag>().manualMenu;
		links.left = new[] { cells[left].GetComponent<SetTag>() };
		links.right = new[] { cells[right].GetComponent<SetTag>() };
		links.up = new[] { cells[up].GetComponent<SetTag>() };
	}

	static TargetBehavior.TargetAnimation Anims(params string[] names) {
		TargetBehavior.TargetAnimation anims = new TargetBehavior.TargetAnimation { anims = new List<TargetBehavior.TargetAnimation.AnimHP>() };
		for (int i = 0; i < names.Length; i++) {
			// The hp of each name is its index: Anims("idle0", "idle1", "idle2") maps hp 0, 1 and
			// 2 to those names in order.
			anims.anims.Add(new TargetBehavior.TargetAnimation.AnimHP { animation = names[i], hp = i });
		}
		return anims;
	}

	Target AddTarget(string name, string cell, int hitpoints) {
		// The target starts on the cell's x and y, with z left at 0, as the position asserts show.
		GameObject go = Child(scene.rootObject, name, cells[cell].transform.position.x, cells[cell].transform.position.y);
		Target target = go.AddComponent<Target>();
		target.sprite = go.AddComponent<RagePixelSprite>();
		target.hitpoints = hitpoints;
		TargetStatic idle = go.AddComponent<TargetStatic>();
		idle.idle = Anims("idle0", "idle1", "idle2");
		idle.hitType = TargetBehavior.HitType.hit;
		target.startingBehavior = idle;
		return target;
	}

	ZapWidget Play() {
		ZapWidget zap = ((GameObject)Object.Instantiate(Resources.Load("Menus/ZapGrid"))).GetComponent<ZapWidget>();
		zap.transform.parent = scene.rootObject.transform;
		zap.Setup(true);
		TargetManager.Instance.active = true;
		TargetManager.Instance.onFire = () => done.Add("fire");
		TargetManager.Instance.onTargetHit = () => done.Add("targetHit");
		TargetManager.Instance.onKill = () => done.Add("kill");
		TargetManager.Instance.onClear = () => done.Add("clear");
		TargetManager.Instance.onHit = () => done.Add("playerHit");
		Host.Frame();
		return zap;
	}

	[Fact]
	public void TheGridIsBuiltFromTheCellsAndTargetsTakeTheNearest() {
		gui.offset = new Vector2(0, 5);
		Target target = AddTarget("duck", "up", 1);

		TargetManager.MovementCell cell = TargetManager.Instance.CurrentCell(target);
		// The cell graph is built from the prefab's cells without Play, so no ZapWidget is
		// expected in the scene.
		Assert.Equal(new Vector2(100, 140), cell.position);
		Assert.Equal(new Vector2(100, 100), cell.down.position);
		Assert.Equal(new Vector2(60, 100), cell.down.left.position);
		Assert.Null(cell.up);
		Assert.Empty(Object.FindObjectsOfType<ZapWidget>());
	}

	[Fact]
	public void TheReticleMovesAndFiresAtItsCell() {
		Target duck = AddTarget("duck", "up", 2);
		Target goose = AddTarget("goose", "center", 2);
		ZapWidget zap = Play();
		Assert.Equal("center", zap.Selected.item.name);
		// duck has 2 hitpoints, so idle2 is the animation at hp 2.
		Assert.Equal("idle2", duck.sprite.lastAnimation);

		Press(KeyCode.RightArrow);
		Assert.Equal("right", zap.Selected.item.name);
		Assert.Same(zap.Selected.item.transform, zap.reticle.transform.parent);
		Host.MoveMouse(new Vector2(100, 145));
		Host.Frame();
		// Moving the mouse over the up cell selects it, even after keyboard moves.
		Assert.Equal("up", zap.Selected.item.name);
		Press(KeyCode.Return);

		Assert.Equal("shoot", zap.reticle.GetComponent<RagePixelSprite>().lastAnimation);
		Assert.Equal(1, duck.hitpoints);
		Assert.Equal(2, goose.hitpoints);
		Assert.Equal("ping", audio.played[audio.played.Count - 1].clip.name);
		// Only the target on the fired cell loses a hitpoint: duck goes from 2 to 1, goose at
		// center keeps 2, and a hit of type hit plays ping.
		Assert.Equal(new[] { "fire", "targetHit" }, done);
	}

	[Fact]
	public void HitTargetsFlinchThenDieAndTheRoundClears() {
		Target duck = AddTarget("duck", "center", 2);
		TargetHit hit = duck.gameObject.AddComponent<TargetHit>();
		hit.hit = Anims("flinch0", "flinch1");
		hit.returnToLast = true;
		TargetDeath death = duck.gameObject.AddComponent<TargetDeath>();
		death.death = Anims("fall");
		death.removeFromScene = true;
		death.hitType = TargetBehavior.HitType.destroy;
		duck.startingBehavior.hitBehavior = hit;
		duck.startingBehavior.deathBehavior = death;
		hit.deathBehavior = death;
		ZapWidget zap = Play();

		Press(KeyCode.Return);
		// The shot takes duck from 2 to 1, and flinch1 is the hit animation at hp 1.
		Assert.Equal("flinch1", duck.sprite.lastAnimation);
		Host.Frames(40);
		// returnToLast brings back the static behavior, now showing idle1 for hp 1.
		Assert.Equal("idle1", duck.sprite.lastAnimation);
		duck.startingBehavior.invulnerable = true;
		Press(KeyCode.Return);
		Assert.Equal(1, duck.hitpoints);
		Host.Frames(10);
		// An invulnerable target keeps its hitpoints but is still expected to flinch, and the
		// event list below counts this shot's targetHit too.
		Assert.Equal("flinch1", duck.sprite.lastAnimation);
		Host.Frames(30);
		duck.startingBehavior.invulnerable = false;
		Press(KeyCode.Return);
		// With hp 1, the third shot takes it to 0, and the death behavior plays fall.
		Assert.Equal("fall", duck.sprite.lastAnimation);
		Host.Frames(40);
		Assert.False(duck.gameObject.activeSelf);
		Assert.Empty(TargetManager.Instance.targets);
		Host.Frame();
		// kill and clear come a frame after the target is gone; the widget is destroyed and no
		// menu is left active.
		Assert.Equal(new[] { "fire", "targetHit", "fire", "targetHit", "fire", "targetHit", "kill", "clear" }, done);
		Assert.True(zap == null);
		Assert.Null(MenuManager.ActiveMenu());
	}

	TargetShoot Shooter(Target target, float time) {
		TargetShoot shoot = target.gameObject.AddComponent<TargetShoot>();
		shoot.fire = Anims("aim");
		// The same time goes to both bounds, and rest is the one behavior it may switch to.
		shoot.minTimeForBehavior = shoot.maxTimeForBehavior = time;
		TargetStatic rest = target.gameObject.AddComponent<TargetStatic>();
		rest.idle = Anims("rest");
		shoot.behaviors = new List<TargetBehavior.BehaviorSwitch> { new TargetBehavior.BehaviorSwitch { behavior = rest } };
		return shoot;
	}

	// the duck moves sideways, to the left as the goose holds the right cell, then goes on to next
	TargetMove Mover(Target duck, float speed, TargetBehavior next) {
		AddTarget("goose", "right", 1);
		TargetMove move = duck.gameObject.AddComponent<TargetMove>();
		move.vertical = false;
		move.speed = speed;
		move.behaviors = new List<TargetBehavior.BehaviorSwitch> { new TargetBehavior.BehaviorSwitch { behavior = next } };
		return move;
	}

	[Fact]
	public void TargetsMoveToAFreeCellThenShoot() {
		Target duck = AddTarget("duck", "center", 1);
		TargetShoot shoot = Shooter(duck, 0.2f);
		TargetMove move = Mover(duck, 2, shoot);
		// resting ends, but its only way on is after a hit
		TargetBehavior rest = shoot.behaviors[0].behavior;
		rest.minTimeForBehavior = rest.maxTimeForBehavior = 0.1f;
		rest.behaviors = new List<TargetBehavior.BehaviorSwitch> { new TargetBehavior.BehaviorSwitch { onlyAfterHit = true, behavior = move } };
		duck.startingBehavior.behaviors = new List<TargetBehavior.BehaviorSwitch> { new TargetBehavior.BehaviorSwitch { behavior = move } };
		duck.startingBehavior.maxTimeForBehavior = duck.startingBehavior.minTimeForBehavior = 0.1f;
		ZapWidget zap = Play();

		SceneManager.Instance.Paused = true;
		Host.Frames(20);
		// While the scene is paused, the duck is expected not to move.
		Assert.Equal(new Vector3(100, 100, 0), duck.transform.position);
		SceneManager.Instance.Paused = false;
		Host.Frames(40);
		Assert.Equal(new Vector3(60, 100, 0), duck.transform.position);
		// The duck is expected to end on the left cell, and CurrentCell to follow it there.
		Assert.Equal(new Vector2(60, 100), TargetManager.Instance.CurrentCell(duck).position);
		Assert.Empty(done);
		Host.Frames(40);
		Assert.Equal(new[] { "playerHit" }, done);
		Assert.Equal("ouch", audio.played[audio.played.Count - 1].clip.name);
		// cells[3] is the up cell, by the order in which the constructor builds them.
		Assert.Equal("hit", zap.cells[3].sprite.GetComponent<RagePixelSprite>().lastAnimation);
		Assert.Equal("rest", duck.sprite.lastAnimation);
		Host.Frames(20);
		// rest may switch only after a hit, so the duck stays on the left cell.
		Assert.Equal(new Vector3(60, 100, 0), duck.transform.position);
		Press(KeyCode.LeftArrow);
		Press(KeyCode.Return);
		Host.Frames(40);
		// Shooting it from the left cell is expected to meet onlyAfterHit, so rest switches to
		// move and the duck returns to center.
		Assert.Equal(new Vector3(100, 100, 0), duck.transform.position);
	}

	[Fact]
	public void AHitPausesTheMoveUntilTheTargetRecovers() {
		Target duck = AddTarget("duck", "center", 2);
		TargetMove move = Mover(duck, 1, duck.startingBehavior);
		move.resumeOnHit = true;
		move.hitBehavior = duck.gameObject.AddComponent<TargetHit>();
		((TargetHit)move.hitBehavior).hit = Anims("flinch");
		move.hitBehavior.returnToLast = true;
		duck.startingBehavior = move;
		Play();

		Host.Frames(15);
		Press(KeyCode.Return);
		float x = duck.transform.position.x;
		// After 15 frames, the duck is expected to be between center at 100 and left at 60 when
		// shot.
		Assert.True(x < 100 && x > 60);
		Host.Frames(20);
		// With resumeOnHit, the move holds its place while the flinch plays.
		Assert.Equal(x, duck.transform.position.x);
		Host.Frames(15);
		float resumedX = duck.transform.position.x;
		// It then goes on left from where it stopped, not yet past 80.
		Assert.True(resumedX < x && resumedX > 80);

		// not resumed: the move starts afresh from its cell once the hit is over, and ends
		move.resumeOnHit = false;
		Press(KeyCode.Return);
		Host.Frames(100);
		Assert.Equal(resumedX + 40, duck.transform.position.x);
		// Two shots took hp from 2 to 0, so the static behavior it switches to shows idle0.
		Assert.Equal("idle0", duck.sprite.lastAnimation);
	}

	[Fact]
	public void TargetsInCoverAreNeitherHitNorFire() {
		Target duck = AddTarget("duck", "center", 1);
		duck.gameObject.AddComponent<CursorCollider>().Colliders.Add(duck.gameObject.AddComponent<BoxCollider2D>());
		duck.cover.Add(Child(null, "crate", 100, 100).AddComponent<BoxCollider2D>());
		duck.startingBehavior = Shooter(duck, 0.1f);
		Play();

		Host.Frames(60);
		Press(KeyCode.Return);
		Assert.Equal(new[] { "fire" }, done);
		// With the crate's collider on the duck's cell, the shot is expected to register as fire
		// only: no targetHit, hp stays 1, and no playerHit even though the duck is a shooter.
		Assert.Equal(1, duck.hitpoints);
	}

	[Fact]
	public void HealthShowsTheVariablesAnimation() {
		Target duck = AddTarget("duck", "center", 1);
		ZapWidget zap = Play();
		Memory.SetString("$health", "three");
		zap.healthVariable = "$health";
		Host.Frame();
		Assert.True(zap.health.gameObject.activeSelf);
		// The health sprite is shown and plays the animation named by the variable's value.
		Assert.Equal("three", zap.health.lastAnimation);
		TargetManager.Instance.Clear(true);
		Host.Frame();
		Assert.True(zap == null && duck == null);
		Assert.Null(MenuManager.ActiveMenu());
		// Clear(true) is expected to destroy the widget and targets, leave no active menu and
		// switch the manager off.
		Assert.False(TargetManager.Instance.active);
	}
}
