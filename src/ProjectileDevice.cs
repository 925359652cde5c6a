/*
 * A turret that turns toward a collider tagged "mainPart" while it stays inside the trigger, and
 * fires at it on a fixed delay. OnTriggerStay2D adds the physics step to timer and eases the
 * device's rotation toward the target. When timer reaches delayIime, it resets timer, starts the
 * sprite animation and calls SpawnArrow. SpawnArrow spends one of the shootTime shots, placing a
 * projectile at sendPos with the device's rotation and giving it this device's damage. Leaving the
 * trigger resets the timer and stops the animation and the particle.
 */
using UnityEngine;
using ZendaRa;

/// <summary>
/// 投射装置Shoot
/// </summary>
public class ProjectileDevice : TK2DRootObject
{
    public GameObject projectile;
    public float delayIime;
    public Transform sendPos;
    public Transform device;
    float timer;
    public Transform rope;
    public Transform lastRope;
    ActorState actorState;
    public Transform attackPos;
    public bool isBack;
    public bool isThrough;
    [Tooltip("aim speed")]
    [SerializeField]
    float aimSpeed;
    public int shootTime;
    public GameObject attackParticle;
    ContinuityAnimation spritesAnimation;
    public string audioName;
    public Transform arrowInstance;

    void Start()
    {
        rgdBody2D = GetComponent<Rigidbody2D>();

        spritesAnimation = GetComponentInChildren<ContinuityAnimation>();
        if (spritesAnimation != null)
        {
            spritesAnimation.Play(false);
        }
    }

    void SpawnArrow()
    {
        // When no shots remain, nothing is spawned and the particle is hidden; for example,
        // shootTime 3 gives exactly three shots.
        if (shootTime <= 0)
        {
            if (attackParticle != null)
            {
                attackParticle.SetActive(false);
            }
            return;
        }
            
        GameObject o = null;
        // On the final shot (shootTime 1), a device whose name lacks "GunMachine" fires the
        // arrowInstance object itself rather than a clone, while GunMachine devices always clone.
        if (shootTime <= 1)
        {
            if (this.gameObject.name.Contains("GunMachine"))
            {
                o = Instantiate(arrowInstance, null).gameObject;
            }
            else
            {
                o = arrowInstance.gameObject;
            }
        }
        else
        {
            o = Instantiate(arrowInstance, null).gameObject;
        }
        o.transform.position = sendPos.position;
        o.transform.rotation = device.transform.rotation;
        Arrow arrow = o.GetComponent<Arrow>();
        if (arrow != null)
        {
            arrow.enabled = true;
        }
        Rigidbody2D bullet = o.GetComponent<Rigidbody2D>();
        if (bullet != null)
        {
            // Switching the body to Dynamic lets physics move the projectile once it is activated
            // below.
            bullet.bodyType = RigidbodyType2D.Dynamic;
        }
        if (isPlayMusic && audioName != null && audioName!=string.Empty)
        {
            AudioManager.Instance.PlayTone(audioName);
        }
        if (this.gameObject.name.Contains("GunMachine"))
        {
            if (attackParticle != null && attackParticle.activeSelf == false)
            {
                attackParticle.SetActive(true);
            }
        }
        TK2DRootObject root = o.GetComponent<TK2DRootObject>();
        if (root != null)
        {
            // The projectile inherits this device's damage value.
            root.damage = this.damage;
        }
        o.SetActive(true);

        // The count drops only after a projectile was actually set up, so shootTime always holds
        // the shots still remaining.
        shootTime--;
    }

    void FixedUpdate()
    {
        
    }

    public override void OnMessage(TK2DRootObject tK2DRootObject, MyEventParameter args = null)
    {
        base.OnMessage(tK2DRootObject);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
       
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.tag == "mainPart")
        {
            // Stay callbacks run on the physics step, so adding fixedDeltaTime here measures time
            // spent inside the trigger.
            timer += Time.fixedDeltaTime;
            Vector3 dir = collision.transform.position-sendPos.position;
            dir = dir.normalized;
            // FromToRotation(Vector3.right, dir) points the device's local x axis at the target,
            // and each step the Lerp covers fixedDeltaTime*aimSpeed of the remaining turn; for
            // example, aimSpeed 5 at a 0.02 step closes 10% of the gap per step.
            device.rotation = Quaternion.Lerp(device.rotation, Quaternion.FromToRotation(Vector3.right, dir), Time.fixedDeltaTime * aimSpeed);
            // With delayIime 1 and a 0.02 step, a shot fires after about every 50 stay callbacks.
            if (timer >= delayIime)
            {
                timer = 0;
                if (spritesAnimation != null)
                {
                    spritesAnimation.Play(true);
                    if (attackParticle != null) attackParticle.SetActive(true);
                }
                SpawnArrow();
            }
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.tag == "mainPart")
        {
            // Resetting here means a target that re-enters waits a full delay before the next
            // shot.
            timer = 0;
            if (spritesAnimation != null)
            {
                spritesAnimation.Play(false);
            }
            if (attackParticle != null)
            {
                attackParticle.SetActive(false);
            }
        }
    }
}
