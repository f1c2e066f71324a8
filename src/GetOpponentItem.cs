/*
 * Shows one opponent row: Init copies labels from a JSON entry, loads the avatar asynchronously,
 * shows a win or fail flag and sets the starting highlight. A click sends the row's id up to
 * GetOpponent as OnClickThieve, which broadcasts OnCancelSelect back so only the matching row
 * stays highlighted. Update resizes the colliders every frame to follow the background's scale.
 */
using UnityEngine;
using LitJson;

public class GetOpponentItem : MonoBehaviour {

	public UISprite m_objBackground;
    public GameObject m_objSelect;
    public UISprite m_objWarZone;
	public UILabel m_labelName;
	public UILabel m_labelLevel;
	public UILabel m_labelPoints;
	public UILabel m_labelRank;
	public UILabel m_labelWinRate;
    public UITexture m_objHeaderTex;
    public BoxCollider m_objBigCollider;
    public BoxCollider m_objSmallCollider;
    public GameObject m_objWinFlag;
    public GameObject m_objFailFlag;
    /// <summary>
    /// Taken from "Opponent"; when absent it stays empty, the row starts highlighted and ignores
    /// clicks and selection broadcasts.
    /// </summary>
    string m_strID = "";
    string m_strOUid = "";
    private JsonData m_JsData = null;
    public string GetNickName() {
        return m_JsData["NickName"].ToString();
    }
	public void Init(JsonData data)
	{
        m_JsData = data;
        if (data.Contains("Opponent"))
        {
            m_strID = data["Opponent"].ToString();
        }
		m_labelName.text = data["NickName"].ToString();
        if (data.Contains("OUid"))
        {
            m_strOUid = data["OUid"].ToString();
        }
        m_labelRank.text = data["Rank"].ToString();
        if (data.Contains("WarZone"))
        {
        	m_objWarZone.spriteName = "jjc"+ data["WarZone"].ToString();
        }
		m_labelPoints.text = data["Score"].ToString();
		m_labelWinRate.text = data["WinRate"].ToString() +"%";
        string headIcon = Common.GetCardHeadPath(data["Avatar"].ToString(), data["Sex"].ToString());
        ResourceSystem.LoadAsync(headIcon, (texture) =>
        {
            m_objHeaderTex.mainTexture = texture as Texture;
        });
        // Flag "1" shows the win marker, "2" the fail marker, missing or other values hide both.
        string flagData="";
        if( data.Contains("Flag") ){
            flagData = data["Flag"].ToString();
        }
        if (flagData == "1")
        {
            m_objWinFlag.SetActive(true);
            m_objFailFlag.SetActive(false);
        }
        else if (flagData == "2")
        {
            m_objWinFlag.SetActive(false);
            m_objFailFlag.SetActive(true);
        }
        else {
            m_objWinFlag.SetActive(false);
            m_objFailFlag.SetActive(false);
        }
        
        if (string.IsNullOrEmpty(m_strID))
        {
            Active();
        }
        else {
            Cancel();
        }
	}

    /// <summary>
    /// Big collider matches the background scale plus 20 in height, centred at half the width; a
    /// 300 by 100 background gives size 300 by 120 and centre (150, 10).
    /// </summary>
    void Update() {
        m_objBigCollider.size = new Vector3(m_objBackground.transform.localScale.x, m_objBackground.transform.localScale.y+20, m_objBigCollider.size.z);
        m_objBigCollider.center = new Vector3(m_objBackground.transform.localScale.x /2, 10, m_objBigCollider.center.z);
        m_objSmallCollider.center = new Vector3(m_objSmallCollider.size.x/2, m_objSmallCollider.center.y, m_objSmallCollider.center.z);
    }

    public void Cancel() {
        m_objSelect.active = false;
    }
    public void Active() {
        m_objSelect.active = true;
    }
    public string GetUid() {
        return m_JsData["uid"].ToString();
    }

    public string GetRank() {
        return m_JsData["rank"].ToString();
    }

    public void OnClickRecord()
    {
        if (string.IsNullOrEmpty(m_strID))
        {
            return ;
        }

        SendMessageUpwards ("OnClickThieve" , m_strID);
    }

    /// <summary>
    /// The row highlights only when the broadcast id matches its own; rows without an id are left
    /// as they are.
    /// </summary>
    public void OnCancelSelect(string id)
    {
        if (!string.IsNullOrEmpty(m_strID))
        {
            if (m_strID == id)
            {
                Active();
            }
            else
            {
                Cancel();
            }
        }
    }
}
