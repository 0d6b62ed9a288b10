/*
 * Fills a list with one InstallAppItem per app from PelneVia.pelneVia.InstallApp. The first time
 * the object is enabled, it instantiates a row from ItemPrefab under ListParent for each app. Apps
 * already marked installed in PlayerPrefs are skipped. Later enables do nothing once the list has
 * been built.
 */
using UnityEngine;
using UnityEngine.UI;

public class InstallAppController : MonoBehaviour {

    public GameObject ItemPrefab;
    public Transform ListParent;

    GameObject ItemTmp;
    InstallAppItem ScriptTmp;
    bool isLoaded;

    void OnEnable () {
        if (!isLoaded)
        {
            AppItemToList();
        }

    }

    /// <summary>
    /// isLoaded is set inside the loop, so an empty InstallApp list leaves it false and the build
    /// is retried on the next enable.
    /// </summary>
    void AppItemToList()
    {
        for (int i = 0; i < PelneVia.pelneVia.InstallApp.Count; i++)
        {
            // A row appears only if its "installed-" + installUrl key is still 0 and the install
            // reward is positive. A zero reward hides every row.
            if (PlayerPrefs.GetInt("installed-" + PelneVia.pelneVia.InstallApp[i].installUrl, 0) == 0 && PelneVia.number_coin_install_app>0)
            {
                ItemTmp = Instantiate(ItemPrefab);
                // Passing false keeps the prefab's local layout values instead of preserving its
                // world position under the new parent.
                ItemTmp.transform.SetParent(ListParent.transform, false);

                ScriptTmp = ItemTmp.GetComponent<InstallAppItem>();
                ScriptTmp.iteminfo = PelneVia.pelneVia.InstallApp[i];
                ScriptTmp.SetInfo();
            }
            isLoaded = true;
        }
    }

}
