using UnityEngine;

/// <summary>
/// Scenery, collider prefabs and tiling offsets for one environment; the offsets must match one
/// tile of the sprites.
/// </summary>
public class EnvironmentKit : MonoBehaviour
{
    public bool isOpen = false;

    public string key;

    public float sizeTileOffsetFront = 6;
    public float sizeTileOffsetBack = 6;

    public float foreGroundSizeX = 2.56f;

    public float wallSizeX = 2.4f;

    public Sprite background; //this kit's background

    public Sprite foreground; //this kit's foreground

    public GameObject platform; //Default path spawn

    public GameObject wall; //Side-collider spawn

    public GameObject weatherParticles; //Weather particles (if any)
}
