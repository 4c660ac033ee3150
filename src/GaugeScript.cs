/*
 * Shows value as how many listed indicators are active, rounding up, so 0.5 of 3 turns on 2.
 */
using UnityEngine;

public class GaugeScript : MonoBehaviour {

	public GameObject[] indicators;

	[System.NonSerialized]
	public float value = 1;
	
	// Update is called once per frame
	virtual protected void Update () {
		int stateCount = Mathf.CeilToInt(value*indicators.Length);
		
		for (int i = 0; i < indicators.Length; i++) {
			indicators[i].SetActive(i < stateCount);
		}
	}
}
