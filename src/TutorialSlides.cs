/*
 * Steps through tutorial slides: each call fires the current slide's button if one is set, then
 * shows the next slide and hides the previous one. After the last slide it destroys this object.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialSlides : MonoBehaviour
{
    public Button[] ActiveButton;
    public GameObject[] Slides;
    public int CurrentSlideIndex;

    public void ClickTheActiveButton()        
    {
        if (ActiveButton[CurrentSlideIndex] != null)
        {
            ActiveButton[CurrentSlideIndex].onClick.Invoke();
        }

        if (CurrentSlideIndex < Slides.Length - 1)
        {
            CurrentSlideIndex++;
            Slides[CurrentSlideIndex].SetActive(true);
            Slides[CurrentSlideIndex - 1].SetActive(false);
        }
        else {
            Destroy(this.gameObject);
        }
    }   
}
