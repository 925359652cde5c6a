/*
 * In Awake, each claim timer in ZendaRaData has the current timestamp turned into a period number.
 * That number is compared with the one saved in PlayerPrefs to keep a streak. GetClaimTimer
 * returns the timer with the given name, or null.
 */
using UnityEngine;

namespace ZendaRa
{
    /// <summary>
    /// Counts, for each claim timer, the periods in a row in which the game was opened.
    /// </summary>
    public class ClaimTimerHelper : MonoBehaviour
    {
        public static ClaimTimerHelper Instance;

        void Awake()
        {
            Instance = this;
            foreach (ClaimTimerObject timer in ZendaRaData.Instance.claimTimerArray)
            {
                string key = "claim_last_" + timer.name;
                int current = TimeManager.Instance.TimeStamp / timer.period;
                int last = PlayerPrefs.GetInt(key, -1);
                // For example, period 86400 and timestamp 172800 give period 2. A saved 1 adds one
                // to the streak, a saved 2 leaves it unchanged, and anything else, including the
                // default -1, restarts it at 1.
                if (last == current - 1)
                {
                    timer.ContinuePeriods += 1;
                }
                else if (last != current)
                {
                    timer.ContinuePeriods = 1;
                }
                PlayerPrefs.SetInt(key, current);
            }
        }

        public ClaimTimerObject GetClaimTimer(string name)
        {
            foreach (ClaimTimerObject timer in ZendaRaData.Instance.claimTimerArray)
            {
                if (timer.name == name)
                {
                    return timer;
                }
            }
            return null;
        }
    }
}
