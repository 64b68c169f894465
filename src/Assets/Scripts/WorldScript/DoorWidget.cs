/*
 * Slides two door halves apart and back: from the positions they have at setup, which are taken as
 * closed, the upper half opens 71 units upward and the lower half 71 units downward. Open and
 * Close record the requested state in shouldClose. Update starts the animation when that differs
 * from close, the state last reached, and nothing is moving. The immediate variants snap to the
 * state and cancel any running animation.
 */
using System.Collections;
using UnityEngine;

public class DoorWidget : MonoBehaviour 
{
	public GameObject upper;
	public GameObject lower;
	bool setup;
	public bool shouldClose;
	bool moving;
	Vector3 closeUpper;
	Vector3 closeLower;
	Vector3 openUpper;
	Vector3 openLower;

	public float animTime = 0.5f;
	bool close = true;
	float offset = 71;

	string openSound = "OpeningFX3";
	string closeSound = "DoorsClose";
	string closeFinish = "DoorsClick";

	public void Close(bool immediate = false)
	{
		shouldClose = true;
		if (immediate) {
			close = shouldClose;
			if (!setup) {
				Setup();
			}
			StopAllCoroutines();
			moving = false;
			upper.transform.localPosition = closeUpper;
			lower.transform.localPosition = closeLower;
		}
	}

	public void Appear()
	{
		upper.GetComponent<RagePixelSprite>().PlayNamedAnimation("appear");
		lower.GetComponent<RagePixelSprite>().PlayNamedAnimation("appear");
	}

	public void Open(bool immediate = false)
	{
		shouldClose = false;
		if (immediate) {
			close = shouldClose;
			if (!setup) {
				Setup();
			}
			StopAllCoroutines();
			moving = false;
			upper.transform.localPosition = openUpper;
			lower.transform.localPosition = openLower;
		}
	}

	public bool Moving
	{
		get {
			return moving;
		}
		private set {
			moving = value;
		}
	}

	void Start()
	{
		if (!setup) {
			Setup();
		}
	}

	/// <summary>
	/// setup is set before calling Open or Close, so their lazy Setup call does not recurse.
	/// </summary>
	void Setup()
	{
		closeUpper = upper.transform.localPosition;
		closeLower = lower.transform.localPosition;

		openUpper = closeUpper + Vector3.up * offset;
		openLower = closeLower - Vector3.up * offset;
		setup = true;

		if (!shouldClose) {
			Open(true);
		} else {
			Close(true);
		}
	}

	void Update()
	{
		if (!setup) {
			return;
		}
		if (!moving && close != shouldClose) {
			close = shouldClose;
			moving = true;
			StartCoroutine(Move());
		}
	}
	
	/// <summary>
	/// Lerps both halves over animTime, snapping to whole units each frame, then places them
	/// exactly on target; a request made during the move is picked up by Update once moving clears.
	/// </summary>
	IEnumerator Move()
	{
		AudioManager.Instance.PlaySound(close ? closeSound : openSound, 0.5f, false);
		var targetUpper = close ? closeUpper : openUpper;
		var sourceUpper = close ? openUpper : closeUpper;
		var targetLower = close ? closeLower : openLower;
		var sourceLower = close ? openLower : closeLower;
		float time = 0;

		while (time < animTime) {
			time += Time.deltaTime;
			upper.transform.localPosition = Utils.SnapToInt(Vector3.Lerp(sourceUpper, targetUpper, time / animTime));
			lower.transform.localPosition = Utils.SnapToInt(Vector3.Lerp(sourceLower, targetLower, time / animTime));
			yield return new WaitForEndOfFrame();
		}
		upper.transform.localPosition = targetUpper;
		lower.transform.localPosition = targetLower;
		if (close) {
			AudioManager.Instance.PlaySound(closeFinish, 1.0f, false);
		}
		moving = false;
	}
}
