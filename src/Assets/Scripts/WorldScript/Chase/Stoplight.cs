using UnityEngine;
using System.Linq;

// a crossing of the chase: its neighbours and which of its directions (N, E, S, W) are open
public class Stoplight : MonoBehaviour {
	public enum DestinationState {
		MOVE,
		ESCAPE,
		TRAPPED
	}

	const float ESCAPE_DISTANCE = 100;
	static readonly string[] directions = { "N", "E", "S", "W" };

	public string descriptiveName = string.Empty;
	public Stoplight north;
	public Stoplight south;
	public Stoplight east;
	public Stoplight west;
	public string open = "NESW";
	public bool canReposition;
	public Vector2 repositionOffset;
	public Color openColor;
	public Color closedColor;
	public Color onColor;
	public Color offColor;

	// the light shows whether any way out of it is open
	public void Setup() {
		GetComponent<RagePixelSprite>().SetTintColor(open.Length > 0 ? openColor : closedColor);
	}

	public bool IsOpen(string direction) {
		return open.Contains(direction);
	}

	public void Toggle(string direction) {
		open = IsOpen(direction) ? open.Replace(direction, string.Empty) : open + direction;
	}

	Stoplight Neighbor(string direction) {
		switch (direction) {
			case "N":
				return north;
			case "E":
				return east;
			case "S":
				return south;
			default:
				return west;
		}
	}

	// the given direction, else the first open one, that does not lead to a light to avoid
	public Vector2 GetNextDirection(ref Stoplight target, out DestinationState state, string direction, Stoplight[] avoid) {
		foreach (string dir in new string[] { direction }.Concat(directions)) {
			Stoplight next = Neighbor(dir);
			if (dir == string.Empty || !IsOpen(dir) || (next != null && avoid != null && avoid.Contains(next))) {
				continue;
			}
			if (next == null) {
				state = DestinationState.ESCAPE;
				Vector3 away = dir == "N" ? Vector3.up : dir == "S" ? Vector3.up * -1 : dir == "E" ? Vector3.right : Vector3.right * -1;
				return transform.position + away * ESCAPE_DISTANCE;
			}
			target = next;
			state = DestinationState.MOVE;
			return next.transform.position;
		}
		state = DestinationState.TRAPPED;
		return transform.position;
	}
}
