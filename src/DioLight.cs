/*
 * Runs in the editor too, each frame writing the target's position, with w = 1, into the named
 * vector of the sprite's shared material.
 */
using UnityEngine;

[ExecuteInEditMode]
public class DioLight : MonoBehaviour
{
    public Material lightMaterial;
    public Transform target;
    public string distanceParameterName;

    // Start is called before the first frame update
    void Start()
    {
        lightMaterial = GetComponent<SpriteRenderer>().sharedMaterial;
    }

    private void Update()
    {
        if (target != null)
        {
            Vector4 v = new Vector4(target.position.x, target.position.y, target.position.z, 1);
            lightMaterial.SetVector(distanceParameterName, v);
        }
    }
}
