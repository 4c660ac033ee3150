/*
 * Creates a coin from a prefab as a child at this placeholder's origin and gives it a value and a
 * level manager.
 */
using UnityEngine;

public class CoinPlaceholder : MonoBehaviour {

    public void Spawn(LevelManager manager, GameObject prefab, int value)
    {
        GameObject coinObject = Instantiate(prefab);
        CoinScript coin = coinObject.GetComponent<CoinScript>();
        coin.transform.parent = transform;
        coin.transform.localPosition = Vector3.zero;
        coin.name = prefab.name + " " + value.ToString();
        coin.value = value;
        coin.levelManager = manager;
    }
}
