/*
 * A lift actor driven by trigger contact. A touch while the lift is waiting starts the run after
 * startDelayTime, and a touch when it has finished starts the return after backDelayTime. After
 * each accepted touch, triggering stays locked until OnEnd or OnResume runs, and then for a
 * further delayTriggerTime seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ZendaRa.Racing;

namespace ZendaRa.Racing
{
    public class LiftActorController : ActorController
    {
        private bool isCanTrigger;
        public float delayTriggerTime;
        protected override void OnStart()
        {
            base.OnStart();

            isCanTrigger = true;
        }

        /// <summary>
        /// These empty overrides replace the base handlers for these states without calling them.
        /// </summary>
        protected override void OnWaitStart()
        {
        }

        protected override void OnFinish()
        {
        }

        private void OnTriggerEnter2D(Collider2D collider)
        {
            if (!isCanTrigger)
            {
                return;
            }
            // Any collider counts. In other states the touch is ignored and the lock stays open.
            switch (actorState)
            {
                case ActorState.WaitStart:
                    isCanTrigger = false;
                    StartCoroutine(DelayChangeState(startDelayTime, ActorState.Running));                  
                    break;
                case ActorState.Finish:
                    isCanTrigger = false;
                    StartCoroutine(DelayChangeState(backDelayTime, ActorState.InReturn));
                    break;
            }
        }


        private void OnTriggerStay(Collider other) {
        }
        private void OnTriggerExit2D(Collider2D collider)
        {
           
        }

        protected override void OnEnd()
        {
            base.OnEnd();
            StartCoroutine(DelayTrigger(delayTriggerTime));
        }

        protected override void OnResume()
        {
            base.OnResume();
            StartCoroutine(DelayTrigger(delayTriggerTime));
        }
        private IEnumerator DelayTrigger(float time)
        {
            yield return new WaitForSeconds(time);
            isCanTrigger = true;
        }

        private IEnumerator DelayChangeState(float time, ActorState state)
        {
            yield return new WaitForSeconds(time);
            // The state changes only after the delay. Because the lock was set before the delay
            // started, a second touch cannot queue another change.
            actorState = state;
        }
    }
}
