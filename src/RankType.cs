/*
 * One tab button in the ranking window. Init stores its index, the owning window and its data
 * entry. A click forwards to RankMain.OnSelectTab, which calls back OnSelectTab(bool) on the old
 * and the new tab to swap label colour and highlight objects.
 */
using UnityEngine;
using LitJson;

public class RankType : MonoBehaviour
{

    public UILabel m_labName;

    public GameObject m_objSelect;

    public GameObject m_objUnSelect;

    private GameObject m_objInterface;
    public int ID { get; protected set; }

    /// <summary>
    /// NGUI colour tags placed before the name: grey-blue when not selected and white when
    /// selected.
    /// </summary>
    private string title_UnSelect = "[94b3be]";
    private string title_Select = "[ffffff]";
    private string nameTxt = "";

    public LitJson.JsonData data;

    public void Init(int id, GameObject obj, LitJson.JsonData _data)
    {
        ID = id;
        m_objInterface = obj;
        data = _data;
        nameTxt = data["Name"].ToString();
        m_labName.text = title_UnSelect + nameTxt;
        m_objSelect.SetActive(false);
        m_objUnSelect.SetActive(true);
    }
    
    public  void OnClickTab()
    {
        // Init has to run first, since the window object it stores is the one that receives the
        // click.
        m_objInterface.GetComponent<RankMain>().OnSelectTab(this);
    }

    public void OnSelectTab(bool select)
    {
        string str = "未选中";
        if (select)
        {
            str = "选中";
            m_labName.text = title_Select + nameTxt;
        }
        else {
            m_labName.text = title_UnSelect + nameTxt;
        }
        Debug.Log("按钮收到OnSelect===="+ str);
        m_objSelect.SetActive(select);
        m_objUnSelect.SetActive(!select);
    }
}
