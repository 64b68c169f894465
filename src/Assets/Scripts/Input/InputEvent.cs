/*
 * The input of one frame: a bit set of InputFlag values, plus the mouse position.
 */
using UnityEngine;

public class InputEvent {
	public int flags;
	public Vector2 mousePosition;

	public InputEvent(int flags) {
		this.flags = flags;
	}

	public bool HasFlag(InputFlag flag) {
		return (flags & (int)flag) != 0;
	}
}
