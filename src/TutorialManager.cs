/*
 * Asset pairing three tutorial objects with flags recording whether each has been watched.
 */
using UnityEngine;

[CreateAssetMenu]
public class TutorialManager : ScriptableObject
{
    public GameObject BuyFlakyTutorial;
    public bool BuyFlakyTutorialWatched;
    public GameObject WatchAdsTutorial;
    public bool WatchAdsTutorialWatched;
    public GameObject EnvironmentTutorial;
    public bool EnvironmentTutorialWatched;
}
