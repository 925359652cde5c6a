/*
 * Drives one physics body part of a character. In Start it caches its own Rigidbody2D,
 * SpriteRenderer and PolygonCollider2D. It then builds a hidden middle-damage sprite child and one
 * hidden, physics-enabled piece per explosion sprite, and picks the "player" or "vehicle" layer
 * from the character's DetachVehicle flag. Joint breaks are forwarded to the Character passed to
 * Init, so Init must run before a joint can break. Applied forces and collisions are compared with
 * maxEndureForce, and a head or trunk over that limit calls OnExplode, which releases the pieces
 * and marks the part exploded.
 */
using UnityEngine;
using ZendaRa;
using System.Collections.Generic;

public class BodyComponent : TK2DRootObject
{
    public enum BodyCompoonentStatus
    {
        Complete,
        TopInjured,
        BottomInjured,
        BothInjured,
        Explode,
    }
    /// <summary>
    /// Multiplies incoming damage in OnDamage before it is taken from the character's Blood, so 10
    /// damage with 1.5 removes 15.
    /// </summary>
    public float damageEndurance = 1f; //受伤系数
    /// <summary>
    /// PlayProperties destroys the shown blood object bloodingTime + 3 seconds later.
    /// </summary>
    public float bloodingTime;//喷血时间

    /// <summary>
    /// InitSelfComponents adds one child per explosion sprite; while this list is empty OnExplode
    /// does nothing.
    /// </summary>
    public List<GameObject> explodeGameObjs = new List<GameObject>(); //可被击碎的物品 由自己的子节点参数初始化

    /// <summary>
    /// Stays null when no middle injured sprite is assigned.
    /// </summary>
    private GameObject middleInjuredIcon;

    /// <summary>
    /// Limit checked against the applied force in OnForce and the momentum difference in
    /// OnCollisionEnter2D; only Head and Trunk parts explode when it is exceeded.
    /// </summary>
    public float maxEndureForce;

    public BodyType bodyType;

    public Rigidbody2D Rgdbody2D { get { return rgdBody2D; } }

    public InuredSpriteUnion injuredSpriteUnion;
  
    public SpriteRenderer SpriteRenderer { get { return spriteRenderer; } }
    public PolygonCollider2D BodyCollider2D { get { return bodyCollider2D; } }

    /// <summary>
    /// Writing this field directly skips the sprite swap done by the Status setter; OnExplode reads
    /// it to avoid exploding twice.
    /// </summary>
    public BodyCompoonentStatus status;
    /// <summary>
    /// Complete and Explode leave the current sprite alone; each injured state shows its matching
    /// sprite from injuredSpriteUnion.
    /// </summary>
    public BodyCompoonentStatus Status
    {
        get
        {
            return status;
        }
        set
        {
            status = value;
            switch (status)
            {
                case BodyCompoonentStatus.Complete:
                    break;
                case BodyCompoonentStatus.TopInjured:
                    SpriteRenderer.sprite = injuredSpriteUnion.topInjuredSprite;
                    break;
                case BodyCompoonentStatus.BottomInjured:
                    SpriteRenderer.sprite = injuredSpriteUnion.bottomInjuredSprite;
                    break;
                case BodyCompoonentStatus.BothInjured:
                    SpriteRenderer.sprite = injuredSpriteUnion.bothInjuredSprite;
                    break;

                case BodyCompoonentStatus.Explode:
                    break;

                default:
                    break;
            }
        }
    }

    Character character;

    protected SpriteRenderer spriteRenderer;
    PolygonCollider2D bodyCollider2D;



    void Awake()
    {
    }
    /// <summary>
    /// Components are fetched here rather than in Awake, so the accessors return null until Start
    /// has run.
    /// </summary>
    void Start()
    {
        GetSelfComponents();
        InitSelfComponents();
    }

