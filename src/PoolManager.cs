/*
 * Keeps reusable pools of bubble, ball, animation and sprite GameObjects so gameplay recycles
 * objects instead of creating new ones. Callers first supply templates through setBubbleTemplate,
 * setBallTemplate and setPrefabManager, may pre-fill pools, then request objects. A bubble or ball
 * is free while inactive, while animations and sprites are free when their component's getInUsed
 * says so. Bubble requests by id translate the id to a sprite index and take a sprite from the
 * sprite pool. When nothing is free, a new object is instantiated and appended, so pools only
 * grow.
 */
using UnityEngine;
using System.Collections.Generic;

public class PoolManager : MonoBehaviour {

	public static PoolManager m_instance=null;
	private GameObject bubble;
	private GameObject ball;
	private const int MAXPOOL=900;
	private PrefabManager m_prefabManager;

	/// <summary>
	/// Bubble copies; an entry counts as free while inactive. Nothing in this class removes
	/// entries, so the pool never shrinks.
	/// </summary>
	private List<GameObject> pool=new List<GameObject>();
	private List<GameObject> poolBall=new List<GameObject>();
	private List<GameObject> poolAnim=new List<GameObject>();
	private List<GameObject> poolSprite=new List<GameObject>();

	// Use this for initialization
	void Awake()
	{
		m_instance = this;
	}

	void Start () {
	}
	
	/// <summary>
	/// Falls back to a scene search, then to a fresh GameObject named PoolManager; such a new
	/// instance has no templates, so the template setters must run before bubble or ball requests.
	/// </summary>
	public static PoolManager getInstance()
	{
		if(m_instance==null)
		{  
			m_instance = FindObjectOfType<PoolManager>();
			if(m_instance==null)
				m_instance = new GameObject("PoolManager").AddComponent<PoolManager>();
		}

		return m_instance;
	}

	public void setPrefabManager(PrefabManager prefabM)
	{
		m_prefabManager=prefabM;
	}

	public void setBubbleTemplate(GameObject bubbleTemplate)
	{
		bubble=bubbleTemplate;
	}

	public void setBallTemplate(GameObject ballTemplate)
	{
		ball=ballTemplate;
	}

	/// <summary>
	/// Pre-fills the bubble pool with MAXPOOL (900) inactive copies; the bubble template must
	/// already be set.
	/// </summary>
	void doInit()
	{
		for (int i=0; i < MAXPOOL; i++) {
			GameObject go=(GameObject) GameObject.Instantiate(bubble);
			go.SetActive(false);
			pool.Add(go);
		}	
		m_instance=this; // re init to pressure , if it has error , this is the way to fix it
	}

	public void doInitBy(int max)
	{
		for (int i=0; i < max; i++) {
			GameObject go=(GameObject) GameObject.Instantiate(bubble);
			go.SetActive(false);
			pool.Add(go);
		}	
		m_instance=this; // re init to pressure , if it has error , this is the way to fix it
	}

	/// <summary>
	/// Returns the first inactive bubble, or a newly appended one, but leaves it inactive; until
	/// the caller activates it, a second call returns the same object.
	/// </summary>
	public GameObject getABubble()
	{
		GameObject go=null;
		for (int i=0; i < pool.Count; i++) {
			if(!pool[i].activeSelf)
			{
				go=pool[i];
				break;
			}
		}
		if(go==null)
		{
			go=(GameObject) GameObject.Instantiate(bubble);
			go.SetActive(false);
			pool.Add(go);
		}
		return go;

	}

	public GameObject getABubbleByID(int id)
	{

	

		int tempID = id;

		// Maps a bubble id to a sprite index, and ids that no branch matches keep their value. For
		// example, id -2 yields index 1, the same sprite as id 1, and id 6 shares index 5.
		if(id>=0&&id<6){
			// 0,1,2,3,4,5
			tempID = id;

		}else if(id==6){
			// black
			tempID = 5;
		}
		else if(id==-1){
			// lightning
			tempID =  6;
		}
		
		else if(id==-2){
			// arrow
			tempID =1;
		}
		else if(id==-3){
			// fire
			tempID =7;
		}
		else if(id==-7){
			//DRAGON
			tempID =12;
		}
		else if(id==8){
			//heart
			tempID =13;
		}
		else if(id==9){
			//caltrop
			tempID =14;
		}
		else if(id==-4){
			//boommerang
			tempID =15;
		}else if(id==-5){
			//externl
			tempID =16;
		}
		else if(id==-8)
		{
			//arrow left
			tempID =17;
		}else if(id==-9)
		{
			//arrow right
			tempID =18;
		}
		else if(id==-10)
		{
			//fly boomer
			tempID =20;
		}
		else if(id==-11)
		{
			//carnihhh
			tempID =21;
		}
		else if(id==-12)
		{
			tempID =22;
		}else if(id==-15)
		{
			tempID =23;
		}


		GameObject go=null;
		GameObject goObj=null;
		bool find=false;
		for (int i=0,length=pool.Count; i < length && find==false; i++) {
			goObj=pool[i];
			if(!goObj.activeSelf)
			{
				find=true;
				go=goObj;
			}
		}
		if(go==null)
		{
			go=(GameObject) GameObject.Instantiate(bubble);
			go.SetActive(false);
			pool.Add(go);

		}

		if(go!=null)
		{
			// Activates the bubble and marks it in use, then attaches a sprite from the sprite
			// pool, so each call also occupies one sprite entry.
			go.SetActive(true);
			go.GetComponent<Bubble>().setInUsed(true);
			go.GetComponent<Bubble>().doSetSprite(getASprite(tempID));
		}


		return go;

	}

