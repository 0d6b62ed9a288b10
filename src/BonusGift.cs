/*
 * Shows one reward icon by switching on the child object that matches the reward type.
 */
using UnityEngine;

public class BonusGift : MonoBehaviour
{
    public enum RewardType
    {
        NONE,
        AIMLIME,
        EXTRA10,
        LAVA,
        RAINBOW,
        FIREBALL,
        FAIRY
    }

    public GameObject aimline;

    public GameObject extra10;

    public GameObject lava;

    public GameObject rainbow;

    public GameObject fireball;

    public GameObject fairy;

    private BonusGift.RewardType m_type;

    private void Start()
    {
    }

    /// <summary>
    /// Hides every reward child.
    /// </summary>
    private void setOffAll()
    {
        this.aimline.SetActive(false);
        this.extra10.SetActive(false);
        this.lava.SetActive(false);
        this.rainbow.SetActive(false);
        this.fireball.SetActive(false);
        this.fairy.SetActive(false);
    }

    /// <summary>
    /// Only switches on the matching child; children already active stay on. NONE or an unmatched
    /// value turns nothing on, so setOffAll has to run first for a single icon to show.
    /// </summary>
    public void setType(BonusGift.RewardType atype)
    {
        this.m_type = atype;
        if (this.m_type == BonusGift.RewardType.AIMLIME)
        {
            this.aimline.SetActive(true);
        }
        else if (this.m_type == BonusGift.RewardType.EXTRA10)
        {
            this.extra10.SetActive(true);
        }
        else if (this.m_type == BonusGift.RewardType.LAVA)
        {
            this.lava.SetActive(true);
        }
        else if (this.m_type == BonusGift.RewardType.RAINBOW)
        {
            this.rainbow.SetActive(true);
        }
        else if (this.m_type == BonusGift.RewardType.FIREBALL)
        {
            this.fireball.SetActive(true);
        }
        else if (this.m_type == BonusGift.RewardType.FAIRY)
        {
            this.fairy.SetActive(true);
        }
    }

    private void Update()
    {
    }
}
