/*
 * Loads the scene at build index 1 in the background and, each frame, shows the progress on a
 * slider and as text with one decimal, playing the eye blink once when the displayed value first
 * passes 99.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LoadingScript : MonoBehaviour
{
    public Text LoadingText;
    public Slider LoadingBar;

    public Animation EyeAnimation;
    private bool Blinked;

    IEnumerator Start()
    {
        AsyncOperation loadingOperation = SceneManager.LoadSceneAsync(1);

        while (!loadingOperation.isDone)
        {
            // Unity reports 0.9 once loading is done and only the activation step remains, so
            // adding 0.099 gives (0.9 + 0.099) * 100 = 99.9 at that point, which crosses the blink
            // threshold; a progress of 0 shows 9.9.
            float progress = (loadingOperation.progress + 0.099f) * 100f;

            LoadingBar.value = progress;
            LoadingText.text = string.Format("{0:00.0}%", progress);
            if(!Blinked && progress > 99.0f)
            {
                EyeAnimation.Play("Blink");
                Blinked = true;
            }

			yield return null;
        }
    }
}
