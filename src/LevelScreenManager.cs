/*
 * Builds the level selection screen: Start creates one button per level from the LevelManager
 * list, then UpdateScreen marks each button closed, completed or open against
 * GameManager.lastUncompleteLevel, selects the current level and scrolls to it. Selecting a level
 * writes GameManager.CurrentLevel, shows its number and reward, and moves the shared border under
 * that button. UpdateScreen is public and can be called again after progress changes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelScreenManager : MonoBehaviour {

    private GameManager gameManager;
    
	[SerializeField]
	private LevelManager levelManager;
	private List<Level> levels;
    public Transform levelList;
    public ScrollRect scrollArea;
    public Transform border;
    private List<GameObject> levelButtons = new List<GameObject>();

    [Header("Button Icons")]
    public Sprite completedLevelIcon;
    public Sprite closedLevelIcon;
    public Sprite openedLevelIcon;

    public Text selectedLevelNumberText;
    public Text selectedLevelRewardText;

    public GameObject levelButtonPrefab;
    private GameObject levelButton;
    private Text levelNumberText;
    private Text levelRewardText;
    private Image buttonStateIcon;

	// Use this for initialization
	void Start ()
	{
        gameManager = GameManager.Instance;
		levels = levelManager.Levels;

        InstantiateLevelButtons();
        UpdateScreen();
    }
    void InstantiateLevelButtons() {
        for (int i = 0; i < levels.Count; i++) {
            CreateButton(i);
        }
    }

    void CreateButton(int id) {
        levelButton = Instantiate(levelButtonPrefab, levelList);
        levelButton.GetComponent<Button>().onClick.RemoveAllListeners();
        // id is a method parameter, so each lambda keeps its own index; clearing listeners first
        // removes any that the prefab already carries.
        levelButton.GetComponent<Button>().onClick.AddListener(() => SelectLevel(id));
        levelButtons.Add(levelButton);
    }

    void SetLevelButtonFields(Transform button, int levelNumber) {
        levelNumberText = button.Find("levelNumber").GetComponent<Text>();
        buttonStateIcon = button.Find("stateIcon").GetComponent<Image>();

        // Example with lastUncompleteLevel 3: levels 0 to 2 show as completed, 3 as open, and 4
        // and above as closed and not clickable.
        bool notClosed = (levelNumber <= gameManager.lastUncompleteLevel);
        button.GetComponent<Button>().interactable = notClosed;

        if (!notClosed) { //closed
            buttonStateIcon.sprite = closedLevelIcon;
        } else if (levelNumber < gameManager.lastUncompleteLevel) { //opened and completed
            buttonStateIcon.sprite = completedLevelIcon;
        } else { //opened and not completed
            buttonStateIcon.sprite = openedLevelIcon;
        }
        RenderLevelInfo(levelNumber, levelNumberText, levelRewardText);
    }

    void SelectLevel(int id) {
        RenderLevelInfo(id, selectedLevelNumberText, selectedLevelRewardText);
        gameManager.CurrentLevel = id;
        // Throws if id is outside the button list, for example when CurrentLevel is not below the
        // level count.
        border.SetParent(levelButtons[id].transform);

        border.GetComponent<RectTransform>().localPosition = Vector3.zero;
        
    }

    void RenderLevelInfo(int levelNumber, Text number, Text reward = null) {
        number.text = (levelNumber + 1).ToString(); //levels numbers starting from 1
        if(reward == null)
            return;
        // The custom format inserts a literal space as a thousands separator, so 1500 renders as 1
        // 500.
        reward.text = string.Format("{0:# ##0}", levelManager.GetReward(levelNumber, gameManager.lastUncompleteLevel));
    }

    public void UpdateScreen() {
        // Start must run first; until the buttons exist there is nothing to update.
        if(levelButtons.Count == 0)
            return;
        SelectLevel(gameManager.CurrentLevel);

        for (int i = 0; i < levelButtons.Count; i++) {
            SetLevelButtonFields(levelButtons[i].transform, i);
        }

        CalculateScrollPosition();
    }

    void CalculateScrollPosition() {
        // Integer division by 4 works in rows of four. Example: 21 levels, current level 9:
        // (9/4)/(20/4) = 2/5 = 0.4. With fewer than 5 levels the divisor is kept at 1.
        float value = (float)(gameManager.CurrentLevel / 4) / (float)Mathf.Max(1, (levelManager.Levels.Count - 1) / 4);
        // A normalized position of 1 is the top of the scroll area, so the fraction is inverted.
        scrollArea.verticalNormalizedPosition = 1 - value;
    }

}
