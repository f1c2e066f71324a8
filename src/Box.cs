/*
 * Keeps four boundary colliders sized so that each one fills the gap between its own position and
 * the near edge of m_objTarget. The target's position is its local position plus its parent's
 * local position, and its half-size comes from localScale. The left and right boxes are 640 high.
 * The top and bottom boxes span the UI camera width, converted into UI root units. Update calls
 * Init every frame, so the boxes follow the target as it moves.
 */
using UnityEngine;

public class Box : MonoBehaviour
{
    public GameObject m_objTarget;

    // 限制范围边界碰撞盒子
    public BoxCollider m_BoxLeft;
    public BoxCollider m_BoxRight;
    public BoxCollider m_BoxUp;
    public BoxCollider m_BoxBottom;

    // UI界面相关变量
    // UI摄像机
    private Camera m_objCamera;
    // UI界面根节点
    private UIRoot m_objRoot;

    // 创建4个边界盒子
    public void Init()
    {
        // 获取UI摄像机
        m_objCamera = UISystem.Instance.uiCamera.GetComponent<Camera>();

        // UI界面根节点（调整界面分辨率）
        m_objRoot = UISystem.Instance.uiRoot;

        // 创建左侧边界盒子
        float f = Mathf.Abs((m_objTarget.transform.localPosition.x + m_objTarget.gameObject.transform.parent.transform.localPosition.x) - m_BoxLeft.transform.localPosition.x) - m_objTarget.transform.localScale.x/2;
        // Example: the target and its parent sit at x=0, the left box is at x=-300, and the target
        // scale x is 100. Then f = 300 - 50 = 250, so the box is 250 wide and its centre is
        // shifted +125, which makes it reach the target's left edge.
        m_BoxLeft.size = new Vector3(f, 640, -1f);
        m_BoxLeft.center = new Vector3(f / 2, 0, -1f);

        //创建右侧边界盒子
        f = Mathf.Abs((m_objTarget.transform.localPosition.x + m_objTarget.gameObject.transform.parent.transform.localPosition.x) - m_BoxRight.transform.localPosition.x) - m_objTarget.transform.localScale.x / 2;
        m_BoxRight.size = new Vector3(f, 640, -1f);
        // The negative centre offset grows the right box leftward from its origin toward the
        // target, mirroring the left box.
        m_BoxRight.center = new Vector3(-f / 2, 0, -1f);

        //获取摄像机的分辨率
        Rect rect = m_objCamera.pixelRect;


        // 通过UI根节点的大小比例，计算当前摄像机的分辨率
        // 此计算出来的分辨率，符合UI的坐标系统
        float fSizeAdjustment = m_objRoot.pixelSizeAdjustment;
        float w = rect.width;
        float h = rect.height;
        // 通过UI根节点的大小比例换算出UI摄像机的分辨率
        if (fSizeAdjustment != 1f && h > 1f)
        {
            // This converts pixel width into UI units with activeHeight/h. For example,
            // activeHeight 640 on a 1280x720 camera gives f2 ≈ 0.889 and w ≈ 1138. The h > 1 check
            // keeps the division away from a zero or tiny height.
            float f2 = m_objRoot.activeHeight / h;
            w *= f2;
            h *= f2;
        }

        // 创建上侧边界盒子
        f = Mathf.Abs((m_objTarget.transform.localPosition.y + m_objTarget.gameObject.transform.parent.transform.localPosition.y) - m_BoxUp.transform.localPosition.y) - m_objTarget.transform.localScale.y/2;
        m_BoxUp.size = new Vector3(w, f, -1f);
        // The top box extends downward (centre -f/2) and the bottom box extends upward, so both
        // end at the target's edge.
        m_BoxUp.center = new Vector3(0, -f / 2, -1f);

        // 创建底部边界盒子
        f = Mathf.Abs((m_objTarget.transform.localPosition.y + m_objTarget.gameObject.transform.parent.transform.localPosition.y) - m_BoxBottom.transform.localPosition.y) - m_objTarget.transform.localScale.y /2;
        m_BoxBottom.size = new Vector3(w, f, -1f);
        m_BoxBottom.center = new Vector3(0, f / 2, -1f);
    }

    void Update()
    {
        // The colliders are rebuilt every frame, which costs a full recalculation even when
        // nothing has moved.
        Init();
    }
}
