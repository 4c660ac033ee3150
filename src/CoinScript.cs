using UnityEngine;

public class CoinScript : CollectableScript
{
    /// <summary>
    /// Amount reported on pickup. CoinPlaceholder sets it at spawn.
    /// </summary>
    public int value;

    //Called when the player collides with a coin
    override public void OnCollected(GameObject player)
    {
        //Tell the level manager that the player has collided with a coin and they should be rewarded
        //with more coins
        levelManager.OnCoinCollected(value);
    }
}
