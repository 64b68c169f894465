/*
 * Exercises the Memory store: typed reads with defaults, clearing by key prefix, locking and
 * restoring state, and the flushed memory file. It also covers save slots with their display info,
 * baked saves, and configuration that survives cleared progress. The constructor empties memory
 * and saves so each test starts bare, and builds a set named Bar with an active door and an
 * inactive ghost.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class MemoryTests : SceneTest {
	static readonly string saves = Application.persistentDataPath + "/Saves/";

	public MemoryTests() {
		Memory.ClearSaves();
		Memory.DeleteAll();
		SceneManager scene = new GameObject("SceneManager").AddComponent<SceneManager>();
		scene.rootObject = new GameObject("Bar");
		Child(scene.rootObject, "door");
		Child(scene.rootObject, "ghost").SetActive(false);
	}

	[Fact]
	public void ValuesKeepTheirTypesAndLocalsClear() {
		Memory.SetInt("coins", 3);
		Memory.SetBool("met", true);
		Assert.Equal(3, Memory.GetInt("coins", 9));
		Assert.Equal(1.5f, Memory.GetFloat("speed", 1.5f));
		// A read with no default still returns 1.5, so the earlier read with a default is expected
		// to leave that value stored.
		Assert.Equal(1.5f, Memory.GetFloat("speed"));
		Assert.Equal("none", Memory.GetString("$name", "none"));
		Assert.Equal(string.Empty, Memory.GetString("missing"));
		Assert.False(Memory.GetBool("missing"));

		Memory.SetString("%door", "open");
		Memory.SetString("#line", "1");
		// Keys starting with % are expected to go with scene locals, and those starting with #
		// with dialogue locals.
		Memory.ClearSceneLocals();
		Assert.False(Memory.HasKey("%door"));
		Assert.True(Memory.HasKey("#line"));
		Memory.ClearDialogLocals();
		Assert.False(Memory.HasKey("#line"));

		Memory.LockState();
		Memory.SetInt("coins", 10);
		// Restore is expected to bring back the state at LockState, 3, while UnlockState below
		// keeps the change instead.
		Memory.Restore();
		Assert.Equal(3, Memory.GetInt("coins"));
		Memory.LockState();
		Memory.SetInt("coins", 10);
		Memory.UnlockState();
		Assert.Equal(10, Memory.GetInt("coins"));
	}

	[Fact]
	public void FlushedMemoryIsObscuredAndReadsBackTyped() {
		// The value holds ; and :, so the round trip checks that such characters come back intact.
		Memory.SetString("$name", "Quinn; the: fox");
		Memory.SetInt("coins", 3);
		Memory.SetFloat("speed", 0.5f);
		Memory.SetBool("met", true);
		Memory.Flush();

		string file = File.ReadAllText(Application.persistentDataPath + "/Memory.rom");
		Assert.DoesNotContain("coins", file);
		Assert.DoesNotContain("Quinn", file);

		Directory.CreateDirectory(saves);
		// The flushed file is copied into the saves folder and loaded as a slot, so both are
		// expected to share one format.
		File.Copy(Application.persistentDataPath + "/Memory.rom", saves + "copy.rom", true);
		Memory.DeleteAll();
		Memory.Load("copy");
		Assert.Equal("Quinn; the: fox", Memory.GetString("$name"));
		Assert.Equal(3, Memory.GetInt("coins"));
		Assert.Equal(0.5f, Memory.GetFloat("speed"));
		Assert.True(Memory.GetBool("met"));
	}

	[Fact]
	public void SaveSlotsAreWrittenListedLoadedAndDeleted() {
		Memory.SetString("currentSet", "Bar");
		Memory.SetString("$chapter", "2");
		Memory.SetInt("coins", 7);
		// The asserts follow straight after the coroutine starts, so the save is expected to be
		// written within its first step.
		SceneManager.Instance.StartCoroutine(Memory.Save("slot1"));

		Assert.True(Memory.HasSave("slot1"));
		Assert.Equal(new[] { "slot1" }, Memory.SaveFiles());
		Memory.SaveDisplayInfo info = Memory.saveInfo["slot1"];
		Assert.Equal("Bar", info.set);
		Assert.Equal("2", info.chapter);
		// Only the active child of the root set is listed; the inactive ghost is left out.
		Assert.Equal(new[] { "door" }, info.activeObjects);

		Memory.SetInt("coins", 9);
		Memory.Load("slot1");
		Assert.Equal(7, Memory.GetInt("coins"));

		SceneManager.Instance.StartCoroutine(Memory.Save("slot2"));
		Assert.Equal(2, Memory.UpdateSaveLength());
		Memory.Delete("slot2");
		Assert.False(Memory.HasSave("slot2"));
		Assert.Equal(1, Memory.UpdateSaveLength());

		Memory.ClearSaves();
		Assert.Empty(Memory.SaveFiles());
	}

	[Fact]
	public void BakedSavesAreCopiedIntoSaves() {
		Memory.CopyBakedSavesToPersistentPath();

		Assert.Contains("baked", Memory.SaveFiles());
		Memory.Load("baked");
		Assert.Equal("Bar", Memory.GetString("currentSet"));
		// The baked chapter is expected to read back as the int 4.
		Assert.Equal(4, Memory.GetInt("$chapter"));
	}

	[Fact]
	public void ConfigurationOutlivesClearedProgress() {
		AudioManager.Instance.musicVolume = 0.25f;
		AudioManager.Instance.sfxVolume = 0.5f;
		Typewriter.textSpeed = 0.1f;
		Typewriter.textAdvance = true;
		Memory.SetInt("launch_count", 4);
		Memory.SetString("$FULL_GAME_UNLOCK", "true");
		Memory.SetInt("music_theme", 1);
		Memory.SetString("$achPersist_Bar_door_look", "true");
		Memory.SetString("language", "fr");
		Memory.SetString("$chapter", "3");
		SceneManager.Instance.isDemo = true;
		SceneManager.Instance.isBeta = true;

		Memory.SaveConfiguration();
		Memory.ClearProgress();
		AudioManager.Instance.musicVolume = 1;
		AudioManager.Instance.sfxVolume = 1;
		Typewriter.textSpeed = 0.03f;
		Typewriter.textAdvance = false;
		Memory.RestoreConfiguration();

		Assert.Equal(0.25f, AudioManager.Instance.musicVolume);
		Assert.Equal(0.5f, AudioManager.Instance.sfxVolume);
		Assert.Equal(0.1f, Typewriter.textSpeed);
		Assert.True(Typewriter.textAdvance);
		Assert.Equal(4, Memory.GetInt("launch_count"));
		Assert.Equal("true", Memory.GetString("$FULL_GAME_UNLOCK"));
		Assert.Equal(1, Memory.GetInt("music_theme"));
		Assert.Equal("true", Memory.GetString("$achPersist_Bar_door_look"));
		Assert.Equal("fr", Memory.GetString("language"));
		// Progress such as $chapter is expected to be gone, while the listed configuration keys
		// come back.
		Assert.Equal(string.Empty, Memory.GetString("$chapter"));
		Assert.Equal("true", Memory.GetString("$demo"));
		Assert.Equal("false", Memory.GetString("$beta"));
		// Typewriter settings are static, so they are reset here to keep other tests unaffected.
		Typewriter.textSpeed = 0.03f;
		Typewriter.textAdvance = false;
	}
}
