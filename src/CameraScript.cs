using UnityEngine;
using System;

/// <summary>
/// Follows the player in x and y, keeping its own z; once the ride is finished it holds at the
/// end's x.
/// </summary>
public class CameraScript : MonoBehaviour {

	[NonSerialized]
	public GameObject player;
	[NonSerialized]
	public Vector3 endPosition;
	[NonSerialized]
	public bool finished;

	void LateUpdate() {
		Vector3 position = player.transform.position;
		float x = finished ? endPosition.x : position.x;
		transform.position = new Vector3(x, position.y, transform.position.z);
	}
}
