/*
 * A spring plate for vehicles. Once a vehicle has stayed on the plate for delayTime seconds of
 * physics time, the plate kicks its own body upward. For about one frame after that, any vehicle
 * still touching it gets an OnForce impulse of power along the plate's up axis. While a vehicle
 * stays, the cycle starts over, and leaving resets it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ZendaRa.Racing;

namespace ZendaRa.Racing
{
    public class PopupLift : TK2DRootObject
    {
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
        /// collider is dereferenced at once, so it must not be null. The vehicle also needs a
        /// Rigidbody2D before any force is sent.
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
            if (isStay)
            {
                timer += Time.fixedDeltaTime;
                // showTime is the charge clamped to the range 0 to delayTime. With delayTime 1 and
                // a 0.02 s step, it takes 50 steps of contact to fire.
                showTime = Mathf.Clamp(timer, 0, delayTime);
                if (timer >= delayTime)
                {
                    rgdBody2D.AddForce(transform.up * 60, ForceMode2D.Impulse);
                    isCanPopUp = true;
                    isStay = false;
                }
            }
            else
            {
                // Without contact the timer runs down instead and can go below zero, while
                // showTime stays clamped at 0.
                timer += -Time.fixedDeltaTime;
                showTime = Mathf.Clamp(timer,0,delayTime);
            }
        }

        private IEnumerator EndPopUp(float time)
        {
            // Waits one frame before closing the launch window, so only the stay callbacks that
            // arrive before then push a vehicle.
            yield return null;
            isCanPopUp = false;
        }

        private void OnTriggerStay2D(Collider2D collider)
        {
            if (collider.gameObject.layer == LayerMask.NameToLayer("vehicle"))
            {
                if (isCanPopUp)
                {
                    StartCoroutine(EndPopUp(0.1f));
                    Popup(collider);
                    
                }
                else if(!isStay)
                {
                    // A new stay starts charging from 0. While the plate is charging, further stay
                    // callbacks leave the timer alone.
                    isStay = true;
                    timer = 0;
                }
            }
        }

        private void OnTriggerExit2D(Collider2D collider)
        {
            if (collider.gameObject.layer == LayerMask.NameToLayer("vehicle"))
            {
                // Leaving clears both flags, so charging stops and no launch is pending.
                isStay = false;
                isCanPopUp = false;
            }
        }
    }
}
