/*
 * A bomb that sits as a static body until OnMessage releases it as a dynamic one. It explodes
 * explodeDelayTime seconds after something on the vehicle layer enters one of its triggers. The
 * explosion plays the Hedan effect, pushes the TK2DRootObjects of up to ten colliders within
 * explodeRadius away from the bomb, and then destroys the bomb.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace ZendaRa.Racing
{
    public class FollowBomb : TK2DRootObject
    {
        public float explodePower;
        public float explodeRadius;
        public bool isFinishExplode;
        public float explodeDelayTime;
        public Color explodeAreaColor = Color.red;
        public Collider2D listenRange;
        public Collider2D touchRange;
        private RaycastHit2D[] hit = new RaycastHit2D[10];
        public XJDeviceType xjDeviceType { get; set; }

        #region DELEGATE

        public delegate void TouchEvent();

        #endregion

        private void Start()
        {           
            rgdBody2D = GetComponent<Rigidbody2D>();
            // The body is optional; without one the bomb never changes body type.
            if(rgdBody2D !=null)
                rgdBody2D.bodyType =  RigidbodyType2D.Static;
            SetLayer();
        }

        private IEnumerator DelayExplode(float time)
        {
            yield return new WaitForSeconds(time);
            // Each vehicle entry starts its own countdown, so this flag stops a later countdown
            // from exploding a second time.
            if (isFinishExplode) yield break;
            Explode(null);
        }


        public override void OnForce(Vector3 force)
        {
            if (isFinishExplode)
            {
                return;
            }
        }
        public override void OnMessage(TK2DRootObject tK2DRootObject, MyEventParameter args = null)
        {
            if (rgdBody2D != null)
                rgdBody2D.bodyType = RigidbodyType2D.Dynamic;
        }

        public void Explode(Collider2D collider)
        {
            isFinishExplode = true;            
            // The effect plays at the given collider's position, or at the bomb's own position
            // when none is passed.
            ParticleManager.Instance.PlayEffect("Hedan", collider != null ? collider.transform.position : this.transform.position, null);
            // A distance of 0 makes the cast a plain overlap test of the circle. At most
            // hit.Length colliders are recorded, filtered by the inherited layer value used as the
            // mask.
            Physics2D.CircleCastNonAlloc(this.transform.position, explodeRadius, Vector2.up, hit, 0, layer);
            for (int i = 0; i < hit.Length; i++)
            {
                if (hit[i].collider != null)
                {
                    Transform tran = hit[i].collider.transform;
                    Vector3 distance = tran.position - transform.position;
                    float mag = distance.magnitude;
                    // The force falls off linearly. With explodePower 100 and explodeRadius 5, a
                    // collider 2 units away gets 100 × (1 − 0.4) = 60, and one at 5 units or
                    // beyond gets 0. A collider at the exact centre gets nothing, because its zero
                    // offset normalizes to a zero vector.
                    Vector3 force = distance.normalized * explodePower * (1 - Mathf.Clamp01(mag / explodeRadius));
                    TK2DRootObject obj = tran.GetComponent<TK2DRootObject>();
                    if (obj != null)
                    {
					    obj.OnForce(new Vector3 (force.x, force.y, (int)ForceMode2D.Impulse));
                    }
                }
            }         
            GameObject.Destroy(this.gameObject);
        }


        private void OnTriggerEnter2D(Collider2D collider)
        {
            if (collider.gameObject.layer == LayerMask.NameToLayer("vehicle"))
            {
                StartCoroutine(DelayExplode(explodeDelayTime));
            }
        }
    }
}
