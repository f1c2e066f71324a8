using UnityEngine;

/// <summary>
/// Makes this panel clip to the same area as the nearest UIPanel above it, converted into this
/// panel's local space.
/// </summary>
public class UIPanelClipCopy: MonoBehaviour {
    private UIPanel m_TargetPanel;
    
    private UIPanel m_MyPanel;
    
    // Use this for initialization
    void Start ()
    {
        m_MyPanel = GetComponent<UIPanel>();
        Transform transformToCheck = null;
        transformToCheck = transform.parent;
        // The search walks up through every parent, the root included.
        while (transformToCheck != null)
        {
            m_TargetPanel = transformToCheck.GetComponent<UIPanel>();
            if (m_TargetPanel != null)
            {
                break;
            }
            
            transformToCheck = transformToCheck.parent;
        }
        
    }
    
    // Update is called once per frame
    void Update()
    {
        // Only the clip centre is converted between spaces. The size (z, w) is copied as is, which
        // assumes both panels have the same scale.
        Vector3 sTargetVec = Vector3.zero;
        sTargetVec.x = m_TargetPanel.clipRange.x;
        sTargetVec.y = m_TargetPanel.clipRange.y;
        
        //得到 m_TargetPanel 的中心在世界空间的位置
        Vector3 targetVecWorld = m_TargetPanel.transform.TransformPoint(sTargetVec);
        //得到 m_TargetPanel 的中心在控件空间的位置
        Vector3 targetVecLocal = transform.InverseTransformPoint(targetVecWorld);
        
        //计算结果
        Vector4 result = new Vector4(targetVecLocal.x,
                                     targetVecLocal.y,
                                     m_TargetPanel.clipRange.z,
                                     m_TargetPanel.clipRange.w);
        
        //设置结果
        m_MyPanel.clipRange = result;
    }
}
