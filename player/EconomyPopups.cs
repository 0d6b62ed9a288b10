// The economy's popups and their wiring in the map and board scenes (coins, hearts, daily gift,
// lucky wheel, quests, potions, sale-off, gifts, rating), run after each scene's own builder.
using System;
using UnityEngine;

public static partial class Scenes
{
    static void MapEconomy()
    {
    }

    static void GameEconomy()
    {
    }
}
