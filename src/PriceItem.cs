/*
 * Sets a price label's text once at start, based on its type.
 */
using UnityEngine;
using UnityEngine.UI;

public class PriceItem : MonoBehaviour {

    public PRICEITEMTYPE type;
    public enum PRICEITEMTYPE
    {
        NONE,
        WATCHFORCOIN,
        WATCHFORBUBBLE,
        BUYBUBBLE,
        EXTRAMOVE,
        BUYAIMBOOSTER
    }
   
	// Use this for initialization
	void Start () {
        bool isWatchVideo = false;
        int moveRemaining = 100;

        Text text = GetComponent<Text>();
        // Only these two types write text; the others keep the text they already had.
        if (type == PRICEITEMTYPE.WATCHFORCOIN)
        {
            text.text = "x" + PlayerPrefs.GetInt("number_coin_watch_video", 1);
        }
        else if (type== PRICEITEMTYPE.BUYAIMBOOSTER)
        {
            moveRemaining = PlayerPrefUtils.getNumberBuyAimBooster();
            text.text = moveRemaining.ToString();
        }
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
