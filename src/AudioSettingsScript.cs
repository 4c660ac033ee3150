/*
 * Keeps two UI toggles in step with the audio flags on AudioManager, where a checked toggle means
 * that sound is off.
 */
using UnityEngine;
using UnityEngine.UI;

public class AudioSettingsScript : MonoBehaviour {

	public Toggle musicToggle;

	public Toggle sfxToggle;

	/// <summary>
	/// Stays true until Start has set the toggles, so the change handlers fired by those
	/// assignments don't write back or click.
	/// </summary>
	private bool disabled = true;

	// Use this for initialization
	void Start () {
		if (musicToggle != null) {
			musicToggle.isOn = !AudioManager.musicOn;
		}

		if (sfxToggle != null) {
			sfxToggle.isOn = !AudioManager.sfxOn;
		}

		disabled = false;
	}
	
	public void ToggleMusic() {
		if (disabled) {
			return;
		}
		AudioManager.musicOn = !musicToggle.isOn;
		AudioManager.PlayClick();
	}

	public void ToggleSfx()
	{
		if (disabled) {
			return;
		}
		AudioManager.sfxOn = !sfxToggle.isOn;
		AudioManager.PlayClick();
	}
}
