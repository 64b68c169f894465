using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// each test starts from empty memory and ends by quitting, which destroys every object it built
public abstract class SceneTest : IDisposable {
	/// <summary>
	/// Stored keys are cleared so no value from an earlier test carries over.
	/// </summary>
	protected SceneTest() {
		Memory.DeleteAll();
	}

	public void Dispose() {
		Host.Quit();
		// Reset after quitting so the next test does not start shut down.
		Manager.ShuttingDown = false;
	}

	protected static GameObject Child(GameObject parent, string name, float x = 0, float y = 0) {
		GameObject go = new GameObject(name);
		// A null parent leaves the object at the scene root.
		go.transform.parent = parent == null ? null : parent.transform;
		go.transform.position = new Vector3(x, y, 0);
		return go;
	}
}
