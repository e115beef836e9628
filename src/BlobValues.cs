/*
 * Holds one playable character's unlock terms, gameplay stats and per-upgrade cost multipliers. On
 * startup it attaches its flame effect and switches its light according to the game's light
 * setting. GetMultiplier maps a StatsManager parameter type to the matching multiplier field.
 */
using UnityEngine;

public class BlobValues : MonoBehaviour
{

    public enum OpenType
    {
        Ads,
        Coin,
        Money
    }

    public string blobName;
    public bool isAvilable;
    public OpenType openType = OpenType.Coin;
    public int cost;
    public float moneyCost;

    public int adsCount;

    public float mass = 5f;
    public float BaseBlackHoleResistance;
    public float BaseWaterResistance;
    public int CoinMultiplier = 1;
    public float forceMultiplier = 1.5f;

    public Color hightlightColor = new Color(0.3f, 0.18f, 0.01f);

    [Header("Upgrades Costs")]
    public float CoinUpgradeCostMultiplier = 1f;
    public float MassUpgradeCostMultiplier = 1f;
    public float MagnetUpgradeCostMultiplier = 1f;
    public float RocketUpgradeCostMultiplier = 1f;
    public float WaterUpgradeCostMultuplier = 1f;
    public float BlackholeUpgradeCostMultiplier = 1f;

    public GameObject flamePrefab;
    [HideInInspector]
    public ParticleSystem flame;
    public Transform flamePosition;

    public Light dragonLight;

    void Awake()
    {
        // The flame is spawned at flamePosition and parented to this object, so it moves with the
        // character.
        flame = Instantiate(flamePrefab, flamePosition.position, Quaternion.identity, transform).GetComponent<ParticleSystem>();
    }

    void Start()
    {
        dragonLight.gameObject.SetActive(GameManager.Instance.enableLights);
    }

    /// <summary>
    /// A parameter type without a case returns 0.
    /// </summary>
    public float GetMultiplier(StatsManager.ParameterType type)
    {
        switch (type)
        {
            case StatsManager.ParameterType.Coin:
                return CoinUpgradeCostMultiplier;
            case StatsManager.ParameterType.Mass:
                return MassUpgradeCostMultiplier;
            case StatsManager.ParameterType.Magnet:
                return MagnetUpgradeCostMultiplier;
            case StatsManager.ParameterType.Rocket:
                return RocketUpgradeCostMultiplier;
            case StatsManager.ParameterType.WaterResistance:
                return WaterUpgradeCostMultuplier;
            case StatsManager.ParameterType.BlackholeResistance:
                return BlackholeUpgradeCostMultiplier;
            default:
                return 0f;
        }
    }


}
