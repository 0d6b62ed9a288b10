/*
 * Shows a bomb's remaining count as TextMesh text and lowers it by one on each doCount call while
 * the bomb sits below y 5.
 */
using UnityEngine;

public class BombCounter : MonoBehaviour
{
    public GameObject counter;

    private MeshRenderer mr;

    private TextMesh tx;

    private int countnum = 5;

    private Vector3 msc = new Vector3(0.6f, 0.6f, 1f);
    private void Start()
    {
        this.mr = this.counter.transform.GetComponent<MeshRenderer>();
        this.mr.sortingOrder = 27;
        this.tx = this.counter.transform.GetComponent<TextMesh>();
        this.tx.text = this.countnum.ToString ();
        this.counter.transform.localScale = new Vector3(0.5f , 0.5f , 1f );
    }
    public void doCount()
    {
        if (base.transform.position.y < 5f)
        {
            this.countnum--;
        }
        this.tx.text = this.countnum.ToString();
    }
	
	/// <summary>
	/// Stores the value only; the text changes at Start or on the next doCount.
	/// </summary>
	public void setCount(int bombtimer)
	{
		this.countnum = bombtimer ;
		
	}
	
	public int getCount()
	{
		return this.countnum ;
	}
	
    private void Update()
    {
        
    }
}
