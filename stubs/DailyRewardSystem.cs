// Stand-in for the DailyRewardSystem timed-chest package: TimedRewards and TimedRewardsInterface.
using System;
using System.Globalization;
using UnityEngine;

namespace DailyRewardSystem
{
    public class TimedRewards : MonoBehaviour
    {
        public const string NextRewardTimeKey = "TimedRewardsNextRewardTime";

        public bool RewardAvailable()
        {
            string stored = PlayerPrefs.GetString(NextRewardTimeKey, "");
            return stored == "" || DateTime.Parse(stored, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind) <= DateTime.Now;
        }
    }

    public class TimedRewardsInterface : MonoBehaviour
    {
        public Animator AnimatedChest;
    }
}
