/*
 * Freezes a group's rigidbodies once none of its renderers is visible and releases them when one
 * becomes visible. Start gives each renderer a SleepingChild to forward visibility events, and
 * keeps the colliders off until the first WakeUp.
 */
using UnityEngine;

public class SleepingObject : MonoBehaviour {

	private Collider2D[] colliders;
	private Rigidbody2D[] bodies;
	private Renderer[] renderers;

	// Use this for initialization
	void Start () {
		renderers = GetComponentsInChildren<Renderer>();

		foreach (var renderer in GetComponentsInChildren<Renderer>()) {
			var child = renderer.gameObject.AddComponent<SleepingChild>();
			child.parent = this;
		}

		colliders = GetComponentsInChildren<Collider2D>();
		foreach (var collider in colliders) {
			collider.enabled = false;
		}

		bodies = GetComponentsInChildren<Rigidbody2D>();
	}
	
	public void Sleep() {
		foreach (var renderer in renderers) {
			// Any renderer still on screen keeps the whole group awake.
			if (renderer.isVisible) {
				return;
			}
		}

		foreach (var body in bodies) {
			body.isKinematic = true;
			body.Sleep();
		}
	}

	public void WakeUp()
	{
		foreach (var body in bodies) {
			body.isKinematic = false;
		}

		// Sleep never disables the colliders, so after the first wake they stay on.
		foreach (var collider in colliders) {
			collider.enabled = true;
		}
	}
}

public class SleepingChild: MonoBehaviour {
	/// <summary>
	/// Set by SleepingObject.Start right after this component is added.
	/// </summary>
	internal SleepingObject parent;

	void OnBecameVisible() {
		parent.WakeUp();
	}

	void OnBecameInvisible() {
		parent.Sleep ();
	}
}
