/*
 * Hands out copies of the bg prefab, reusing a deactivated copy before creating a new one. Awake
 * stores the component in the static instance that getInstance returns.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShopPoolManager : MonoBehaviour
{
    public static ShopPoolManager m_instance = null;

    private const int MAXPOOL = 5;
    private List<GameObject> pool = new List<GameObject>();

    public GameObject bg;

    private void Awake()
    {
        doInit();
        m_instance = this;
    }
    // Use this for initialization
    void Start()
    {

    }

    public static ShopPoolManager getInstance()
    {
        if (m_instance == null)
        {
            m_instance = FindObjectOfType<ShopPoolManager>();
        }
        return m_instance;
    }
    private void doInit()
    {
        m_instance = this;
    }

    public GameObject getABackground()
    {
        // bg2 still holds the last entry checked even when that entry is active, so isFindOne, not
        // bg2, decides whether a new copy is needed.
        GameObject bg2 = null;
        bool isFindOne = false;
        for (int i = 0; i < pool.Count; i++)
        {
            bg2 = pool[i];
            // Destroyed copies read as null here; they are skipped but stay in the list.
            if (bg2 != null) {
                if (!bg2.activeSelf)
                {
                    isFindOne = true;
                    break;
                }
            }
            
        }
        if (!isFindOne)
        {
            GameObject newObj = Instantiate(bg);
            pool.Add(newObj);
            bg2 = newObj;
        }
        // The copy comes back in whatever state it was found. The caller must activate it, or the
        // next call will return the same object again.
        return bg2;        
    }
}
