/*
 * Fills one quest row of the UI from an IQuest and wires its claim button. AssignQuest chooses
 * between a progress view and a claim view based on quest.CheckProgress. The button's listener
 * pays the reward through GameManager, marks the quest Finished and saves. When the quest has a
 * nextQuest, the listener puts it in the first permanent slot and shows it in this row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ZaldeTra.Localization;
using UnityEngine;
using UnityEngine.UI;

public class QuestObject : MonoBehaviour
{
    public int Id;
    public Image InfoIcon;
    public UILocalization Description;
    public Image RewardIcon;
    public Text RewardAmountText;
    public Slider ProgressBar;
    public Text CurrentProgress;
    public Text TargetProgress;
    public Button GetRewardButton;
    public GameObject FinishedQuestBlock;

    /// <summary>
    /// AnimationCallback passes finishedQuestsQueue to this delegate when one is set and does
    /// nothing otherwise.
    /// </summary>
    public Action<Queue<IQuest>> animationCallback;
    public Queue<IQuest> finishedQuestsQueue;

    public void AssignQuest(IQuest quest)
    {
        if(quest != null)
        {
            Description.Key = quest.LocalizationKey;
            // This runs after the key is set and substitutes the target amount for every "15" in
            // the text currently shown.
            Description.UiText.text = Description.UiText.text.Replace("15", quest.TargetAmount.ToString());
            InfoIcon.sprite = quest.IconSprite;
            RewardIcon.sprite = quest.RewardSprite;

            // When CheckProgress is true, the claim button replaces the progress widgets, and
            // FinishXLevel quests also hide the reward amount.
            if (quest.CheckProgress())
            {
                GetRewardButton.gameObject.SetActive(true);
                CurrentProgress.gameObject.SetActive(false);
                TargetProgress.gameObject.SetActive(false);
                ProgressBar.gameObject.SetActive(false);
                RewardAmountText.gameObject.SetActive(quest.questType != TargetType.FinishXLevel);
                // The custom format puts a literal space before the last three digits, so 1500
                // shows as "1 500"; a float CurrentAmount is rounded to a whole number.
                RewardAmountText.text = String.Format("{0:### ##0}", quest.RewardAmount);
            }
            else
            {
                GetRewardButton.gameObject.SetActive(false);
                CurrentProgress.gameObject.SetActive(true);
                TargetProgress.gameObject.SetActive(true);
                ProgressBar.gameObject.SetActive(true);
                if (quest.questType != TargetType.FinishXLevel)
                {
                    ProgressBar.gameObject.SetActive(true);
                    CurrentProgress.gameObject.SetActive(true);
                    TargetProgress.gameObject.SetActive(true);
                    ProgressBar.gameObject.SetActive(true);

                    ProgressBar.maxValue = quest.TargetAmount;
                    ProgressBar.value = quest.CurrentAmount;
                    CurrentProgress.text = String.Format("{0:### ##0}", quest.CurrentAmount);
                    TargetProgress.text = $"/{String.Format("{0:### ##0}", quest.TargetAmount)}";
                    RewardAmountText.gameObject.SetActive(true);
                    RewardAmountText.text = String.Format("{0:### ##0}", quest.RewardAmount);
                }
                else
                {
                    // While open, FinishXLevel quests show no bar, counts or reward amount.
                    RewardAmountText.gameObject.SetActive(false);
                    ProgressBar.gameObject.SetActive(false);
                    CurrentProgress.gameObject.SetActive(false);
                    TargetProgress.gameObject.SetActive(false);
                    CurrentProgress.text = "0";
                    TargetProgress.text = "1";
                }
            }
        
            if (!quest.Finished)
            {
                FinishedQuestBlock.SetActive(false);
                GetRewardButton.interactable = true;
                // Clearing first stops repeated AssignQuest calls on this row from stacking
                // listeners for quests shown here earlier.
                GetRewardButton.onClick.RemoveAllListeners();
                GetRewardButton.onClick.AddListener(() =>
                {
                    // Each popup of a quest has its own listener: only the first claim pays.
                    if (quest.Finished)
                        return;
                    switch (quest.rewardType)
                    {
                        case RewardType.Coins:
                            GameManager.Instance.AddMoney(quest.RewardAmount);
                            break;

                        case RewardType.Flaky:
                            GameManager.Instance.BlobManager.MakeAvilable(quest.RewardAmount);
                            break;

                        case RewardType.View:
                            GameManager.Instance.environmentManager.UnlockEnvironment(quest.RewardAmount);
                            break;

                        default:
                            break;
                    }

                    // Finished is set before SaveGame so the claim is persisted. It is also set
                    // before AssignQuest so the refresh takes the finished branch and shows
                    // FinishedQuestBlock.
                    quest.Finished = true;
                    FinishedQuestBlock.SetActive(true);
                    GetRewardButton.interactable = false;
                    AssignQuest(quest);

                    GameManager.Instance.SaveGame();

                    if (quest.nextQuest != null)
                    {
                        // Slot 0 is where RestoreOrGeneratePermanentQuests puts the only permanent
                        // quest on a fresh start.
                        GameManager.Instance.questManager.ActivePermanentQuests[0] = quest.nextQuest;
                        AssignQuest(quest.nextQuest);
                    }
                        

                    GetRewardButton.onClick.RemoveAllListeners();
                });
            }
            else
            {
                FinishedQuestBlock.SetActive(true);
            }
        }
        else
        {
            Debug.Log("There is no quest to assign!");
        }
    }

    public void AnimationCallback()
    {
        if (animationCallback != null)
            animationCallback(finishedQuestsQueue);
    }
}
