/*
 * Each LateUpdate, activates the leading share of this object's children in proportion to value.
 */
using UnityEngine;

public class FuelGaugeScript : MonoBehaviour {

	private GameObject[] indicators;

	[System.NonSerialized]
	public float value = 1;

	// Use this for initialization
	void Awake () {
		indicators = new GameObject[transform.childCount];
		for (int i = 0; i < transform.childCount; i++) {
			indicators[i] = transform.GetChild(i).gameObject;
		}
	}

	void LateUpdate() {
		// Rounds up, so any positive value lights at least one: 0.3 of 5 children gives 1.5, which
		// lights 2.
		int stateCount = Mathf.CeilToInt(value*indicators.Length);

		for (int i = 0; i < indicators.Length; i++) {
			indicators[i].SetActive(i < stateCount);
		}
	}
}
