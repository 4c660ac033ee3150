/*
 * Sets the audio manager prefab, starts notifications, and creates the server, store and ad
 * managers only when their instances are missing.
 */
using UnityEngine;

public class Loader : MonoBehaviour {

	public GameObject gameManager;
	public GameObject serverManager;
	public GameObject audioManager;
	public GameObject storeManager;
	public GameObject adManager;

	void Awake() {
		ManagerWrapper<BaseAudioManagerImpl, NullAudioManagerImpl>.SetPrefab(audioManager); // must happen early
		NotificationManager.Init();
		if (ServerManager.instance == null) {
			Instantiate(serverManager);
			ServerManager.Init();
		}
		if (StoreManager.instance == null) {
			Instantiate(storeManager);
		}
		if (AdManager.instance == null) {
			Instantiate(adManager);
		}
	}
}
