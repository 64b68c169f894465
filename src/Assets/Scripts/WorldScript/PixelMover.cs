/*
 * Moves its object through queued points, one move at a time. On a move's first frame, Update
 * fixes the start and end, then interpolates over the point's time through Utils.SnapToInt. It
 * then lands exactly on the end and drops the point. The callback runs only when a finished move
 * empties the queue.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

// moves its object through the queued points, each over its time, on whole pixels
public class PixelMover : MonoBehaviour {
	[Serializable]
	public struct MovePoint {
		public bool relative;
		public Vector2 point;
		public float time;
		public float zDepth;
	}

	public Action endMoveCallback;
	public bool paused;

	List<MovePoint> queue = new List<MovePoint>();
	bool moving;
	float elapsed;
	Vector3 from;
	Vector3 to;

	public void Move(MovePoint point) {
		queue.Add(point);
	}

	public void Clear() {
		queue.Clear();
		moving = false;
		paused = false;
	}

	void Update() {
		if (paused || (!moving && queue.Count == 0)) {
			return;
		}
		if (!moving) {
			MovePoint next = queue[0];
			from = transform.position;
			// A relative point keeps the current z: from (10, 20, 5), point (3, 4) ends at (13,
			// 24, 5).
			to = next.relative ? from + (Vector3)next.point : new Vector3(next.point.x, next.point.y, next.zDepth);
			elapsed = 0;
			moving = true;
		}
		elapsed += Time.deltaTime;
		if (elapsed < queue[0].time) {
			transform.position = Utils.SnapToInt(Vector3.Lerp(from, to, elapsed / queue[0].time));
			return;
		}
		transform.position = to;
		moving = false;
		queue.RemoveAt(0);
		if (queue.Count == 0 && endMoveCallback != null) {
			endMoveCallback();
		}
	}
}
