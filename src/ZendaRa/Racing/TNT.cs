/*
 * An explosive that stays static until a force or a message arrives, then explodes after
 * explodeDelayTime. Explode marks the charge as finished, plays "Bomb" and finds up to 10
 * colliders within explodeRadius, filtered by layer. Each hit that has a TK2DRootObject gets a
 * push away from the blast, weaker with distance, and then the charge destroys itself. Every
 * OnForce or OnMessage call starts its own delayed coroutine, and isFinishExplode stops any later
 * ones.
 */
using UnityEngine;

namespace ZendaRa.Racing
{
    /// <summary>
    /// 爆炸物
    /// </summary>
    public class TNT : TK2DRootObject {

        public float explodePower;
        public float explodeRadius;
        /// <summary>
        /// A fixed buffer of 10, so any hits beyond ten are dropped.
        /// </summary>
        RaycastHit2D[] hit = new RaycastHit2D[10];
        public Color explodeAreaColor = Color.red;
        public XJDeviceType xjDeviceType { get; set; }
        public bool isFinishExplode;
        public float explodeDelayTime;

        private void Start () {
            rgdBody2D = GetComponent<Rigidbody2D> ();
            if (rgdBody2D != null)
            {
                // The body is made Static so the charge stays in place until it explodes.
                rgdBody2D.bodyType = RigidbodyType2D.Static;
            }
            SetLayer ();
        }

        private System.Collections.IEnumerator DelayExplode(float time)
        {
            yield return new WaitForSeconds(time);
            // Stops a second explosion when several delayed coroutines were started.
            if (isFinishExplode) yield break;
            Explode (null);
        }
        
        public override void OnForce (Vector3 force)
        {
            StartCoroutine(DelayExplode(explodeDelayTime));
        }

        public override void OnMessage (TK2DRootObject tK2DRootObject, MyEventParameter args = null)
        {
            StartCoroutine(DelayExplode(explodeDelayTime));
        }

        //爆炸碰到物体
        public void Explode(Collider2D collider)
        {
            isFinishExplode = true;
            AudioManager.Instance.PlayTone("Bomb");
            // A cast with zero distance acts as an overlap test of the circle.
            Physics2D.CircleCastNonAlloc(transform.position, explodeRadius, Vector2.up, hit, 0, layer);
            for (int i = 0; i < hit.Length; ++i)
            {
                if (hit[i].collider != null)
                {
                    Transform target = hit[i].collider.transform;
                    Vector3 direction = target.position - transform.position;
                    float dis = direction.magnitude;

                    // Falloff is linear: with radius 5, power 100 and a target 2 away, the force
                    // is 100*(1-0.4)=60, and at or beyond the radius it clamps to 0.
                    Vector3 force = direction.normalized * explodePower * Mathf.Clamp01(1 - dis / explodeRadius);
                    TK2DRootObject obj = target.GetComponent<TK2DRootObject>();
                    if (obj != null)
                    {
                        // The z component carries the ForceMode2D.Impulse value as a number for
                        // the receiver.
                        obj.OnForce(new Vector3(force.x,force.y,(int)ForceMode2D.Impulse));
                    }
                }
            }
            Destroy(gameObject);
        }

        void OnTriggerStay2D (Collider2D collider)
        {
        }
    }
}
