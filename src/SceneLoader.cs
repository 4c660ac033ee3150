/*
 * Keeps a loading overlay alive across scenes and loads scenes behind it. LoadScene shows the
 * overlay, resets the time scale, waits, then loads the scene asynchronously and makes it active.
 * Hide starts the closing animation, and OnAnimationEnd deactivates the overlay.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class SceneLoader : MonoBehaviour {

	private Animator animator;

	private AsyncOperation async;

	void Awake() {
		animator = GetComponent<Animator> ();
		// The highest sorting order draws this canvas over the others.
		GetComponentInParent<Canvas> ().sortingOrder = short.MaxValue;

		DontDestroyOnLoad (transform.parent.gameObject);
	}

	void Start() {
		// Loads Main itself only when it is the single open scene.
		if (SceneManager.sceneCount == 1) {
			LoadScene("Main");	
		}
	}

	public void LoadScene(string name) {
		gameObject.SetActive (true);
		animator.SetBool ("loaded", false);
		Time.timeScale = 1;
		StartCoroutine (LoadSceneRoutine (name));
	}

	IEnumerator LoadSceneRoutine(string name) {
		// Lets the overlay animation play for half a second before loading starts.
		yield return new WaitForSeconds (0.5f);
		Application.backgroundLoadingPriority = ThreadPriority.Low;
		async = SceneManager.LoadSceneAsync(name);
		yield return async;
		SceneManager.SetActiveScene (SceneManager.GetSceneByName (name));
	}

	public void Hide()
	{
		animator.SetBool ("loaded", true);
	}
		
	void OnAnimationEnd()
	{
		gameObject.SetActive (false);
	}
}
