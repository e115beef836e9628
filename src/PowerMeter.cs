/*
 * Spaces four meter points evenly along a drag from start to end, and hides them at a single spot
 * on reset.
 */
using UnityEngine;

public class PowerMeter : MonoBehaviour
{
    public Transform[] Points;

    public void Reset(Vector2 resetPosition)
    {
        gameObject.SetActive(false);

        Points[3].position = resetPosition;
        Points[1].position = resetPosition;
        Points[0].position = resetPosition;
        Points[2].position = resetPosition;
    }

    public void PositionPoints(Vector2 start, Vector2 end)
    {
        // reset position to avoid renderer bug
        gameObject.SetActive(false);

        transform.position = start;
        Points[3].position = end;
        // Points land at quarter steps: start (0,0) and end (4,8) give Points[0] at (1,2),
        // Points[1] at (2,4), Points[2] at (3,6) and Points[3] at (4,8).
        Points[1].position = (end - start) / 2 + start;
        Points[0].position = ((Vector2)Points[1].position - start) / 2 + start;
        Points[2].position = (end - (Vector2)Points[1].position) / 2 + (Vector2)Points[1].position;

        gameObject.SetActive(true);
    }
}
