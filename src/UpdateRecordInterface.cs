/*
 * Lists update records fetched from the server and shows one of them in a detail view when its
 * Record is clicked. The reply handler clones m_objRecordPrefab for each entry under
 * m_objListGrids and gives each clone this window. ShowContent swaps the list for the detail
 * panel, and Update sizes the detail label and its collider every frame while that panel is shown.
 * OnClickBack either returns to the list or closes the window.
 */
using UnityEngine;
using LitJson;

public class UpdateRecordInterface : UIWindow
{
    public GameObject m_objRecordPrefab;
    public UIGrid m_objListGrids;

    public GameObject m_objUpdateList;      //滚动列表
    public GameObject m_obj;

    public GameObject m_objDetailObj;       //点击输出页
    public UILabel m_objDetailContent;      //详情输出页
    public UILabel m_objTitle;              //标题
    public GameObject m_objContentBackground;


    protected override void OnLoad(UISystem.Navigation op)
    {
        op.startLoading = true;

        GameServer.Instance.Request("record.php?do=GetUpdateRecords", null,
         OnAckGetUpdateRecords);
        UISystem.Instance.StartLoading(gameObject);


        // Only "chs" shows m_obj and only "en" hides it. Any other language leaves it as set in
        // the scene.
        if (GameClient.Instance.m_strLanguage == "chs")
        {
            m_obj.SetActive(true);
        }
        else if (GameClient.Instance.m_strLanguage == "en")
        {
            m_obj.SetActive(false);
        }
    }

    void OnAckGetUpdateRecords(GameServer.Response res)
    {
        // Loading ends first so that both paths clear it. On failure the window closes.
        UISystem.Instance.OnLoadOK(gameObject);
        if (res.NetError || !res.Success)
        {
            UISystem.Instance.Backward(gameObject, null);
            return;
        }

        if (res.Data["UpdateRecords"].Count > 0)
        {
            for (int i = 0; i < res.Data["UpdateRecords"].Count; i++)
            {
                var clone = Instantiate(m_objRecordPrefab);
                clone.transform.parent = m_objListGrids.gameObject.transform;
                clone.transform.localScale = Vector3.one;
                clone.transform.localPosition = new Vector3(0, 0, 0);
                clone.name = i.ToString("000");
                clone.GetComponent<Record>().Init(res.Data["UpdateRecords"][i], gameObject);
            }

            m_objListGrids.Reposition();
        }
    }

    //传送输出字符串
    public void ShowContent(string content, string title)
    {
        m_objUpdateList.SetActive(false);

        m_objDetailObj.SetActive(true);
        // Each CRLF break is doubled to leave a blank line between paragraphs. Breaks that are LF
        // only are left unchanged.
        m_objDetailContent.text = content.Replace("\r\n", "\r\n\r\n");
        m_objTitle.text = title;

    }

    private void Update()
    {
        if (m_objDetailObj.activeSelf)
        {
            // lineWidth is the background's x scale minus the label's x offset minus a margin of
            // 10. For example, 600 - 20 - 10 = 570.
            m_objDetailContent.lineWidth = (int)(m_objContentBackground.transform.localScale.x - m_objDetailContent.gameObject.transform.localPosition.x - 10);

            BoxCollider collider = m_objDetailContent.transform.gameObject.GetComponent<BoxCollider>();

            // The width is in the label's local units, so it is divided by the label scale; the
            // height is relativeSize, already in local units.
            collider.size = new Vector3(m_objContentBackground.transform.localScale.x / m_objDetailContent.transform.localScale.x,
                m_objDetailContent.relativeSize.y,
                collider.size.z);

          // Moving the center by half the size right and half down makes the box span rightward
          // and downward from the label's origin.
          collider.center = new Vector3(collider.size.x / 2, -collider.size.y / 2, collider.center.z);

        }
    }

    void OnClickBack()
    {
        if (m_objDetailObj.activeSelf)
        {
            m_objUpdateList.SetActive(true);

            m_objDetailObj.SetActive(false);
            m_objDetailContent.text = "";
            m_objTitle.text = "";
        }
        else
        {
            UISystem.Instance.Backward(gameObject,null);
        }
    }
}
