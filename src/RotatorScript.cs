using UnityEngine;

public class RotatorScript : MonoBehaviour {
	public Vector3 rotationSpeed =  new Vector3(0.0f, 0.0f, -100.0f);
	/// <summary>
	/// Spins by rotationSpeed degrees per second, but only in frames where a camera renders the
	/// object.
	/// </summary>
	void OnWillRenderObject()
	{
		transform.Rotate(rotationSpeed * Time.deltaTime);
	}
}
