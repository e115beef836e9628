/*
 * Rating popup with five stars preselected. The rate button routes by star count: 5 goes to the
 * store rating prompt, 4 just closes the popup, and fewer opens a feedback email. Every exit
 * destroys the popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class RateUsPopup : MonoBehaviour 
{
	public Image[] Stars;
	public Color ActiveStarColor;
	public Color InactiveStarColor;
	public string FeedbackLink;
	public string DynamicRateLink;
	
	private int selectedAmountOfStars;
	
	void Start()
	{
		selectedAmountOfStars = 5;
		SelectAmountOfStars(5);
	}

	public void SelectAmountOfStars(int amount)
	{
		// Assumes amount is at most Stars.Length: the first amount stars light up and the rest
		// dim.
		for (int i = 0; i < amount; i++)
		{
			Stars[i].color = ActiveStarColor;
		}
		for (int i = amount; i < Stars.Length; i++)
		{
			Stars[i].color = InactiveStarColor;
		}
		selectedAmountOfStars = amount;
	}
	
	public void RateButtonAction()
	{
		if (selectedAmountOfStars == 5) 
		{
			RateApp();
		}
		else if (selectedAmountOfStars == 4)
		{
			ThankYouMessage();
		}
		else 
		{
			SendFeedBack();
		}
	}
	
	void SendFeedBack()
	{
		Application.OpenURL("mailto:" + FeedbackLink + "&body=");
		GameManager.Instance.ratedApp = true;
		Destroy(gameObject);
	}

	void RateApp()
	{
		#region Nat Rate Behavior
		NPBinding.Utility.RateMyApp.OnPressingRateItButton();
		#endregion
		GameManager.Instance.ratedApp = true;
		Destroy(gameObject);
	}

	void ThankYouMessage()
	{
		Destroy(gameObject);
	}

	public void NotRateNow()
	{
		#region Nat Rate Behavior
		// Only this path sets notNowPressed, while rating and feedback set ratedApp instead.
		GameManager.Instance.notNowPressed = true;
		NPBinding.Utility.RateMyApp.OnPressingRemindMeLaterButton();
		#endregion
		Destroy(gameObject);
	}
}
