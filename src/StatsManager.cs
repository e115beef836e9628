/*
 * Keeps per-blob upgrade levels for six upgrade kinds in parallel int arrays, one entry per blob,
 * and turns the levels into costs, gameplay multipliers, damage reduction and progress fractions.
 * SelectedBlobsIndex is the index into every array, so changing it switches all derived values at
 * once. LoadStats or ResetStats must run before anything else, because the arrays stay null until
 * one of them assigns them. Both size the arrays from the blob count in
 * GameManager.Instance.BlobManager. ApplyUpgrade raises a level by one, and isNotMaxLevel is the
 * check against the serialized caps.
 */
using UnityEngine;

[CreateAssetMenu]
public class StatsManager : ScriptableObject
{
    [Header("Selected Blob")] //Choose whiche blob is selected and has upgrades applied to him
    public int SelectedBlobsIndex = 0;
    #region Basic values
    [Header("Costs")]
    [SerializeField] int BaseUpgradeCost = 1000;
    [SerializeField] float BaseCoinUpgradeCostMultiplier = 5f;
    [SerializeField] float BaseMassUpgradeCostMultiplier = 3f;
    [SerializeField] float BaseMagnetUpgradeCostMultiplier = 1.5f;
    [SerializeField] float BaseRocketUpgradeCostMultiplier = 2f;
    [SerializeField] float BaseWaterUpgradeCostMultiplier = 1.25f;
    [SerializeField] float BaseBlackholeUpgradeCostMultiplier = 1.25f; 
    [SerializeField] float PerUpgradeIncrement = 0.5f;

    [Space][Header("Multipliers Base Values")] [SerializeField] float BaseMassMultiplier = 0.1f;
    [SerializeField] float BaseMagnetDurationMultiplier = 0.2f;
    [SerializeField] float BaseRocketDurationMultiplier = 0.2f;

    /// <summary>
    /// Fraction of damage removed per resistance level. With the default cap of 5 levels the
    /// largest reduction is 0.10 * 5 = 0.5.
    /// </summary>
    [Space][Header("Resistances")] [SerializeField] float BaseWaterResistance = 0.10f;
    [SerializeField] float BaseBlackholeResistance = 0.10f;    

    /// <summary>
    /// isNotMaxLevel checks against these caps, and GetUpgradePercent divides by them, so each must
    /// be positive for the percent to be a real fraction.
    /// </summary>
    [Header("Multipliers Levels")] [SerializeField] int MaxCoinLevel = 5;
    [SerializeField] int MaxMassLevel = 5;
    [SerializeField] int MaxMagnetLevel = 5;
    [SerializeField] int MaxRocketLevel = 5;
    [SerializeField] int MaxWaterResistanceLevel = 5;
    [SerializeField] int MaxBlackholeReistanceLevel = 5;
    #endregion

    public int[] Level { get; private set; }

    /// <summary>
    /// Cost of the next level of one upgrade for the selected blob: base cost times (current level
    /// + 1) times that upgrade's own multiplier times the caller's multiplier. The int cast
    /// truncates the result toward zero. For Coin at level 2 with a caller multiplier of 1: 1000 *
    /// 3 * 5 * 1 = 15000. An unknown enum value costs 0.
    /// </summary>
    public int CalculatedUpgradeCost(ParameterType parType, float UpgradeCostMultiplier) 
    {
        switch (parType)
        {
            case ParameterType.Coin:
                return (int)(BaseUpgradeCost * (CoinMultiplierLevel[SelectedBlobsIndex] + 1) * BaseCoinUpgradeCostMultiplier * UpgradeCostMultiplier);
            case ParameterType.Mass:
                return (int)(BaseUpgradeCost * (MassMultiplierLevel[SelectedBlobsIndex] + 1) * BaseMassUpgradeCostMultiplier * UpgradeCostMultiplier);
            case ParameterType.Magnet:
                return (int)(BaseUpgradeCost * (MagnetUpgradeLevel[SelectedBlobsIndex] + 1) * BaseMagnetUpgradeCostMultiplier * UpgradeCostMultiplier);
            case ParameterType.Rocket:
                return (int)(BaseUpgradeCost * (RocketBonusLevel[SelectedBlobsIndex] + 1) * BaseRocketUpgradeCostMultiplier * UpgradeCostMultiplier);
            case ParameterType.WaterResistance:
                return (int)(BaseUpgradeCost * (WaterResistanceLevel[SelectedBlobsIndex] + 1) * BaseWaterUpgradeCostMultiplier * UpgradeCostMultiplier);
            case ParameterType.BlackholeResistance:
                return (int)(BaseUpgradeCost * (BlackholeResistanceLevel[SelectedBlobsIndex] + 1) * BaseBlackholeUpgradeCostMultiplier * UpgradeCostMultiplier);
            default:
                 return 0;
        }
    }

