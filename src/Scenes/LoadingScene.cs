/*
 * Builds the loading scene in code: an orthographic camera tagged MainCamera, and a canvas holding
 * LoadingScript. The script's text, slider and eye Animation fields are filled from new child
 * objects. The slider runs from 0 to 100, and the eye's single "Blink" clip is stored under its
 * own name.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Build index 0: a camera and the loading canvas; LoadingScript loads build index 1.
/// </summary>
public static class LoadingScene
{
    public static void Build()
    {
        var camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>().orthographic = true;

        var canvas = new GameObject("Canvas");
        canvas.AddComponent<RectTransform>();
        var loading = canvas.AddComponent<LoadingScript>();

        var text = new GameObject("LoadingText");
        text.transform.SetParent(canvas.transform);
        loading.LoadingText = text.AddComponent<Text>();

        var bar = new GameObject("LoadingBar");
        bar.transform.SetParent(canvas.transform);
        loading.LoadingBar = bar.AddComponent<Slider>();
        loading.LoadingBar.minValue = 0;
        loading.LoadingBar.maxValue = 100;

        var eye = new GameObject("Eye");
        eye.transform.SetParent(canvas.transform);
        loading.EyeAnimation = eye.AddComponent<Animation>();
        // With autoplay off, the eye stays still until some code plays "Blink" by name.
        loading.EyeAnimation.playAutomatically = false;
        var blink = new AnimationClip();
        // The legacy Animation component can only play clips marked legacy. The curve scales local
        // Y from 1 down to 0 at 0.1 s and back to 1 at 0.2 s.
        blink.legacy = true;
        blink.name = "Blink";
        blink.SetCurve(string.Empty, typeof(Transform), "localScale.y",
            new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(0.1f, 0f), new Keyframe(0.2f, 1f)));
        loading.EyeAnimation.AddClip(blink, blink.name);
    }
}
