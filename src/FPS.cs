/*
 * Caps the frame rate at 60 and shows a smoothed FPS figure along with the quality level.
 */
using UnityEngine;
using UnityEngine.UI;

public class FPS : MonoBehaviour {

	public Text text;

	void Awake() {
		Application.targetFrameRate = 60;
	}

	private float frames = 60;

	void Update () {
		if (Time.timeScale > 0 && Time.deltaTime > 0) {
			float fps = 1.0f / Time.deltaTime;
			// The blend weight is a fifth of the frame time, so at 60 FPS each frame moves the
			// average about 0.3% toward the new reading.
			float lerpSpeed = Time.deltaTime / 5;
			frames = frames * (1-lerpSpeed) + fps * lerpSpeed;
			text.text = "FPS: " + Mathf.RoundToInt(frames).ToString() + "\nQuality: " + QualitySettings.GetQualityLevel().ToString();
		}
	}
}
