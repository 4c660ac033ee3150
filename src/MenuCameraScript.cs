/*
 * Enables a camera while this component is active and slides it horizontally opposite to the image
 * holder.
 */
using UnityEngine;
using UnityEngine.Analytics;

public class MenuCameraScript : MonoBehaviour {

	public GameObject imageHolder;

	public Camera camera;

	void OnEnable()
	{
		camera.enabled = true;
	}

	void OnDisable()
	{
		if (camera != null)
		{
			camera.enabled = false;
		}
	}

	// Update is called once per frame
	void Update () {

		Vector3 vec = imageHolder.transform.localPosition;
		Vector3 cameraPosition = camera.transform.position;
		// Mirrors and scales the holder's local x while keeping the camera's own y and z, so a
		// holder at x 100 puts the camera at -1.95.
		vec.x *= -0.0195f;
		vec.y = cameraPosition.y;
		vec.z = cameraPosition.z;
		camera.transform.position = vec;
	
	}
}
