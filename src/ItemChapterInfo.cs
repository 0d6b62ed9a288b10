/*
 * Holds display references and state for one chapter entry: chapter and map indices, texts,
 * sprites, backgrounds and an unlocked flag, with no behaviour.
 */
using UnityEngine;

public class ItemChapterInfo : MonoBehaviour
{    
    public int indexChapter;
    public int indexMap;    
    public UnityEngine.UI.Text textIndexChapter;
    public UnityEngine.UI.Text descriptionChapter;
    public UnityEngine.UI.Text chapterName;
    public SpriteRenderer chapterImage;
    public SpriteRenderer chapterBackground;
    public UnityEngine.UI.Image chapterDesBackground;
    public bool isUnlocked;
}
