/*
 * Holds a bomb static until OnMessage releases it. As a projectile, it then climbs along its right
 * axis with growing speed up to maxLineHeight, and is then sent once toward the position of the
 * object that released it. It explodes on any push through OnForce, or on touching a ground,
 * player or vehicle layer allowed by its isTouch flags. An explosion plays a sound and an effect,
 * pushes each TK2DRootObject found within explodeRadius away from the centre, and destroys the
 * bomb.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace ZendaRa.Racing
{
    /// <summary>
    /// 炸弹
    /// </summary>
    public class Bomb : TK2DRootObject
    {
        /// <summary>
        /// 设备类型
        /// </summary>
        public XJDeviceType xjDeviceType { get; set; }

        [Tooltip("The Explode Power")]
        public float explodePower;

        [Tooltip("The Explode Radius")]
        public float explodeRadius;
        [Tooltip("The color of the explode radius")]
        public Color explodeAreaColor = Color.red;

        /// <summary>
        /// Fixed capacity of 10: a cast that finds more colliders than this reports only 10 of
        /// them.
        /// </summary>
        private RaycastHit2D[] hit = new RaycastHit2D[10];
        private bool isFinishExplode;

        [Tooltip("The time of the delay of the explosion")]
        public float explodeDelayTime;

        private bool isStart;

        [Tooltip("The Bomb Run Speed")]
        public float runSpeed;

        private bool isLineStart;

        private Vector3 targetPos;

        [Tooltip("The Max Speed of the first step")]
        public float startMaxLineSpeed;
        [Tooltip("The Start Speed of the first step")]
        public float currStartLineSpeed;

        [Tooltip("The Acceleration of the first step")]
        public float lineA;

        [Tooltip("The Max Run Distance of the first step()")]
        public float maxLineHeight;
        private float currLineHeight;
        private float preY;

        [Tooltip("Is the device projectile")]
        public bool isProjectile;

        public bool isTouchGround = true;
        public bool isTouchPlayer;
        public bool isTouchVehicle;

        [Tooltip("A few seconds to open the collision box")]
        public float canAttackDelayTime;
        private float canAttackDelayTimer;
        private bool isCanAttack;

        // Use this for initialization
        void Start()
        {
            rgdBody2D = GetComponent<Rigidbody2D>();

            if (rgdBody2D != null)
            {
                // Starting Static keeps the bomb in place until OnMessage makes it Dynamic.
                rgdBody2D.bodyType = RigidbodyType2D.Static;
            }

            SetLayer();
        }

        private IEnumerator DelayExplode(float time)
        {
            yield return new WaitForSeconds(time);
            Explode(null);
        }

        public override void OnForce(Vector3 force)
        {
            if (isFinishExplode)
            {
                return;
            }
            Explode(null);
        }

        public override void OnMessage(TK2DRootObject tK2DRootObject, MyEventParameter args = null)
        {
            if (rgdBody2D != null)
            {
                rgdBody2D.bodyType = RigidbodyType2D.Dynamic;
                isLineStart = true;

                if (tK2DRootObject != null)
                {
                    // The target position is captured once, so later movement of that object is
                    // not followed. preY starts the climb measurement from here.
                    targetPos = tK2DRootObject.transform.position;
                    preY = transform.position.y;
                }
            }
        }

        public void FixedUpdate()
        {
            if (!isProjectile)
            {
                return;
            }

            // Turns the collider on once canAttackDelayTime has passed; this only runs for
            // projectiles.
            if (!isCanAttack)
            {
                canAttackDelayTimer += Time.fixedDeltaTime;
                if (canAttackDelayTimer >= canAttackDelayTime)
                {
                    GetComponent<Collider2D>().enabled = true;
                    isCanAttack = true;
                }
            }


            if (isLineStart)
            {
                rgdBody2D.velocity = transform.right * currStartLineSpeed;
                // Speed rises by lineA per second and is clamped to 0..startMaxLineSpeed: starting
                // at 2 with lineA 10 and a 0.02 s step, it becomes 2.2 on the next step.
                currStartLineSpeed += lineA * Time.fixedDeltaTime;
                currStartLineSpeed = Mathf.Clamp(currStartLineSpeed,0,startMaxLineSpeed);

                // The climb is summed from per-step changes in height, so downward movement
                // subtracts from it.
                currLineHeight += transform.position.y - preY;

                if (currLineHeight >= maxLineHeight)
                {
                    isLineStart = false;
                    isStart = true;
                }

                preY = transform.position.y;
            }
            else if (isStart)
            {
                // Velocity is set only once here; after that, the body flies freely under physics.
                rgdBody2D.velocity = CalculateHelper.GetSpeed(transform.position, targetPos, runSpeed);
                isStart = false;
            }

            //调整方向
            if (rgdBody2D.velocity != Vector2.zero)
            {
                // Turns the body so its right axis points along the current velocity.
                rgdBody2D.rotation = Quaternion.FromToRotation(Vector3.right, rgdBody2D.velocity).eulerAngles.z;
            }
        }

        /// <summary>
        /// 爆炸效果
        /// </summary>
        /// <param name="collider"></param>
        public void Explode(Collider2D collider)   
        {
            isFinishExplode = true;

            //播放爆炸声音
            AudioManager.Instance.PlayTone("Bomb");

            //展示爆炸特效
            ParticleManager.Instance.PlayEffect("Hedan",transform.position);

            // A circle cast with zero distance finds the colliders overlapping the radius on the
            // layers in layer; the direction does not matter at distance zero.
            Physics2D.CircleCastNonAlloc(transform.position, explodeRadius, Vector2.up, hit, 0, layer);

            for (int i = 0; i < hit.Length; i++)
            { 
                if (hit[i].collider != null)
                {
                    Transform hitTransform = hit[i].collider.transform;
                    Vector3 deltaPosition = hitTransform.position - transform.position;
                    float magnitude = deltaPosition.magnitude;

                    // Force falls off linearly from the centre: with explodePower 10 and
                    // explodeRadius 5, a target 2 away gets 10 × (1 − 0.4) = 6, and one at or
                    // beyond the radius gets 0.
                    Vector3 force = deltaPosition.normalized * explodePower * (1 - Mathf.Clamp01(magnitude / explodeRadius));

                    //爆炸代码
                    TK2DRootObject root = hitTransform.GetComponent<TK2DRootObject>();
                    if (root != null)
                    {
                        // The z component carries the ForceMode2D value, so the receiver applies
                        // the push as an impulse.
                        root.OnForce(new Vector3(force.x, force.y, (int)ForceMode2D.Impulse));
                    }
                }
            }

            Destroy(gameObject);
        }

        //触碰到Collider
        private void OnTriggerStay2D(Collider2D collider)
        {
            // isFinishExplode stops later contacts from starting another explosion while Destroy
            // is still pending.
            if (isFinishExplode)
                return;
            if (collider.gameObject.layer == LayerMask.NameToLayer("ground") && isTouchGround)
            {
                Explode(null);
            }

            if (collider.gameObject.layer == LayerMask.NameToLayer("player") && isTouchPlayer)
            {
                Explode(null);
            }

            if (collider.gameObject.layer == LayerMask.NameToLayer("vehicle") && isTouchVehicle)
            {
                Explode(null);
            }
        }
    }
}
