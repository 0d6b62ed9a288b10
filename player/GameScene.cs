// The board scene (GameScene).
using System;
using UnityEngine;

public static partial class Scenes
{
    static void GameScene()
    {
        Make("GameManager", null, typeof(GameManager));
    }
}
