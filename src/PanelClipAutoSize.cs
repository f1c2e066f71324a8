/*
 * Keeps a UIPanel's clip width matched to the UI width, measured against a 960-unit design width.
 * Start caches the authored clip and then polls Resize every half second, and Resize acts only
 * when the screen size has changed. Alignment is applied on each change for plain panels, but only
 * once for draggable ones, so their scroll offset is kept.
 */
using UnityEngine;


public class PanelClipAutoSize : MonoBehaviour
{
    public enum Align
    {
        Center,
        Left,
        Right,
        None,
    }

	public enum StrechType
	{
		Aspectratio,
		FixedBorder,
	}

    public Align m_eAlgin;
    public StrechType m_eStrechType;
    
    private UIPanel m_pobjPanel;

    private Vector4 m_vec4CachedClip;
    
    private float m_fCahsedWith;
    private float m_fCashedHeight;

    bool inited = false;

	void Start()
	{
        m_pobjPanel = GetComponent<UIPanel>();
        if (m_pobjPanel == null)
        {
            Destroy(this);
            return;
        }
        
        m_vec4CachedClip = m_pobjPanel.clipRange;

	    Resize();

        InvokeRepeating("Resize", 0.5f, 0.5f);
	}
    

    void Resize()
    {
        if (m_fCahsedWith != Screen.width || m_fCashedHeight != Screen.height)
        {
            var drag = GetComponent<UIDraggablePanel>();

            m_fCahsedWith = Screen.width;
            m_fCashedHeight = Screen.height;
            
            // For example, a UI width of 1136 gives a rate of about 1.183, so an authored 400-wide
            // clip becomes about 473.
            var rate = UISystem.Instance.Width / 960f;

            var vec = m_pobjPanel.clipRange;
			if (m_eStrechType == StrechType.Aspectratio)
			{
				vec.z = m_vec4CachedClip.z * rate;
			}
			else if (m_eStrechType == StrechType.FixedBorder)
			{
				// This keeps the authored margin: with a UI width of 1136 and an authored width of
				// 400, the clip becomes 1136 + 400 - 960 = 576.
				vec.z = UISystem.Instance.Width + m_vec4CachedClip.z - 960;
			}
            
            if(drag == null || !inited)
            {
                inited = true;
                if (m_eAlgin == Align.Left)
                {
                    vec.x = vec.z / 2;
                }
                else if (m_eAlgin == Align.Right)
                {
                    vec.x = -vec.z / 2;
                }
                else if (m_eAlgin == Align.Center)
                {
                    vec.x = 0f;
                }
            }

            m_pobjPanel.clipRange = vec;
        }

    }
}
