/*
 * Plays a marker sprite's active or static named animation, skipping either one whose name is
 * empty.
 */
using UnityEngine;

public class CharacterMapMarker : MonoBehaviour
{
	public string setVariable;
	public string staticAnim;
	public string activeAnim;
	public RagePixelSprite sprite;

	public void PlayActive()
	{
		if (activeAnim != string.Empty) {
			sprite.PlayNamedAnimation(activeAnim);
		}
	}

	public void PlayStatic()
	{
		if (staticAnim != string.Empty) {
			sprite.PlayNamedAnimation(staticAnim);
		}
	}
}
