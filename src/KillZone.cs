/*
 * Start stores this object's Transform in a static field, so the static SpawnSafePlatform can
 * place a copy of SafePlatform 3.92 units below it, which is destroyed after 5 seconds.
 */
using UnityEngine;

public class KillZone : MonoBehaviour
{

    //Spawnable Platform
    public static GameObject SafePlatform;

	private static Transform transform;

	void Start()
	{
		transform = GetComponent<Transform>();
	}

	public static void SpawnSafePlatform()
	{
        Destroy(Instantiate(SafePlatform,(Vector2)transform.position + new Vector2(0,-3.92f), Quaternion.identity),5);
    }
}