    void GetSelfComponents()
    {
        rgdBody2D = this.transform.GetComponent<Rigidbody2D>();
        spriteRenderer = this.transform.GetComponent<SpriteRenderer>();
        bodyCollider2D = this.transform.GetComponent<PolygonCollider2D>();
        // Ensures InitSelfComponents can read the sprite slots without a null union.
        if (injuredSpriteUnion == null)
        {
            injuredSpriteUnion = new InuredSpriteUnion();
        }
    }

    void InitSelfComponents()
    {
        if (injuredSpriteUnion.middleInjuredSprite != null)
        {
            //添加受损中间地带的碎片
            middleInjuredIcon = new GameObject("middleInjuredIcon");
            middleInjuredIcon.transform.SetParent(transform);
            middleInjuredIcon.transform.localPosition = Vector3.zero;
            middleInjuredIcon.AddComponent<SpriteRenderer>().sprite = injuredSpriteUnion.middleInjuredSprite;
            middleInjuredIcon.SetActive(false);

        }
        // Each explosion sprite becomes a hidden child piece with its own collider, rigidbody and
        // BodyComponent.
        if (injuredSpriteUnion != null && injuredSpriteUnion.explodeInjuredSpriteList != null && injuredSpriteUnion.explodeInjuredSpriteList.Count > 0)
        {
            //添加可爆炸的碎片
            foreach (Sprite explodeSprite in injuredSpriteUnion.explodeInjuredSpriteList)
            {
                var newObj = new GameObject(explodeSprite.name);
                newObj.transform.SetParent(transform);
                newObj.transform.localPosition = Vector3.zero;
                this.explodeGameObjs.Add(newObj);
                newObj.AddComponent<SpriteRenderer>().sprite = explodeSprite;
                newObj.AddComponent<PolygonCollider2D>();
                newObj.AddComponent<Rigidbody2D>();
                // The piece stays inactive, so its own Start setup runs only once OnExplode
                // activates it.
                var bodyComponent = newObj.AddComponent<BodyComponent>();
                // The piece's type is offset from the parent's by its list position plus one: the
                // piece at index 0 gets bodyType + 1, at index 1 bodyType + 2.
                bodyComponent.bodyType = bodyType + explodeGameObjs.IndexOf(newObj) + 1;
                bodyComponent.enabled = true;
                newObj.transform.localScale = Vector3.one;
                newObj.SetActive(false);
            }

        }
        // The part collides on the "player" layer once the character has left the vehicle,
        // otherwise on the "vehicle" layer.
        if (Character.Instance.DetachVehicle)
        {
            ZendaRa.Utility.SetLayerId(transform, LayerMask.NameToLayer("player"));
        }
        else
        {
            ZendaRa.Utility.SetLayerId(transform, LayerMask.NameToLayer("vehicle"));
        }
        if (injuredSpriteUnion.normalSprite != null)
        {
            spriteRenderer.sprite = injuredSpriteUnion.normalSprite;
        }
    }

    /// <summary>
    /// Only a head hit by a needle kills the character; other parts ignore it.
    /// </summary>
    public override void OnNeedle(Transform transform)
    {
        if (bodyType == BodyType.Head)
        {
            Character.Instance.CharacterDead = true;
            Character.GameOver();
        }

    }

    public void Init(Character character)
    {
        this.character = character;
    }

    /// <summary>
    /// Called by Unity when a joint on this object breaks; needs Init to have set character.
    /// </summary>
    void OnJointBreak2D(Joint2D joint)
    {
        character.BodyJointBreak(joint, this);
    }

    /// <summary>
    /// Top and bottom damage combine: TopInjured arriving on a BottomInjured or BothInjured part
    /// gives BothInjured, otherwise TopInjured; BottomInjured is symmetric. MiddleInjured only
    /// reveals the middle sprite.
    /// </summary>
    public void BodyJointBreak(InjuredType injuredType, Transform injuredLocalPosition)
    {
        PlayProperties();
        switch (injuredType)
        {
            case InjuredType.None:

                break;
            case InjuredType.TopInjured:
                if (Status == BodyCompoonentStatus.BottomInjured || Status == BodyCompoonentStatus.BothInjured)
                {
                    Status = BodyCompoonentStatus.BothInjured;
                }
                else
                {
                    Status = BodyCompoonentStatus.TopInjured;
                }
                break;
            case InjuredType.BottomInjured:
                if (Status == BodyCompoonentStatus.TopInjured || Status == BodyCompoonentStatus.BothInjured)
                {
                    Status = BodyCompoonentStatus.BothInjured;
                }
                else
                {
                    Status = BodyCompoonentStatus.BottomInjured;
                }
                break;
            case InjuredType.MiddleInjured:
                middleInjuredIcon.SetActive(true);
                break;
            default:
                break;
        }
    }

