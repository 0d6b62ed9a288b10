/*
 * On Awake, gets a background object from ShopPoolManager and makes it the first child so it draws
 * behind the popup's other content. It is then sized to WIDTH × HEIGHT at unit scale and centred.
 */
using UnityEngine;
using UnityEngine.UI;

public class BackGroundPopup : MonoBehaviour
{
    public int WIDTH = 450;
    public int HEIGHT = 300;

    // Use this for initialization
    void Awake()
    {
        doInit();
    }

    void Start()
    {

    }

    private void doInit()
    {
        GameObject quad = ShopPoolManager.getInstance().getABackground();
        quad.transform.parent = this.transform;
        quad.transform.SetAsFirstSibling();
        quad.SetActive(true);
        RectTransform quadRect = quad.transform.GetComponent<RectTransform>();
        quadRect.sizeDelta = new Vector2(WIDTH, HEIGHT);
        quadRect.localScale = Vector3.one;
        quadRect.localPosition = Vector3.zero;

    }

}