	/// <summary>
	/// Modifiers 1, 2, 4 and 5 give fresh PrefabManager instances and 3 gives a pooled sprite at
	/// index 24; any other value gives null. None of these objects enter the bubble pool.
	/// </summary>
	public GameObject getABubbleByModifierID(int modifierID)
	{
		switch(modifierID)
		{
		  case 1:
			return PrefabManager.getInstacne().getBatPrefab();
		  case 2:
			return PrefabManager.getInstacne().getChameleonPrefab();

		    case 4:
		    case 5:
		    return PrefabManager.getInstacne().getCarnivousPrefab();

		    case 3:
		    return getASprite(24);
		  default:
		    return null;
		}
	}
	public GameObject getABubbleByIDfromTop(int id)
	{
		int tempID = id;
		
		// Same id table as getABubbleByID but shorter: -11, -12 and -15 match nothing here and
		// pass through unchanged.
		if(id>=0&&id<6){
			// 0,1,2,3,4,5
			tempID = id;
			
		}else if(id==6){
			// black
			tempID = 5;
		}
		else if(id==-1){
			// lightning
			tempID =  6;
		}
		
		else if(id==-2){
			// arrow
			tempID =1;
		}
		else if(id==-3){
			// fire
			tempID =7;
		}
		else if(id==-7){
			//DRAGON
			tempID =12;
		}
		else if(id==8){
			//heart
			tempID =13;
		}
		else if(id==9){
			//caltrop
			tempID =14;
		}
		else if(id==-4){
			//boommerang
			tempID =15;
		}else if(id==-5){
			//externl
			tempID =16;
		}
		else if(id==-8)
		{
			//arrow left
			tempID =17;
		}else if(id==-9)
		{
			//arrow right
			tempID =18;
		}
		else if(id==-10)
		{
			//fly boomer
			tempID =20;
		}
		
		
		GameObject go=null;
		GameObject goObj=null;
		bool find=false;
		int length=pool.Count;
		// Scans from the end, so the most recently added free bubble is reused first, whereas
		// getABubbleByID starts at the front.
		for (int i=length-1; i >= 0 && find==false; i--) {
			goObj=pool[i];
			if(!goObj.activeSelf)
			{
				find=true;
				go=goObj;
			}
		}
		if(go==null)
		{
			go=(GameObject) GameObject.Instantiate(bubble);
			go.SetActive(false);
			pool.Add(go);
			
		}
		
		if(go!=null)
		{
			go.SetActive(true);
			go.GetComponent<Bubble>().setInUsed(true);
			go.GetComponent<Bubble>().doSetSprite(getASprite(tempID));
		}

		return go;
		
	}

	/// <summary>
	/// Builds max inactive animations through the PrefabManager given to setPrefabManager, so that
	/// call must come first. Each prefab must already carry MAnimation, since only getAAnimation
	/// adds it when missing.
	/// </summary>
	public void InitAnim(int ID,int max)
	{
		
		for (int i=0; i < max; i++) {
			GameObject go=m_prefabManager.getAnimationByID(ID);
			go.SetActive(false);
			go.GetComponent<MAnimation>().setID(ID);
			poolAnim.Add(go);
		}	
	}

	public GameObject getAAnimation(int ID)
	{
		GameObject go=null;
		GameObject goj=null;
		bool b=false;
		for (int i=0,length=poolAnim.Count; i < length && b==false; i++) {
			goj=poolAnim[i];
			if(goj!=null && !goj.GetComponent<MAnimation>().getInUsed(ID))
			{
				b=true;
				go=goj;
			}
		}

		if(go==null)
		{
			go=m_prefabManager.getAnimationByID(ID);
			go.SetActive(true);
			if(go.GetComponent<MAnimation>()==null)
				go.AddComponent<MAnimation>();
			go.GetComponent<MAnimation>().setID(ID);
			poolAnim.Add(go);
		}
		return go;
	}

	public GameObject getASprite(int ID)
	{
		GameObject go=null;
		GameObject goj=null;
		bool b=false;
		for (int i=0,length=poolSprite.Count; i < length && b==false; i++) {
			goj=poolSprite[i];
			// Reuses the first sprite whose MSprite reports not in use for this ID. New sprites
			// come from the static PrefabManager instance, not the one set through
			// setPrefabManager.
			if(goj!=null && !goj.GetComponent<MSprite>().getInUsed(ID))
			{
				b=true;
				go=goj;
			}
		}
		
		if(go==null)
		{
		 	go=PrefabManager.getInstacne().getSpriteByID(ID);
			go.SetActive(true);
			go.AddComponent<MSprite>();
			go.GetComponent<MSprite>().setID(ID);
			poolSprite.Add(go);
		}
		// Activates reused entries too, so reused and new sprites both come back active.
		if (go != null)
						go.SetActive (true);

		return go;
	}

	public GameObject getABall()
	{
		GameObject go=null;
		GameObject goj=null;
		bool b=false;
		for (int i=0,length=poolBall.Count; i < length && b==false; i++) {
			goj=poolBall[i];
			if(!goj.activeSelf)
			{
				b=true;
				go=goj;
			}
		}
		
		if(go==null)
		{
			go=(GameObject) GameObject.Instantiate(ball);
			go.SetActive(false);
			poolBall.Add(go);
		}
		// Unlike getABubble, this activates the ball before returning it. The ball template must
		// be set first.
		if(go!=null)go.SetActive(true);
		
		return go;
	}
}
