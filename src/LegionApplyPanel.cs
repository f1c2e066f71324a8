/*
 * Fills one row of the join-request list from a JSON entry and manages its highlight. Init loads
 * the avatar texture asynchronously and sets the name, level, last login and rank labels. A click
 * makes the second background fully opaque and passes the entry's Uid and this row to the list's
 * SetSelect. Cancel, which the list calls when another row is chosen, makes that background
 * transparent again.
 */
using UnityEngine;
using LitJson;

public class LegionApplyPanel : MonoBehaviour {

    public GameObject m_objBackground1;
    public GameObject m_objBackground2;
    public GameObject m_objHeaderPic;
    public GameObject m_objName;
    public GameObject m_objRank;
    public GameObject m_objLoginData;
    public GameObject m_objLevel;

    public BoxCollider m_objBigCollider;
    public BoxCollider m_objSmallCollider;

    private JsonData m_JsData;
    private GameObject m_objLegionApplyInterface;
	// Use this for initialization
    public void Init(JsonData data,GameObject obj)
    {
        m_JsData = data;
        m_objLegionApplyInterface = obj;

        //头像
        UITexture objTexture = m_objHeaderPic.GetComponent<UITexture>();
        string srtPath = "";
        // When the entry has a Sex field, the head path is built from both avatar and sex;
        // otherwise only the avatar is used.
        if (data.Contains("Sex"))
        {
            srtPath = Common.GetCardHeadPath(data["Avatar"].ToString(), data["Sex"].ToString());
        }
        else
        {
            srtPath = Common.GetCardHeadPath(data["Avatar"].ToString());
        }

        ResourceSystem.LoadAsync(srtPath, (Object asset) =>
        {
            // The texture is set whenever the load finishes, so the labels below are usually
            // filled before the picture appears.
            objTexture.mainTexture = asset as Texture;
        });
        //名字
        m_objName.GetComponent<UILabel>().text = data["NickName"].ToString();
        m_objLevel.GetComponent<UILabel>().text =  data["Level"].ToString();
        //最近登陆日期
        m_objLoginData.GetComponent<UILabel>().text = data["LastLoginDate"].ToString();
        m_objRank.GetComponent<UILabel>().text = data["Rank"].ToString();
    }

    void OnClick()
    {
        Color color = m_objBackground2.GetComponent<UISprite>().color;
        // The highlight is turned on through alpha alone; Cancel sets alpha back to 0.
        color.a = 255;
        m_objBackground2.GetComponent<UISprite>().color = color;
        m_objLegionApplyInterface.GetComponent<LegionApplyInterface>().SetSelect(m_JsData["Uid"].ToString(),gameObject);
    }

    public void Cancel()
    {
        Color color = m_objBackground2.GetComponent<UISprite>().color;
        color.a = 0;
        m_objBackground2.GetComponent<UISprite>().color = color;
    }

    void Update()
    {
    }
}
