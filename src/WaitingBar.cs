/*
 * Moves a foreground sprite back and forth across a background as an endless waiting indicator.
 * value maps the foreground's x to 0 to 1 between the borders, and Update reverses direction at
 * each end.
 */
using UnityEngine;

public class WaitingBar : MonoBehaviour
{
    public UISprite Background;
    public UISprite Foreground;
    public float speed = 1.0f;

    private float border;
    private float width;
    private bool forward;

    public float value
    {
        get { return (Foreground.transform.localPosition.x - border) / width; }
        set
        {
            if (value < 0)
                value = 0;
            else if (value > 1)
                value = 1;
            var pos = Foreground.transform.localPosition;
            pos.x = value * width + border;
            Foreground.transform.localPosition = pos;
        }
    }

    void Start()
    {
        forward = true;
        border = Foreground.transform.localPosition.x;
        // The travel width leaves the start offset on both sides and the foreground's own width.
        // For a background of 200, a start x of 10 and a foreground of 40, width is 140, and value
        // 0.5 puts x at 80.
        width = Background.transform.localScale.x - border * 2 - Foreground.transform.localScale.x;
    }

    void Update()
    {
        if (forward)
        {
            // Unscaled time keeps the bar moving while the time scale is 0. At speed 1 one full
            // pass takes one second.
            float next = value + speed * Time.unscaledDeltaTime;
            value = next;
            if (next >= 1)
            {
                forward = false;
            }
        }
        else
        {
            float next = value - speed * Time.unscaledDeltaTime;
            value = next;
            
            if (next <= 0)
            {
                forward = true;
            }
        }
    }
}
