using UnityEngine;
using UnityEngine.UI;

public class CoinLabel : MonoBehaviour
{
    Text txt;

    // Use this for initialization
    void Start()
    {
        int currency = CoinControl.instance.getCurrentCoins();
        txt = GetComponent<Text>();
        txt.text = currency.ToString();

    }

    // Update is called once per frame
    void Update()
    {
        int currency = CoinControl.instance.getCurrentCoins();
        txt.text = currency.ToString();
    }

}
