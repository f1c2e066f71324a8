/*
 * Builds a compose form for a complaint or ticket and keeps its scrolling text area in step with
 * what is typed. Start defers its layout through GameClient.Instance.NextTick. That callback sizes
 * the title and content labels, their input colliders, the drag collider and the panel clip range
 * from the scale of the background objects. Update moves the drag collider to follow the panel's
 * scroll offset. OnInputChanged is reached through Input_AutoDrag and scrolls the panel once the
 * text reaches the bottom of the background. OnClickSend posts the title and content and starts
 * loading on the parent, and OnAckSend ends that loading state.
 */
using UnityEngine;
using GameDefine;

public class Complaint : MonoBehaviour
{
    public UILabel m_objTitle;                         // 标题显示。
    public UILabel m_objContent;                          // 展示当前信件内容。
    public UIInput m_objInputTitle;                    // title输入输入框。
    public UIInput m_objInputContent;                     // 输入框。
    public GameObject m_objContentTitleBackground;          // 对话框容器。
    public GameObject m_objContentBackground;             // 对话框容器。
    public UIPanel list;
    public BoxCollider dragContent;

    /// <summary>
    /// These colliders are fetched inside the deferred callback in Start, so they stay null until
    /// it has run.
    /// </summary>
    BoxCollider m_objInputTitleBox;
    BoxCollider m_objInputConentBox;

    #region 所有UI响应函数【类代码块必备的函数。】
    /// <summary>
    /// 每次ui对象被创建的时候都会被调用一次。通常用来设置界面效果。
    /// </summary>
    void Start()
    {
        // 由于NGUI更新稳定性问题，手动更新几帧。
        GameClient.Instance.NextTick(delegate()
        {
            // 获取inputconent当前选中区域。
            m_objInputConentBox = m_objInputContent.gameObject.GetComponent<BoxCollider>();
            m_objInputTitleBox = m_objInputTitle.gameObject.GetComponent<BoxCollider>();

            // 设定title显示范围。
            m_objTitle.lineWidth = Mathf.FloorToInt(m_objContentTitleBackground.transform.localScale.x - 20);
            // 设定inputtitle选中范围。
            m_objInputTitleBox.size = new Vector2(m_objTitle.lineWidth, m_objInputTitleBox.size.y);
            // 设定title中心范围。
            m_objInputTitleBox.center = new Vector2(m_objTitle.lineWidth / 2, m_objInputTitleBox.center.y);
            
            // 设定inputcontent选中范围。
            m_objInputConentBox.size = m_objContentBackground.transform.localScale;
            // 设定inputcontent区域中心//位置同步。
            m_objInputContent.transform.localPosition = m_objContentBackground.transform.localPosition;

            // 设置Content显示范围。
            m_objContent.lineWidth = Mathf.FloorToInt(m_objContentBackground.transform.localScale.x - 20);
            // The label is shifted left by half its line width. For example, a background 420 wide
            // gives lineWidth floor(420 - 20) = 400 and x = -200. Integer division drops the half,
            // so lineWidth 401 also gives x = -200.
            Vector3 position = m_objContent.transform.localPosition;
            position.x = -m_objContent.lineWidth / 2;
            m_objContent.transform.localPosition = position;
            
            // The drag collider takes the background's size and is centred at x = 0. Update then
            // keeps its y in step with the scroll.
            dragContent.size = m_objContentBackground.transform.localScale;
            dragContent.center = new Vector3(0, 0, dragContent.center.z);
            // The clip range is (centre x, centre y, width, height). Its centre y is the negative
            // of the panel's local y. For example, a background of 420 x 300 with the panel at y =
            // 50 gives (0, -50, 420, 290).
            list.clipRange = new Vector4(0, -list.transform.localPosition.y, m_objContentBackground.transform.localScale.x, m_objContentBackground.transform.localScale.y - 10f);
        });

    }
    void Update()
    {
      // The collider's y mirrors the panel's local y, as the clip range does in Start. It is
      // reassigned only when the two differ.
      if(dragContent.center.y != -list.transform.localPosition.y){
         dragContent.center = new Vector3(dragContent.center.x, -list.transform.localPosition.y, dragContent.center.z);
      }
    }
    #endregion

