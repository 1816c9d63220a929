/*
 * Scales this object by its x position, mirrored about half the screen width: both edges map to
 * curve(0) and the middle maps to curve(1).
 */
using UnityEngine;

public class ScrollBallSize : MonoBehaviour
{
    [SerializeField] AnimationCurve curve;

    float halfScreenWidth;

    void Awake()
    {
        halfScreenWidth = Screen.width / 2f;
    }

    public void Update()
    {
        if (transform.position.x <= halfScreenWidth)
        {
            transform.localScale = new Vector3(curve.Evaluate(transform.position.x / halfScreenWidth), curve.Evaluate(transform.position.x / halfScreenWidth), 1f);
        }
        else if (transform.position.x > halfScreenWidth) 
        {
            // Right of the middle, x is reflected: with a width of 1080, x = 810 gives (540 - 270)
            // / 540 = 0.5.
            transform.localScale = new Vector3(curve.Evaluate((halfScreenWidth - (transform.position.x - halfScreenWidth)) / halfScreenWidth), curve.Evaluate((halfScreenWidth - (transform.position.x - halfScreenWidth)) / halfScreenWidth), 1f);
        }
    }
}
