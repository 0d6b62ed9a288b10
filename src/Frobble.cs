/*
 * Drives the creature's three eye objects and its mouth through their Animators. Awake caches one
 * Animator per eye and snaps every eye shut. Opening a side eye plays its generation clip, then
 * switches it to idle once that clip's length has passed. Opening the center eye also plays a
 * whole-body animation, shows the mouth and plays a sound, then closes all eyes 0.3 seconds later.
 * The eye array order is fixed: index 0 is center, 1 is left and 2 is right.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public enum FrobbleEyePosition
{
    Center,
    Left,
    Right
}
public class Frobble : MonoBehaviour
{
    public GameObject[] frobbleEyes;
    public GameObject frobbleMouth;
    /// <summary>
    /// Runs parallel to frobbleEyes, so entry i is the Animator on frobbleEyes[i]. It is filled
    /// once in Awake, so no open or close call can run before Awake.
    /// </summary>
    private Animator[] frobbleEyesAnim;

    void Awake()
    {
        frobbleEyesAnim = new Animator[frobbleEyes.Length];
        for (int i = 0; i < frobbleEyes.Length; i++)
        {
            frobbleEyesAnim[i] = frobbleEyes[i].GetComponent<Animator>();
        }

        // Closing immediately reads the cached animators, so this call has to come after the loop.
        CloseAllEyes(true);
    }
    public void OpenFrobbleEye(FrobbleEyePosition position)
    {
        if (position == FrobbleEyePosition.Center)
        {
            StartCoroutine(OpenThirthEye());
        }
        else
        {
            StartCoroutine(OpenFrobbleEyeRoutine(position));
        }
        
    }
    public void CloseAllEyes(bool immediately)
    {
        if (immediately)
        {
            for (int i = 0; i < frobbleEyes.Length; i++)
            {
                // The Animator is disabled first so it cannot overwrite the zero Y scale, which
                // flattens the eye shut.
                frobbleEyesAnim[i].enabled = false;
                frobbleEyes[i].transform.localScale = new Vector3(1, 0, 1);
            }
        }
        else
        {
            foreach (var a in frobbleEyesAnim)
            {
                // Re-enabled because the immediate path may have left it disabled.
                a.enabled = true;
                a.Play("FrobbleEyeClose");
            }
        }
        frobbleMouth.SetActive(false);
    }
    IEnumerator OpenFrobbleEyeRoutine(FrobbleEyePosition position)
    {
        GetFrobbleEyeAnim(position).enabled = true;
        GetFrobbleEyeAnim(position).Play("FrobbleEyeGeneration");

        // The clip length is found by name. If no clip matches, time stays 0 and idle starts on
        // the next frame. If several clips match, the last one wins.
        float time = 0;
        var ac = GetFrobbleEyeAnim(position).runtimeAnimatorController;
        for (int i = 0; i < ac.animationClips.Length; i++)
        {
            if (ac.animationClips[i].name == "FrobbleEyeGeneration")
            {
                time = ac.animationClips[i].length;
            }
        }

        yield return new WaitForSeconds(time);
        GetFrobbleEyeAnim(position).Play("FrobbleEyeIdle");
    }
    IEnumerator OpenThirthEye()
    {
        GetFrobbleEyeAnim(FrobbleEyePosition.Center).enabled = true;
        GetFrobbleEyeAnim(FrobbleEyePosition.Center).Play("Idle");
        GetComponent<Animator>().Play("FrobbleOpenThirthEye");

        frobbleMouth.SetActive(true);

        AudioClipManager.instance._bubblegeneator();

        yield return new WaitForSeconds(0.3f);

        // The center sequence ends by closing every eye and hiding the mouth it showed at its
        // start.
        CloseAllEyes(false);
        GetComponent<Animator>().Play("Idle");
    }

    GameObject GetFrobbleEye(FrobbleEyePosition position)
    {
        // Needs at least three eyes in center, left, right order, or indexing throws. Any other
        // enum value returns null.
        switch (position)
        {
            case FrobbleEyePosition.Left:
                return frobbleEyes[1];
            case FrobbleEyePosition.Right:
                return frobbleEyes[2];
            case FrobbleEyePosition.Center:
                return frobbleEyes[0];
        }
        return null;
    }
    Animator GetFrobbleEyeAnim(FrobbleEyePosition position)
    {
        switch (position)
        {
            case FrobbleEyePosition.Left:
                return frobbleEyesAnim[1];
            case FrobbleEyePosition.Right:
                return frobbleEyesAnim[2];
            case FrobbleEyePosition.Center:
                return frobbleEyesAnim[0];
        }
        return null;
    }
}
