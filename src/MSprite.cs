/*
 * Keeps a pooled sprite's ID and in-use flag; getInUsed treats sprites with no ID as free and
 * sprites with another ID as taken.
 */
using UnityEngine;

public class MSprite : MonoBehaviour
{
	private bool isInUsed;
	private int spriteID = -1;
	public void setInUsed(bool ison) {
		isInUsed = ison;
	}

	public bool getInUsed(int aID) {
		if (spriteID == -1) {
			return false;
		}
		if (spriteID == aID) {
			return isInUsed;
		} else {
			return true;
		}
	}

	public void setID(int aID) {
		spriteID = aID;
	}
}
