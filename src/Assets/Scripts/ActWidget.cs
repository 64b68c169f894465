/*
 * Sets the text to the act name for the chapter number stored under "$chapter".
 */
using UnityEngine;

public class ActWidget : MonoBehaviour {
	public RagePixelText text;

	// Use this for initialization
	void Start () {
		int chapter = -1;
		int.TryParse(Memory.GetString("$chapter"), out chapter);

		text.Text = Utils.ActNameFromInt(chapter);
	}
}
