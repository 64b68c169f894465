/*
 * Cycles the sprite's tint through Snapshots, holding each colour for its time in seconds.
 */
using System;
using UnityEngine;

public class Flicker : MonoBehaviour
{
	[Serializable]
	public class FlickerSnapshot
	{
		public Color color;
		public float time;
	}

	public FlickerSnapshot[] Snapshots;

	RagePixelSprite sprite;

	float currentDelay;
	float timer;
	int currentSnapshot;

	void Start()
	{
		if (Snapshots.Length == 0) {
			return;
		}

		sprite = GetComponent<RagePixelSprite>();
		UpdateSnapshot();
	}

	void Update()
	{
		if (Snapshots.Length == 0) {
			return;
		}

		timer += Time.deltaTime;
		// The timer restarts at zero, so any excess over the delay is not carried into the next
		// snapshot.
		if (timer > currentDelay) {
			timer = 0;
			currentSnapshot = (currentSnapshot + 1) % Snapshots.Length;
			UpdateSnapshot();
		}
	}

	/// <summary>
	/// Without a sprite currentDelay stays 0, so the index advances every frame.
	/// </summary>
	void UpdateSnapshot()
	{
		if (sprite != null) {
			sprite.SetTintColor(Snapshots[currentSnapshot].color);
			currentDelay = Snapshots[currentSnapshot].time;
		}
	}
}
