/*
 * Abstract base for enemies that sit on board bubbles. It holds the shared position, step and
 * timer fields that each subclass drives from its own Update, plus the hooked bubble and a private
 * type tag. Subclasses set the tag once in Awake through setType, and callers test it with the is…
 * predicates or getType. dummylist collects bubbles passed to addDummy, and each subclass decides
 * what to do with them. Every subclass must implement onLavaHit and setEnemy.
 */
using System.Collections.Generic;
using UnityEngine;
abstract public class Enemy :MonoBehaviour
{
    public float x;
    public float y;
    public float z;
    public float ox;
    public float oy;
    public float oz;
    public float stepy;
    public int moveTime;
    public int time;
    public GameObject avatar;
    public MAnimation anim;
    public Bubble hook;
    public bool isTopStar;
    public enum ENEMYTYPE
    {
        GHOSH,
        MORGANA,
        FROG,
        MICE,
        BIRD,
        BAT,
        CHAMELEON,
        ICE,
        FROBBLE,
        DRAGON,
        CARNIVOUS,
        NONE
    };

    protected Enemy()
    {

    }

    /// <summary>
    /// Per-frame multiplier applied to stepx and stepy by the subclasses' MOVETO movement, so 1
    /// means one full step per frame.
    /// </summary>
    public float STEP = 1f;
     public float stepx = 0.08f;
    public float m_angle = -0.8f;
    public  Vector3 m_position = Vector3.zero;
    public   Vector2 dir = Vector2.zero;
    public Vector2 normal = Vector2.zero;
    public Vector3 hookPos = Vector3.zero;
    
    public List<Bubble> dummylist = new List<Bubble>();
    
    /// <summary>
    /// Stays NONE until setType is called, so every is… predicate returns false on a fresh
    /// instance.
    /// </summary>
    private ENEMYTYPE type = ENEMYTYPE.NONE ;

    // Use this for initialization
    void Start()
    {

    }
    public void addDummy( Bubble bb)
    {
        dummylist.Add(bb);
    }
    public bool isMorgana()
    {
        return type == ENEMYTYPE.MORGANA;
    }
    public bool isFrog()
    {
        return type == ENEMYTYPE.FROG;
    }
    public bool isGhosh()
    {
        return type == ENEMYTYPE.GHOSH;
    }
    public bool isMice()
    {
        return type == ENEMYTYPE.MICE;
    }
    public bool isFrobble()
    {
        return type == ENEMYTYPE.FROBBLE;
    }
    public bool isBird()
    {
        return type == ENEMYTYPE.BIRD;
    }
    public bool isBat()
    {
        return type == ENEMYTYPE.BAT;
    }
    public bool isChameleon()
    {
        return type == ENEMYTYPE.CHAMELEON;
    }
    public bool isIce()
    {
        return type == ENEMYTYPE.ICE;
    }
    public bool isCarnivous()
    {
        return type == ENEMYTYPE.CARNIVOUS;
    }
    public void setType(ENEMYTYPE aType)
    {
        type = aType;
    }
    public ENEMYTYPE getType()
    {
        return type;
    }
    // Update is called once per frame
    void Update()
    {
    }
    public  abstract  void onLavaHit(List<Bubble> lst);

    public abstract void setEnemy( Enemy en);
}