    public enum DamageType {Water, Blackhole }
    /// <summary>
    /// Each value maps to one level array, and every switch below follows that mapping.
    /// </summary>
    public enum ParameterType { Coin, Mass, Magnet, Rocket, WaterResistance, BlackholeResistance}
    /// <summary>
    /// Parallel arrays indexed by blob, assigned only by LoadStats and ResetStats.
    /// </summary>
    public int[] CoinMultiplierLevel { get; private set; }
    public int[] MassMultiplierLevel { get; private set; }
    public int[] MagnetUpgradeLevel { get; private set; }
    public int[] RocketBonusLevel { get; private set; }
    public int[] WaterResistanceLevel { get; private set; }
    public int[] BlackholeResistanceLevel { get; private set; }

    /// <summary>
    /// Starts at 1 and grows linearly with level: mass level 3 gives 1 + 0.1 * 3 = 1.3.
    /// </summary>
    public float MassMultiplier
    { get { return 1f + BaseMassMultiplier * MassMultiplierLevel[SelectedBlobsIndex]; } }
    public float MagnetDurationMultiplier
    { get { return 1f + BaseMagnetDurationMultiplier * MagnetUpgradeLevel[SelectedBlobsIndex]; } }
    public float RocketDurationMultiplier
    { get { return 1f + BaseRocketDurationMultiplier * RocketBonusLevel[SelectedBlobsIndex]; } }
    /// <summary>
    /// Returns the raw level, unlike the multipliers above, so level 0 gives 0 rather than 1.
    /// </summary>
    public int CoinMultiplier
    { get { return CoinMultiplierLevel[SelectedBlobsIndex]; } }
    /// <summary>
    /// Resistance starts at 0 and grows linearly: water level 2 gives 0.10 * 2 = 0.2.
    /// </summary>
    public float WaterResistance
    { get { return BaseWaterResistance * WaterResistanceLevel[SelectedBlobsIndex]; } }
    public float BlackholeResistance
    { get { return BaseBlackholeResistance * BlackholeResistanceLevel[SelectedBlobsIndex]; } }

    /// <summary>
    /// Removes the matching resistance fraction from the damage. For example, 100 water damage at
    /// water level 5 gives 100 - 100 * 0.5 = 50. Any other type passes through unchanged.
    /// </summary>
    public float CalculateDamageByType(float incomingDamage, DamageType type)
    {        
        switch (type)
        {
            case DamageType.Water:
                return incomingDamage - incomingDamage * WaterResistance;
            case DamageType.Blackhole:
                return incomingDamage - incomingDamage * BlackholeResistance;
            default:
                return incomingDamage;
        }
    }

    /// <summary>
    /// True only while the selected blob's level is strictly below its cap, so level 5 of 5 reports
    /// false. ApplyUpgrade does not check the cap itself, so this check has to come first.
    /// </summary>
    public bool isNotMaxLevel(ParameterType upgradeName)
    {
        switch (upgradeName)
        {
            case ParameterType.Coin:
                return CoinMultiplierLevel[SelectedBlobsIndex] < MaxCoinLevel;
            case ParameterType.Mass:
                return MassMultiplierLevel[SelectedBlobsIndex] < MaxMassLevel;
            case ParameterType.Magnet:
                return MagnetUpgradeLevel[SelectedBlobsIndex] < MaxMagnetLevel;
            case ParameterType.Rocket:
                return RocketBonusLevel[SelectedBlobsIndex] < MaxRocketLevel;
            case ParameterType.WaterResistance:
                return WaterResistanceLevel[SelectedBlobsIndex] < MaxWaterResistanceLevel;
            case ParameterType.BlackholeResistance:
                return BlackholeResistanceLevel[SelectedBlobsIndex] < MaxBlackholeReistanceLevel;
            default:
                return false;
        }
    }

