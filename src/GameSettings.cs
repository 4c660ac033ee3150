using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif

public class GameSettings : ScriptableObject {

	public const string file = "GameSettings";
	public const int upgradePriceTierCount = 4;
	public const int upgradeLevelCount = 20;

	[SerializeField]
	int[] upgradePrices = new int[(upgradePriceTierCount * (upgradeLevelCount - 1))];

	public int jamsInitial = 15;
	public int jamsDailyGift = 3;
	public int jamsCoolDown = 4;
	public int jamsRefuel = 5;
	public int jamsForConnect = 25;
	public int jamsForFriend = 50;

	public int coinsPerJam = 3750;
	public int coinsInitial = 2500;

	public long coolDownInterval = 600L;
	public float probabilityGameOver = 0.2f;
	public int rewardGameOver = 7500;

	public static int UpgradePriceIndex(int tier, int level) {
		if (level < 2 || level > upgradeLevelCount || tier < 1 || tier > upgradePriceTierCount) {
			return -1;
		} else {
			return ((upgradeLevelCount - 1) * (tier - 1)) + (level - 2);
		}
	}

	public int UpgradePrice(int tier, int level) {
		int index = UpgradePriceIndex(tier, level);
		if (index == -1) {
			return 0;
		} else {
			return upgradePrices[index];
		}
	}
}
