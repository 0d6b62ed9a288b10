/*
 * The transition scene's script. AsyncLoadScene remembers the scene asked for and shows the
 * transition scene, whose controller then loads that scene in the background; without the
 * loading screen the scene is loaded at once.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadingSceneController : MonoBehaviour {

    private static string nextScene;

    public static void AsyncLoadScene(string sceneName, bool showLoading)
    {
        if (!showLoading)
        {
            SceneManager.LoadScene(sceneName);
            return;
        }
        nextScene = sceneName;
        SceneManager.LoadScene(VGSceneManager.TRANSITION_SCENE);
    }

    IEnumerator Start()
    {
        AsyncOperation operation = SceneManager.LoadSceneAsync(nextScene);
        while (!operation.isDone)
        {
            yield return null;
        }
    }
}
