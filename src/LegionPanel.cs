/*
 * One row of the legion list. Init fills the labels, emblem and frame from a legion's JSON entry
 * and remembers the list object. A click shows the second background as a highlight and reports to
 * LegionListInterface.SetLegion, which calls Cancel on the previously selected row to hide its
 * highlight.
 */
using UnityEngine;
using LitJson;

public class LegionPanel : MonoBehaviour
{
    public GameObject m_objBackground1;
    public GameObject m_objBackground2;
    public GameObject m_objEmblemPic;         //军团图标
    public GameObject m_objEmblemFrame;       //军团徽章框
    public GameObject m_objLegionLevel;       //军团等级
    public GameObject m_objPerson;            //军团人数
    public GameObject m_objLegionName;        //军团名字
    public GameObject m_objCapitalName;       //军团长名字
    public GameObject m_objCapitalLevel;      //军团长等级
    public GameObject m_objSlogan;            //军团口号

    /// <summary>
    /// Position index passed in by the list.
    /// </summary>
    private int m_n32Pos;
    private string LegionId;
    private GameObject m_objLegionListInterface;
    public string GetLegionId()
    {
        return LegionId;
    }
    public void Init(int pos, GameObject obj, JsonData data)
    {
        m_objLegionListInterface = obj;
        m_n32Pos = pos;
        // LegionId is read without a null check, unlike the other fields; Apply and DeleteLegion
        // match panels on it.
        LegionId = data["LegionId"].ToString();

        UITexture tex = m_objEmblemPic.GetComponent<UITexture>();
        // Missing fields become empty strings. For example, Emblem 3 loads Imgs/legion/badge3, and
        // EmblemLevel 2 selects the sprite legion_frame02.
        string str = "badge" + (data["Emblem"] == null ? "" : data["Emblem"].ToString());
        tex.mainTexture = Resources.Load("Imgs/legion/" + str, typeof(Texture)) as Texture;
        m_objEmblemFrame.GetComponent<UISprite>().spriteName = "legion_frame0" + (data["EmblemLevel"] == null ? "" : data["EmblemLevel"].ToString());
        m_objLegionLevel.GetComponent<UILabel>().text = data["LegionLevel"] == null ? "" : data["LegionLevel"].ToString();
        m_objPerson.GetComponent<UILabel>().text = data["MemberCount"] == null ? "" : data["MemberCount"].ToString();
        m_objLegionName.GetComponent<UILabel>().text = data["Name"] == null ? "" : data["Name"].ToString();
        m_objCapitalName.GetComponent<UILabel>().text = data["HeadName"] == null ? "" : data["HeadName"].ToString();
        m_objCapitalLevel.GetComponent<UILabel>().text = data["HeadLevel"] == null ? "" : data["HeadLevel"].ToString();
        m_objSlogan.GetComponent<UILabel>().text = data["Slogan"] == null ? "" : data["Slogan"].ToString();
    }

    private void OnClick()
    {
        // The highlight is the alpha of the second background, and Cancel sets it back to 0.
        Color color = m_objBackground2.GetComponent<UISprite>().color;
        color.a = 255;
        m_objBackground2.GetComponent<UISprite>().color = color;
        m_objLegionListInterface.GetComponent<LegionListInterface>().SetLegion(this.gameObject);
    }

    public void Cancel()
    {
        Color color = m_objBackground2.GetComponent<UISprite>().color;
        color.a = 0;
        m_objBackground2.GetComponent<UISprite>().color = color;
    }
}
