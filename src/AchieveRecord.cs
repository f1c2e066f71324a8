/*
 * Drives one achievement row. Init stores the definition, loads an icon by id and shows the name
 * and condition; hidden entries (Type 2) get a shared placeholder and a generic text instead. Init
 * also grays the row and shows the not-achieved marker. Select writes progress and removes the
 * gray once the target is reached. IsReward switches between the claim button and the received
 * marker, and reveals hidden entries. Clicking claims this row's reward, adds the returned
 * currencies and then calls IsReward("1"). Update refits the collider whenever the screen width
 * changes.
 */
using LitJson;
using UnityEngine;

public class AchieveRecord : MonoBehaviour
{
	public UILabel m_objRecordName;
    public UITexture m_objTex;
	public UILabel m_objContent;
	public UISprite m_objBackground;
	public GameObject m_objFrame;
	public BoxCollider m_objColider;

	public UILabel m_objAmount;
	/// <summary>
	/// Holds the definition entry passed to Init. OnClickPoint and IsReward read its id, type, name
	/// and condition later, so Init must run before either of them.
	/// </summary>
	JsonData m_JsData;
	string m_strAmount;

	public GameObject m_objRecieced;
	public GameObject m_objNotAchieved;
    public GameObject m_objBtn;

	/// <summary>
	/// Holds the last screen width seen by Update. It starts at 0, so the first frame always
	/// triggers a resize.
	/// </summary>
	int m_nWidthRecord;

	public void Init(JsonData data)
	{
		m_JsData = data;
		m_strAmount = data ["Amount"].ToString ();
		// A target of 1 hides the progress text. Select still compares the reported number
		// with the target.
		if(data ["Amount"].ToString() == "1")
			m_objAmount.gameObject.SetActive (false);
       
        // 初始化列表时，设置为未达成
        m_objBtn.SetActive(false);

        // Type 2 rows show the 0000 placeholder texture and a generic description until IsReward
        // reveals the real icon and condition.
        if(data["Type"].ToString() == "2")  // 隐藏
        {
            ResourceSystem.LoadAsync("Imgs/AchievementTex/0000", (asset) =>
            {
                m_objTex.mainTexture = asset as Texture;
            });

            m_objRecordName.text = data["Name"].ToString();
            m_objContent.text = LanguageSystem.Instance.IDTable.GetUIString("yincangchengjiushuoming");
        }
        else
        {
		    ResourceSystem.LoadAsync("Imgs/AchievementTex/" + data ["AchievementId"].ToString(), (asset) =>
            {
                m_objTex.mainTexture = asset as Texture;
            });

		    m_objRecordName.text = data ["Name"].ToString ();
		    
			m_objContent.text = data ["Condition"].ToString ();
        }
        
        // Every row starts grayed with the not-achieved marker showing; Select removes the gray
        // once the target is reached, and IsReward hides the marker.
        Common.setGrayColor(m_objBackground.gameObject, true);
        m_objNotAchieved.SetActive(true);
	}

	void Update()
	{
        // Runs once per width change, and the recomputation is deferred to the next tick. For
        // example, a background scale x of 800 and a frame scale x of 40 give a collider width of
        // 840 centred at 420 and a content line width of 435.
        if (Screen.width == m_nWidthRecord)
            return;

        m_nWidthRecord = Screen.width;

        GameClient.Instance.NextTick(() =>
            {
                m_objColider.size = new Vector3(m_objBackground.transform.localScale.x + m_objFrame.transform.localScale.x, m_objBackground.transform.localScale.y + 7, m_objBackground.transform.localScale.z);
                m_objColider.center = new Vector3(m_objColider.size.x / 2, m_objColider.center.y, m_objColider.center.z);
                m_objContent.lineWidth = (int)(m_objBackground.transform.localScale.x - 365);
            });
	}

	public bool Select(string num)
	{
		// Writes progress as num/target and compares the two as integers. With target 5, num 3
		// shows 3/5 and returns false; num 5 or more clears the gray and returns true. Both
		// strings must parse as integers.
		m_objAmount.text = num + "/" + m_strAmount;

		if (int.Parse(m_strAmount) > int.Parse(num))  // 未达成
		{
			return false;
        }
		else
		{
            Common.setGrayColor(m_objBackground.gameObject, false);
			return true;
		}
	}

