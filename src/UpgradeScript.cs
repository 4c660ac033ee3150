using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One upgrade slot of the chosen vehicle: the part's name, its equipped level of the maximum and
/// the next level's price (nothing to pay while re-equipping up to the level once bought).
/// </summary>
public class UpgradeScript : MonoBehaviour {

	public int slot;

	public ConverterScript converterScript;

	public Text nameText;
	public Text levelText;
	public Text priceText;

	private int level;
	private int maxLevel;
	private int price;

	public void Init() {
		CarScript car = GameManagerImpl.instance.carScript;
		nameText.text = car.upgradeNames[car.upgradeParts[slot]];
		Refresh();
	}

	public void Upgrade() {
		// The maximum holds: there is nothing to buy past it.
		if (level < maxLevel) {
			converterScript.Try(price, () => {
				bool upgraded = GameManagerImpl.instance.UpgradeUpgrade(vehicle, slot);
				Refresh();
				return upgraded;
			});
		}
		AudioManager.PlayClick();
	}

	public void Downgrade() {
		GameManagerImpl.instance.DowngradeUpgrade(vehicle, slot);
		Refresh();
		AudioManager.PlayClick();
	}

	private string vehicle {
		get { return GameManagerImpl.instance.carScript.identifier; }
	}

	private void Refresh() {
		GameManagerImpl manager = GameManagerImpl.instance;
		level = manager.GetEquippedUpgradeLevel(vehicle, slot);
		maxLevel = manager.carScript.upgradeMaxLevels[slot];
		// Levels below the one once bought are re-equipped for free.
		price = level < manager.GetAvailableUpgradeLevel(vehicle, slot) ? 0 : manager.GetUpgradePrice(vehicle, slot, level + 1);

		levelText.text = level + "/" + maxLevel;
		priceText.text = level >= maxLevel ? "MAX" : price > 0 ? price.ToString() : "FREE";
	}
}
