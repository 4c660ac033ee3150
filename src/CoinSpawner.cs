/*
 * Splits a total coin value among the child CoinGroups in proportion to a linear density slope * x
 * + intercept over the level's length, normalized to 0..1. Each group gets the trapezoid area from
 * its own position to the next group's position. The first group starts at 0 and the last ends at
 * 1. Value a group cannot place drifts to the next group.
 */
using UnityEngine;

public class CoinSpawner : MonoBehaviour {

    public GameObject bronzeCoinPrefab;
    public GameObject silverCoinPrefab;
    public GameObject goldCoinPrefab;

    public float slope = 1;
    public float intercept = 0.25f;

    public void Spawn(LevelManager manager, int value)
    {
        CoinGroup[] groups = GetComponentsInChildren<CoinGroup>();
        float ax = 0;
        float ay = Y(ax, slope, intercept);
        float bx = 1;
        float by = Y(bx, slope, intercept);
        // With slope 1 and intercept 0.25, the full area is 0.75. The span 0..0.5 has area 0.25,
        // so it gets a third of the value, for example 300 of 900.
        float full = Area(ax, ay, bx, by);
        float p1x = ax;
        float p1y = ay;
        int drift = 0;
        for (int i = 1; i < groups.Length; i++)
        {
            float p2x = X(manager, groups[i]);
            float p2y = Y(p2x, slope, intercept);
            drift = SpawnGroup(manager, groups[i - 1], Value(value, p1x, p1y, p2x, p2y, full) + drift);
            p1x = p2x;
            p1y = p2y;
        }
        // Needs at least one CoinGroup child, because with none the index is -1.
        CoinGroup lastGroup = groups[groups.Length - 1];
        drift = SpawnGroup(manager, lastGroup, Value(value, p1x, p1y, bx, by, full) + drift);
        // Only the leftover from the last group is reported. Fractions dropped by the int cast in
        // Value are never carried.
        if (drift > 0) Debug.LogWarning("Unable to spawn " + drift + " coins!");
    }

    private int SpawnGroup(LevelManager manager, CoinGroup group, int value)
    {
        return group.Spawn(manager, goldCoinPrefab, silverCoinPrefab, bronzeCoinPrefab, value);
    }

    private static float X(LevelManager manager, CoinGroup group)
    {
        // Converts the group's midpoint to meters and divides it by the level length, giving a
        // fraction along the level.
        return manager.PositionInMeters(group.position) / manager.length;
    }

    private static float Y(float x, float slope, float intercept)
    {
        return slope * x + intercept;
    }

    private static float Area(float ax, float ay, float bx, float by)
    {
        float width = bx - ax;
        return width * ay + width * (by - ay) / 2f;
    }

    private static int Value(int value, float ax, float ay, float bx, float by, float full)
    {
        return (int) (Area(ax, ay, bx, by) / full * value);
    }
}
