/*
 * Board helpers for carnivorous-plant bubbles, flying dragons, spirals and the bonus help panel,
 * sharing the partial class's carnivousList, flyingDragonList, bubbleMap and help fields. The
 * neighbour checks offset a bubble's local position by the three grid axes from Util in both
 * directions and look each point up in bubbleMap. Axis 1 offsets stay on the bubble's row,
 * positive axis 2 and 3 offsets use row index-1 and negative ones use row index+1. Flying dragons
 * are kept in a list without duplicates, and the help panel is toggled by a stored first-run flag.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Numerics;
using Firebase.Database;
using System.Linq;
using Firebase.Auth;
using DG.Tweening;

public partial class BubbleBoard : MonoBehaviour
{
    
	


	/// <summary>
	/// Booster effect pending on the board: UseBooster sets LAVA for the lava booster and Shotup
	/// resets it to NOTHING.
	/// </summary>
	private enum EFFECTITEM {LAVA, RAINBOW, FIRE, FAIRY,MORPHING, NOTHING, BONUSES_POPCORN };

	private enum SUPPORTITEM {MORWAND };

    public void clearCarnivousWithNoRoot()
    {
        // The count is read once before the loop, so entries appended to carnivousList during
        // doClearCarnivous are not visited in this pass.
        int count = carnivousList.Count;
        for (int i = 0; i < count; i++)
        {
            Bubble carnivous = carnivousList[i];

            // Only live leaf bubbles are cleared; nulls, dead bubbles and roots are skipped.
            if (carnivous != null && carnivous.getAlive() && carnivous.isCarnivousLeaf())
            {

                doClearCarnivous(carnivous);
            }
        }
    }
	
    /// <summary>
    /// Null is ignored and an already listed bubble is not added again, so hasFlyingDragonBubble
    /// counts each dragon bubble once.
    /// </summary>
    public void AddFlyingDragonBubble(Bubble bub)
    {
        if (bub == null)
            return;
        if (!flyingDragonList.Contains(bub))
        {
            flyingDragonList.Add(bub);
        }
    }

    /// <summary>
    /// Null or an unlisted bubble is ignored.
    /// </summary>
    public void RemoveFlyingDragonBubble(Bubble bub)
    {
        if (bub == null)
            return;
        if (flyingDragonList.Contains(bub))
        {
            flyingDragonList.Remove(bub);
        }
    }

    public bool hasFlyingDragonBubble()
    {
        return flyingDragonList.Count > 0;
    }

    /// <summary>
    /// Returns true when both neighbours on one grid axis are live carnivorous leaves. Axes are
    /// tried in order: axis 1 on the same row, then axes 2 and 3 across rows index-1 and index+1.
    /// The first axis whose positive-side neighbour is a live leaf decides the answer, so a leaf
    /// above with none opposite returns false without checking the other two axes.
    /// </summary>
    public bool isBranchOverRoot(Bubble bub)
    {
        float x = bub.transform.localPosition.x;
        float y = bub.transform.localPosition.y;
        float z = bub.transform.localPosition.z;
        UnityEngine.Vector2 a1 = Util.getInstance().getLocalAsix1();
        UnityEngine.Vector2 a2 = Util.getInstance().getLocalAsix2();
        UnityEngine.Vector2 a3 = Util.getInstance().getLocalAsix3();
        UnityEngine.Vector3 center = new UnityEngine.Vector3(x, y, z);
        UnityEngine.Vector3 up = new UnityEngine.Vector3(x + a1.x, y + a1.y, z);
        UnityEngine.Vector3 up1 = new UnityEngine.Vector3(x - a1.x, y - a1.y, z);
        UnityEngine.Vector3 left = new UnityEngine.Vector3(x + a2.x, y + a2.y, z);
        UnityEngine.Vector3 right = new UnityEngine.Vector3(x + a3.x, y + a3.y, z);
        UnityEngine.Vector3 left1 = new UnityEngine.Vector3(x - a2.x, y - a2.y, z);
        UnityEngine.Vector3 right1 = new UnityEngine.Vector3(x - a3.x, y - a3.y, z);
        bool ret = false;
        Bubble neighbour = null;
        int index = bub.getRowIndex();
        neighbour = bubbleMap.getABubbleAt(up,index);
        if(neighbour!=null && neighbour.getAlive() && neighbour.isCarnivousLeaf())
        {
            neighbour = null;
            neighbour = bubbleMap.getABubbleAt(up1, index);
            if (neighbour != null && neighbour.getAlive() && neighbour.isCarnivousLeaf())
                ret = true;

            return ret;
        }
        neighbour = null;
        neighbour = bubbleMap.getABubbleAt(left, index-1);
        if (neighbour != null && neighbour.getAlive() && neighbour.isCarnivousLeaf())
        {
            neighbour = null;
            neighbour = bubbleMap.getABubbleAt(left1, index+1);
            if (neighbour != null && neighbour.getAlive() && neighbour.isCarnivousLeaf())
                ret = true;
            return ret;
        }
        neighbour = null;
        neighbour = bubbleMap.getABubbleAt(right, index-1);
        if (neighbour != null && neighbour.getAlive() && neighbour.isCarnivousLeaf())
        {
            neighbour = null;
            neighbour = bubbleMap.getABubbleAt(right1, index+1);
            if (neighbour != null && neighbour.getAlive() && neighbour.isCarnivousLeaf())
                ret = true;
            return ret;
        }
        return ret;
    }

 

    public int getTopColliderCheck()
    {
        int ret = 9;
        if (this.isOnHitMode())
        {
            ret = 12;
        }
        return ret;
    }

    /// <summary>
    /// Visits all six neighbours. A live one carrying ice, on itself or on its enemy, has that ice
    /// broken through the Ice enemy. Otherwise, a cloudy one has its cloud effect cleared, so a
    /// single neighbour never gets both.
    /// </summary>
    public void doClearIceOrCloudNextToSpiral(Bubble bub)
    {
        float x = bub.transform.localPosition.x;
        float y = bub.transform.localPosition.y;
        float z = bub.transform.localPosition.z;
        UnityEngine.Vector2 a1 = Util.getInstance().getLocalAsix1();
        UnityEngine.Vector2 a2 = Util.getInstance().getLocalAsix2();
        UnityEngine.Vector2 a3 = Util.getInstance().getLocalAsix3();
        UnityEngine.Vector3 center = new UnityEngine.Vector3(x, y, z);
        UnityEngine.Vector3 up = new UnityEngine.Vector3(x + a1.x, y + a1.y, z);
        UnityEngine.Vector3 up1 = new UnityEngine.Vector3(x - a1.x, y - a1.y, z);
        UnityEngine.Vector3 left = new UnityEngine.Vector3(x + a2.x, y + a2.y, z);
        UnityEngine.Vector3 right = new UnityEngine.Vector3(x + a3.x, y + a3.y, z);
        UnityEngine.Vector3 left1 = new UnityEngine.Vector3(x - a2.x, y - a2.y, z);
        UnityEngine.Vector3 right1 = new UnityEngine.Vector3(x - a3.x, y - a3.y, z);
        bool ret = false;
        Bubble neighbour = null;
        int index = bub.getRowIndex();

        // Index i picks the neighbour: 0 and 1 lie on the bubble's own row, 2 and 3 on row
        // index-1, 4 and 5 on row index+1.
        for (int i = 0; i < 6; i++)
        {
            neighbour = null;
            if (i == 0)
            {
                neighbour = bubbleMap.getABubbleAt(up, index);
                
            }
            else if (i == 1)
            {
                neighbour = bubbleMap.getABubbleAt(up1, index);

            }
            else if (i == 2)
            {
                neighbour = bubbleMap.getABubbleAt(left, index - 1);

            }
            else if (i == 3)
            {
                neighbour = bubbleMap.getABubbleAt(right, index - 1);

            }
            else if (i == 4)
            {
                neighbour = bubbleMap.getABubbleAt(left1, index + 1);

            }
            else if (i == 5)
            {
                neighbour = bubbleMap.getABubbleAt(right1, index + 1);

            }
            if (neighbour != null && neighbour.getAlive())
            {
               Enemy enemy = neighbour.getEnemy();
                if (neighbour.isIce() || (enemy!=null && enemy.isIce()))
                {
                    Ice ice = (Ice)enemy;
                    ice.setOnBreakIce();
                }
                else if (neighbour.isCloudy())
                {
                    neighbour.clearCloudEffect();

                }
            }
        }



    }

    /// <summary>
    /// The reward type is applied only while the help panel is shown; otherwise the call does
    /// nothing.
    /// </summary>
    public void setBonusItemType(BonusGift.RewardType t)
    {
        if (help.gameObject.activeSelf)
        {
            help.setType(t);
        }
    }

    /// <summary>
    /// PlayerPrefs returns 0 for a missing ATFIRST key, so the first call while the key is unset
    /// shows the help panel and stores 1. Every later call hides both the help panel and the bonus
    /// button.
    /// </summary>
    public void HelpBonusBtn()
    {
        help.reset();
        int ATFirst = PlayerPrefs.GetInt("ATFIRST");
        if (ATFirst == 0)
        {
           
            GameManager.m_instance.setHelpOnOff(true);
            help.gameObject.SetActive(true);
            PlayerPrefs.SetInt("ATFIRST", 1);

        }
        else
        {
            help.gameObject.SetActive(false);
            GameManager.m_instance.setHelpOnOff(false);
            GameManager.m_instance.showBonusBtn(false);
        }


    }
}
