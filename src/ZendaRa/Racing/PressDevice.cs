/*
 * Cycles a pressing body through three states in FixedUpdate. State 0 waits for sendIntervalTime.
 * State 1 pushes the body along its up axis with sendPower for sendPowerLastTime. State 2 pushes
 * it back down with backPower until a collider named start enters its trigger, which returns it to
 * state 0.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
namespace ZendaRa.Racing
{
    public class PressDevice : TK2DRootObject
    {
        public float sendIntervalTime;
        public float sendPowerLastTime;
        public float sendPower;
        public float backPower;
        private float intervalTimer;
        private float sendLastTimer;
        /// <summary>
        /// 0 means waiting, 1 pushing out and 2 pushing back. The field is public, so the starting
        /// phase can be set from outside.
        /// </summary>
        public int state;
        public float power;
        public float delayTime;
        private bool isStay;
        private bool isCanPopUp;
        private float timer;

        private float showTime;
        private void Start()
        {
            rgdBody2D = GetComponent<Rigidbody2D>();
        }
        private IEnumerator DelayPopup(float time)
        {
            yield return new WaitForSeconds(time);
            Popup(null);
        }

        /// <summary>
        /// Needs a non-null collider, and sends a vehicle's TK2DRootObject an impulse of power
        /// along this object's up axis.
        /// </summary>
        public void Popup(Collider2D collider)
        {
            if (collider.gameObject.layer == LayerMask.NameToLayer("vehicle"))
            {
                Rigidbody2D rgd = collider.gameObject.GetComponent<Rigidbody2D>();
                if (rgd != null)
                {

                    Vector2 dir = transform.up;
                    TK2DRootObject obj = collider.gameObject.GetComponent<TK2DRootObject>();
                    if (obj != null)
                    {
                        // z carries ForceMode2D.Impulse as a number for OnForce to decode.
                        obj.OnForce(new Vector3(dir.x * power, dir.y * power, (int)ForceMode2D.Impulse));
                    }
                }
            }
        }

        private void FixedUpdate()
        {
            if (state == 0)
            {
                intervalTimer += Time.fixedDeltaTime;
                if (intervalTimer >= sendIntervalTime)
                {
                    intervalTimer = 0;
                    state = 1;
                }
            }
            else if (state == 1)
            {
                // The check runs before the increment, so with sendPowerLastTime 0.1 and a 0.02 s
                // step the push is applied on about six steps, not five.
                if (sendLastTimer <= sendPowerLastTime)
                {
                    sendLastTimer  += Time.fixedDeltaTime;
                    rgdBody2D.AddForce(transform.up * sendPower); 
                }
                else
                {
                    sendLastTimer = 0;
                    state = 2;
                }
            }
            else if (state == 2)
            {
                // State 2 has no timer of its own; only the start trigger ends it.
                rgdBody2D.AddForce(-transform.up * backPower); 
            }
        }

        private void OnTriggerEnter2D(Collider2D collider)
        {
            if(collider.gameObject.name == "start")
            {
                state = 0;
            }
        }
    }
}
