// The level map scene (LevelSelect).
using System;
using UnityEngine;

public static partial class Scenes
{
    static void LevelSelect()
    {
        Make("LevelSelectController", null, typeof(LevelSelectController));
    }
}
