/*
 * Holds daily, weekly and permanent quest catalogs and, for each period, an active list that
 * references the same objects as its catalog. On load the Restore methods rebuild an active list
 * from saved index-aligned id, progress and finished arrays. Once the period has run out they
 * instead reset the catalog and draw new quests through GetRandomQuests, which also stores the new
 * date in GameManager and PlayerPrefs. During play UpdateProgress forwards progress events to
 * matching active quests, and the GetQuest array methods flatten the active lists for saving.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[CreateAssetMenu()]
public class QuestManager : ScriptableObject
{
    /// <summary>
    /// Quests are looked up in these arrays by their Id field. The active lists hold these same
    /// objects, so progress set through either one is shared.
    /// </summary>
    public IQuest[] AllDailyQuests;
    public IQuest[] AllWeeklyQuests;
    public IQuest[] AllPermanentQuests;

    /// <summary>
    /// Restore and regenerate assign a new list rather than clearing this one, so a reference taken
    /// before a restore keeps the old contents.
    /// </summary>
    public List<IQuest> ActiveDailyQuests = new List<IQuest>();
    public List<IQuest> ActiveWeeklyQuests = new List<IQuest>();
    public List<IQuest> ActivePermanentQuests = new List<IQuest>();

    public int testDays;

    /// <summary>
    /// Returns true at the first active quest in any list that is not Finished. QuestObject sets
    /// Finished when the reward is claimed, so a completed but unclaimed quest still counts. If all
    /// three lists are empty, the result is false.
    /// </summary>
    public bool CheckAnyActiveQuestAvailable()
    {
        for (int i = 0; i < ActiveDailyQuests.Count; i++)
        {
            if (!ActiveDailyQuests[i].Finished)
                return true;
        }
        for (int i = 0; i < ActiveWeeklyQuests.Count; i++)
        {
            if (!ActiveWeeklyQuests[i].Finished)
                return true;
        }
        for (int i = 0; i < ActivePermanentQuests.Count; i++)
        {
            if (!ActivePermanentQuests[i].Finished)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Returns ids in active-list order. With GetQuestProgresses and GetQuestFinished this gives
    /// index-aligned arrays that the Restore methods read back. An unhandled type returns null, as
    /// in the sibling methods.
    /// </summary>
    public int[] GetQuestIds(QuestType type)
    {
        switch (type)
        {
            case QuestType.Daily:
                return ActiveDailyQuests.Select(qst => qst.Id).ToArray();

            case QuestType.Weekly:
                return ActiveWeeklyQuests.Select(qst => qst.Id).ToArray();

            case QuestType.Permanent:
                return ActivePermanentQuests.Select(qst => qst.Id).ToArray();

            default:
                return null;
        }
    }

    public float[] GetQuestProgresses(QuestType type)
    {
        switch (type)
        {
            case QuestType.Daily:
                return ActiveDailyQuests.Select(qst => qst.CurrentAmount).ToArray();

            case QuestType.Weekly:
                return ActiveWeeklyQuests.Select(qst => qst.CurrentAmount).ToArray();

            case QuestType.Permanent:
                return ActivePermanentQuests.Select(qst => qst.CurrentAmount).ToArray();

            default:
                return null;
        }
    }

    public bool[] GetQuestFinished(QuestType type)
    {
        switch (type)
        {
            case QuestType.Daily:
                return ActiveDailyQuests.Select(qst => qst.Finished).ToArray();

            case QuestType.Weekly:
                return ActiveWeeklyQuests.Select(qst => qst.Finished).ToArray();

            case QuestType.Permanent:
                return ActivePermanentQuests.Select(qst => qst.Finished).ToArray();

            default:
                return null;
        }
    }

    /// <summary>
    /// Returns one period's active quests that have the given target type; the result may be empty.
    /// </summary>
    public IQuest[] GetQuestsByType(QuestType type, TargetType tgtType)
    {
        switch (type)
        {
            case QuestType.Daily:
                return ActiveDailyQuests.Where(qst => qst.questType == tgtType).ToArray();

            case QuestType.Weekly:
                return ActiveWeeklyQuests.Where(qst => qst.questType == tgtType).ToArray();

            case QuestType.Permanent:
                return ActivePermanentQuests.Where(qst => qst.questType == tgtType).ToArray();

            default:
                return null;
        }
    }

    /// <summary>
    /// Sends the amount to every active quest of the given target type across all three lists. Each
    /// quest's UpdateProgress returns the quest to report or null. Nulls and already Finished
    /// quests are dropped from the result.
    /// </summary>
    public List<IQuest> UpdateProgress(TargetType questTargetType, int amount)
    {
        List<IQuest> returnValue = new List<IQuest>();
        if(ActiveDailyQuests != null)
        {
            IQuest[] newProgress = ActiveDailyQuests.FindAll(qst => qst.questType == questTargetType).ToArray();
            for (int i = 0; i < newProgress.Length; i++)
            {
                IQuest updatedQuest = newProgress[i].UpdateProgress(amount);
                if (updatedQuest != null && !updatedQuest.Finished)
                    returnValue.Add(updatedQuest);
            }
        }
        if (ActiveWeeklyQuests != null)
        {
            IQuest[] newProgress = ActiveWeeklyQuests.FindAll(qst => qst.questType == questTargetType).ToArray();
            for (int i = 0; i < newProgress.Length; i++)
            {
                IQuest updatedQuest = newProgress[i].UpdateProgress(amount);
                if (updatedQuest != null && !updatedQuest.Finished)
                    returnValue.Add(updatedQuest);
            }
        }
        if (ActivePermanentQuests != null)
        {
            IQuest[] newProgress = ActivePermanentQuests.FindAll(qst => qst.questType == questTargetType).ToArray();
            for (int i = 0; i < newProgress.Length; i++)
            {
                IQuest updatedQuest = newProgress[i].UpdateProgress(amount);
                if (updatedQuest != null && !updatedQuest.Finished)
                    returnValue.Add(updatedQuest);
            }
        }

        return returnValue;
    }

    /// <summary>
    /// Inspector menu test that uses now plus testDays as the saved date. A testDays of -1 makes
    /// the daily age one day and regenerates dailies, and weekly regeneration needs -7 or less. A
    /// value of 0 or more restores ids 0, 1, 2 with zero progress. The permanent restore gets empty
    /// arrays, so it always resets to the first permanent quest.
    /// </summary>
    [ContextMenu("Test quest regeneration")]
    public void TestQuestRegeneration()
    {
        DateTime testDate = DateTime.Now + new TimeSpan(testDays, 0, 0, 0);
        RestoreOrGenerateDailyQuests(new int[] { 0, 1, 2}, new float[3], new bool[3], testDate);
        RestoreOrGenerateWeeklyQuests(new int[] { 0, 1, 2}, new float[3], new bool[3], testDate);
        RestoreOrGeneratePermanentQuests(new int[0], new float[0], new bool[0]);
    }

    /// <summary>
    /// TimeSpan.Days truncates, so regeneration needs a full 24 hours since the saved date; an age
    /// of 23 hours 59 minutes restores instead. The catalog is reset before drawing because the old
    /// active quests are those same objects.
    /// </summary>
    public void RestoreOrGenerateDailyQuests(int[] Ids, float[] progress, bool[] finished, DateTime dateOfAquiringQuests)
    {
        if ((DateTime.Now - dateOfAquiringQuests).Days > 0)
        {
            Debug.Log((DateTime.Now - dateOfAquiringQuests).Days);
            for (int i = 0; i < AllDailyQuests.Length; i++)
                AllDailyQuests[i].ResetToDefaultValues();
            ActiveDailyQuests = GetRandomQuests(3, QuestType.Daily);
            return;
        }

        // Restore path: each catalog quest whose Id matches Ids[j] takes progress[j] and, when
        // finished is non-empty, finished[j], so both arrays must be at least as long as Ids. The
        // rebuilt list follows catalog order, not Ids order, and a repeated id adds the quest
        // twice.
        ActiveDailyQuests = new List<IQuest>();
        if (AllDailyQuests == null)
            return;

        for (int i = 0; i < AllDailyQuests.Length; i++)
        {
            for (int j = 0; j < Ids.Length; j++)
            {
                if (AllDailyQuests[i].Id == Ids[j])
                {
                    AllDailyQuests[i].CurrentAmount = progress[j];
                    if (finished.Length > 0)
                        AllDailyQuests[i].Finished = finished[j];
                    ActiveDailyQuests.Add(AllDailyQuests[i]);
                }
            }
        }
    }

    /// <summary>
    /// Works like the daily method, but Days &gt; 6 needs seven full days; an age of 6 days 23
    /// hours still restores.
    /// </summary>
    public void RestoreOrGenerateWeeklyQuests(int[] Ids, float[] progress, bool[] finished, DateTime dateOfAquiringQuests)
    {
        if ((DateTime.Now - dateOfAquiringQuests).Days > 6)
        {
            for (int i = 0; i < AllWeeklyQuests.Length; i++)
                AllWeeklyQuests[i].ResetToDefaultValues();
            ActiveWeeklyQuests = GetRandomQuests(3, QuestType.Weekly);
            return;
        }

        ActiveWeeklyQuests = new List<IQuest>();
        if (AllWeeklyQuests == null)
            return;

        for (int i = 0; i < AllWeeklyQuests.Length; i++)
        {
            for (int j = 0; j < Ids.Length; j++)
            {
                if (AllWeeklyQuests[i].Id == Ids[j])
                {
                    AllWeeklyQuests[i].CurrentAmount = progress[j];
                    if (finished.Length > 0)
                        AllWeeklyQuests[i].Finished = finished[j];
                    ActiveWeeklyQuests.Add(AllWeeklyQuests[i]);
                }
            }
        }
    }

    /// <summary>
    /// Null or empty progress means nothing was saved: every permanent quest is reset and only
    /// AllPermanentQuests[0] is activated. Otherwise this restores like the daily method, with no
    /// age check.
    /// </summary>
    public void RestoreOrGeneratePermanentQuests(int[] Ids, float[] progress, bool[] finished)
    {
        if (progress == null || progress.Length == 0)
        {
            for (int i = 0; i < AllPermanentQuests.Length; i++)
                AllPermanentQuests[i].ResetToDefaultValues();
            ActivePermanentQuests = new List<IQuest>();
            ActivePermanentQuests.Add(AllPermanentQuests[0]);
            return;
        }

        ActivePermanentQuests = new List<IQuest>();
        if (AllPermanentQuests == null)
            return;

        for (int i = 0; i < AllPermanentQuests.Length; i++)
        {
            for (int j = 0; j < Ids.Length; j++)
            {
                if (AllPermanentQuests[i].Id == Ids[j])
                {
                    AllPermanentQuests[i].CurrentAmount = progress[j];
                    if (finished.Length > 0)
                        AllPermanentQuests[i].Finished = finished[j];
                    ActivePermanentQuests.Add(AllPermanentQuests[i]);
                }
            }
        }
    }

    /// <summary>
    /// Returns the shared catalog object whose Id equals id; an unhandled type searches the daily
    /// catalog. First throws InvalidOperationException when no entry matches. Null comes back only
    /// when AllDailyQuests is null.
    /// </summary>
    public IQuest GenerateQuestById(int id, QuestType type)
    {
        if (AllDailyQuests != null)
            switch (type)
            {
                case QuestType.Daily:
                    return AllDailyQuests.First(qst => qst.Id == id);

                case QuestType.Weekly:
                    return AllWeeklyQuests.First(qst => qst.Id == id);

                case QuestType.Permanent:
                    return AllPermanentQuests.First(qst => qst.Id == id);

                default:
                    return AllDailyQuests.First(qst => qst.Id == id);
            }

        return null;
    }

    /// <summary>
    /// Returns true if some quest in the list already has this target type; a null or empty list
    /// gives false.
    /// </summary>
    bool CheckType(TargetType type, List<IQuest> newQuests)
    {
        if (newQuests != null)
        {
            for (int i = 0; i < newQuests.Count; i++)
            {
                if (newQuests[i].questType == type)
                    return true;
            }
            return false;
        }
        else
            return false;
    }

    /// <summary>
    /// Draws up to amount quests with pairwise different target types, giving each slot at most
    /// 10000 random attempts. A slot whose attempts all fail is left out, so the result can be
    /// shorter than amount, for example when the catalog has fewer distinct target types than
    /// requested.
    /// </summary>
    public List<IQuest> GetRandomQuests(int amount, QuestType qstType)
    {
        List<IQuest> returnValue = new List<IQuest>();
        System.Random rand = new System.Random();

        // Daily draws fill the first slot from SpendTimeInMidAir quests, and this flag then opens
        // later slots to the whole catalog. If that slot fails, the flag stays false and the next
        // slot tries again.
        bool isSpendTimeGenerated = false;
        switch (qstType)
        {
            case QuestType.Daily:
                // The date is stored and saved before drawing, in round-trip "O" format, so the
                // next load measures quest age from this moment.
                GameManager.Instance.DateOfDailyQuests = DateTime.Now;
                PlayerPrefs.SetString(GameManager.DailyQuestDateString, DateTime.Now.ToString("O"));
                PlayerPrefs.Save();

                for (int i = 0; i < amount; i++)
                {
                    IQuest newQuest;
                    if (isSpendTimeGenerated)
                    {
                        for (int counter = 0; counter < 10000; counter++)
                        {
                            // A random index in [0, Length) is passed as an Id, so a draw finds a
                            // quest only if some catalog entry has that index as its Id.
                            int ranInt = rand.Next(0, AllDailyQuests.Length);
                            if (ranInt == 27 && GameManager.Instance.OpenedSkins[30])
                                continue;
                            newQuest = GenerateQuestById(ranInt, qstType);
                            if (newQuest == null || CheckType(newQuest.questType, returnValue))
                                continue;
                            // RewardAmount is used as an index into OpenedSkins; a Flaky quest is
                            // skipped when that entry is already set.
                            if (newQuest.rewardType == RewardType.Flaky && GameManager.Instance.OpenedSkins[newQuest.RewardAmount])
                                continue;
                            returnValue.Add(newQuest);
                            break;
                        }
                    }
                    else
                    {
                        // The catalog needs at least one SpendTimeInMidAir quest, because the loop
                        // below indexes this array.
                        IQuest[] newProgress = AllDailyQuests.Where(qst => qst.questType == TargetType.SpendTimeInMidAir).ToArray();

                        for (int counter = 0; counter < 10000; counter++)
                        {
                            int ranInt = newProgress[rand.Next(0, newProgress.Length)].Id;
                            newQuest = GenerateQuestById(ranInt, qstType);
                            if (newQuest == null || CheckType(newQuest.questType, returnValue))
                                continue;
                            if (newQuest.rewardType == RewardType.Flaky && GameManager.Instance.OpenedSkins[newQuest.RewardAmount])
                                continue;
                            returnValue.Add(newQuest);
                            isSpendTimeGenerated = true;
                            break;
                        }
                    }
                }

                break;

            case QuestType.Weekly:
                // Weekly draws store their own date key and apply no reward filter.
                GameManager.Instance.DateOfWeeklyQuests = DateTime.Now;
                PlayerPrefs.SetString(GameManager.WeeklyQuestString, DateTime.Now.ToString("O"));
                PlayerPrefs.Save();

                for (int i = 0; i < amount; i++)
                {
                    for (int counter = 0; counter < 10000; counter++)
                    {
                        int ranInt = rand.Next(0, AllWeeklyQuests.Length);
                        IQuest newQuest = GenerateQuestById(ranInt, qstType);
                        if (newQuest == null || CheckType(newQuest.questType, returnValue))
                            continue;
                        returnValue.Add(newQuest);
                        break;
                    }
                }

                break;

            case QuestType.Permanent:
                for (int i = 0; i < amount; i++)
                {
                    for (int counter = 0; counter < 10000; counter++)
                    {
                        int ranInt = rand.Next(0, AllPermanentQuests.Length);
                        IQuest newQuest = GenerateQuestById(ranInt, qstType);
                        if (newQuest == null || CheckType(newQuest.questType, returnValue))
                            continue;
                        returnValue.Add(newQuest);
                        break;
                    }
                }

                break;

            default:
                break;
        }

        return returnValue;
    }
}
