/*
 * Holds prefab references assigned in the Unity inspector and hands out new instances of them.
 * Each getter calls Instantiate, so each call returns a fresh copy that the caller owns. Sprite
 * and animation prefabs are picked by index from arrays, the rest by named field. A static
 * instance, set in Awake and Start, lets PoolManager reach it through getInstacne without a direct
 * reference.
 */
using UnityEngine;

public class PrefabManager : MonoBehaviour {
	
	public static PrefabManager m_instance=null;
	
	//prefab pub static var animator
	public GameObject[] animPrefabs;	
	/// <summary>
	/// Indexed by the sprite ids that PoolManager passes to getSpriteByID, so element order must
	/// match those indices, for example index 24 for the modifier-3 sprite.
	/// </summary>
	public GameObject[] spritePrefabs;	


	public GameObject dotPrefab;
	public GameObject morganaPrefab;
	public GameObject ghoshPrefab;

	public GameObject rainbowPrefab;
	public GameObject lavaPrefab;
	public GameObject frogPrefab;
	public GameObject micePrefab;
	public GameObject birdPrefab;
	public GameObject topstarPrefab;
	public GameObject frobblePrefab;
	public GameObject fairyPrefab;
	public GameObject fairyMagicPrefab;

	public GameObject batPrefab;
	public GameObject chameleonPrefab;
	public GameObject icePrefab;
	public GameObject handMidas;

	public GameObject dragonPrefab;
	public GameObject dragonBulletPrefab;

	public GameObject carnivousPrefab;

	public GameObject activeBoosterItem;
	public GameObject activeBoosterBg;

	public GameObject effCongratPrefab;
	public GameObject effSkyPrefab;
	public GameObject effFireWorkPrefab;
	public GameObject effStarPrefab;

	public GameObject effPreWin;
	public GameObject raibowEff;

	// Use this for initialization
	void Awake() {
		m_instance = this;	
		
	}
	
	void Start () {	
		m_instance = this; // re init to pressure for bug
		
	}
	
	
	
	
	/// <summary>
	/// Returns the stored instance or searches the scene. Unlike PoolManager.getInstance it never
	/// creates one, so the result is null when no PrefabManager exists.
	/// </summary>
	public static PrefabManager getInstacne()
	{
		if(m_instance==null)
		{  
			m_instance = FindObjectOfType<PrefabManager>();   
			
		}
		
		return m_instance;
	}

	public GameObject getSpriteByID(int id)
	{
		GameObject  gprefab=null;
		int length=spritePrefabs.Length;
		// Only ids from 0 to length minus 1 select a prefab; with eight prefabs, id 7 is the last
		// valid one.
		if(id >= 0 && id <length)
		{
			gprefab=spritePrefabs[id];
		}
		GameObject go=(GameObject) GameObject.Instantiate(gprefab);
		return go;
		
	}
	
	public GameObject getAnimationByID(int id)
	{
		GameObject  gprefab=null;
		int length=animPrefabs.Length;
		// Same index rule against animPrefabs; InitAnim and getAAnimation rely on these ids.
		if(id >= 0 && id <length)
		{
			gprefab=animPrefabs[id];
		}
		
		GameObject go=(GameObject) GameObject.Instantiate(gprefab);
	
		return go;
		
	}
	
	/// <summary>
	/// This getter and the named getters below instantiate their prefab afresh on every call;
	/// nothing here is pooled or reused.
	/// </summary>
	public GameObject getDotPrefab()
	{
		GameObject go=(GameObject) GameObject.Instantiate(dotPrefab);
		return go;
		
	}

	public GameObject getMorganaPrefab()
	{
		GameObject go=(GameObject) GameObject.Instantiate(morganaPrefab);

		return go;
	}

	public GameObject getGhoshPrefab()
	{
		GameObject go=(GameObject) GameObject.Instantiate(ghoshPrefab);
		
		return go;
	}

	public GameObject getLavaPrefab()
	{
		GameObject go=(GameObject) GameObject.Instantiate(lavaPrefab);
		
		return go;
	}

	public GameObject getRainbowPrefab()
	{
		GameObject go=(GameObject) GameObject.Instantiate(rainbowPrefab);
		
		return go;
	}

	public GameObject getFrogPrefab()
	{
		GameObject go=(GameObject) GameObject.Instantiate(frogPrefab);
		
		return go;
	}

	public GameObject getMicePrefab()
	{
		GameObject go=(GameObject) GameObject.Instantiate(micePrefab);
		
		return go;
	}

	public GameObject getBirdPrefab()
	{
		GameObject go=(GameObject) GameObject.Instantiate(birdPrefab);
		
		return go;
	}

	public GameObject getTopstarPrefab()
	{
		GameObject go=(GameObject) GameObject.Instantiate(topstarPrefab);
		
		return go;
	}

	public GameObject getFrobblePrefab()
	{
		GameObject go=(GameObject) GameObject.Instantiate(frobblePrefab);
		
		return go;
	}

	public GameObject getBatPrefab()
	{
		GameObject go=(GameObject) GameObject.Instantiate(batPrefab);
		
		return go;
	}

	public GameObject getChameleonPrefab()
	{
		GameObject go=(GameObject) GameObject.Instantiate(chameleonPrefab);
		
		return go;
	}

	public GameObject getIcePrefab()
	{
		GameObject go=(GameObject) GameObject.Instantiate(icePrefab);
		return go;
	}
	/// <summary>
	/// Maps 1 to bat, 2 to chameleon and 3 to ice, and anything else to null.
	/// PoolManager.getABubbleByModifierID differs: it sends 3 to a pooled sprite and also handles 4
	/// and 5.
	/// </summary>
	public GameObject GetPrefabByModifier(int modifierID)
	{
		switch(modifierID)
		{
		case 1:
			return getBatPrefab();
		case 2:
			return getChameleonPrefab();
		case 3:
			return getIcePrefab();
		default:
		    return null;
		}
	}

	public GameObject getDragonPrefab()
	{
		GameObject go=(GameObject) GameObject.Instantiate(dragonPrefab);
		
		return go;
	}
	public GameObject getDragonBulletPrefab()
	{
		GameObject go=(GameObject) GameObject.Instantiate(dragonBulletPrefab);
		
		return go;
	}
	public GameObject getCarnivousPrefab()
	{
		GameObject go=(GameObject) GameObject.Instantiate(carnivousPrefab);
		
		return go;
	}

}
