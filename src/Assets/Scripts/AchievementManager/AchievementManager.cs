/*
 * Collects every Achievement component anywhere under this object, keys each by its condition
 * variable and loads its cached values from Memory. Memory.SetString calls CheckAchievement for
 * keys starting with "$ach". That call refreshes the achievement, unlocks it when its condition
 * holds, and may copy its value into stats.
 */
using System.Collections.Generic;
using UnityEngine;

public class AchievmentManager : Manager {
	private static Dictionary<string, Achievement> achievementDict;
	private static AchievmentManager instance;
	public static AchievmentManager Instance {
		get { return GetInstance<AchievmentManager>(ref instance); }
		private set {}
	}

	List<Achievement> achievements = new List<Achievement>();

	public void Awake() {
		if (instance == null) {
			instance = this;
		}

		Init();
	}

	public void RestoreAchievementValues() {
		foreach (Achievement ach in achievements) {
			ach.RestoreValues();
		}
	}

	protected override void Init() {
		achievementDict = new Dictionary<string, Achievement>();

		// Walks children depth-first, so achievements nested at any depth are found, but one on
		// this object itself is not.
		foreach (Transform node in transform) {
			AddAchievementRecurse(node.gameObject);
		}

		foreach (Achievement ach in achievements) {
			// Example: "$ach_jump" gives the identifier "ACH_JUMP".
			ach.Identifier = ach.condition.variable.ToUpper().Replace("$", string.Empty);
			// Dictionary.Add throws when two achievements share a variable.
			achievementDict.Add(ach.condition.variable, ach);
			ach.SetValues();
		}
	}

	private void AddAchievementRecurse(GameObject obj) {
		Achievement ach = obj.GetComponent<Achievement>();

		if (ach != null) {
			achievements.Add(ach);
		}

		foreach (Transform node in obj.transform) {
			AddAchievementRecurse(node.gameObject);
		}
	}

	void Update() {}
	
	public void CheckAchievement(string achString) {
		// Keys without a registered achievement return here, including most "_achieved" and
		// "_stats" keys written below, so those nested SetString calls stop at this check.
		if (!achievementDict.ContainsKey(achString)) {
			return;
		}

		Achievement ach = achievementDict[achString];
		ach.SetValues();

		// An achievement that is already unlocked is never written again, and tracking-only ones
		// are never unlocked here.
		if (ach.condition.EvaluatesTo() && !ach.trackingOnly && !ach.Unlocked()) {
			UnlockAchievement(ach);
		}

		// Stats take the raw value just read by SetValues, whether or not the condition holds.
		if (ach.updateStats && !ach.trackingOnly) {
			UpdateStat(ach);
		}
	}

	bool UnlockAchievement(Achievement ach) {
		ach.Achieved = "true";
		Memory.SetString(ach.condition.variable + "_achieved", ach.Achieved);
		return true;
	}

	void UpdateStat(Achievement ach) {
		ach.Stats = ach.LastValue;
		Memory.SetString(ach.condition.variable + "_stats", ach.Stats);
	}
}
