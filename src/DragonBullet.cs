/*
 * Flies a projectile to a target bubble over one second, then hands that bubble to the board's
 * sleepy or carnivorous handling and removes it, destroys itself and starts animation 22 where it
 * landed. Update discards the projectile early if its target dies first.
 */
using UnityEngine;
using Vectrosity;
using System;

public class DragonBullet : MonoBehaviour
{


    Bubble target;
    public GameObject effect;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // A null target, from fireToTarget never being called or being called with null, leaves
        // the projectile alive.
        if (target != null && !target.getAlive())
        {
            gameObject.SetActive(false);
            Destroy(gameObject);
        }
    }

    public void fireToTarget(Bubble bb)
    {
        target = bb;
        if (bb != null && bb.getAlive())
        {
            float deltaX = bb.transform.position.x - transform.position.x;
            float deltaY = bb.transform.position.y - transform.position.y;

            // The vector points from the target back to the projectile; its angle from up sets the
            // effect's rotation.
            Vector2 targetV = new Vector2(-deltaX, -deltaY);
            targetV.Normalize();

            float angle = Util.getInstance().getAngleOfTwoVector(Util.getInstance().getUp(), targetV);

            if (effect != null)
            {
                effect.transform.localRotation = Quaternion.Euler(0, 0, angle);
            }

            // The destination is the target's position at firing time; the tween does not follow a
            // moving bubble.
            LeanTween.move(this.gameObject, bb.transform.position, 1.0f).setOnComplete(() =>
            {
                if (bb.isSleepy())
                {
                    BubbleBoard.getInstance().doFindSleepy(bb);
                }
                else if (bb.isCarnivousLeaf() || bb.isCarnivousRoot())
                {
                    bb.clearCarnivous();
                }
                BubbleBoard.getInstance().removeABubbleAndProcess(bb);
                gameObject.SetActive(false);
                Destroy(gameObject);

                int animationID = 22;

                GameObject animation = BubbleBoard.getInstance().getAnimationByID(animationID);

                animation.SetActive(true);
                MAnimation animationScript = animation.GetComponent<MAnimation>();
                animationScript.setInUsed(true);
                animationScript.setRebind();
                // Destroy takes effect after the frame, so this transform is still readable here.
                animation.transform.localPosition = this.transform.localPosition;
            });
        }
    }

    public void setOnDead()
    {

    }
}
