/*
 * Fills quest slots from the quest manager's active daily, weekly and permanent lists, and snaps a
 * horizontal quest scroll view to one of three stops: 0, 0.5 or 1. Scroll buttons and finished
 * swipes start MoveRect, and a swipe that begins stops it so the player can drag freely.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class QuestMenu : MonoBehaviour 
{
	public QuestObject[] DailyQuests;
	public QuestObject[] WeeklyQuests;
	public QuestObject[] PermanentQuests;
	public ScrollRect questRect;

	private Coroutine moveRectCoroutine;
	public GameObject LeftScrollButton;
	public GameObject RightScrollButton;
	
	private float ScrollLerpSpeed = 1.5f;
	private float GestureDirectionMultiplier = 0.34f;

	[ContextMenu("Refresh Quests")]
	public void RefreshQuests()
	{
		if (GameManager.Instance.questManager.ActiveDailyQuests != null && GameManager.Instance.questManager.ActiveWeeklyQuests != null)
		{
			// Slot i shows active quest i, so each slot array must be at least as long as its
			// matching active list.
			for (int i = 0; i < GameManager.Instance.questManager.ActiveDailyQuests.Count; i++)
			{
				DailyQuests[i].AssignQuest(GameManager.Instance.questManager.ActiveDailyQuests[i]);
			}
			for (int i = 0; i < GameManager.Instance.questManager.ActiveWeeklyQuests.Count; i++)
			{
				WeeklyQuests[i].AssignQuest(GameManager.Instance.questManager.ActiveWeeklyQuests[i]);
			}
			for (int i = 0; i < GameManager.Instance.questManager.ActivePermanentQuests.Count; i++)
			{
				PermanentQuests[i].AssignQuest(GameManager.Instance.questManager.ActivePermanentQuests[i]);
			}
		}
	}

	public void ScrollButton(int offset)
	{
		if (moveRectCoroutine != null) StopCoroutine(moveRectCoroutine);
		// The offset is negated to match the swipe sign, so offset 1 shifts the view by +0.34, one
		// stop toward 1.
		moveRectCoroutine = StartCoroutine(MoveRect(-offset));
	}

	public void RecieveFinishedGesture(Gesture gest)
	{
		moveRectCoroutine = StartCoroutine(MoveRect(gest.Direction.x));
	}
	public void RecieveBeginningGesture()
	{
		if (moveRectCoroutine != null) StopCoroutine(moveRectCoroutine);
	}

	IEnumerator MoveRect(float direction)  // direction - по горизонтали
	{
		// The stop is chosen from the position shifted 0.34 against the swipe sign, and a zero
		// direction counts as positive. Example: at 0.5 with direction.x 2, 0.5 − 0.34 = 0.16, so
		// the target is 0, the left button hides and the right one shows.
		float currentScrollPosition = questRect.horizontalNormalizedPosition + -Mathf.Sign(direction) * GestureDirectionMultiplier;
		var targetScrollPosition = 0f;

		if (currentScrollPosition > 0.66f) 	{ targetScrollPosition = 1; }
		else if (currentScrollPosition >= 0.33f && currentScrollPosition <= 0.66f) 	{ targetScrollPosition = 0.5f; }
		else 	{ targetScrollPosition = 0; }

		LeftScrollButton.SetActive(currentScrollPosition > 0.33f);
		RightScrollButton.SetActive(currentScrollPosition < 0.66f);

		// For five frames, velocity is lerped toward zero by 0.0025/distance, with distance
		// clamped to [0.01, 1], so the factor runs from 0.0025 far off to 0.25 near the stop.
		// Then, for 300 frames, the position moves at ScrollLerpSpeed per second and is held on
		// the stop.
		for (int i = 0; i < 5; i++)
		{
			float distance = Mathf.Abs(questRect.horizontalNormalizedPosition - targetScrollPosition);
			distance = Mathf.Clamp(distance, 0.01f, 1);
			questRect.velocity = Vector2.Lerp(questRect.velocity, Vector2.zero, 0.0025f * (1 / distance)); // стоп инерции

			yield return new WaitForEndOfFrame();
		}

		for (int i = 0; i < 300; i++)
		{
			questRect.horizontalNormalizedPosition = Mathf.MoveTowards(questRect.horizontalNormalizedPosition, targetScrollPosition, ScrollLerpSpeed * Time.deltaTime);

			yield return new WaitForEndOfFrame();
		}
	}
}
