/*
 * Raises or lowers the quality level one step, also applying costly settings such as antialiasing.
 */
using UnityEngine;

public class QualityScript : MonoBehaviour {
	public void IncreaseQuality(){
		QualitySettings.IncreaseLevel (true);
	}
	public void DecreaseQuality(){
		QualitySettings.DecreaseLevel (true);
	}
}
