/*
 * Declares the quest enums and IQuest, a ScriptableObject asset with fixed target and reward
 * settings and runtime progress fields. UpdateProgress adds to the progress while it is below the
 * target and returns the quest once the target is reached.
 */
using UnityEngine;

public enum QuestType {Daily, Weekly, Permanent}
public enum RewardType {Coins, XP, Flaky, View}
public enum TargetType {Distance, Time, Airtime, Flames, FinishXLevel, CollectXFlames, FlyXDistance, SpendTimeInMidAir, BounceOnXPlatforms, GetStuckInXPlatforms, TeleportXTimes, BreakXPlatforms, CollectXMagnet, CollectXRocket, DieXTimes }

[CreateAssetMenu]
public class IQuest : ScriptableObject
{
    [Header("Fixed Values")]
    public int Id;
    public float TargetAmount;
    public QuestType type;
    public TargetType questType;
    public RewardType rewardType;
    public int RewardAmount;
    public string LocalizationKey;
    public Sprite IconSprite;
    public Sprite RewardSprite;

    /// <summary>
    /// UpdateProgress raises CurrentAmount but never sets Finished; only ResetToDefaultValues
    /// clears both.
    /// </summary>
    [Header("Dynamic Values")]
    public float CurrentAmount;
    public bool Finished;

    public IQuest nextQuest;

    public bool CheckProgress()
    {
        if (CurrentAmount >= TargetAmount) return true;
        else return false;
    }

    public int GetReward()
    {
        return RewardAmount;
    }

    public void ResetToDefaultValues()
    {
        CurrentAmount = 0;
        Finished = false;
    }

    /// <summary>
    /// The amount is added only while progress is below the target, so one call can overshoot:
    /// target 10, current 8, amount 5 gives 13 and returns this quest. Every later call leaves 13
    /// in place and keeps returning the quest, while an unfinished quest returns null.
    /// </summary>
    public IQuest UpdateProgress(float amount)
    {
        if(CurrentAmount < TargetAmount )CurrentAmount += amount;
        if(CurrentAmount >= TargetAmount)
        {
            return this;
        }
        return null;
    }
}
