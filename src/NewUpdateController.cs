/*
 * Shows an update popup at start when the store version saved in player prefs for this platform is
 * newer than the running version, and opens the platform's store link on request. The popup scales
 * in along animCurve, and scales out with a back ease before it and its background are hidden.
 */
using UnityEngine;
using DG.Tweening;
using Mp.Obdalix.Utils;

public class NewUpdateController : MonoBehaviour {

    public GameObject NewUpdatePopup;
    public GameObject background;
    public AnimationCurve animCurve;
    public static NewUpdateController instance;

    public float scaleTime = 0.75f;

    void Awake()
    {
        instance = this;
    }

    void Start () {
        showNewUpdatePopup();
    }
	
	void Update () {
		
	}


    public void showNewUpdatePopup()
    {        
        string newVersion = Application.platform == RuntimePlatform.Android ? PlayerPrefUtils.getAndroidVersionNumber() : PlayerPrefUtils.getIosVersionNumber();
        if (!string.IsNullOrEmpty(newVersion))
        {
            if (isNewerVersion(newVersion, Application.version))
            {
                background.SetActive(true);
                NewUpdatePopup.SetActive(true);
                NewUpdatePopup.transform.localScale = Vector3.zero;
                NewUpdatePopup.transform.DOScale(1, scaleTime).SetEase(animCurve);
            }
        }
    }

    /// <summary>
    /// Compares the strings as System.Version, so 1.10 counts as newer than 1.9. If either string
    /// fails to parse, any difference counts as newer.
    /// </summary>
    private static bool isNewerVersion(string remote, string installed)
    {
        try
        {
            return new System.Version(remote) > new System.Version(installed);
        }
        catch (System.Exception)
        {
            return !remote.Equals(installed);
        }
    }

    /// <summary>
    /// Hiding waits for the scale-out tween to finish so the close animation is visible.
    /// </summary>
    public void closeNewUpdatePopup()
    {
        NewUpdatePopup.transform.DOScale(0, scaleTime).SetEase(Ease.InBack).OnComplete(() =>
        {
            background.SetActive(false);
            NewUpdatePopup.SetActive(false);
        });

    }

    public void doUpdateNewVersion()
    {
        Application.OpenURL(Application.platform == RuntimePlatform.Android ? PlayerPrefUtils.getAndroidAppUrl() : PlayerPrefUtils.getIosAppUrl());
    }

}
