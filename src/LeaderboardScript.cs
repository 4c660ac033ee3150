/*
 * Rebuilds a small leaderboard panel from ServerManager state every frame. When logged in, it
 * shows up to three rows with position, name, distance and picture, or the invite prompt when the
 * board is too small. When logged out, it shows the connect prompt. The shared button's label and
 * Login's action both follow the logged-in state.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardScript : MonoBehaviour {

	public string world;

	public GameObject[] rows;
	
	public GameObject connectPrompt;
	
	public GameObject invitePrompt;

	public UnityEngine.UI.Button loginButton;
	
	void Awake() {
		// Without Facebook, the panel is hidden and detached from its parent.
		if (!ServerManager.FacebookAvailable) {
			gameObject.SetActive (false);
			transform.SetParent (null);
		}
	}

	void Update ()
	{
		bool available = ServerManager.instance.loggedIn;
		if (available) {
			Leaderboard leaderboard = ServerManager.instance.getLeaderboard(world, 0);
			// A board with a single row is treated like an empty one and shows the invite prompt.
			if (leaderboard != null && leaderboard.rows.Length > 1) {
				connectPrompt.SetActive(false);
				invitePrompt.SetActive(false);

				// Always fills three slots, so rows needs at least three entries; slots beyond the
				// board's length are hidden.
				for (int i = 0; i < 3; i++) {
					if (i < leaderboard.rows.Length) {
						rows[i].SetActive(true);

						LeaderboardRowScript script = rows[i].GetComponent<NestedPrefabScript>().GetComponentInChildren<LeaderboardRowScript>();
						script.positionText.text = (i + 1).ToString();
						script.nameText.text = leaderboard.rows[i].name;
						script.scoreText.text = leaderboard.rows[i].meters + "m";
						
						Sprite picture = ServerManager.instance.getPicture(leaderboard.rows[i].id);
						// Hides the photo while no picture is available; a later frame shows it if
						// getPicture returns one by then.
						if (picture == null) {
							script.photoImage.gameObject.SetActive(false);
						} else {
							script.photoImage.gameObject.SetActive(true);
							script.photoImage.sprite = picture;
						}
					} else {
						rows[i].SetActive(false);
					}
				}
			} else {
				connectPrompt.SetActive(false);
				invitePrompt.SetActive(true);
				foreach (var row in rows) {
					row.SetActive(false);
				}
			}

			loginButton.GetComponentInChildren<Text>().text = "INVITE";
		} else {
			connectPrompt.SetActive(true);
			invitePrompt.SetActive(false);
			foreach (var row in rows) {
				row.SetActive(false);
			}

			loginButton.GetComponentInChildren<Text>().text = "CONNECT";
		}
	}
	
	public void Login() {
		if (ServerManager.instance.loggedIn) {
			ServerManager.instance.Invite();
		} else {
			ServerManager.instance.Login();
		}

		AudioManager.PlayClick();
	}
}
