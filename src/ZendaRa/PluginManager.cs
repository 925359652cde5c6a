/*
 * Awake stores this instance statically, the last one winning; ShowLeaderBoard opens the
 * leaderboard UI through Unity's Social API.
 */
using UnityEngine;

namespace ZendaRa
{
    /// <summary>
    /// 插件管理：排行榜
    /// </summary>
    public class PluginManager : MonoBehaviour
    {
        public static PluginManager Instance;

        void Awake()
        {
            Instance = this;
        }

        public void ShowLeaderBoard()
        {
            Social.ShowLeaderboardUI();
        }
    }
}
