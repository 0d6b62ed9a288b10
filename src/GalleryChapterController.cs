/*
 * Moves the chapter strip left by TagWidth per map index at start, so currentMap 2 gives x = -700.
 * The open and close methods only toggle the object.
 */
using UnityEngine;

public class GalleryChapterController : MonoBehaviour {
    public static int TagWidth = 350;

    public RectTransform rt;

    void Start()
    {
        rt.anchoredPosition = new Vector2(-GlobalData.currentMap * TagWidth, rt.anchoredPosition.y);
    }

    public void OpenGalleryChapter()
    {
        gameObject.SetActive(true);
    }

    public void CloseGalleryChapter()
    {
        gameObject.SetActive(false);
    }
}
