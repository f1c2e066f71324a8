/*
 * Shifts a UIGrid horizontally from its first recorded local position and then lays it out again.
 * With Center the children are centered on that position, with Right the last child ends there,
 * and with Left nothing moves. Call RefreshPosition after children change.
 */
using UnityEngine;

public class GridAutoCenter : MonoBehaviour
{
    public enum GridPivot {
        Center,
        Right,

        Left
    }

    public GridPivot m_ePivot = GridPivot.Center;

    Vector3 m_vec3Position;

    UIGrid m_pobjGrid;

    bool m_bInited = false;

    void Init()
    {
        if (m_bInited)
        {
            return;
        }

        m_bInited = true;

        m_pobjGrid = GetComponent<UIGrid>();
        // The first position is kept, so repeated refreshes offset from it instead of adding up.
        m_vec3Position = this.transform.localPosition;
    }

    public void RefreshPosition()
    {
        Init();

        Vector3 position = m_vec3Position;
        switch (m_ePivot)
        {
        case GridPivot.Center:
            // For example, 5 children with cellWidth 100 shift left by 200, so the middle child
            // sits at the original x.
            position.x = position.x - m_pobjGrid.cellWidth * (this.transform.childCount - 1) / 2;
            break;
        case GridPivot.Right:
            position.x = position.x - (m_pobjGrid.cellWidth * (this.transform.childCount - 1));
            break;
        default:
            break;
        }

        this.transform.localPosition = position;

        m_pobjGrid.Reposition();
    }
}
