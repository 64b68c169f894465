// Stand-in for the RagePixel sprite plug-in (not its code): a renderer is not rebuilt here, so a sprite
// only remembers what it was asked to play and how it is tinted, which is what this project reads back.
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class RagePixelSprite : MonoBehaviour {
	public bool useCustomMaterial;
	public string lastAnimation = string.Empty;
	public float animationTime = 0.5f;
	public Color tint = Color.white;
	float playedAt = float.MinValue;

	public void PlayNamedAnimation(string name) {
		lastAnimation = name;
		playedAt = Time.time;
	}

	public bool isPlaying() {
		return Time.time < playedAt + animationTime;
	}

	public void SetTintColor(Color color) {
		tint = color;
	}
}

public class RagePixelText : MonoBehaviour {
	public string Text = string.Empty;
	public Color tint = Color.white;

	public void SetTintColor(Color color) {
		tint = color;
	}
}
