/*
 * Drives a projectile that flies along its own right axis at a fixed speed. On its first trigger
 * contact with a TK2DRootObject it plays a hit sound, pushes and damages the target, and stops
 * handling hits. Unless the device lets it pass through, it then sticks to the target by parenting
 * to it and freezing its body. If the device is a returning type, it also enables the rope joint
 * and connects it to the body it hit. Arrows from non-returning devices destroy themselves after
 * destroyTime seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ZendaRa;

public class Arrow : TK2DRootObject
{
    //飞箭力度
    public float power;

    public ProjectileDevice device;
    public string attackTouchAudio;
    public float destroyTime = 5;
    //碰撞检查
    private bool isCanTrigger;
    private Collider2D collider;

    public Transform fixedPos;

	// Use this for initialization
	void Start ()
    {
        rgdBody2D = GetComponent<Rigidbody2D>();
        isCanTrigger = true;
        collider = GetComponent<Collider2D>();
        // Returning arrows stay alive so the rope attached to them keeps its anchor.
        if (!device.isBack)
        {
            StartCoroutine(DelayDestroy(destroyTime));
        }
    }

    private IEnumerator DelayDestroy(float time)
    {
        yield return new WaitForSeconds(time);
        Destroy(gameObject);
    }

    private void FixedUpdate()
    {
        if(rgdBody2D.bodyType == RigidbodyType2D.Dynamic)
        {
            // Velocity is rewritten every physics step, so gravity and drag never bend the flight
            // while the body is Dynamic; once impact makes it Static, this stops.
            rgdBody2D.velocity = transform.right * power;
        }
    }

    public override void OnMessage(TK2DRootObject tK2DRootObject, MyEventParameter args = null)
    {
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (!isCanTrigger)
        {
            return;
        }

        TK2DRootObject rootObject = collision.GetComponent<TK2DRootObject>();

        if (rootObject != null)
        {
            if (attackTouchAudio != null && attackTouchAudio != string.Empty)
            {
                AudioManager.Instance.PlayTone(attackTouchAudio);
            }

            //设置方向
            Vector3 forceVector = rgdBody2D.velocity.normalized * power;
            // The z component carries the ForceMode2D value rather than a direction, so the
            // receiver gets the push and its mode in one Vector3.
            forceVector.z = (int)ForceMode2D.Impulse;
            rootObject.OnForce(forceVector);
            rootObject.OnDamage(damage);

            if (!device.isThrough)
            {
                // Keeping the world pose leaves the arrow where it struck, after which it moves
                // with the target.
                transform.SetParent(rootObject.gameObject.transform,true);
                rgdBody2D.bodyType = RigidbodyType2D.Static;

                //不模拟分离
                rgdBody2D.simulated = false;
            }

            if (collider != null)
            {
                collider.enabled = false;
            }

            //反冲元件，固定位置连接Player :fixed rope:和spring
            if (device.isBack)
            {
                SpringJoint2D springJoint2D = fixedPos.GetComponent<SpringJoint2D>();
       
                if (springJoint2D != null)
                {
                    // This local hides the arrow's own rgdBody2D field; the rope is attached to
                    // the body that was hit, which may be null.
                    Rigidbody2D rgdBody2D = collision.GetComponent<Rigidbody2D>();
                    if (rgdBody2D != null)
                    {
                    }

                    //激活绳子
                    device.lastRope.GetComponent<FixedJoint2D>().enabled = true;
                    device.lastRope.GetComponent<FixedJoint2D>().connectedBody = rgdBody2D;

                    device.rope.gameObject.SetActive(true);
                }
            }

            // Cleared after the first handled hit, so later overlaps do nothing, even for
            // pass-through arrows.
            isCanTrigger = false;
        }
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
    }
}
