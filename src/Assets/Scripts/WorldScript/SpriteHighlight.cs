using UnityEngine;

// outlines a sprite: placed at it, in the highlight colour
public class SpriteHighlight : MonoBehaviour {
	public RagePixelSprite sprite;
	public Color color;

	public void Highlight(RagePixelSprite target, Color highlightColor, float zOffset) {
		sprite = target;
		color = highlightColor;
		transform.position = target.transform.position + new Vector3(0, 0, zOffset);
	}

	public void Clear() {
		sprite = null;
	}
}
