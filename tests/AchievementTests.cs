/*
 * Checks achievements that watch a memory variable with a greater-or-equal condition. The test
 * expects an achievement to unlock only once the value reaches its target, and a _stats copy to be
 * kept for counted ones. It expects nothing to be recorded for tracking-only ones, and unlocked
 * values to be written back after memory is wiped.
 */
using UnityEngine;
using Xunit;

public class AchievementTests : SceneTest {
	static Achievement Add(GameObject manager, string variable, string value, bool trackingOnly) {
		Achievement ach = Child(manager, variable).AddComponent<Achievement>();
		ach.condition = new SetOnConditional.ConditionalItem { variable = variable, eval = SetOnConditional.ConditionalItem.Evaluator.GTE, value = value };
		ach.updateStats = true;
		ach.trackingOnly = trackingOnly;
		return ach;
	}

	[Fact]
	public void HoldingConditionsUnlockOnceAndStatsAreKept() {
		GameObject manager = new GameObject("Achievements");
		Achievement doors = Add(Child(manager, "Group"), "$ach_doors", "3", false);
		Achievement steps = Add(manager, "$ach_steps", "1", true);
		manager.AddComponent<AchievmentManager>();

		Memory.SetString("$ach_doors", "2");
		Assert.False(doors.Unlocked());
		Assert.Equal("2", Memory.GetString("$ach_doors_stats"));
		Memory.SetString("$ach_doors", "3");
		Assert.True(doors.Unlocked());
		Assert.Equal("true", Memory.GetString("$ach_doors_achieved"));
		Assert.Equal("3", Memory.GetString("$ach_doors_stats"));
		// 5 passes the >= 1 condition, yet a tracking-only achievement is expected to neither
		// unlock nor keep stats.
		Memory.SetString("$ach_steps", "5");
		Assert.False(steps.Unlocked());
		Assert.Equal(string.Empty, Memory.GetString("$ach_steps_stats"));

		Memory.DeleteAll();
		AchievmentManager.Instance.RestoreAchievementValues();
		Assert.Equal("3", Memory.GetString("$ach_doors"));
		Assert.Equal("true", Memory.GetString("$ach_doors_achieved"));
	}
}
