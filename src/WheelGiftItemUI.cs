/*
 * Holds one wheel slot's icon, count text, gift data, sector angle and win probability; CompareTo
 * orders slots by descending probability, so List.Sort puts the likeliest gift first.
 */
using UnityEngine;
using UnityEngine.UI;

public class WheelGiftItemUI : MonoBehaviour, System.IComparable
{
    public Image giftImage;
    public Text giftNumber;
    [HideInInspector]
    public float sectorsAngle; //góc của mảnh chứa quà
    [HideInInspector]
    public LuckyWheelGift giftItem;
    [HideInInspector]
    public float probability;

    public int CompareTo(object obj)
    {
        WheelGiftItemUI w = obj as WheelGiftItemUI;
        if (w.probability < this.probability)
        {
            return -1;
        }
        if (w.probability > this.probability)
        {
            return 1;
        }
        return 0;
    }
}