    /// <summary>
    /// Fraction of the cap reached, between 0 and 1 while levels stay within their caps; level 2 of
    /// 5 gives 0.4. The float casts avoid integer division, which would give 0 for every level
    /// below the cap.
    /// </summary>
    public float GetUpgradePercent(ParameterType upgradeName)
    {
        switch (upgradeName)
        {
            case ParameterType.Coin:
                return (float)CoinMultiplierLevel[SelectedBlobsIndex] / (float)MaxCoinLevel;
            case ParameterType.Mass:
                return (float)MassMultiplierLevel[SelectedBlobsIndex] / (float)MaxMassLevel;
            case ParameterType.Magnet:
                return (float)MagnetUpgradeLevel[SelectedBlobsIndex] / (float)MaxMagnetLevel;
            case ParameterType.Rocket:
                return (float)RocketBonusLevel[SelectedBlobsIndex] / (float)MaxRocketLevel;
            case ParameterType.WaterResistance:
                return (float)WaterResistanceLevel[SelectedBlobsIndex] / (float)MaxWaterResistanceLevel;
            case ParameterType.BlackholeResistance:
                return (float)BlackholeResistanceLevel[SelectedBlobsIndex] / (float)MaxBlackholeReistanceLevel;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Adds one level for the selected blob without checking the cap or the cost. An unknown value
    /// only logs a message.
    /// </summary>
    public void ApplyUpgrade(ParameterType upgradeName)
    {
        switch (upgradeName)
        {
            case ParameterType.Coin:
                CoinMultiplierLevel[SelectedBlobsIndex]++;
                break;
            case ParameterType.Mass:
                MassMultiplierLevel[SelectedBlobsIndex]++;
                break;
            case ParameterType.Magnet:
                MagnetUpgradeLevel[SelectedBlobsIndex]++;
                break;
            case ParameterType.Rocket:
                RocketBonusLevel[SelectedBlobsIndex]++;
                break;
            case ParameterType.WaterResistance:
                WaterResistanceLevel[SelectedBlobsIndex]++;
                break;
            case ParameterType.BlackholeResistance:
                BlackholeResistanceLevel[SelectedBlobsIndex]++;
                break;
            default:
                Debug.Log("Such upgrade does not exists");
                break;
        }
    }

    /// <summary>
    /// Reads the six level arrays from saved data through GameManager.Instance.GetIntArray, then
    /// repairs them against the current blob count.
    /// </summary>
    public void LoadStats()
    {
        Debug.Log("Loading stats from saveData");
        CoinMultiplierLevel = GameManager.Instance.GetIntArray("CoinsUpgradeLevel");
        MassMultiplierLevel = GameManager.Instance.GetIntArray("MassUpgradeLevel");
        MagnetUpgradeLevel = GameManager.Instance.GetIntArray("MagnetUpgradeLevel");
        RocketBonusLevel = GameManager.Instance.GetIntArray("RocketUpgradeLevel");
        WaterResistanceLevel = GameManager.Instance.GetIntArray("WaterUpgradeLevel");
        BlackholeResistanceLevel = GameManager.Instance.GetIntArray("BlackholeUpgradeLevel");
        Debug.Log("Finished loading stats from saveData");

        //a fail safe to prevent incorrect values or errors of the upgrades array
        if (CoinMultiplierLevel == null || CoinMultiplierLevel.Length == 0)
        {
            // Reached when the coin array is missing or empty. ResetStats then rebuilds all six
            // arrays as zeros, discarding whatever the other loaded arrays held.
            Debug.Log("Unexpected values from saveData, reset");
            ResetStats();
        }
        else if (CoinMultiplierLevel.Length < GameManager.Instance.BlobManager.Blobs.Length)
        {
            // The saved coin array is shorter than the blob list, so each array is copied into a
            // new one of blob-count length. Saved levels are kept and the new slots stay 0: three
            // saved entries with five blobs gives [a, b, c, 0, 0]. Arrays at least as long as the
            // blob count skip this branch and are kept unchanged.
            var length = GameManager.Instance.BlobManager.Blobs.Length;
            var newCoinLevel = new int[length];
            for (var i=0; i<CoinMultiplierLevel.Length; i++)
            {
                newCoinLevel[i] = CoinMultiplierLevel[i];
            }
            CoinMultiplierLevel = newCoinLevel;

            var newMassLevel = new int[length];
            for (var i = 0; i < MassMultiplierLevel.Length; i++)
            {
                newMassLevel[i] = MassMultiplierLevel[i];
            }
            MassMultiplierLevel = newMassLevel;

            var newMagnetLevel = new int[length];
            for (var i = 0; i < MagnetUpgradeLevel.Length; i++)
            {
                newMagnetLevel[i] = MagnetUpgradeLevel[i];
            }
            MagnetUpgradeLevel = newMagnetLevel;

            var newRocketLevel = new int[length];
            for (var i = 0; i < RocketBonusLevel.Length; i++)
            {
                newRocketLevel[i] = RocketBonusLevel[i];
            }
            RocketBonusLevel = newRocketLevel;

            var newWaterLevel = new int[length];
            for (var i = 0; i < WaterResistanceLevel.Length; i++)
            {
                newWaterLevel[i] = WaterResistanceLevel[i];
            }
            WaterResistanceLevel = newWaterLevel;

            var newBlackholeLevel = new int[length];
            for (var i = 0; i < BlackholeResistanceLevel.Length; i++)
            {
                newBlackholeLevel[i] = BlackholeResistanceLevel[i];
            }
            BlackholeResistanceLevel = newBlackholeLevel;
        }
    }

    /// <summary>
    /// Replaces all six arrays with new zero-filled arrays sized to the current blob count,
    /// discarding every level.
    /// </summary>
    public void ResetStats()
    {
        Debug.Log("Resetting stats");
        CoinMultiplierLevel = new int[GameManager.Instance.BlobManager.Blobs.Length];
        MassMultiplierLevel = new int[GameManager.Instance.BlobManager.Blobs.Length];
        MagnetUpgradeLevel = new int[GameManager.Instance.BlobManager.Blobs.Length];
        RocketBonusLevel = new int[GameManager.Instance.BlobManager.Blobs.Length];
        WaterResistanceLevel = new int[GameManager.Instance.BlobManager.Blobs.Length];
        BlackholeResistanceLevel = new int[GameManager.Instance.BlobManager.Blobs.Length];
        Debug.Log("Finished resetting stats");
    }
}
