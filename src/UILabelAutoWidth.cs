/*
 * Each frame, sets the label's line width to its starting width minus the widget width of
 * m_pobjLeft, scaled by that object's local x scale. The component removes itself if there is no
 * UILabel.
 */
using UnityEngine;

/*
     <代码说明>
     脚本用于UILabel  lineWidth自动调节到UILabel左边物体左边位置
     注意：UILebel的Pivot必须是UIWidget 的right or top right！！！
     1、用于单行

*/

public class UILabelAutoWidth : MonoBehaviour
{
    UILabel m_pobjLabel;
    float m_fOriginWidth;
    public Transform m_pobjLeft;

    // Use this for initialization
    void Start()
    {
        m_pobjLabel = GetComponent<UILabel>();
        if (m_pobjLabel == null)
        {
            Destroy(this);
            return;
        }
        m_fOriginWidth = m_pobjLabel.lineWidth;
    }

    
    void Update()
    {
        m_pobjLabel.lineWidth = (int)(m_fOriginWidth - (NGUIMath.CalculateRelativeWidgetBounds(m_pobjLeft).size.x * m_pobjLeft.localScale.x));
    }
}
