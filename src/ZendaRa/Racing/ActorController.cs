/*
 * Moves a physics actor back and forth between its starting position and endPos, in a loop of four
 * states: wait, travel out, pause, travel back. While Dynamic, FixedUpdate also spins the body at
 * rotateAngleSpeed. While music is switched on through OnPlayAudio, it replays audioName every
 * loopTime seconds. Nothing moves until initDelayTime has passed and either isCanPlay or isSelf is
 * set. Subclasses hook in through the virtual On methods, with OnEnd after arriving at endPos and
 * OnResume after getting back; contact damages a TK2DRootObject when isDamage is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 角色逻辑控制器
/// </summary>
namespace ZendaRa.Racing
{
    public class ActorController : MonoBehaviour
    {
        /// <summary>
        /// 当前旋转角度
        /// </summary>
        protected float currAngle;
        /// <summary>
        /// 角色当前位置
        /// </summary>
        protected Vector3 startPos;
        /// <summary>
        /// 旋转角度
        /// </summary>
        public float rotateAngleSpeed;

        /// <summary>
        /// 角色状态
        /// </summary>
        protected ActorState actorState;

        [Tooltip("game is started , delay once")]
        /// <summary>
        /// 游戏刷新开始的延迟时间
        /// </summary>
        public float initDelayTime;
        [Tooltip("send delay time")]
        /// <summary>
        /// 出击延迟时间
        /// </summary>
        public float startDelayTime;
        /// <summary>
        /// 当前延迟计时器
        /// </summary>
        protected float startDelayTimer;

        /// <summary>
        /// 出击速度
        /// </summary>
        public float sendMoveSpeed;

        /// <summary>
        /// 回返速度
        /// </summary>
        public float backMoveSpeed;
        /// <summary>
        /// 回返延迟时间
        /// </summary>
        public float backDelayTime;


        //移动方向
        protected Vector3 moveDir;

        //目标点
        public Transform endPos;

        protected Rigidbody2D rgdBody2D;

        /// <summary>
        /// Set by StartRun after initDelayTime; until then, neither the spin nor the state machine
        /// runs.
        /// </summary>
        private bool isStart;

        //伤害值
        public float damage;
        [Tooltip("Does is have damage") ]
        public bool isDamage;

        public string audioName;
        private bool isStartMusic;
        private bool isPlaying = true;
        private float audioTimer;
        public float loopTime = 3;
        private Animator ani;

        public bool isCanPlay;
        public bool isSelf;



        /// <summary>
        /// Start
        /// </summary>
        void Start()
        {
            // OnStart must run first because it fetches rgdBody2D; an override that skips the base
            // call leaves it null here.
            OnStart();
            rgdBody2D.centerOfMass = Vector2.zero;
            StartCoroutine(StartRun(initDelayTime));
        }

        //进行延迟
        private IEnumerator StartRun(float time)
        {
            yield return new WaitForSeconds(time);
            isStart = true;
        }

        /// <summary>
        /// FixedUpdate
        /// </summary>
        void FixedUpdate()
        {
            OnFixedUpdate();
        }

        /// <summary>
        /// 每帧执行
        /// </summary>
        protected virtual void OnFixedUpdate()
        {
            if (endPos == null)
            {
                // Actors without a target keep their looping sound going, ahead of the gate checks
                // below.
                PlayAudio();
            }

            // Either flag lets the actor move; without both, it stays put apart from the sound
            // above.
            if (!isCanPlay && !isSelf)
            {
                return;
            }

            if (!isStart)
            {
                return;
            }

            if (rgdBody2D.bodyType == RigidbodyType2D.Dynamic)
            {
                rgdBody2D.MoveRotation(currAngle);//根据角度转向
                // The angle advances by rotateAngleSpeed degrees per second: at 90 with a 0.02 s
                // step, it grows by 1.8 each step. Wrapping to 0 or 360 keeps it roughly within 0
                // to 360 in either direction.
                currAngle += Time.fixedDeltaTime * rotateAngleSpeed;//角度发生变化

                if (currAngle > 360)
                {
                    currAngle = 0;
                }

                if (currAngle < 0)
                {
                    currAngle = 360;
                }
            }

            switch (actorState)
            {
                case ActorState.WaitStart:
                    OnWaitStart();
                    break;
                case ActorState.Running:
                    OnRunning();
                    break;
                case ActorState.Finish:
                    OnFinish();
                    break;
                case ActorState.InReturn:
                    OnInReturn();
                    break;
            }

        }

        /// <summary>
        /// 启动函数
        /// </summary>
        protected virtual void OnStart()
        {
            rgdBody2D = GetComponent<Rigidbody2D>();
            //初始位置
            startPos = transform.position;
            //混动朝向
            currAngle = Quaternion.FromToRotation(Vector2.up,transform.up).eulerAngles.z;
        }

        //检查是否就绪
        protected virtual void OnWaitStart()
        {
            if (endPos == null)
            {
                return;
            }

            // Holds the body still and counts up to startDelayTime before setting out.
            if (rgdBody2D.bodyType == RigidbodyType2D.Dynamic)
            {
                rgdBody2D.velocity = Vector2.zero;

                startDelayTimer += Time.fixedDeltaTime;
                if (startDelayTimer >= startDelayTime)
                {
                    startDelayTimer = 0;
                    actorState = ActorState.Running;
                }
            }
        }

        //朝向目标点进行移动
        protected virtual void OnRunning()
        {
            if (endPos == null)
            {
                return;
            }
            
            PlayAudio();


            Vector3 pos = endPos.position;

            moveDir = (pos - startPos).normalized;

            // Velocity is re-aimed at endPos every step, so a moving endPos is followed.
            rgdBody2D.velocity = sendMoveSpeed * (pos - transform.position).normalized;

            // Arrival is when the remaining distance is within one step of travel: with
            // sendMoveSpeed 5 and a 0.02 s step, that is 0.1. The position then snaps to the
            // target.
            if ((transform.position - pos).magnitude <= 1 * Time.fixedDeltaTime* sendMoveSpeed)
            {
                actorState = ActorState.Finish;
                transform.position = pos;
                rgdBody2D.velocity = Vector2.zero;

                //送到目的地
                OnEnd();
            }
        }

        protected virtual void OnFinish()
        {
            rgdBody2D.velocity = Vector2.zero;

            backDelayTimer += Time.fixedDeltaTime;
            if (backDelayTimer >= backDelayTime)
            {
                backDelayTimer = 0;
                actorState = ActorState.InReturn;
            }
            else
            {
                // Each waiting step resets the sound timer, so the loop restarts its count once
                // travel resumes.
                actorState = ActorState.Finish;
                StopAudio();
            }
        }

        /// <summary>
        /// 返回行动
        /// </summary>
        protected virtual void OnInReturn()
        {
            if (endPos == null)
            {
                return;
            }
            PlayAudio();
            Vector3 pos = endPos.position;

            moveDir = -(pos - startPos).normalized;

            rgdBody2D.velocity = backMoveSpeed * (startPos - transform.position).normalized;

            // Uses the same one-step arrival test as the outbound leg, with backMoveSpeed, after
            // which the body is placed exactly at startPos.
            if ((transform.position - startPos).magnitude <= 1 * Time.fixedDeltaTime * backMoveSpeed)
            {
                actorState = ActorState.WaitStart;
                rgdBody2D.position = startPos;
                rgdBody2D.velocity = Vector2.zero;

                //回到初始位置
                OnResume();
            }

        }

        protected float backDelayTimer;

        protected virtual void StopAudio()
        {
            if (isStartMusic)
            {
                isPlaying = false;
                audioTimer = 0;
            }
        }

        /// <summary>
        /// 控制声音播放
        /// </summary>
        protected virtual void PlayAudio()
        {
            if (isStartMusic)
            {
                audioTimer += Time.fixedDeltaTime;
                // With loopTime 3, the tone plays each time the accumulated physics time reaches 3
                // seconds.
                if (audioTimer >= loopTime)
                {
                    AudioManager.Instance.PlayTone(audioName);
                    audioTimer = 0;
                }
            }
        }

        /// <summary>
        /// 完成后执行函数
        /// </summary>
        protected virtual void OnEnd()
        {

        }

        /// <summary>
        /// 额外设备归位
        /// </summary>
        protected virtual void OnResume()
        {

        }

        private void OnCollisionEnter2D(Collision2D collision)
        {
            if (!isDamage)
            {
                return;
            }

            TK2DRootObject component = collision.gameObject.GetComponent<TK2DRootObject>();
            if (component != null)
            {
                // Damage is applied once per new contact; staying in contact does not repeat it.
                component.OnDamage(damage);
            }
        }

        private void OnTriggerEnter2D(Collider2D collider)
        {
        }

        private void OnTriggerStay2D(Collider2D collider)
        {
        }

        public virtual void OnPlayAudio(bool isPlay)
        {
            // Also plays the tone immediately on switching on, before the loop timer takes over.
            isStartMusic = isPlay;

            if (isStartMusic)
            {
                AudioManager.Instance.PlayTone(audioName);
            }
        }
    }

}
