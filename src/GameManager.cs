/*
 * Static facade over the GameManagerImpl instance from ManagerWrapper. It exposes settings, player
 * data such as the UUID, jams and coins, the free gift, world and vehicle selection, game start
 * and rating state. Every member forwards directly to that instance, so it must exist before any
 * of them is used.
 */
using UnityEngine;
using System;

public class GameManager : ManagerWrapper<GameManagerImpl, GameManagerImpl>
{
    public static GameSettings settings
    {
        get { return instance.settings; }
    }

    public static Guid playerUuid
    {
        get { return instance.playerData.guid; }
    }

    public static int jams
    {
        get { return instance.playerData.jams; }
    }

    public static void AddJams(int jams, bool save = true)
    {
        instance.AddJams(jams, save);
    }

    public static int coins
    {
        get { return instance.playerData.coins; }
    }

    public static void AddCoins(int coins, bool save = true)
    {
        instance.AddCoins(coins, save);
    }

    public static long freeGiftWaitTime
    {
        get { return instance.freeGiftWaitTime; }
    }

    public static void ConsumeFreeGift(int jams)
    {
        instance.ConsumeFreeGift(jams);
    }

    public static World world
    {
        get { return instance.world; }
    }

    public static CarScript vehicle {
        get { return instance.carScript; }
    }

    public static void SelectVehicle(GameObject prefab)
    {
        instance.SelectCar(prefab);
    }

    public static string StartGame()
    {
        return instance.StartGame();
    }

    public static bool isGameRated
    {
        get { return instance.playerData.ratedGame; }
    }

    public static bool isVersionRated
    {
        // The current version counts as rated only when Application.version exactly equals the
        // stored last-rated version.
        get { return Application.version.Equals(instance.playerData.lastRatedVersion); }
    }

    public static void SetVersionRated()
    {
        instance.SetVersionRated();
    }
}
