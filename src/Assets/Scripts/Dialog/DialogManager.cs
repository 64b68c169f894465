/*
 * Loads one passage of a dialogue file, gives its text to the Typewriter and pushes itself as the
 * active menu on the next frame. While it is shown, SELECT or TAP first completes the typing and
 * then dismisses. With Typewriter.textAdvance on, it also dismisses itself ADVANCE_DELAY seconds
 * after typing ends. Dismissing clears the text and pops the menu before the caller's callback
 * runs.
 */
using UnityEngine;
using System;

// shows the passages of the dialogue files under Resources/Dialog as the active menu
[RequireComponent(typeof(Typewriter))]
public class DialogManager : Menu {
	const float ADVANCE_DELAY = 1.0f;

	private static DialogManager instance;
	public Typewriter dialogTypewriter;

	bool showing;
	float shownFor;
	Action onDismissed;

	public static DialogManager getInstance() {
		if (instance == null) {
			instance = FindObjectOfType<DialogManager>();
		}
		if (instance == null) {
			instance = new GameObject("DialogManager").AddComponent<DialogManager>();
		}
		return instance;
	}

	public override void Awake() {
		if (dialogTypewriter == null) {
			dialogTypewriter = GetComponent<Typewriter>();
		}
	}

	public bool Showing {
		get { return showing; }
	}

	public void PrintText(string text, bool rollover, bool immediate) {
		dialogTypewriter.SetText(text, rollover, immediate);
	}

	public bool CheckDialog(string file, string node) {
		TextAsset asset = Resources.Load<TextAsset>("Dialog/" + file);
		return asset != null && Tale.parseTaleFile(asset.text).HasPassage(node);
	}

	public void LoadDialog(string file, string node, Action callback) {
		// A file that Resources cannot find gives null, so .text throws here; CheckDialog asks
		// first without throwing.
		Tale tale = Tale.parseTaleFile(Resources.Load<TextAsset>("Dialog/" + file).text);
		onDismissed = callback;
		showing = true;
		shownFor = 0;
		PrintText(tale.getPassageNamed(node).runLogic(), false, false);
		MenuManager.PushMenuNextFrame(this);
	}

	protected override int InputFlags() {
		return (int)(InputFlag.SELECT | InputFlag.TAP);
	}

	public override void HandleInput(InputEvent inputEvent) {
		if (!showing) {
			return;
		}
		if (dialogTypewriter.typing) {
			dialogTypewriter.ShowAll();
		}
		else {
			Dismiss();
		}
	}

	void Update() {
		if (showing && Typewriter.textAdvance && !dialogTypewriter.typing) {
			shownFor += Time.deltaTime;
			// The delay counts only frames after typing is done, so at 60 frames a second the box
			// closes about 60 frames after the last character.
			if (shownFor >= ADVANCE_DELAY) {
				Dismiss();
			}
		}
	}

	void Dismiss() {
		showing = false;
		// onDismissed is cleared before the callback runs, so a callback that opens another
		// dialogue keeps that dialogue's new callback.
		Action callback = onDismissed;
		onDismissed = null;
		dialogTypewriter.ClearText(true);
		MenuManager.PopMenuIf(this);
		if (callback != null) {
			callback();
		}
	}
}
