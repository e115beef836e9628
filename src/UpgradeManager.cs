/*
 * Runs an upgrade panel for six parameter types, backed by a shared StatsManager.
 * RefreshUpgradesImages stores the chosen blob's cost multipliers, selects Coin, fills each icon's
 * bar from its upgrade percent and binds each icon's button to SelectUpgrade. SelectUpgrade slides
 * the selection border to the icon, swaps the localized description and info, appends the current
 * stat value, shows the price and binds the upgrade button to UpgradeBonus. UpgradeBonus checks
 * coins and max level, then spends, applies, refreshes the bar and cost, selects the upgrade again
 * and saves. RefreshUpgradesImages must run before any selection, since SelectedBlob supplies
 * every cost multiplier.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ZaldeTra.Localization;
using System;
using static StatsManager;

public class UpgradeManager : MonoBehaviour
{

    /// <summary>
    /// Shared source of upgrade levels, stat multipliers, fill percents and costs for every part of
    /// the panel.
    /// </summary>
    public StatsManager blobStats;
    /// <summary>
    /// Set by RefreshUpgradesImages and read for cost multipliers in SelectUpgrade and in the
    /// upgrade button's handler.
    /// </summary>
    BlobValues SelectedBlob;

    //Move iteration times to lerp position
    public int BorderMoveIterations;
    /// <summary>
    /// Lerp fraction applied each frame, clamped by Vector2.Lerp to 0..1; at 0.5 each step halves
    /// the remaining gap, so after 5 iterations about 3% of it is left.
    /// </summary>
    public float BorderMoveSpeed;

    /// <summary>
    /// Each image's fillAmount shows its upgrade percent, its localPosition is the border's target,
    /// and it carries the Button that selects it.
    /// </summary>
    public Image CoinUpgrade,MassUpgrade,MagnetUpgrade,RocketUpgrade,WaterUpgrade,BlackholeUpgrade,DragonImage;
    public Text UpgradeCostText;
    /// <summary>
    /// SelectUpgrade sets Info.Key and then reads Info.UiText.text straight away to append the stat
    /// value.
    /// </summary>
    public UILocalization Description, Info;
    public Button UpgradeButton;
    public RectTransform SelectedBorder;
    /// <summary>
    /// Handle of the running border animation, kept so a new selection can stop it before starting
    /// its own.
    /// </summary>
    Coroutine moveCoroutine;

    //localization keys
    string CoinKeyId = "UI/Upgrades/CoinsDescription",
           MassKeyId = "UI/Upgrades/MassDescription",
           MagnetKeyId = "UI/Upgrades/MagnetDescription",
           RocketKeyId = "UI/Upgrades/RocketDescription",
           WaterKeyId = "UI/Upgrades/WaterDescription",
           BlackholeKeyId = "UI/Upgrades/BlackholeDescription",
           CoinInfoKeyId = "UI/Upgrades/CoinsInfo",
           MassInfoKeyId = "UI/Upgrades/MassInfo",
           MagnetInfoKeyId = "UI/Upgrades/MagnetInfo",
           RocketInfoKeyId = "UI/Upgrades/RocketInfo",
           WaterInfoKeyId = "UI/Upgrades/WaterInfo",
           BlackholeInfoKeyId = "UI/Upgrades/BlackholeInfo";

    /// <summary>
    /// Coin is selected first, so the panel always opens on the coin upgrade with its price shown.
    /// </summary>
    public void RefreshUpgradesImages(BlobValues bValues)
    {
        SelectedBlob = bValues;
        SelectUpgrade(ParameterType.Coin);
        UpgradeCostText.text = blobStats.CalculatedUpgradeCost(ParameterType.Coin,bValues.CoinUpgradeCostMultiplier).ToString();
        
        CoinUpgrade.fillAmount = blobStats.GetUpgradePercent(ParameterType.Coin);
        MassUpgrade.fillAmount = blobStats.GetUpgradePercent(ParameterType.Mass);
        MagnetUpgrade.fillAmount = blobStats.GetUpgradePercent(ParameterType.Magnet);
        RocketUpgrade.fillAmount = blobStats.GetUpgradePercent(ParameterType.Rocket);
        WaterUpgrade.fillAmount = blobStats.GetUpgradePercent(ParameterType.WaterResistance);
        BlackholeUpgrade.fillAmount = blobStats.GetUpgradePercent(ParameterType.BlackholeResistance);

        // Clearing before adding keeps one handler per icon across repeated refreshes; otherwise
        // each refresh would stack another SelectUpgrade call onto a single click.
        CoinUpgrade.GetComponent<Button>().onClick.RemoveAllListeners();
        CoinUpgrade.GetComponent<Button>().onClick.AddListener(() => {
            SelectUpgrade(ParameterType.Coin);
        });
        MassUpgrade.GetComponent<Button>().onClick.RemoveAllListeners();
        MassUpgrade.GetComponent<Button>().onClick.AddListener(() => {
            SelectUpgrade(ParameterType.Mass);
        });
        MagnetUpgrade.GetComponent<Button>().onClick.RemoveAllListeners();
        MagnetUpgrade.GetComponent<Button>().onClick.AddListener(() => {
            SelectUpgrade(ParameterType.Magnet);
        });
        RocketUpgrade.GetComponent<Button>().onClick.RemoveAllListeners();
        RocketUpgrade.GetComponent<Button>().onClick.AddListener(() => {
            SelectUpgrade(ParameterType.Rocket);
        });
        WaterUpgrade.GetComponent<Button>().onClick.RemoveAllListeners();
        WaterUpgrade.GetComponent<Button>().onClick.AddListener(() => {
            SelectUpgrade(ParameterType.WaterResistance);
        });
        BlackholeUpgrade.GetComponent<Button>().onClick.RemoveAllListeners();
        BlackholeUpgrade.GetComponent<Button>().onClick.AddListener(() => {
            SelectUpgrade(ParameterType.BlackholeResistance);
        });
    }

    public void SelectUpgrade(ParameterType upgradeName)
    {
        // Stopping the previous lerp stops two coroutines from writing the border position on the
        // same frames.
        if (moveCoroutine != null)
        {
            StopCoroutine(moveCoroutine);
        }
        switch (upgradeName)
        {
            case ParameterType.Coin:
                moveCoroutine = StartCoroutine(MoveSelectionBorder(CoinUpgrade.transform.localPosition));
                Description.Key = CoinKeyId;
                Info.Key = CoinInfoKeyId;
                // The coin multiplier is rounded to a whole number, so 3.6 shows as "+ 4".
                Info.UiText.text = Info.UiText.text + " + " + String.Format("{0:0}", blobStats.CoinMultiplier);
                UpgradeCostText.text = blobStats.CalculatedUpgradeCost(ParameterType.Coin, SelectedBlob.CoinUpgradeCostMultiplier).ToString();
                break;
            case ParameterType.Mass:
                moveCoroutine = StartCoroutine(MoveSelectionBorder(MassUpgrade.transform.localPosition));
                Description.Key = MassKeyId;
                Info.Key = MassInfoKeyId;
                // The mass multiplier is shown with one decimal, so 2.04 shows as "x 2.0".
                Info.UiText.text = Info.UiText.text + " x " + String.Format("{0:0.0}", blobStats.MassMultiplier);
                UpgradeCostText.text = blobStats.CalculatedUpgradeCost(ParameterType.Mass, SelectedBlob.MassUpgradeCostMultiplier).ToString();
                break;
            case ParameterType.Magnet:
                moveCoroutine = StartCoroutine(MoveSelectionBorder(MagnetUpgrade.transform.localPosition));
                Description.Key = MagnetKeyId;
                Info.Key = MagnetInfoKeyId;
                // A duration multiplier becomes a bonus percent: 1.25 gives 125 - 100 = 25, shown
                // as "+ 25%". The "#00" pattern pads to two digits, so 1.05 shows "05%" and 1.0
                // shows "00%".
                Info.UiText.text = Info.UiText.text + " + " + String.Format("{0:#00}%", blobStats.MagnetDurationMultiplier * 100 - 100);
                UpgradeCostText.text = blobStats.CalculatedUpgradeCost(ParameterType.Magnet, SelectedBlob.MagnetUpgradeCostMultiplier).ToString();
                break;
            case ParameterType.Rocket:
                moveCoroutine = StartCoroutine(MoveSelectionBorder(RocketUpgrade.transform.localPosition));
                Description.Key = RocketKeyId;
                Info.Key = RocketInfoKeyId;
                Info.UiText.text = Info.UiText.text + " + " + String.Format("{0:#00}%", blobStats.RocketDurationMultiplier * 100 - 100);
                UpgradeCostText.text = blobStats.CalculatedUpgradeCost(ParameterType.Rocket, SelectedBlob.RocketUpgradeCostMultiplier).ToString();
                break;
            case ParameterType.WaterResistance:
                moveCoroutine = StartCoroutine(MoveSelectionBorder(WaterUpgrade.transform.localPosition));
                Description.Key = WaterKeyId;
                Info.Key = WaterInfoKeyId;
                // The resistance is a fraction shown directly as a percent, so 0.3 shows as "+
                // 30%".
                Info.UiText.text = Info.UiText.text + " + " + String.Format("{0:#00}%", blobStats.WaterResistance * 100);
                UpgradeCostText.text = blobStats.CalculatedUpgradeCost(ParameterType.WaterResistance, SelectedBlob.WaterUpgradeCostMultuplier).ToString();
                break;
            case ParameterType.BlackholeResistance:
                moveCoroutine = StartCoroutine(MoveSelectionBorder(BlackholeUpgrade.transform.localPosition));
                Description.Key = BlackholeKeyId;
                Info.Key = BlackholeInfoKeyId;
                Info.UiText.text = Info.UiText.text + " + " + String.Format("{0:#00}%", blobStats.BlackholeResistance * 100);
                UpgradeCostText.text = blobStats.CalculatedUpgradeCost(ParameterType.BlackholeResistance, SelectedBlob.BlackholeUpgradeCostMultiplier).ToString();
                break;
            // An unknown type leaves the border and texts as they were, but the upgrade button
            // below is still rebound to it.
            default:
                break;
        }
        // The handler works out the cost when clicked through GetMultiplier, so the price charged
        // follows the level at that moment rather than when it was bound.
        UpgradeButton.onClick.RemoveAllListeners();
        UpgradeButton.onClick.AddListener(() => {UpgradeBonus(upgradeName, blobStats.CalculatedUpgradeCost(upgradeName, SelectedBlob.GetMultiplier(upgradeName))); });
    }

    /// <summary>
    /// Both checks must pass before anything changes: enough coins for cost, and a level below the
    /// maximum. If either fails, only a log line is written.
    /// </summary>
    private void UpgradeBonus(ParameterType upgradeName,int cost)
    {
        if (GameManager.Instance.Coins >= cost)
        {
            if (blobStats.isNotMaxLevel(upgradeName))
            {
                // Coins are spent before the level rises, since cost was priced at the level the
                // upgrade is bought from.
                GameManager.Instance.SpendMoney(cost);
                blobStats.ApplyUpgrade(upgradeName);

                // Refreshes only the bar of the upgraded type and shows the price of its next
                // level.
                switch (upgradeName)
                {
                    case ParameterType.Coin:
                        CoinUpgrade.fillAmount = blobStats.GetUpgradePercent(upgradeName);
                        UpgradeCostText.text = blobStats.CalculatedUpgradeCost(ParameterType.Coin, SelectedBlob.CoinUpgradeCostMultiplier).ToString();
                        break;
                    case ParameterType.Mass:
                        MassUpgrade.fillAmount = blobStats.GetUpgradePercent(upgradeName);
                        UpgradeCostText.text = blobStats.CalculatedUpgradeCost(ParameterType.Mass, SelectedBlob.MassUpgradeCostMultiplier).ToString();
                        break;
                    case ParameterType.Magnet:
                        MagnetUpgrade.fillAmount = blobStats.GetUpgradePercent(upgradeName);
                        UpgradeCostText.text = blobStats.CalculatedUpgradeCost(ParameterType.Magnet, SelectedBlob.MagnetUpgradeCostMultiplier).ToString();
                        break;
                    case ParameterType.Rocket:
                        RocketUpgrade.fillAmount = blobStats.GetUpgradePercent(upgradeName);
                        UpgradeCostText.text = blobStats.CalculatedUpgradeCost(ParameterType.Rocket, SelectedBlob.RocketUpgradeCostMultiplier).ToString();
                        break;
                    case ParameterType.WaterResistance:
                        WaterUpgrade.fillAmount = blobStats.GetUpgradePercent(upgradeName);
                        UpgradeCostText.text = blobStats.CalculatedUpgradeCost(ParameterType.WaterResistance, SelectedBlob.WaterUpgradeCostMultuplier).ToString();
                        break;
                    case ParameterType.BlackholeResistance:
                        BlackholeUpgrade.fillAmount = blobStats.GetUpgradePercent(upgradeName);
                        UpgradeCostText.text = blobStats.CalculatedUpgradeCost(ParameterType.BlackholeResistance, SelectedBlob.BlackholeUpgradeCostMultiplier).ToString();
                        break;
                }
                // Selecting again rebuilds the info line with the new stat value and restarts the
                // border move toward the same icon.
                SelectUpgrade(upgradeName);
                // Saving comes after both the spend and the upgrade, so the coin loss and the
                // level gain are stored together.
                GameManager.Instance.SaveGame();
            }
            else
            {
                Debug.Log("Upgrade is already max level");
            }
        }
        else
        {
            Debug.Log("Not enough money to apply upgrade");
        }
    }
    private void OnEnable()
    {        
    }

    /// <summary>
    /// The ContextMenu attribute lets this be run from the component's menu in the Unity editor.
    /// The bars and texts are not refreshed afterwards.
    /// </summary>
    [ContextMenu("Reset Stats")]
    public void ResetStats()
    {
        blobStats.ResetStats();
    }


    /// <summary>
    /// Each frame the border moves a BorderMoveSpeed share of the remaining distance, for
    /// BorderMoveIterations frames, so it can stop short of the target. For example, speed 0.3 over
    /// 10 frames leaves 0.7^10, about 3% of the gap. Assigning a Vector2 to localPosition sets z to
    /// 0.
    /// </summary>
    IEnumerator MoveSelectionBorder(Vector2 targetPosition)
    {
        for (int i = 0; i < BorderMoveIterations; i++)
        {
            SelectedBorder.localPosition = Vector2.Lerp(SelectedBorder.localPosition, targetPosition, BorderMoveSpeed);
            yield return new WaitForEndOfFrame();
        }       
    }

}
