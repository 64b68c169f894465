/*
 * Caches three Memory strings for one achievement: the value of its condition variable, that
 * variable plus "_stats", and that variable plus "_achieved". SetValues reads them from Memory and
 * RestoreValues writes them back. Unlocked is true only for the exact text "true".
 */
using UnityEngine;

public class Achievement : MonoBehaviour {

	public SetOnConditional.ConditionalItem condition;
	private string identifier;

	public bool updateStats;
	public bool trackingOnly;
	private string stats;
	private string achieved;

	private string lastValue;

	public string Stats {
		get {
			return stats;
		}
		set {
			stats = value;
		}
	}

	public string Achieved {
		get {
			return achieved;
		}
		set {
			achieved = value;
		}
	}

	public string LastValue {
		get {
			return lastValue;
		}
		set {
			lastValue = value;
		}
	}

	public bool Unlocked() {
		return achieved == "true";
	}

	public void SetValues() {
		// Missing keys read as empty strings, so a fresh achievement has all three caches empty
		// and is not unlocked.
		lastValue = Memory.GetString(condition.variable);
		stats = Memory.GetString(condition.variable + "_stats");
		achieved = Memory.GetString(condition.variable + "_achieved");
	}

	public void RestoreValues() {
		Memory.SetString(condition.variable, lastValue);
		Memory.SetString(condition.variable + "_stats", stats);
		Memory.SetString(condition.variable + "_achieved", achieved);
	}

	public string Identifier {
		get {
			return identifier;
		}
		set {
			identifier = value;
		}
	}
}
