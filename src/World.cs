using UnityEngine;

/// <summary>
/// A world the player can ride; its name is the scene that holds it.
/// </summary>
public class World : ScriptableObject {

	public string identifier;
	public int price;

	public string gameCenterLeaderboard;
	public string gameServicesLeaderboard;
	public string gameCircleLeaderboard;

	public string gameCenterUnlockAchievement;
	public string gameServicesUnlockAchievement;
	public string gameCircleUnlockAchievement;
}
