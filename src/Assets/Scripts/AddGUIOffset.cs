using UnityEngine;

public class AddGUIOffset : MonoBehaviour {

	// Use this for initialization
	void Start () {
		//add the GUI offset to the GameObject
		if (SceneManager.Instance.guiObjects != null) {
			// Only x and y of the offset are added; z is kept, so depth ordering does not change.
			transform.position = transform.position + new Vector3(	SceneManager.Instance.guiObjects.offset.x,
		                                                      		SceneManager.Instance.guiObjects.offset.y,
		                                                      		0);

		}
	
	}
}
