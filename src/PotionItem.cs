/*
 * Animates one potion entry into view and fills in its required amount, wait time, reward count
 * and reward icon from the assigned data. showHandHelp must be called before Init for the help
 * hand to appear, because Init reads the flag only once.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PotionItem : MonoBehaviour {

    public PotionData data;
    public GameObject potionBtn;
    public Text gift;
    public Text time;
    public Text Amount;
    public Image giftItem;
    public Image collectItem;
    public GameObject hand;
    bool showHand = false;
    float scaleTime = 0.75f;
    float scaleDelay = 0.15f;

    public void Init(float delay, AnimationCurve animCurve)
    {
        Amount.text = data.required_num.ToString();

        // time_waiting is in seconds. For example, 3660 gives 1 hour, 1 minute and 0 seconds and
        // shows "1 Hr 1 Min". Zero parts are left out, so 0 gives an empty label.
        int hour = data.time_waiting / 3600;
        int minute = (data.time_waiting % 3600) / 60;
        int second = data.time_waiting - hour * 3600 - minute * 60;
        time.text = (hour > 0 ? hour + " Hr " : string.Empty) + (minute > 0 ? minute + " Min" : string.Empty) +
                (second > 0 ? second + " Second" : string.Empty);
        gift.text = "x " + data.reward_num.ToString();

        // Both start at zero scale. The container grows after delay, and the button grows once the
        // container has finished.
        this.gameObject.transform.localScale = Vector3.zero;
        potionBtn.transform.localScale = Vector3.zero;
        // make big the cup container
        
        this.gameObject.transform.DOScale(1, scaleTime).SetDelay(delay).SetEase(animCurve);

        // make big the cup Button
        potionBtn.transform.DOScale(1, scaleTime).SetDelay(delay + scaleTime).SetEase(animCurve);

        if (showHand)
        {
            // The hand appears one second after the button animation ends.
            DOVirtual.DelayedCall(delay + scaleTime + 1f, () =>
                   {
                       // show hand help
                       hand.SetActive(showHand);
                   });
        }
        else
            hand.SetActive(false);
        
        SetRewardIcon(data.reward);
    }
    public void showHandHelp(bool isShow)
    {
        showHand = isShow;
    }
    public void SetRewardIcon(string rew)
    {
        // Same name-to-slot mapping as the in-progress panel, but it needs
        // PotionController.instance to be set.
        switch (rew)
        {
            case "coin":
                giftItem.sprite = PotionController.instance.rewards[0];
                break;
            case "extra-bubble":
                giftItem.sprite = PotionController.instance.rewards[1];
                break;
            case "fairy":
                giftItem.sprite = PotionController.instance.rewards[2];
                break;
            case "fire":
                giftItem.sprite = PotionController.instance.rewards[3];
                break;
            case "lava":
                giftItem.sprite = PotionController.instance.rewards[4];
                break;
            case "rainbow":
                giftItem.sprite = PotionController.instance.rewards[5];
                break;

            default:
                giftItem.sprite = PotionController.instance.rewards[0];
                break;

        }
    }
}
