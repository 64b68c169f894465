/*
 * Reveals dialogue over time: SetText strips the <...> tags and starts again, Update derives the
 * shown count from the time since then, and Text is the shown prefix. ShowAll and ClearText end
 * typing at once, and ignoreNextSet makes the next SetText do nothing.
 */
using UnityEngine;
using System;
using System.Text.RegularExpressions;

// types the dialogue out, one character each textSpeed seconds; markup tags are not shown
public class Typewriter : MonoBehaviour {
	public static float textSpeed = 0.03f;
	public static bool textAdvance = false;

	public bool typing;
	public bool isRollover;
	public bool ignoreNextSet;
	public Action onFinishCallback;

	string fullText = string.Empty;
	int shown;
	float timer;

	public string Text {
		get { return fullText.Substring(0, shown); }
	}

	public void SetText(string text, bool rollover, bool immediate) {
		if (ignoreNextSet) {
			ignoreNextSet = false;
			return;
		}
		fullText = Regex.Replace(text, "<[^>]*>", string.Empty);
		isRollover = rollover;
		timer = 0;
		shown = immediate ? fullText.Length : 0;
		typing = shown < fullText.Length;
	}

	public void ShowAll() {
		shown = fullText.Length;
		typing = false;
	}

	void Update() {
		if (typing) {
			timer += Time.deltaTime;
			// With textSpeed 0.03, after 0.1 s timer/textSpeed is 3.33, so three characters show.
			shown = Math.Min(fullText.Length, (int)(timer / textSpeed));
			typing = shown < fullText.Length;
		}
	}

	// true when no dialogue is on screen
	public bool CanDisplayRollover() {
		return isRollover || (!typing && fullText.Length == 0);
	}

	public void ClearText(bool runFinishCallback) {
		fullText = string.Empty;
		shown = 0;
		typing = false;
		isRollover = false;
		Action callback = onFinishCallback;
		// The callback is cleared before it runs, so it runs once; with runFinishCallback false it
		// stays for a later clear.
		if (runFinishCallback && callback != null) {
			onFinishCallback = null;
			callback();
		}
	}
}