	void OnClickPoint()
	{
		// Claims the reward for this row only, identified by the stored AchievementId. Loading
		// starts right after the request is sent and is closed in OnAckGetPoint.
		WWWForm form = new WWWForm ();
		form.AddField ("AchievementId", m_JsData ["AchievementId"].ToString ());
		GameServer.Instance.Request ("achievement.php?do=GetAchievementReward", form, OnAckGetPoint);
		UISystem.Instance.StartLoading(null);
	}

	/// <summary>
	/// Unlike the window-wide claim, cards and runes here are read as objects with CardId and
	/// RuneId fields. After the bonuses are queued, the row is marked as received through
	/// IsReward("1").
	/// </summary>
	void OnAckGetPoint(GameServer.Response res)
	{
		UISystem.Instance.OnLoadOK(null);

		if (res.NetError || !res.Success)
		{
			return;
		}
        if (res.Data.Contains("reward"))
        {
            JsonData actBonus = res.Data["reward"];
            if (actBonus.Contains("Coins") && int.Parse(actBonus["Coins"].ToString()) > 0)
            {
                UserData.Instance.Info.Coins += int.Parse(actBonus["Coins"].ToString());
                BonusShow.AddBonus("Coins_" + actBonus["Coins"]);
            }
            if (actBonus.Contains("Cash") && int.Parse(actBonus["Cash"].ToString()) > 0)
            {
                UserData.Instance.Info.Cash += int.Parse(actBonus["Cash"].ToString());
                BonusShow.AddBonus("Cash_" + actBonus["Cash"]);
            }
            if (actBonus.Contains("Ticket") && int.Parse(actBonus["Ticket"].ToString()) > 0)
            {
                UserData.Instance.Info.Ticket += int.Parse(actBonus["Ticket"].ToString());
                BonusShow.AddBonus("Ticket_" + actBonus["Ticket"]);
            }
            if (actBonus.Contains("Card") && actBonus["Card"].Count > 0)
            {
                for (int i = 0; i < actBonus["Card"].Count; i++)
                {
                    CardData card = CardDataBase.Instance.GetCardForID(actBonus["Card"][i]["CardId"].ToString()); 
                    if (card != null)
                    {
                        BonusShow.AddBonus("Card_" + actBonus["Card"][i]["CardId"]);
                    }
                }
            }
            if (actBonus.Contains("Rune") && actBonus["Rune"].Count > 0)
            {
                for (int i = 0; i < actBonus["Rune"].Count; i++)
                {
                    BonusShow.AddBonus("Rune_" + actBonus["Rune"][i]["RuneId"]);
                }
            }
            if (actBonus.Contains("CardChips") && actBonus["CardChips"].Count > 0)
            {
                for (int i = 0; i < actBonus["CardChips"].Count; i++)
                {
                    BonusShow.AddBonus("CardChip_" + actBonus["CardChips"][i]["ChipId"].ToString() + "_" + actBonus["CardChips"][i]["Num"].ToString());
                }
            }
        }

        if (BonusShow.GetCount() != 0)
        {
            BonusShow.Show(
                (t) =>
                {
                }
            );
        }

		IsReward ("1");
	}

	/// <summary>
	/// A value of 1 shows the received marker and hides the button; any other value shows the claim
	/// button. A Type 2 row still showing the 0000 placeholder also gets its real icon, name and
	/// condition, plus a reward suffix.
	/// </summary>
	public void IsReward(string t)
	{
        m_objNotAchieved.SetActive(false);

		bool isContinue = (t == "1");
        
        m_objBtn.SetActive(!isContinue);
		m_objRecieced.SetActive (isContinue);

        if (m_JsData["Type"].ToString() == "2" && m_objTex.mainTexture.name == "0000")
        {
            ResourceSystem.LoadAsync("Imgs/AchievementTex/" + m_JsData["AchievementId"].ToString(), (asset) =>
            {
                m_objTex.mainTexture = asset as Texture;
            });

            m_objRecordName.text = m_JsData["Name"].ToString();
            m_objContent.text = m_JsData["Condition"].ToString() + LanguageSystem.Instance.IDTable.GetUIString("yincangjiangli");
        }
	}
}
