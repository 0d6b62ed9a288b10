/*
 * Shows an interstitial ad when the app regains focus, as long as focus was not lost to an ad or
 * other tracked reason and the current level qualifies. LostFocusBecause connects the two steps:
 * ShowFullScreenFC marks it before the ad opens, so the focus that returns after the ad closes
 * only resets it to NONE and does not show a second ad straight away.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

/// <summary>
/// monobehavior for screen in game
/// </summary>
public class VGMonoBehaviour : MonoBehaviour
{
    public enum LOST_FOCUS_BECAUSE
    {
        NONE,
        WATCH_VIDEO,
        OPEN_INTERESTITIAL,
        OPEN_BANNER,
        RATING_APP,
        IN_IAP,
        INSTALL_OTHER_APP
    }

   
    /// <summary>
    /// Stays NONE except while an ad opened from here, or a reason set through setLostFocusBecause,
    /// is pending.
    /// </summary>
    private LOST_FOCUS_BECAUSE LostFocusBecause;

    public void OnApplicationFocus(bool hasFocus)
    {
        try
        {
            if (hasFocus)
            {
                
                
                bool isShowFullscreen = false;
                // A value of "-1" means every level qualifies. Any other value is parsed into a
                // list of level numbers, and the last played level must be in that list.
                string data = PlayerPrefUtils.getValueFromString("game_focus", "level_show_fullscreen", "{   "
                                                                   + "\"play_button\": \"-1\",   "
                                                                   + "\"game_focus\": \"-1\",   "
                                                                   + "\"win\": \"-1\",   "
                                                                   + "\"lose\": \"-1\" }"); // default -1 means play every levels

                if ("-1".Equals(data))
                {
                    isShowFullscreen = true;
                }
                else
                {
                    // The level is turned into a string so it can be compared with the parsed list
                    // entries, for example level 12 matches "12".
                    string curLevel = PlayerPrefUtils.getIntValue("last_level_play", 1).ToString();
                    List<string> levels = PelneVia.pelneVia.parseString2List(data);
                    if (levels != null && levels.Contains(curLevel))
                    {
                        isShowFullscreen = true;
                    }
                }
                
                // nếu là focus gốc từ app trong mày => show fullscreen
                if (LostFocusBecause == LOST_FOCUS_BECAUSE.NONE && isShowFullscreen && VgAds.instance != null && VgAds.instance.isInterstitialIsLoaded())
                {     
                    // The ad is shown first and pauseGame runs straight after, without waiting for
                    // the coroutine.
                    ShowFullScreenFC(getActionShowFullScreen());
                    pauseGame();
                    
                }
                else
                {
                    // Trả lại ngay còn không khi bê local thì break;
                    setLostFocusBecause(LOST_FOCUS_BECAUSE.NONE);
                }
            }
        }
        catch (Exception e)
        {
            // Any failure is only logged, so an exception never escapes the focus callback.
            Debug.LogException(e);
        }
    }

    private string getActionShowFullScreen()
    {
        // The exact runtime type name is compared, so a further subclass of either type gets an
        // empty placement.
        if (GetType().Name.Equals(typeof(GameManager).Name))
        {
            return "in_game_focus";
        }
        else if (GetType().Name.Equals(typeof(LevelSelectController).Name))
        {
            return "level_focus";
        }
        return string.Empty;
    }


    /// <summary>
    /// cắt quảng cáo vì một lý do nào đó, như là mở interesstitial, watch video
    /// </summary>
    /// <param name="screen"></param>
    public void ShowFullScreenFC(string screen)
    {
        setLostFocusBecause(LOST_FOCUS_BECAUSE.OPEN_INTERESTITIAL);
        StartCoroutine(ShowFullscreen(screen));
    }


    /*
     * hàm này đc override bởi GameManager nthe từ GameScreen, vì GameScreen là abstract nên đéo override đc.
     * hàm này dùng để do... nhưng hàm đéo đc cài đặt ở đây. Do classs GameManager chuyển sang chạy vs monobehavior luôn.
     */
    public virtual void pauseGame()
    {

    }

    public void setLostFocusBecause(LOST_FOCUS_BECAUSE reason)
    {
        LostFocusBecause = reason;
    }

    /// <summary>
    /// Sau khi có báo cáo là interestitiallceasoterm thì mới close game lai. Tránh đang xem quảng cáo mà game close luôn
    /// </summary>
    /// <returns></returns>
    private IEnumerator ShowFullscreen(string screen)
    {
        // Players with isRated set get no interstitial, but the coroutine still waits on the open
        // state below.
        if (GameManager.getInstance().isRated == false && VgAds.instance != null)
        {
            VgAds.instance.ShowInterstitial(screen);
        }
        // Yields one frame at a time until the interstitial reports it is closed.
        while (VgAds.instance.isInterstitialIsOpening())
        {
            yield return null;
        }
    }
}
