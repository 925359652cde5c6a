using System;
using UnityEngine;

namespace ZendaRa
{
    /// <summary>
    /// 时间管理：启动时的时间戳，暂停与时间缩放
    /// </summary>
    public class TimeManager : MonoBehaviour
    {
        public static TimeManager Instance;

        /// <summary>
        /// 时间戳的起点（Unix 纪元）
        /// </summary>
        public static DateTime TimeZeroPoint = new DateTime(1970, 1, 1);

        /// <summary>
        /// Seconds since TimeZeroPoint, taken when the framework starts.
        /// </summary>
        public int TimeStamp { get; set; }

        void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// Stops game time; with pauseSound the sound stops too.
        /// </summary>
        public void Pause(bool pauseSound)
        {
            Time.timeScale = 0;
            if (pauseSound)
            {
                AudioListener.pause = true;
            }
        }

        public void UnPause(bool pauseSound)
        {
            Time.timeScale = 1;
            if (pauseSound)
            {
                AudioListener.pause = false;
            }
        }

        public void SetTimeScale(float scale)
        {
            Time.timeScale = scale;
        }
    }
}
