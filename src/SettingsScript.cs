/*
 * Fills optional labels: the app version once at Start, and the player ID every time the object is
 * enabled.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SettingsScript : MonoBehaviour {
    public Text playerIdText;
    public Text versionText;

    private void Start() {
        if (versionText != null) {
            versionText.text = "Version: " + Application.version;
        }
    }

    void OnEnable() {
        if (playerIdText != null) {
            playerIdText.text = "Player ID: " + GameManagerImpl.PlayerData.playerId;
        }
    }
}
