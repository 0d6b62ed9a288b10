/*
 * Runs a 200-frame loop: the scale animation plays at frame 10, and the shine shows from frame 48
 * to 65. Because it counts frames, the timing depends on the frame rate.
 */
using UnityEngine;

public class Plus3Ball : MonoBehaviour {

    public Animation plus3scale;
    public GameObject shiny;

    private int time = 0;

	// Update is called once per frame
	void Update () {
        time++;
        if (time == 200){
            time = 0;
        }else if (time == 10){
            plus3scale.Play("plus3Scale");
        }else if (time == 48 ){
            shiny.SetActive(true);
        }else if (time == 65){
            shiny.SetActive(false);
        }

    }

    private void DisableShiny(){
        shiny.SetActive(false);
    }
}
