/*
 * A mine that explodes as soon as it receives OnForce or OnMessage. The explosion plays the Bomb
 * tone and the DL_bz effect, pushes TK2DRootObjects within explodeRadius outward, and then
 * destroys the mine. Because the push is sent through OnForce, another mine inside the radius can
 * detonate in turn, so mines can set each other off in a chain.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace ZendaRa.Racing
{
    public class LandMine : TK2DRootObject
    {
        public float explodePower;
        public float explodeRadius;
        public bool isFinishExplode;
        public float explodeDelayTime;
        public Color explodeAreaColor = Color.red;
        public XJDeviceType xjDeviceType { get; set; }
        private RaycastHit2D[] hit = new RaycastHit2D[10];

        private void Start()
        {
            SetLayer();
        }

        private IEnumerator DelayExplode(float time)
        {
            yield return new WaitForSeconds(time);
            Explode(null);
        }


        /// <summary>
        /// Any force sets the mine off, whatever its size or direction, unless the mine has already
        /// exploded.
        /// </summary>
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
            if (isFinishExplode)
            {
                return;
            }
            Explode(null);
        }

        public void Explode(Collider2D collider)
        {
            // The flag is set before anything is pushed. If this mine's own collider is among the
            // hits, its OnForce returns instead of exploding again.
            isFinishExplode = true;
            AudioManager.Instance.PlayTone("Bomb");
            ParticleManager.Instance.PlayEffect("DL_bz", this.transform.position, null);
            Physics2D.CircleCastNonAlloc(this.transform.position, explodeRadius, Vector2.up, hit, 0, layer);         

            // Slots past the number of hits keep a default entry with a null collider and are
            // skipped. The falloff is the same as FollowBomb's: power 100, radius 5 and a collider
            // 2 units away give 60.
            for (int i = 0; i < hit.Length; i++)
            {
                if (hit[i].collider != null)
                {
                    Transform tran = hit[i].collider.transform;
                    Vector3 distance = tran.position - transform.position;
                    float mag = distance.magnitude;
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


        private void OnTriggerStay2D(Collider2D collider)
        {
        }
    }
}
