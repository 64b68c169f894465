using UnityEngine;
using System.Collections.Generic;

public class SceneManager : Manager {
	private static SceneManager instance;
	public static SceneManager Instance {
		get { return GetInstance<SceneManager>(ref instance); }
		private set {}
	}

	public bool isDemo;
	public bool isBeta;
	public GameObject rootObject;

	protected override void Init() {}

	public string GetActiveObjectString() {
		List<string> names = new List<string>();
		foreach (Transform child in rootObject.transform) {
			if (child.gameObject.activeSelf) {
				names.Add(child.gameObject.name);
			}
		}
		return string.Join(",", names.ToArray());
	}
}