    #region 界面底部按钮相应函数。
    /// <summary>
    /// UI Response Fucntion.
    /// 点击左下角返回按钮。
    /// </summary>
    void OnClickBack()
    {
        // Back destroys the whole form object without contacting the server.
        Destroy(gameObject);
    }

    /// <summary>
    /// UI Response Fucntion.
    /// 点击发送按钮
    /// </summary>
    void OnClickSend()
    {
        // The Content and Title fields are taken from the inputs exactly as typed, with no check,
        // so empty text is posted as it is.
        WWWForm form = new WWWForm();
        form.AddField("Content", m_objInputContent.text);
        form.AddField("Title",m_objInputTitle.text);
        GameServer.Instance.Request("ticket.php?do=SetTicket", form, OnAckSend);
        // Loading is shown on the parent object. OnAckSend clears it with OnLoadOK on the same
        // parent, so both calls must name the same object.
        UISystem.Instance.StartLoading(gameObject.transform.parent.gameObject);
    }

    /// <summary>
    /// Moves keyboard focus to the content input by marking it selected.
    /// </summary>
    void getComplaintTxtFocus()
    {
        m_objInputContent.selected = true;
    }


    // 滚动条自动拉下去。
    //首先解决inputcontent填充满余下输入框,inputtitle的同理处理。
    //计算content的相对上下边界,然后处理容器边界问题，差值为位置调整值。
    //最后调整滚动条位置。
    public void OnInputChanged(UnityEngine.Object obj)
    {
        // The measurement is deferred with NextTick rather than run inside the input-change
        // callback itself.
        GameClient.Instance.NextTick(delegate()
        {
            Bounds nb = NGUIMath.CalculateRelativeWidgetBounds(m_objContent.transform);
            // The text's bottom edge is the label y minus the measured height times the y scale.
            // For example, y 100, height 12 and scale 20 give 100 - 240 = -140.
            float offsetYOfContent = m_objContent.transform.localPosition.y - nb.size.y * m_objContent.transform.localScale.y;
            // The background's bottom edge is its centre y minus half its y scale. For example,
            // centre 0 and scale 300 give -150.
            float offsetYOfContentBg = m_objContentBackground.transform.localPosition.y - m_objContentBackground.transform.localScale.y / 2;
            // Both edges are converted to world space through their own parents, so they can be
            // compared even if the parents differ.
            Vector3 posContent = m_objContent.transform.parent.TransformPoint(new Vector3(0, offsetYOfContent, 0));
            Vector3 posContentBg = m_objContentBackground.transform.parent.TransformPoint(new Vector3(0, offsetYOfContentBg, 0));
            // In the example, -140 is above -150, so nothing happens. The panel resets to relative
            // position (1, 1) only once the text bottom reaches or passes the background bottom.
            if (posContent.y <= posContentBg.y)
            {
                UIDraggablePanel result = list.GetComponent<UIDraggablePanel>();
                result.relativePositionOnReset = new Vector2(1, 1);
                result.ResetPosition();
            }
        });
    }

    // 发送信件完成，返回对话框界面。
    void OnAckSend(GameServer.Response res)
    {
        // 告诉管理器。
        UISystem.Instance.OnLoadOK(gameObject.transform.parent.gameObject);

        // 当错误情况发生的时候，返回。
        if (res.NetError || !res.Success) return;
        //显示alphabox

        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab",
            delegate(UIMessageBox layer)
            {
                // This runs only on success. On a network or server failure the method returns
                // right after clearing loading, and the form stays open with its text.
                layer.GetComponent<AlphaBox>().Init("发送成功", "dialog_sclose");
            }
        );
    }
    #endregion
}
