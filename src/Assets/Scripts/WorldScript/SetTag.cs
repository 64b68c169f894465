using UnityEngine;
using System;
using System.Collections.Generic;

// an object of the set that the player can act on
public class SetTag : MonoBehaviour {
	[Serializable]
	public class ManualMenu {
		public SetTag[] up = new SetTag[0];
		public SetTag[] down = new SetTag[0];
		public SetTag[] left = new SetTag[0];
		public SetTag[] right = new SetTag[0];
		public bool noLinkIfBlank;
		public bool linkNavigationIfBlank;
	}

	public string descriptiveName = string.Empty;
	public bool alwaysActive;
	public bool combineHighlights;
	public bool noChildHighlights;
	public ManualMenu manualMenu = new ManualMenu();
	public Action overrideTrigger;

	// action name to what it does, and to the sound it plays
	public Dictionary<string, Action> ActionList = new Dictionary<string, Action>();
	public Dictionary<string, string> ActionClips = new Dictionary<string, string>();

	public void Trigger(string action) {
		Action toRun;
		if (overrideTrigger != null) {
			overrideTrigger();
		}
		else if (ActionList.TryGetValue(action, out toRun)) {
			toRun();
		}
	}

	public bool TriggerClip(string action) {
		string clip;
		if (!ActionClips.TryGetValue(action, out clip)) {
			return false;
		}
		AudioManager.Instance.PlaySound(clip);
		return true;
	}
}
