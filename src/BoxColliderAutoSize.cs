/*
 * Resizes one or two box colliders to fit the widgets under this object, measured in its parent's
 * space, whenever the screen width changes or m_bAdjustNow is set. The measurement is deferred to
 * the next tick through GameClient. The bounds size plus m_vecSizeAdjust goes to m_colSmall, and
 * m_colBig gets that size made taller by m_fBigColExtent. When m_bSetCenter is true, both centers
 * are copied from the bounds.
 */
using UnityEngine;

public class BoxColliderAutoSize : MonoBehaviour
{
    public enum Mode {
        SizeAndCenter,
        OnlySize,
        OnlyCenter,
        CenterBasedOnSelfWidth
    }

    public bool m_bAdjustNow = false;
    public BoxCollider m_colBig;

    public BoxCollider m_colSmall;
    public Vector3 m_vecSizeAdjust = new Vector3(0, 0, 0);

    public float m_fBigColExtent = 0;

    public bool m_bSetCenter = true;

    float m_fWidthRecorder;

    void Update()
    {
        if (Screen.width == m_fWidthRecorder && m_bAdjustNow == false)
        {
            return;
        }

        m_fWidthRecorder = Screen.width;
        m_bAdjustNow = false;

        GameClient.Instance.NextTick(delegate ()
        {
            Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(this.transform.parent, this.transform);


            Vector3 size = bounds.size + m_vecSizeAdjust;

            if (m_colSmall)
            {
                m_colSmall.size = size;
            }

            size.y += m_fBigColExtent;
            m_colBig.size = size;

            if (!m_bSetCenter)
            {
                return;
            }

            Vector3 center = bounds.center;

            center.z = 0;
            m_colBig.center = center;

            if (!m_colSmall)
            {
                return;
            }

            // The small collider's center differs from the big one's only in z, which is -1
            // instead of 0.
            center.z = -1;
            m_colSmall.center = center;
        }
        );
    }
}
