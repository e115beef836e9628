/*
 * Shared asset holding the physics materials, highlight settings and decoration prefabs that
 * CustomPlatform reads during setup; it can be created from the Custom/PlatformProperties menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName="PlatformProperties", menuName = ("Custom/PlatformProperties"), order = 1)]
public class CustomPlatformClass : ScriptableObject
{
    public PhysicsMaterial2D iceMaterial, stickMaterial, bounceMaterial;
    public Sprite hightlightSprite;
    public float hightlightOffset;
    public Color hightlightColor = Color.red;
    public Sprite fallingMaskSprite;

    public GameObject jumpPrefab;
    public GameObject icePrefab;
    public GameObject stickPrefab;
    public GameObject regeneratePrefab;
}
