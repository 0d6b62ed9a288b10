/*
 * Switches a Spine skeleton between run and idle animations and mirrors it by scale to face either
 * way.
 */
using UnityEngine;
using Spine.Unity;

public class RabbitGear : MonoBehaviour 
{
	enum RABBITGEARSTATE
	{
		RUN,
		IDLE
	}
	RABBITGEARSTATE state=RABBITGEARSTATE.IDLE;
	SkeletonAnimation sk;
	int direction;
	int time=0;
	float sc = 0.5f;

	// Use this for initialization
	void Start () 
	{
		sk = transform.GetComponent<SkeletonAnimation> ();
		setIdle ();
	}

	public void setRun()
	{
		sk.AnimationName = "run";
		time = 0;
		state = RABBITGEARSTATE.RUN;
	}

	public void setIdle()
	{
		sk.AnimationName = "Idle";	
		time = 0;
		state = RABBITGEARSTATE.IDLE;
	}

	public void setDirection(int dir)
	{
		direction=dir;
		// Direction 1 flips the x scale to -0.5; any other value keeps the default facing.
		if (direction == 1) {
			transform.localScale = new Vector3(-sc, sc, 1);
		}else {
			transform.localScale = new Vector3(sc, sc, 1);	
		}
	}

	// Update is called once per frame
	void Update () 
	{
		// Counts Update calls since the last state change; a run lasts 60 frames, then reverts to
		// idle.
		time++;
		switch (state)
		{
			case RABBITGEARSTATE.IDLE:
				break;
			case RABBITGEARSTATE.RUN:
				if (time == 60)
				{
					setIdle();
				}
				break;
		}
	}
}
