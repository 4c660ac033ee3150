using System;

/// <summary>
/// Settings the game's server decides; ServerManager holds defaults until the server answers.
/// </summary>
[Serializable]
public class RemoteConfiguration {
	/// <summary>Seconds per heat step.</summary>
	public int coolDownInterval;
	/// <summary>Seconds between free gifts.</summary>
	public int freeGiftInterval;
	/// <summary>Jams of the free gift.</summary>
	public int freeGift;
	/// <summary>Coin value spread over the "easyone" world.</summary>
	public int easyOneCoins;
	public int adsInterstitialInterval;
	public float adsGameOverRewardProbability;
	public bool ratingAsk;
	public int ratingThreshold;
}
