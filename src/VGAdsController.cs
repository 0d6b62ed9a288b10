using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class VGAdsController : MonoBehaviour {
	public GameObject FullScreen;
	public GameObject MoreApp;
	public GameObject SmartMoreApp;
    private Sprite sprite;
	public enum HomeState
	{
		NOTHING=0,
		FULLSCREEN,
		MOREAPP
	}
    public static bool isFirstTime = true;
    // Use this for initialization
    void Start() {
        int level5 = PlayerPrefs.GetInt("LevelUnlocked-"+2, 0);
        if (level5 == 1 && PelneVia.pelneVia != null && PelneVia.pelneVia.smartMoreApps.Count > 0 && isFirstTime && PelneVia.show_full_screen_open_app > 0)
        {
            isFirstTime = false;
            ShowSmartMoreApps();
        }

    }

	void ShowFullScreen()
	{
		if(isFirstTime && PelneVia.pelneVia.FullSceenImage!=null)
		{
			isFirstTime = false;
			sprite = Sprite.Create(PelneVia.pelneVia.FullSceenImage, new Rect(0, 0, PelneVia.pelneVia.FullSceenImage.width, PelneVia.pelneVia.FullSceenImage.height), new Vector2(0.5f, 0.5f));
            FullScreen.transform.GetChild(0).GetComponent<Image>().sprite = sprite;
            FullScreen.SetActive(true);
        }
	}

	public void Play()
	{
		SceneManager.LoadScene(VGSceneManager.LEVEL_SELECT_SCENE);
	}

	public void ClickImageFull()
	{
		PelneVia.pelneVia.SendEvent("Click_Full_Screen", "Advertisment", "Download");
		Application.OpenURL(PelneVia.pelneVia.dataInfo.appUrl);
		CloseFullScreen();
	}

	public void CloseFullScreen()
	{
		Destroy(PelneVia.pelneVia.FullSceenImage);
        Destroy(sprite);
		Destroy(FullScreen);
	}

    

	public void MoreAppShow()
	{
        this.MoreApp.SetActive(true);
        this.MoreApp.GetComponent<MoreApp>().ShowMoreApp();
        AudioClipManager.instance.PauseMusic();
    }

	public void ExitOK()
    {
#if UNITY_EDITOR
#else
        Application.Quit();
#endif
	}
    public void ShowSmartMoreApps()
    {
        SmartMoreApp.SetActive(true);
    }
    public void HideSmartMoreApps()
    {
        SmartMoreApp.SetActive(false);
        AudioClipManager.instance.PlayMusic();
    }
}
