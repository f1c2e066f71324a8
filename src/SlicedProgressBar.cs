/*
 * Each frame, clamps value to 0..1 and shows it as a progress bar. At zero the foreground is
 * hidden. Otherwise the parent panel's clip is narrowed from the left edge or, when there is no
 * panel, the sprite's x scale is shrunk.
 */
using UnityEngine;

public class SlicedProgressBar : MonoBehaviour
{
    public float value;
    public UISprite foreground;
    UIPanel clipPanel;
    Vector3 initSize;
    void Start()
    {
        clipPanel = foreground.GetComponentInParent<UIPanel>();
        initSize = foreground.transform.localScale;
    }
    void Update()
    {
        if (value < 0)
        {
            value = 0;
        }
        if (value > 1)
        {
            value = 1;
        }

        if (value == 0)
        {
            foreground.gameObject.SetActive(false);
            return;
        }
        else
        {
            foreground.gameObject.SetActive(true);
        }

        if (clipPanel != null)
        {
            Vector4 clip;
            // Centring the clip at half the shown width keeps its left edge at x = 0, so for a
            // scale of 200 and a value of 0.25 the clip spans 0 to 50.
            clip.x = foreground.transform.localScale.x * value / 2;
            clip.y = 0;
            clip.z = foreground.transform.localScale.x * value;
            clip.w = 1024;
            
            clipPanel.clipRange = clip;
        }
        else
        {
            foreground.transform.localScale = new Vector3(initSize.x * value, initSize.y, initSize.z);
        }
    }
}
