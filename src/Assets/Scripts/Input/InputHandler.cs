/*
 * Receivers of input register with InputManager while enabled; InputFlags, every bit by default,
 * chooses which events reach HandleInput.
 */
using UnityEngine;

public abstract class InputHandler : MonoBehaviour {
	public abstract void HandleInput(InputEvent inputEvent);

	protected virtual int InputFlags() {
		return ~0;
	}

	public virtual int GetInputFlags() {
		return InputFlags();
	}

	void OnEnable() {
		InputManager.Register(this);
	}

	void OnDisable() {
		InputManager.Unregister(this);
	}
}
