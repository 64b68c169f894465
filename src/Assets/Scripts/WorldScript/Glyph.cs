/*
 * Tints a glyph sprite by its active state, with separate colours for the highlighted case.
 */
using UnityEngine;

public class Glyph : MonoBehaviour
{
	public RagePixelSprite sprite;
	public bool isActive;
	public bool lockActive;
	public Color activeColor;
	public Color inactiveColor;
	public Color activeHighlightColor;
	public Color inactiveHighlightColor;

	public void ToggleSelection()
	{
		// lockActive keeps the glyph active: toggling a locked glyph leaves it true.
		isActive = !isActive || lockActive;
		Highlight();
	}

	public void Highlight()
	{
		sprite.SetTintColor(isActive ? activeColor : inactiveColor);
	}

	public void HighlightSelection()
	{
		sprite.SetTintColor(isActive ? activeHighlightColor : inactiveHighlightColor);
	}
}