    void PlayProperties()
    {
        // Finds the blood effect by name among this object's children and shows it before
        // scheduling its removal.
        var blood = transform.Find("Blood(Clone)");
        if (blood != null)
        {
            blood.gameObject.SetActive(true);
            Destroy(blood.gameObject, bloodingTime + 3);
        }
    }

    public override void OnForce(Vector3 force)
    {
        var f = (Vector2)force;
        // The z component is not a force axis here; it carries the ForceMode2D as an integer.
        var forceMode = (ForceMode2D)(int)force.z;
        rgdBody2D.AddForce(f, forceMode);
        // Only the x and y parts count, so a force of (30, 40, mode) has magnitude 50.
        if (f.magnitude > maxEndureForce)
        {
            if (bodyType == BodyType.Trunk || bodyType == BodyType.Head)
            {
                OnExplode();
            }
        }
    }

    public override void OnExplode()
    {
        // The status check stops a second explosion once the part is already Explode.
        if (explodeGameObjs.Count > 0 && status != BodyCompoonentStatus.Explode)
        {
            if (bodyType == BodyType.Head || bodyType == BodyType.Trunk)
            {
                // PlayerDead is posted only for a head or trunk, while the fight is not won and
                // the character is not already dead.
                if (!FightSceneManager.instance.isWin)
                {
                    if (!Character.Instance.CharacterDead)
                    {
                        Singleton<XJEventManager>.Instance.PostNotification("PlayerDead", true, new System.EventArgs());
                    }
                }
            }
            foreach (var explodePiece in explodeGameObjs)
            {
                explodePiece.SetActive(true);
                // Unparenting lets each piece move on its own, starting with the part's current
                // velocity.
                explodePiece.transform.SetParent(null);
                explodePiece.GetComponent<Rigidbody2D>().velocity = rgdBody2D.velocity;
                Debug.Log("Velocity" + gameObject.name);
            }

            // The setter leaves the sprite unchanged for Explode, so the sprite is cleared here to
            // hide the whole part.
            gameObject.GetComponent<SpriteRenderer>().sprite = null;
            Status = BodyCompoonentStatus.Explode;

        }

    }

    public override void OnDamage(float damage)
    {
        // All parts draw from the single shared Blood pool of Character.Instance.
        Character.Instance.Blood -= damage * damageEndurance;
    }

    void OnEnable()
    {
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        var deltaTime = Time.fixedDeltaTime;
        Vector2 otherVelocity = Vector2.zero;
        if (rgdBody2D != null)
        {
            var impactMass = rgdBody2D.mass;
            var originMass = impactMass;
            // Without a rigidbody on the other object, otherVelocity stays zero and impactMass
            // keeps this part's mass. A mass-2 part moving at (3, 4) into a wall then gives an
            // impact of 10.
            if (collision.transform.HasComponent<Rigidbody2D>())
            {
                otherVelocity = collision.transform.GetComponent<Rigidbody2D>().velocity;
                impactMass = collision.transform.GetComponent<Rigidbody2D>().mass;
            }
            Vector2 originVelocity = rgdBody2D.velocity;
            // The impact is the magnitude of the difference between the other body's momentum and
            // this part's momentum.
            var impactForce = (impactMass * otherVelocity - originMass * originVelocity).magnitude;
            if (impactForce > maxEndureForce)
            {
                if (bodyType == BodyType.Trunk || bodyType == BodyType.Head)
                {
                    OnExplode();
                }

            }
        }
    }
}
