/*
 * Turns a mouse or touch press and release into swipe gestures and broadcasts them through static
 * events. Update records the press position and resets the held time, then adds frame time while
 * the button is held. On release it measures the drag, and only a drag longer than
 * GestureThreshold is passed to subscribers. Because the events are static, subscribers outlive
 * any single GestureSystem instance until ClearGestureEventHandlers removes them.
 */
using UnityEngine;

public delegate void GestureEvent(Gesture gesture);
public delegate void BeginGestureEvent();

/// <summary>
/// Direction is a unit vector, Length is the unnormalized drag distance in screen pixels, and
/// TouchesPosition is where the press was released.
/// </summary>
public class Gesture
{
    public float TouchTime;
    public Vector2 Direction;
    public Vector2 TouchesPosition;
    public float Length;    

    public Gesture(Vector2 dir, Vector2 touchPos, float length, float tTime)
    {        
        Length = length;
        Direction = dir;
        TouchesPosition = touchPos;
        TouchTime = tTime;
    }

}
public class GestureSystem : MonoBehaviour {

    public enum GestureType{Swipe,Shrink,Expand}

    /// <summary>
    /// Compared in screen pixels, since both ends of the drag come from Input.mousePosition.
    /// </summary>
    public float GestureThreshold;

    Vector2 currentGestureStarting;
    Vector2 currentGestureEnding;
    float currentTouchTime;

    public static event GestureEvent lastRecognizedGesture;

    public static event BeginGestureEvent beginGestureEvent;

    public static void ClearGestureEventHandlers() {
        if (lastRecognizedGesture != null) {
            // Iterating a copy of the invocation list allows each subscriber to be removed during
            // the loop.
            System.Delegate[] delegates = lastRecognizedGesture.GetInvocationList();
            for (int i = 0; i < delegates.Length; i++)
            {
                Debug.Log("Cleared gesture event from " + delegates[i].Method.Name);
                lastRecognizedGesture -= (GestureEvent)delegates[i];                
            }            
        }
        if (beginGestureEvent != null)
        {
            System.Delegate[] delegates = beginGestureEvent.GetInvocationList();
            for (int i = 0; i < delegates.Length; i++)
            {
                Debug.Log("Cleared gesture event from " + delegates[i].Method.Name);
                beginGestureEvent -= (BeginGestureEvent)delegates[i];
            }
        }
    }

    public static void SubscriveForBeginGestures(BeginGestureEvent gest) {
        beginGestureEvent += gest;
    }

    public static void SubscribeForGestures(GestureEvent gest) {
        lastRecognizedGesture += gest;
        Debug.Log("Subscribed " + gest.Method.Name + " to gesture handling");
    }

    void Update () {
        if (Input.GetMouseButtonDown(0))
        {
            currentGestureStarting = Input.mousePosition;            
            // The press frame returns early, so it adds no time to the held duration.
            currentTouchTime = 0;
            if (beginGestureEvent != null)
                beginGestureEvent();
            return;
        }
        // Accumulate touch time while the touch is held
        if (Input.GetMouseButton(0)){
            currentTouchTime += Time.deltaTime;
        }
        // Handle touch release.
        else if (Input.GetMouseButtonUp(0)) {
           // On the release frame GetMouseButton is already false, which is why this branch is
           // reached.
           currentGestureEnding = Input.mousePosition;                       

                //Calculate gesture distance
                Vector2 offset = currentGestureEnding - currentGestureStarting;
            // For a start of (100,100) and an end of (130,140), the offset is (30,40) with
            // magnitude 50. With a threshold of 40 this yields Direction (0.6,0.8) and Length 50,
            // while a threshold of 50 or more drops the gesture.
            if (offset.magnitude > GestureThreshold) {
                //Normalize offset vector, to get gesture direction
                offset.Normalize();
                //Fill gesture data
                Gesture gesture = new Gesture(offset, currentGestureEnding, (currentGestureEnding - currentGestureStarting).magnitude, currentTouchTime);
                //call callback function for gesture listener
                if (lastRecognizedGesture != null)
                    lastRecognizedGesture(gesture);
            }
        }
    }
}
