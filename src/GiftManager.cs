/*
 * Grants level rewards, then plays the gift-box reveal that shows them. StartGetGiftsProcess
 * applies every reward at once and can open a popup offering a video to double them. It waits for
 * that popup and video to finish, grants eligible rewards a second time, and builds one hidden
 * display object per reward. It then animates the box in and hands off to StartOpenSaleOffBox,
 * which waits for taps to open the box and reveal each reward in turn before closing and
 * destroying everything. GetLevelReward and SetGiftIcon switch on the same reward-type strings,
 * and one persistent instance is reached through the static instance field.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GiftManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake to run; other scripts reach the manager through it.
    /// </summary>
    public static GiftManager instance = null;

    /// <summary>
    /// SetGiftIcon indexes this array up to 8, so it needs at least nine sprites ordered to match
    /// that switch.
    /// </summary>
    public Sprite[] giftIconSprs;
    public GameObject boxAnimPrefab;
    public GameObject giftPrefab;
    public GameObject gift;
    public GameObject giftSmoke;
    /// <summary>
    /// The first instance survives scene loads; any later copy destroys its own GameObject at once,
    /// so only one manager exists.
    /// </summary>
    void Awake()
    {
        if (instance == null)
        {
            DontDestroyOnLoad(gameObject);
            instance = this;
            return;
        }
        if (instance != this)
        {
            DestroyImmediate(gameObject);
        }
    }

    /// <summary>
    /// Callers can yield on this coroutine; it finishes only after the reveal and its closing wait
    /// are done. GiftData entries in the list are changed in place when a double reward is taken.
    /// </summary>
    public IEnumerator StartGetGiftsProcess(GameObject effectBackground, GameObject tapToOpenImg,List<GiftData> giftDatas, bool checkDoubleReward = false)
    {
        List<GameObject> saleOffGifts = new List<GameObject>();

        // Every reward is granted before any popup, so the player keeps the base reward whether or
        // not they watch the video.
        for (int i = 0; i < giftDatas.Count; i++)
        {
            GetLevelReward(giftDatas[i].giftType, giftDatas[i].giftNumber);
        }
        // Only the first entry is passed to the double-reward popup.
        if (checkDoubleReward && VideoController.instance.isVideoAvailable())
        {            
            CartController.cartcontroller.OpenDoubleCoinPopup(giftDatas[0]);
        }
        // Polls once per frame until no double-reward video is in progress and the popup is
        // closed; if the popup was never opened and is inactive, this passes straight through.
        while (CartController.isWatchVideoforDoubleReward || CartController.cartcontroller.doubleCoinPopup.gameObject.activeInHierarchy)
        {
            yield return new WaitForEndOfFrame();
        }
        // The flag is read once and cleared so a later call does not double again.
        bool doubleReward = CartController.isDoubleRewardReady;
        CartController.isDoubleRewardReady = false;
        for (int i = 0; i < giftDatas.Count; i++)
        {
            // Doubling grants the reward a second time and doubles the shown amount; e.g. coin 50
            // is granted 50 twice and shown as "+100". One-time rewards and permanent hearts
            // (number 0 or less) are skipped.
            if (doubleReward && (giftDatas[i].giftType != "extend_heart") && (giftDatas[i].giftType != "remove_ad") && giftDatas[i].giftNumber > 0)
            {
                GetLevelReward(giftDatas[i].giftType, giftDatas[i].giftNumber);
                giftDatas[i].giftNumber = giftDatas[i].giftNumber * 2;
            }

            // Each reward gets its own hidden object with an icon and label, shown later one at a
            // time.
            GameObject newGift = Instantiate(gift, Vector3.zero, Quaternion.identity);
            SetGiftIcon(newGift.GetComponent<SpriteRenderer>(), null, giftDatas[i].giftType);
            newGift.SetActive(false);

            string text = string.Empty;
            // For hearts, a positive number is formatted by SecondsToTimeFormatter; zero or less
            // means permanent unlimited lives and is labelled that way.
            if(giftDatas[i].giftType == "heart")
            {
                if (giftDatas[i].giftNumber > 0)
                {
                    text = "+" + LivesManager.instance.SecondsToTimeFormatter(giftDatas[i].giftNumber);                    
                } else
                {
                    text = "All time";
                }
            }
            else
            {
                text = "+" + giftDatas[i].giftNumber.ToString();
            }
            
            newGift.GetComponentInChildren<TextMesh>().text = text;
            newGift.GetComponentInChildren<TextMesh>().gameObject.GetComponent<Renderer>().sortingOrder = 112;
            saleOffGifts.Add(newGift);
        }

        effectBackground.SetActive(true);
        // The box starts small at y = -1.
        GameObject giftBoxAnimEffect = Instantiate(boxAnimPrefab, new Vector3(0f, -1f, 0f), Quaternion.identity);

        GameObject giftBoxAnimEffectBody = null;
        // GetComponentsInChildren includes the root; the first transform named "body" becomes the
        // parent for the open effect.
        var children = giftBoxAnimEffect.transform.GetComponentsInChildren<Transform>();
        foreach (var child in children)
        {
            if (child.name == "body")
            {
                giftBoxAnimEffectBody = child.gameObject;
                break;
            }
        }

        SkeletonAnimation skeletonAnimation = giftBoxAnimEffect.GetComponent<SkeletonAnimation>();
        yield return new WaitForSeconds(0.5f);
        // The box grows to scale 3.5 while rising to the origin over 0.5 s, then drops back to y =
        // -1 over 0.25 s; the 0.75 s wait below covers both moves.
        giftBoxAnimEffect.transform.DOScale(3.5f, 0.5f).SetEase(Ease.InQuart);
        giftBoxAnimEffect.transform.DOMove(new Vector3(0f, 0f, 0f), 0.5f).SetEase(Ease.InQuart).OnComplete(delegate ()
        {
            giftBoxAnimEffect.transform.DOMove(new Vector3(0f, -1f, 0f), 0.25f).SetEase(Ease.InQuint);
        });
        yield return new WaitForSeconds(0.75f);
        yield return StartCoroutine(StartOpenSaleOffBox(skeletonAnimation, giftBoxAnimEffect, giftBoxAnimEffectBody, saleOffGifts, effectBackground, tapToOpenImg));
    }

    /// <summary>
    /// Runs the tap-driven reveal: one tap opens the box, then each tap hides the current reward
    /// and reveals the next, and the last tap starts the closing sequence.
    /// </summary>
    private IEnumerator StartOpenSaleOffBox(SkeletonAnimation skeletonAnimation, GameObject giftBoxAnimEffect, GameObject giftBoxAnimEffectBody, List<GameObject> saleOffGifts, GameObject effectBackground, GameObject tapToOpenImg)
    {
        bool touchForNextStep = false;
        // Starting from zero scale lets the prompt pop in with an overshoot.
        tapToOpenImg.transform.localScale = Vector3.zero;
        tapToOpenImg.SetActive(true);
        tapToOpenImg.transform.DOScale(1f, 0.5f).SetEase(Ease.OutBack);

        // GetMouseButtonDown is true only in the frame of the press, so polling each frame catches
        // one tap; yielding after it keeps that same press from also ending the next wait.
        while (!touchForNextStep)
        {
            if (Input.GetMouseButtonDown(0))
            {
                touchForNextStep = true;
            }
            yield return null;
        }
        touchForNextStep = false;

        skeletonAnimation.AnimationName = "open";
        skeletonAnimation.loop = false;
        // Initialize(true) rebuilds the skeleton so the new animation name plays from its start.
        skeletonAnimation.Initialize(true);
        GameObject giftOpenEffect = null;
        yield return new WaitForSeconds(0.5f);

        // The effect is parented to the body object so it follows the box's animation.
        giftOpenEffect = Instantiate(giftPrefab, giftBoxAnimEffect.transform.position + new Vector3(-0.15f, 0.9f, 0f), Quaternion.identity);
        giftOpenEffect.transform.SetParent(giftBoxAnimEffectBody.transform);

        yield return new WaitForSeconds(0.5f);

        for (int i = 0; i < saleOffGifts.Count; i++)
        {
            // Copied per iteration because the tween callbacks run later; capturing the loop
            // variable would make them all see its final value.
            int currentIndex = i;
            skeletonAnimation.AnimationName = "tap on open";
            skeletonAnimation.loop = false;
            skeletonAnimation.Initialize(true);

            yield return new WaitForSeconds(0.25f);

            saleOffGifts[currentIndex].SetActive(true);
            saleOffGifts[currentIndex].transform.position = giftBoxAnimEffect.transform.position + new Vector3(0f, 1.25f, 0f);
            saleOffGifts[currentIndex].transform.localScale = Vector3.one;
            // The reward rises to local y 1.8, pulses to scale 1.35 and settles back at 1.
            saleOffGifts[currentIndex].transform.DOLocalMoveY(1.8f, 0.4f).SetEase(Ease.OutQuad).OnComplete(delegate ()
            {
                saleOffGifts[currentIndex].transform.DOScale(1.35f, 0.5f).SetEase(Ease.InOutBack).OnComplete(delegate ()
                {
                    saleOffGifts[currentIndex].transform.DOScale(1f, 0.4f).SetEase(Ease.InOutQuart);
                });
            });

            while (!touchForNextStep)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    touchForNextStep = true;
                }
                yield return null;
            }
            // The shown reward is hidden on tap before the next one appears.
            saleOffGifts[currentIndex].SetActive(false);
            touchForNextStep = false;
        }
        touchForNextStep = false;

        skeletonAnimation.AnimationName = "close";
        skeletonAnimation.loop = false;
        skeletonAnimation.Initialize(true);

        Destroy(giftOpenEffect, 0.5f);

        // Timeline after the last tap: the close animation plays, and 1 s later the box shrinks
        // for 0.5 s. Smoke then appears and all reward objects and the box are destroyed. 1.5 s
        // after that, the background and prompt are hidden and the lives and coin UI are
        // refreshed, about 3 s in total.
        DOVirtual.DelayedCall(1f, delegate ()
        {
            skeletonAnimation.transform.DOScale(0f, 0.5f).SetEase(Ease.InBack).OnComplete(delegate ()
            {
                GameObject effect = Instantiate(giftSmoke, giftBoxAnimEffect.transform.position + new Vector3(0f, 1.25f, 0f), Quaternion.identity);
                for (int i = 0; i < saleOffGifts.Count; i++)
                {
                    Destroy(saleOffGifts[i]);
                }
                Destroy(giftBoxAnimEffect);
                Destroy(effect, 1.5f);

                DOVirtual.DelayedCall(1.5f, delegate ()
                {
                    effectBackground.SetActive(false);
                    // DOKill stops any prompt scale tween still running before the prompt is
                    // hidden.
                    tapToOpenImg.transform.DOKill();
                    tapToOpenImg.SetActive(false);
                    if (LevelSelectController._instance != null)
                    {
                        LevelSelectController._instance.RefreshLivesUIInfo();
                    }
                    // The coin display is refreshed from the stored total, which by now includes
                    // any doubled coins.
                    int coinHaveRecently = CoinControl.instance.getCurrentCoins();
                    CartController.cartcontroller.SetcoinNumber(coinHaveRecently);
                });
            });
        });
        // Keeps the coroutine alive for the length of the closing timeline, so a caller yielding
        // on it resumes when cleanup is about done.
        yield return new WaitForSeconds(3f);
    }

    /// <summary>
    /// Applies one reward by type; unknown types do nothing, and the returned value is zero for
    /// every type.
    /// </summary>
    public float GetLevelReward(string rewardType, int rewardNumber, bool showClaimCoinPopup = false)
    {
        float toSubtract = 0;
        int currentKeyItem = 0;
        
        switch (rewardType)
        {
            case "coin":
                {
                    // With the popup flag set, coins are not added here; the claim popup takes the
                    // amount, and the level-select screen, if present, is marked as claiming.
                    if (showClaimCoinPopup)
                    {
                        CartController.cartcontroller.OpenClaimCoinPopup(rewardNumber);
                        if (LevelSelectController._instance != null)
                        {
                            LevelSelectController._instance.claimingCoin = true;
                        }
                    }
                    else
                    {
                        PelneVia.pelneVia.AddCoin(rewardNumber, false);
                    }
                    break;
                }
            case "10_extra_bubble":
                {
                    // Power-up counts are stored in PlayerPrefs under keys from
                    // CoinManager.KEYITEM and accumulate; e.g. a stored 3 plus a reward of 2 saves
                    // 5.
                    currentKeyItem = PlayerPrefs.GetInt(CoinManager.KEYITEM[4], 0);
                    currentKeyItem += rewardNumber;
                    PlayerPrefs.SetInt(CoinManager.KEYITEM[4], currentKeyItem);
                    break;
                }
            case "extra_bubble":
                {
                    // This applies only while a board instance exists, so outside a level it
                    // grants nothing.
                    if (BubbleBoard.getInstance() != null)
                    {
                        BubbleBoard.getInstance().AddFinalExtralBubble(rewardNumber - 1);
                    }
                    break;
                }
            case "fairy":
                {
                    currentKeyItem = PlayerPrefs.GetInt(CoinManager.KEYITEM[5], 0);
                    currentKeyItem += rewardNumber;
                    PlayerPrefs.SetInt(CoinManager.KEYITEM[5], currentKeyItem);
                    break;
                }
            case "fire":
                {
                    currentKeyItem = PlayerPrefs.GetInt(CoinManager.KEYITEM[6], 0);
                    currentKeyItem += rewardNumber;
                    PlayerPrefs.SetInt(CoinManager.KEYITEM[6], currentKeyItem);
                    break;
                }
            case "lava":
                {
                    currentKeyItem = PlayerPrefs.GetInt(CoinManager.KEYITEM[3], 0);
                    currentKeyItem += rewardNumber;
                    PlayerPrefs.SetInt(CoinManager.KEYITEM[3], currentKeyItem);
                    break;
                }
            case "rainbow":
                {
                    currentKeyItem = PlayerPrefs.GetInt(CoinManager.KEYITEM[0], 0);
                    currentKeyItem += rewardNumber;
                    PlayerPrefs.SetInt(CoinManager.KEYITEM[0], currentKeyItem);
                    break;
                }
            case "heart":
                {
                    // A positive number is a timed grant; zero or less grants int.MaxValue and
                    // also records the all-time flag.
                    if (rewardNumber > 0)
                    {
                        LivesManager.instance.GetUnlimitedLives(rewardNumber);
                    }
                    else
                    {
                        LivesManager.instance.GetUnlimitedLives(int.MaxValue);
                        PelneVia.pelneVia.SetUnlimitedLivesAllTime();
                    }
                    break;
                }
            case "remove_ad":
                {
                    // This runs only while the stored flag is 0, so granting the reward twice
                    // hides the banner once.
                    int purchased = PlayerPrefs.GetInt("Purchased", 0);
                    if (purchased == 0)
                    {
                        PlayerPrefs.SetInt("Purchased", 1);
                        VgAds.instance.HideBanner();
                    }
                    break;
                }
            case "extend_heart":
                {
                    // The slot is granted only while another one can be added; otherwise the
                    // reward has no effect.
                    if (LivesManager.instance.CanGetExtraLifeSlot())
                    {
                        LivesManager.instance.GetExtraLifeSlot(2);
                        PelneVia.pelneVia.SetExpandHeart();
                    }
                    break;
                }
            default:
                break;
        }

        return toSubtract;
    }

    /// <summary>
    /// Maps a reward type to a sprite index and applies it to whichever of the two targets is not
    /// null; unknown or empty types fall back to index 0, the coin icon.
    /// </summary>
    public void SetGiftIcon(SpriteRenderer icon, Image iconImg, string reward = "")
    {
        int index = 0;
        switch (reward)
        {
            case "coin":
                {
                    index = 0;
                    break;
                }
            case "rainbow":
                {
                    index = 1;
                    break;
                }
            case "fire":
                {
                    index = 2;
                    break;
                }
            case "10_extra_bubble":
            case "extra_bubble":
                {
                    index = 3;
                    break;
                }
            case "lava":
                {
                    index = 4;
                    break;
                }
            case "fairy":
                {
                    index = 5;
                    break;
                }
            case "heart":
                {
                    index = 6;
                    break;
                }
            case "remove_ad":
                {
                    index = 7;
                    break;
                }
            case "extend_heart":
                {
                    index = 8;
                    break;
                }
            default:
                {
                    index = 0;
                    break;
                }
        }

        if (icon != null) icon.sprite = giftIconSprs[index];
        if (iconImg != null) iconImg.sprite = giftIconSprs[index];
    }
}

/// <summary>
/// Plain reward record: giftType selects the branch in GetLevelReward and SetGiftIcon, and
/// giftNumber is the amount, or for hearts a duration where zero or less means permanent.
/// </summary>
public class GiftData
{
    public string giftName;
    public string giftType;
    public int giftNumber;
    public GiftData()
    {

    }

    public GiftData(string giftName, string giftType, int giftNumber)
    {
        this.giftName = giftName;
        this.giftType = giftType;
        this.giftNumber = giftNumber;
    }
}
