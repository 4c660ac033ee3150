/*
 * Destroys the assigned object when its parameterless Destroy method is invoked.
 */
using UnityEngine;

public class DestroyScript : MonoBehaviour {
	
	public GameObject objectToDestroy;
	
	void Destroy () {
		Destroy(objectToDestroy);
	}
}
