using UnityEngine;

/// <summary>
/// Fuel can pickup. What refuelling means is left to the level manager.
/// </summary>
public class FuelCanScript : CollectableScript
{
    //Called when the player collides with a fuel can

    override public void OnCollected(GameObject player)
    {
        //Tell the level manager that the player has collided with a fuel can
        levelManager.OnFuelCanCollected();
    }

}
