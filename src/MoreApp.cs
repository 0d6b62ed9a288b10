/*
 * The more-apps popup of the home screen. ShowMoreApp fills the list with one Item per app that
 * PelneVia got from the server, replacing the entries of an earlier show; CloseMoreApp hides the
 * popup and resumes the music that VGAdsController paused when opening it.
 */
using System.Collections.Generic;
using UnityEngine;

public class MoreApp : MonoBehaviour
{
    public GameObject ItemPrefab;
    public Transform ListParent;

    private List<Item> items = new List<Item>();

    public void ShowMoreApp()
    {
        for (int i = 0; i < items.Count; i++)
        {
            items[i].DestroyItem();
        }
        items.Clear();

        if (PelneVia.pelneVia == null || PelneVia.pelneVia.MoreApp == null)
        {
            return;
        }
        for (int i = 0; i < PelneVia.pelneVia.MoreApp.Count; i++)
        {
            GameObject itemObj = Instantiate(ItemPrefab);
            itemObj.transform.SetParent(ListParent, false);
            Item item = itemObj.GetComponent<Item>();
            item.SetItem(PelneVia.pelneVia.MoreApp[i]);
            items.Add(item);
        }
    }

    public void CloseMoreApp()
    {
        gameObject.SetActive(false);
        AudioClipManager.instance.PlayMusic();
    }
}
