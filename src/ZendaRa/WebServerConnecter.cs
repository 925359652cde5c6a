using System;
using UnityEngine;

namespace ZendaRa
{
    /// <summary>
    /// 服务器连接，地址来自 ZendaRaData 的网络配置
    /// </summary>
    public class WebServerConnecter
    {
        public WWW GetTimeStamp()
        {
            return new WWW(ZendaRaData.Instance.networkConfig.timeStampUrl);
        }
    }

    public class WebDataModel
    {
        /// <summary>
        /// The time server's answer: status false means the game uses local time.
        /// </summary>
        [Serializable]
        public class TimestampModel
        {
            public bool status;
            public int time;
        }
    }
}
