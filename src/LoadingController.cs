/*
 * Shows the loading scene for a fixed four seconds, then loads the home scene by name, replacing
 * the current one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadingController : MonoBehaviour {

    void Start ()
    {
        StartCoroutine(LoadLevelByFade());
    }
    
    IEnumerator LoadLevelByFade()
    {
        yield return new WaitForSeconds(4.0f);        
		SceneManager.LoadScene ("HomeScene");  
    }  
}
