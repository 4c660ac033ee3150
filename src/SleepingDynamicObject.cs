/*
 * Keeps the child colliders off until something enters this object's trigger, then enables them,
 * disables the trigger and lets the child bodies simulate.
 */
using UnityEngine;

public class SleepingDynamicObject : MonoBehaviour {

	private Collider2D trigger;

	private Collider2D[] colliders;

	void Awake () {
		trigger = GetComponent<Collider2D> ();
		colliders = GetComponentsInChildren<Collider2D> ();

		foreach (var collider in colliders) {
			collider.enabled = false;
		}

		// Turned back on after the loop, because GetComponentsInChildren also returned this
		// object's own collider.
		trigger.enabled = true;
	}

	void OnTriggerEnter2D()
	{
		foreach (var collider in colliders) {
			collider.enabled = true;
		}

		trigger.enabled = false;

		foreach (var body in GetComponentsInChildren<Rigidbody2D>()) {
			body.isKinematic = false;
		}
	}
}
