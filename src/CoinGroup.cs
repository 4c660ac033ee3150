/*
 * Spends a coin value across the CoinPlaceholder children, using 500, 100 and 50 coins, and
 * returns what could not be placed. Also reports the horizontal midpoint of its children.
 */
using UnityEngine;

public class CoinGroup : MonoBehaviour {

    public int Spawn(LevelManager manager, GameObject goldPrefab, GameObject silverPrefab, GameObject bronzePrefab, int value)
    {
        CoinPlaceholder[] placeholders = GetComponentsInChildren<CoinPlaceholder>();
        int n = placeholders.Length;

        while (value >= 50 && n > 0)
        {
            n--;
            CoinPlaceholder placeholder = placeholders[n];
            // Holds back 50 for each placeholder still unfilled, so each one can get at least a
            // bronze coin. For example, with 3 placeholders and a value of 650, the placeholders
            // get 500, 100 and 50, and 0 is returned.
            int i = value - n * 50;
            if (i >= 500)
            {
                placeholder.Spawn(manager, goldPrefab, 500);
                value -= 500;
            }
            else if (i >= 100)
            {
                placeholder.Spawn(manager, silverPrefab, 100);
                value -= 100;
            }
            else
            {
                placeholder.Spawn(manager, bronzePrefab, 50);
                value -= 50;
            }
        }

        // The remainder is below 50 or left over after the placeholders ran out. The caller adds
        // it to the next group.
        return value;
    }

    public float position
    {
        get
        {
            // With no children, this returns the average of MaxValue and MinValue.
            float left = float.MaxValue;
            float right = float.MinValue;
            for (int i = 0; i < transform.childCount; i++)
            {
                Transform child = transform.GetChild(i);
                float x = child.position.x;
                if (left > x) left = x;
                if (right < x) right = x;
            }
            return (left + right) / 2f;
        }
    }
}
