/*
 * Fills one row of a search or apply result list from a raw JSON record and reports clicks back to
 * the window that created it. Init_ must run first: it stores the parent window and a source tag.
 * OnClick uses that tag to pick which window's SetSelectFriend receives the row's Uid. The shine
 * sprite's alpha marks the selected row; PrimaryColor clears it, and the owning window calls it
 * when the selection moves.
 */
using UnityEngine;

public class friendPanelControl_black : MonoBehaviour
{
    public GameObject m_objHeaderPic;
    public GameObject m_objWinRate;
    public GameObject m_objRank;
    public GameObject m_objLevel;
    public GameObject m_objName;
    public GameObject m_objButtonBackground;

    public BoxCollider m_objBigCollider;
    public BoxCollider m_objSmallCollider;

    GameObject m_Parent;


    string m_strUid;

    /// <summary>
    /// Source tag that OnClick compares against two window names; any other value highlights the
    /// row but notifies no window.
    /// </summary>
    string m_Src;

    public UISprite shine;


    public GameObject Init_(int n32Pos, LitJson.JsonData data, string src, GameObject parent)
    {
        m_Src = src;
        m_Parent = parent;
        this.gameObject.name = "friendPanel_black_" + n32Pos.ToString();

        m_strUid = data["Uid"].ToString();

        UITexture tmp = m_objHeaderPic.GetComponent<UITexture>();

        string avatar = "";
        // Records without a Sex field use the one-argument head path lookup.
        if (data.Contains("Sex"))
        {
            avatar = Common.GetCardHeadPath(data["Avatar"].ToString(), data["Sex"].ToString());
        }
        else
        {
            avatar = Common.GetCardHeadPath(data["Avatar"].ToString());
        }
        
            ResourceSystem.LoadAsync(avatar, (asset) =>
            {
                tmp.mainTexture = asset as Texture;
            });
        

        UILabel WinRate = m_objWinRate.GetComponent<UILabel>();

        int win = int.Parse(data["Win"].ToString());
        int lose = int.Parse(data["Lose"].ToString());

        // Win rate is the integer percent of wins over games played: 3 wins and 1 loss gives 75%,
        // and 1 win and 2 losses gives 33%. With no games it shows 0% and never divides.
        if (win == 0 && lose == 0)
        {
            WinRate.text = "0%";
        }
        else
        {
            WinRate.text = (win * 100 / (win + lose)).ToString() + "%";
        }

      
        UILabel rankLabel = m_objRank.GetComponent<UILabel>();

        rankLabel.text = data["Rank"].ToString();
        // A rank of 0 is shown as a dash.
        if (rankLabel.text == "0")
        {
            rankLabel.text = "-";
        }
        UILabel level = m_objLevel.GetComponent<UILabel>();

        if (level != null)
        {
            level.text = data["Level"].ToString();
        }

        UILabel name = m_objName.GetComponent<UILabel>();

        name.text = data["NickName"].ToString();

        PrimaryColor();

        return gameObject;

    }

    void OnClick()
    {
        var color = shine.color;
        // The highlight is raised before the parent is told, so the parent can clear a different,
        // previously selected row.
        color.a = 255;
        shine.color = color;
        if (m_Src == "friendSearchInterface")
        {
            m_Parent.GetComponent<friendSearchInterface>().SetSelectFriend(m_strUid, this.gameObject);
        }
        if (m_Src == "FriendApplyInterface")
        {
            m_Parent.GetComponent<FriendApplyInterface>().SetSelectFriend(m_strUid, this.gameObject);
        }

    }

    public void PrimaryColor()
    {
        var color = shine.color;
        color.a  = 0;
        shine.color = color;
    }
}
