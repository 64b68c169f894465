/*
 * Base of the managers: Awake runs the subclass's Init, and GetInstance keeps an active instance
 * or else creates one on a new object named after the type.
 */
using UnityEngine;

public abstract class Manager : MonoBehaviour {
	public static bool ShuttingDown;

	protected abstract void Init();

	void Awake() {
		Init();
	}

	void OnApplicationQuit() {
		ShuttingDown = true;
	}

	protected static T GetInstance<T>(ref T instance) where T : Manager {
		if (instance == null) {
			instance = FindObjectOfType<T>();
		}
		if (instance == null) {
			instance = new GameObject(typeof(T).Name).AddComponent<T>();
		}
		return instance;
	}
}
