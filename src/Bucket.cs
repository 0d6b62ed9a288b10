using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Bucket : MonoBehaviour
{
    private Animator an;

    // Start is called before the first frame update
    void Start()
    {
        an = transform.GetComponent<Animator>();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void setHotPot(bool ison)
    {
        if (ison)
        {
            an.SetInteger("vibrate", 1);
            
        }
        else
        {
            an.SetInteger("vibrate", 2);

        }
    }
}
