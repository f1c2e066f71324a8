/*
 * Fades the background and rotates the texture by -14.4° for each whole unit of speed times real
 * time, so the spinner turns in 25 steps per full circle.
 */
using UnityEngine;

public class LoadingUI : MonoBehaviour
{
    public UISprite background;
    public UITexture tex;
    public float speed = 1;
    private float step;
    // Use this for initialization
    void Start()
    {
        step = -14.4f;
        TweenAlpha.Begin(background.gameObject, 0.35f, 0.2f);
    }

    // Update is called once per frame
    void Update()
    {
        int minutes = (int)(speed * Time.realtimeSinceStartup);
        var angles = tex.transform.localEulerAngles;
        angles.z = minutes * step;
        tex.transform.localEulerAngles = angles;
    }
}
