/*
 * On Awake, loads sprite InGameBG/0 to InGameBG/5 from Resources at random into inGameBG.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class BGRandomizeControl : MonoBehaviour
{
    public Image inGameBG;
    

    private void Awake()
    {
        int number = UnityEngine.Random.Range(0, 6);
        inGameBG.sprite = Resources.Load<Sprite>("InGameBG/" + number);
    }
}
