/*
 * An enemy that sits on a board bubble and is drawn as one of three plant parts: root, leaf or
 * branch. Awake scales it to bubble size, sets its step and direction values, builds six branch
 * sprites around its center and picks one of two leaf objects at random. Callers then choose the
 * part through setCarnivousType, setRoot, setLeaf or setBranch, and setHook binds it to the bubble
 * whose position Update copies while the state is STATIC. A held enemy flagged isTopStar is hidden
 * when attached and told setOnDead when cleared.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine.Events;

public class Carnivous : Enemy
{


    public enum CARNIVOUS { STATIC, DEAD, MOVETO, HITED };
    public enum CARNIVOUSTYPE { ROOT, LEAF, BRANCH };

    public Carnivous.CARNIVOUS state;
    public CARNIVOUSTYPE mtype;
    public SkeletonAnimation skeleton;
    public Enemy m_enemy;
    public GameObject leaf;
    public GameObject leaf2;
    private GameObject chosenLeaf;
    public GameObject branch1;
    public GameObject branch2;
    private GameObject[] branches;
    public GameObject root;

    /// <summary>
    /// Awake runs before any caller can reach setBranch, setLeaf or resetBranchOrder, which all
    /// rely on the branches array and chosenLeaf built here.
    /// </summary>
    void Awake()
    {

        gameObject.transform.localScale = new Vector3(GameManager.BUBBLE_SCALE, GameManager.BUBBLE_SCALE, 1f); //scale of the enemy is the same size of the bubbles
        STEP = 1;
        stepx = 0.08f;
        stepy = 0f;
        m_angle = 0f;
        dir = new Vector2(0.01f, 0);
        setType(Enemy.ENEMYTYPE.CARNIVOUS);
        generateBranchs();



    }

    /// <summary>
    /// Lays out six branches in 60-degree steps: indices 0 to 2 rotate by 0, 60 and 120 degrees,
    /// and indices 3 to 5 repeat those angles mirrored on x.
    /// </summary>
    private void generateBranchs()
    {
        branches = new GameObject[6];
        
        for (int i=0; i< 6; i++)
        {
        
            GameObject branch = null;
            // The integer overload of Random.Range excludes its upper bound, so idx is 0 or 1 and
            // each branch is branch2 or branch1 with equal odds.
            int idx = Random.Range(0, 2);
            if (idx == 1)
                 branch = Instantiate(branch1);
            else if (idx == 0)
                branch = Instantiate(branch2);
            
            branch.transform.parent = transform;
            branch.transform.localPosition = Vector3.zero;
            if (i == 0)
            {
                branch.transform.Rotate(new Vector3(0f, 0f, 0f));
            }
            else if(i == 1)
            {
                branch.transform.Rotate(new Vector3(0f, 0f, 60));
            }
            else if (i == 2)
            {
                branch.transform.Rotate(new Vector3(0f, 0f, 120));
            }
            else if (i == 3)
            {
                // A scale of -1 on x mirrors the branch rather than rotating it.
                branch.transform.localScale = new Vector3(-1f, 1f, 1f);
            }
            else if (i == 4)
            {
                branch.transform.localScale = new Vector3(-1f, 1f, 1f);
                branch.transform.Rotate(new Vector3(0f, 0f, 60));
            }
            else if (i == 5)
            {
                branch.transform.localScale = new Vector3(-1f, 1f, 1f);
                branch.transform.Rotate(new Vector3(0f, 0f, 120));
            }

            branches[i] = branch;

        }
        // Gives 1 or 2, so leaf and leaf2 each have a one in two chance of becoming chosenLeaf.
        int rand = Random.Range(1, 3);
        if (rand == 1)
        {
            chosenLeaf = leaf;
        }
        else
        {
            chosenLeaf = leaf2;
        }
    }

    /// <summary>
    /// Hides a top-star enemy while this plant holds it; clearEnemy later ends it.
    /// </summary>
    public override void setEnemy(Enemy aenemy)
    {
        m_enemy = aenemy;

        if (m_enemy != null && m_enemy.isTopStar)
        {
            TopStar topStar = (TopStar)m_enemy;
            topStar.setVisible(false);

        }

        
    }

    public Enemy getEnemy()
    {
        return m_enemy;
    }

    public void clearEnemy()
    {
        Enemy enemy = this.getEnemy();
        if (enemy != null && enemy.isTopStar)
        {
            TopStar topStar = (TopStar)enemy;
            topStar.setOnDead();
        }

        m_enemy = null;
    }

    public override void onLavaHit(List<Bubble> lst)
    {

    }

    /// <summary>
    /// The root and leaf cases hide both leaves; the leaf case does not show chosenLeaf, unlike
    /// setLeaf. Any other modifier only sets the type and leaves every object as it was.
    /// </summary>
    public void setCarnivousType(int modifier)
    {
        if (modifier == Const.BUBBLE_MODIFYER_CARNIVOUS_ROOT)//root
        {
            mtype = CARNIVOUSTYPE.ROOT;
            leaf2.SetActive(false);
            leaf.SetActive(false);
            root.SetActive(true);

        }
        else if (modifier == Const.BUBBLE_MODIFYER_CARNIVOUS_LEAF)//leaf
        {
            mtype = CARNIVOUSTYPE.LEAF;
            leaf2.SetActive(false);
            leaf.SetActive(false);
            root.SetActive(false);
        }
        else
            mtype = CARNIVOUSTYPE.BRANCH;
    }


    /// <summary>
    /// i is an index from 0 to 5 into the branches built in Awake. When the hook bubble reports a
    /// carnivous root, the root object is left alone and the branch is drawn at sorting order 9;
    /// otherwise the root is hidden.
    /// </summary>
    public void setBranch(int i, bool ison)
    {
        mtype = CARNIVOUSTYPE.BRANCH;
        leaf2.SetActive(false);
        leaf.SetActive(false);
        if (hook.isCarnivousRoot())
            branches[i].GetComponent<SpriteRenderer>().sortingOrder = 9;
        else
            root.SetActive(false);
        branches[i].SetActive(ison);

        
    }

    /// <summary>
    /// Applies one sorting order to all six branches.
    /// </summary>
    public void resetBranchOrder(int order)
    {
        for (int i=0; i<6; i++)
        {
            branches[i].GetComponent<SpriteRenderer>().sortingOrder = order;
        }
    }

    public void setRoot()
    {
        mtype = CARNIVOUSTYPE.ROOT;
        leaf2.SetActive(false);
        leaf.SetActive(false);
        root.SetActive(true);

    }

    public void setLeaf()
    {
        mtype = CARNIVOUSTYPE.LEAF;
        leaf2.SetActive(false);
        leaf.SetActive(false);
        // Both leaves are hidden first, so only the randomly chosen one ends up visible.
        chosenLeaf.SetActive(true);
        root.SetActive(false);
    }

    public void clearRoot()
    {
        hook.clearRoot();
    }


    public bool isRoot()
    {
        return this.mtype == CARNIVOUSTYPE.ROOT;
    }

    public bool isABranch()
    {
        return this.mtype == CARNIVOUSTYPE.BRANCH;
    }

    public void setAsBranch()
    {
        mtype = CARNIVOUSTYPE.BRANCH;
    }

    /// <summary>
    /// Stores the hook bubble's local position in the inherited x, y and m_position fields as well
    /// as hookPos.
    /// </summary>
    public void setHook(Bubble abubble)
    {
        hook = abubble;
        hookPos = hook.transform.localPosition;
        x = hookPos.x;
        y = hookPos.y;
        m_position = hookPos;
    }


    public void setVisible(bool ison)
    {
        this.gameObject.SetActive(ison);
    }

    void Update()
    {
       
            switch (state)
            {
                case CARNIVOUS.STATIC:
                    if (hook != null)
                    {
                        float hookY = this.hook.transform.localPosition.y;
                        // Only a change in the hook's y triggers the copy; position and rotation
                        // are then taken over together.
                        if (hookY != this.transform.localPosition.y)
                        {
                            this.transform.localPosition = hook.transform.localPosition;
                            this.transform.localRotation = hook.transform.localRotation;
                        }
                    }

                    break;
                case CARNIVOUS.DEAD:


                    break;
                case CARNIVOUS.HITED:
                    break;
            }

    }

   

    /// <summary>
    /// The state change is made just before the game object is destroyed.
    /// </summary>
    public void setDead()
    {
        state = CARNIVOUS.DEAD;
        

        
        Object.Destroy(this.gameObject);
    }

}
