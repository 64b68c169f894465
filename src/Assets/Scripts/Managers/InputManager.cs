/*
 * Gathers each frame's key presses, held triggers, mouse movement and left click into one
 * InputEvent and hands it out. The event goes first to every registered non-menu handler whose
 * flags overlap, then only to MenuManager's top menu if its flags overlap. No event is made in a
 * frame without input. dpad tells whether the latest input came from keys (true) or the mouse
 * (false).
 */
using UnityEngine;
using System.Collections.Generic;

public class InputManager : Manager {
	private static InputManager instance;
	public static InputManager Instance {
		get { return GetInstance<InputManager>(ref instance); }
		private set {}
	}

	static readonly List<InputHandler> handlers = new List<InputHandler>();
	static readonly Dictionary<KeyCode, InputFlag> keys = new Dictionary<KeyCode, InputFlag> {
		{ KeyCode.LeftArrow, InputFlag.LEFT },
		{ KeyCode.RightArrow, InputFlag.RIGHT },
		{ KeyCode.UpArrow, InputFlag.UP },
		{ KeyCode.DownArrow, InputFlag.DOWN },
		{ KeyCode.Return, InputFlag.SELECT },
		{ KeyCode.Escape, InputFlag.BACK },
		{ KeyCode.Backspace, InputFlag.BACK_NO_KB },
		{ KeyCode.Q, InputFlag.LEFT_SHOULDER },
		{ KeyCode.E, InputFlag.RIGHT_SHOULDER }
	};

	public static bool Blocked { get; private set; }

	public Vector3 mousePosition;
	public bool dpad;
	public bool replaceSelectWithTap;
	Vector3 lastMousePosition;

	protected override void Init() {
		// Taking the start position here keeps the first frame from reporting MOVE.
		lastMousePosition = mousePosition = Input.mousePosition;
	}

	public static void SetInputBlocked(bool blocked) {
		Blocked = blocked;
	}

	public static void Register(InputHandler handler) {
		handlers.Add(handler);
	}

	public static void Unregister(InputHandler handler) {
		handlers.Remove(handler);
	}

	public void SetVirtualMousePosition(Vector3 position) {
		mousePosition = position;
	}

	void Update() {
		int flags = 0;
		foreach (KeyValuePair<KeyCode, InputFlag> key in keys) {
			if (Input.GetKeyDown(key.Key)) {
				flags |= (int)key.Value;
			}
		}
		// The triggers use GetKey, so their flags repeat in each frame they are held, while the
		// mapped keys fire only in the frame they go down.
		if (Input.GetKey(KeyCode.Z)) {
			flags |= (int)InputFlag.LEFT_TRIGGER_HOLD;
		}
		if (Input.GetKey(KeyCode.C)) {
			flags |= (int)InputFlag.RIGHT_TRIGGER_HOLD;
		}
		if (replaceSelectWithTap && (flags & (int)InputFlag.SELECT) != 0) {
			// For example, Return with replaceSelectWithTap set gives TAP instead of SELECT.
			flags = (flags & ~(int)InputFlag.SELECT) | (int)InputFlag.TAP;
		}
		if (flags != 0) {
			dpad = true;
		}
		if (Input.mousePosition != lastMousePosition) {
			lastMousePosition = mousePosition = Input.mousePosition;
			flags |= (int)InputFlag.MOVE;
			dpad = false;
		}
		if (Input.GetMouseButtonDown(0)) {
			flags |= (int)InputFlag.TAP;
			dpad = false;
		}
		if (flags == 0) {
			return;
		}

		InputEvent inputEvent = new InputEvent(flags);
		inputEvent.mousePosition = mousePosition;
		// A copy is walked because a handler may enable or disable others, which registers or
		// unregisters them, while it handles the event.
		foreach (InputHandler handler in handlers.ToArray()) {
			if (!(handler is Menu) && handler && (handler.GetInputFlags() & flags) != 0) {
				handler.HandleInput(inputEvent);
			}
		}
		Menu menu = MenuManager.ActiveMenu();
		if (menu != null && (menu.GetInputFlags() & flags) != 0) {
			menu.HandleInput(inputEvent);
		}
	}
}
