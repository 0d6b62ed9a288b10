// The creatures' and special bubbles' wiring in the board scene, run after its own builder.
using System;
using UnityEngine;

public static partial class Scenes
{
    static void GameCreatures()
    {
    }
}
