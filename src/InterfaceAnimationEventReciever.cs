/*
 * Public callbacks for UI animation events: one acts on the object's name when a popup finishes,
 * another hides the object, a third plays a coin sound at a slightly varied pitch.
 */
using UnityEngine;

public class InterfaceAnimationEventReciever : MonoBehaviour
{
    public void FinishedPopingUpFinishLevel() {
        // Checks run in this order, so a name containing both nextlevel and end is treated as a
        // finished level.
        if (gameObject.name.ToLower().Contains("nextlevel")) {
            Debug.Log("Finish level popup successful");

            GameManager.Instance.FinishSuccessful();
        } else if (gameObject.name.ToLower().Contains("flame")) {
            Debug.Log("Flame popup successful");
        } else if (gameObject.name.ToLower().Contains("end")) {
            Debug.Log("Death popup successful");

            GameManager.Instance.GameOverSuccessful();
        }
    }

    public void Deactivate() {
        gameObject.SetActive(false);
    }

    public void CoinSound() {
        float _pitch = Random.Range(0.995f, 1.001f);
        CameraControl.PlaySound((int)SOUND.COIN_COLLECT, _pitch);
    }
}
