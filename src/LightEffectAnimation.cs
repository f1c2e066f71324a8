/*
 * Scrolls a texture's UV rectangle vertically in quarter steps.
 */
using UnityEngine;

public class LightEffectAnimation : MonoBehaviour
{
    private Material m;
    public UITexture t;
    private int count;
    public int COUNTMAX = 3;
	void Start ()
    {
	}
	
	// Update is called once per frame
	void Update ()
    {
        // COUNTMAX must be nonzero; y cycles 0, 0.25, 0.5, 0.75, then wraps.
        if (count % COUNTMAX == 0 && t != null)
        {
            Rect _t = t.uvRect;
            _t.y += 0.25f;
            _t.y %= 1.0f;
            t.uvRect = _t;
        }
        count++;

	}
}
