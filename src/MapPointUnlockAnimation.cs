/*
 * Runs a map point's unlock sequence as a chain of tween callbacks. play rocks the lock sprite,
 * lockShakingOver fades and enlarges it, and lockDisappearOver hides it and starts a colour ramp.
 * FixedUpdate then drives that ramp into the map texture's material before showing the shine and
 * fading in the name. init must run first, since it adds the three tweens to the lock sprite.
 * isPlaying stays true from play until the name fade finishes, and MapPoint.openMap refuses to
 * open the map meanwhile.
 */
using UnityEngine;

public class MapPointUnlockAnimation : MonoBehaviour
{

    public UISprite sp_locker;
    public UITexture tx_map;

    /// <summary>
    /// Added to param on each fixed step. At 0.02 the ramp takes about 50 steps.
    /// </summary>
    public float plusValue = 0.02f;
    bool rampingMapColour = false;
    float param = 0;

    public AnimationCurve rotation_curve;
    public AnimationCurve alpha_curve;
    TweenRotation tr;
    TweenAlpha ta;
    TweenScale ts;

    GameObject shine;

    public bool isPlaying;

    public void init(UISprite sp, UITexture ut, AnimationCurve curve1, AnimationCurve curve2, GameObject go)
    {
        sp_locker = sp;
        tx_map = ut;
        isPlaying = false;

        rotation_curve = curve1;
        alpha_curve = curve2;

        tr = sp_locker.gameObject.AddComponent<TweenRotation>();
        tr.animationCurve = rotation_curve;
        tr.enabled = false;

        ta = sp_locker.gameObject.AddComponent<TweenAlpha>();
        ta.enabled = false;

        ts = sp_locker.gameObject.AddComponent<TweenScale>();
        ts.enabled = false;
        // from and to both start at the current scale, so the disabled tween holds the lock at its
        // size until lockShakingOver sets a target.
        ts.from = ts.transform.localScale;
        ts.to = ts.transform.localScale;

        shine = go;
    }

    public void play()
    {
        // Only a visible, enabled lock is animated. Points without a visible lock do nothing, and
        // isPlaying stays false.
        if (sp_locker.enabled == false || sp_locker.gameObject.activeSelf == false)
        {
            return;
        }

        shine.SetActive(false);

        tr.Reset();
        tr.from = new Vector3(0, 0, 0);
        tr.to = new Vector3(0, 0, 25);
        tr.duration = 0.8f;
        // When the 0.8 s rotation from 0 to 25 degrees about z finishes, control passes to
        // lockShakingOver.
        tr.onFinished = lockShakingOver;
        tr.Play(true);
        isPlaying = true;
    }

    public void lockShakingOver(UITweener ut)
    {
        Debug.Log("锁抖动结束~~~~~~~~~");

        // The fade and the growth run together for 0.5 s, but only the fade's finish continues the
        // chain.
        ta.Reset();
        ta.from = 1f;
        ta.to = 0f;
        ta.duration = 0.5f;
        ta.onFinished = lockDisappearOver;
        ta.Play(true);

        ts.Reset();
        ts.from = ts.transform.localScale;
        ts.to = new Vector3(85, 85, 1);
        ts.duration = 0.5f;
        ts.Play(true);
    }

    public void lockDisappearOver(UITweener ut)
    {
        Debug.Log("锁消失结束~~~~~~~~~");
        sp_locker.gameObject.SetActive(false);
        // Alpha is set back to 1 after hiding, so the lock is fully opaque if it is shown again.
        Color c = sp_locker.GetComponent<UISprite>().color;
        c.a = 1f;
        sp_locker.GetComponent<UISprite>().color = c;

        rampingMapColour = true;
        param = 0f;
    }

    void FixedUpdate()
    {
        if (rampingMapColour == true)
        {
            if (param < 1.0f)
            {
                param += plusValue;
                // param runs from 0 towards 1, and alpha_curve maps it to _Color_Rate on the map
                // texture's current material.
                tx_map.material.SetFloat("_Color_Rate", alpha_curve.Evaluate( param));

                // The widget is removed and re-added each step so the panel redraws it with the
                // new value.
                refreshMapTex();
            }
            else
            {
                param = 1.0f;
                rampingMapColour = false;
                shineAttention();
                GetComponent<MapDistrict>().mapName.gameObject.SetActive(true);
                GetComponent<MapDistrict>().districtNameBg.gameObject.SetActive(true);
                // The name fades from 0 to 1 over one second. Its finish is the only place where
                // isPlaying returns to false.
                TweenAlpha ta = TweenAlpha.Begin(GetComponent<MapDistrict>().mapName.gameObject, 1, 1);
                ta.from = 0;
                ta.to = 1;
                ta.onFinished = (UITweener ut2) =>
                {
                    isPlaying = false;
                };
            }
        }
    }

    void shineAttention()
    {
        Debug.Log("开始闪烁");
        // The shine is moved under this point's parent and placed at this point's position, with z
        // fixed at -20.
        shine.transform.parent = this.gameObject.transform.parent;
        Vector3 shinePos = shine.transform.parent.InverseTransformPoint(this.gameObject.transform.position);
        shinePos.z = -20;
        shine.transform.localPosition = shinePos;
        shine.SetActive(true);
        Color c = shine.GetComponent<UISprite>().color;
        c.a = 0;
    }

    void refreshMapTex()
    {
        UIPanel panel = tx_map.panel;
        if (panel != null)
        {
            panel.RemoveWidget(tx_map);
            panel.Refresh();
            panel.AddWidget(tx_map);
        }
    }

    public void reset()
    {
        // Called when a map is opened; it only hides the shine.
        shine.SetActive(false);
    }
}
