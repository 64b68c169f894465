/*
 * Shows the current arc from the "$arc" memory entry and, when its tag is triggered, advances to
 * the next arc in arcSequence, wrapping around, and reloads the map.
 */
using System;
using UnityEngine;

public class ArcWidget : MonoBehaviour
{
	public RagePixelText text;
	public string[] arcSequence;
	public SetTag tag;

	/// <summary>
	/// Static, so it survives the map reload.
	/// </summary>
	static int arcIndex = 0;

	void Start()
	{
		var arc = Memory.GetString("$arc");
		if (arc == string.Empty) {
			Memory.SetString("$arc", arcSequence[arcIndex], false);
		} else {
			for (var i = 0; i < arcSequence.Length; ++i) {
				if (arc == arcSequence[i]) {
					arcIndex = i;
					break;
				}
			}
		}
		text.Text = Memory.GetString("$arc");
		
		tag.overrideTrigger = () => {
			arcIndex = (arcIndex + 1) % arcSequence.Length;
			Memory.SetString("$arc", arcSequence[arcIndex], false);
			SceneManager.Instance.LoadMap();
		};
	}
}
