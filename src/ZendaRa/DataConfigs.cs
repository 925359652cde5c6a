using System;
using UnityEngine;

namespace ZendaRa
{
    /// <summary>
    /// 网络配置：时间服务器的地址
    /// </summary>
    [Serializable]
    public class NetworkConfig
    {
        public string timeStampUrl;
    }

    /// <summary>
    /// A named period, such as a day for DailyGift.
    /// </summary>
    [Serializable]
    public class ClaimTimerObject
    {
        public string name;
        /// <summary>
        /// 周期长度（秒）
        /// </summary>
        public int period;

        /// <summary>
        /// How many periods in a row the game was opened, kept in PlayerPrefs.
        /// </summary>
        public int ContinuePeriods
        {
            get { return PlayerPrefs.GetInt("claim_continue_" + name); }
            set { PlayerPrefs.SetInt("claim_continue_" + name, value); }
        }
    }

    [Serializable]
    public class SceneTransitionConfig
    {
        public void Init()
        {
        }
    }

    [Serializable]
    public class FontConfig
    {
        public void Init()
        {
        }
    }

    [Serializable]
    public class SpriteCollectionConfig
    {
        public void Init()
        {
        }
    }

    [Serializable]
    public class PluginManagerConfig
    {
    }
}
