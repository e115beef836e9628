/*
 * Keeps the environment kits, mirrors their unlock state in GameManager.OpenedEnvironments by
 * index, and applies the selected kit to the main camera and the weather particles. The current
 * kit, the camera and the particle clone are static, so all instances share them. GetSceneStuff
 * must run before SetEnvironmentKit, or the camera won't change and spawning particles will fail.
 */
using UnityEngine;

public class EnvironmentManager : MonoBehaviour
{
    public static EnvironmentKit currentEnvironment;
    public static int currentEnvironmentID;

    //Public collection of kits
    public EnvironmentKit[] kits;

    //Camera script component, used for background and foreground changing
    private static CameraControl cameraControl;

    //The cloned object for weather particles
    private static GameObject weatherParticles;

    [HideInInspector] public GameManager GM;

    private void Start()
    {
        GM = GameManager.Instance;
    }

    public void Initialize()
    {
        for (int i = 0; i < kits.Length; i++)
        {
            // OpenedEnvironments needs at least one entry per kit, and kit 0 is then forced open
            // whatever was stored.
            kits[i].isOpen = GameManager.Instance.OpenedEnvironments[i];
        }

        kits[0].isOpen = true;
    }

    public void GetSceneStuff()
    {
        cameraControl = Camera.main.GetComponent<CameraControl>();
    }

    public void UnlockEnvironment(int envId)
    {
        GameManager.Instance.OpenedEnvironments[envId] = true;
        kits[envId].isOpen = true;
    }

    public void SetEnvironmentKit(int envID)
    {
        GM.selectedEnvironmentId = envID;

        currentEnvironmentID = envID;
        currentEnvironment = kits[envID];

        if (cameraControl != null)
        {
            cameraControl.SetBackground(currentEnvironment);
        }

        SpawnParticles(currentEnvironment.weatherParticles);
    }

    //Method for particle spawning, inside the camera object so it is always visible
    void SpawnParticles(GameObject particles = null)
    {
        // The previous clone is destroyed first, so at most one weather effect lives under the
        // camera.
        if (weatherParticles != null)
        {
            Destroy(weatherParticles);
        }

        if (particles)
        {
            weatherParticles = GameObject.Instantiate(particles, cameraControl.gameObject.transform, true);
            weatherParticles.transform.localPosition = new Vector3(0, 5.1f, 5);


            weatherParticles.GetComponent<ParticleSystem>().Stop();
            weatherParticles.GetComponent<ParticleSystem>().Play();
        }
    }
}
