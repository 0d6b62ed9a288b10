/*
 * Keeps one scene-tracking object alive across scene loads and updates two flags each time a scene
 * finishes loading. The home flag turns on for the home scene and off for the game scene, and the
 * popup flag turns on for level select. The properties let other code read or reset both flags.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;

public class VGSceneManager : MonoBehaviour {

    // Flag to check whether previous scene is Home Scene
    private bool triggerHomeScene = false;
    public bool TriggerHomeScene   
    {
        get   { return triggerHomeScene; }
        set { triggerHomeScene = value; }
    }

    // Flag to check whether need to show popup
    private bool triggerPopupSession = false;
    public bool TriggerPopupSession
    {
        get { return triggerPopupSession; }
        set { triggerPopupSession = value; }
    }

    // Constants value
    public const string HOME_SCENE = "HomeScene";
    public const string MAIN_GAME_SCENE = "GameScene";
    public const string LEVEL_SELECT_SCENE = "LevelSelect";    
    public const string LOADING_SCENE = "LoadingScene";
    public const string TRANSITION_SCENE = "TransitionScene";

    // Global instance
    public static VGSceneManager instance;

    void Awake()
    {
        if (instance == null)
        {
            DontDestroyOnLoad(gameObject);
            instance = this;
        }
        else if (instance != this)
        {
            // A second copy is destroyed at once, so the first instance remains the one that
            // tracks scenes.
            DestroyImmediate(gameObject);
        }
    }

    void OnEnable()
    {
        SceneManager.sceneLoaded += OnLevelFinishedLoading;
    }

    /** Detect level changed and update flag
     **/
    void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode)
    {
        // Scenes not named here, such as the loading or transition scene, leave both flags as they
        // were; nothing here turns the popup flag off.
        if (scene.name == VGSceneManager.HOME_SCENE)
            triggerHomeScene = true;
        else if (scene.name == VGSceneManager.MAIN_GAME_SCENE)
            triggerHomeScene = false;
        else if (scene.name == VGSceneManager.LEVEL_SELECT_SCENE)
            triggerPopupSession = true;      
    }
}
