/*
 * Fills one battle-record row from a JSON entry: time, name, level, integer win rate, avatar, a
 * win texture and a mode label. A flag's sprite alpha marks the row as selected; clicking the row
 * raises it and notifies the owning list. Playing the row also opens the battle window to replay
 * the stored Url.
 */
using LitJson;
using UnityEngine;

public class FightRecord : MonoBehaviour
{
	public UISprite m_objBackground;
	public UILabel m_labelTime;
	public UILabel m_labelName;
	public UILabel m_labelLevel;
	public UILabel m_labelRate;
	public UILabel m_labelCnt;
	public UITexture m_objHeaderTex;
	public BoxCollider m_objBigCollider;
	public BoxCollider m_objSmallCollider;
	public UITexture m_objBattleResult;
	public StringIDLabel m_objRecordType;
    public GameObject selectedFlag = null;

	JsonData m_JsData;

	public string GetUid()
	{
		return m_JsData["Uid"].ToString();
	}

	public string GetRecordType()
	{
		return m_JsData["Type"].ToString();
	}

	Menu_FightRecord m_objInterfaceScript;
	
	/// <summary>
	/// Clears the selection flag before filling the row. Any exception while reading the entry is
	/// swallowed, leaving whatever labels were set before the failure.
	/// </summary>
	public void Init(JsonData data, Menu_FightRecord script)
	{
		Cancel();

		try
		{
			m_JsData = data;
			m_objInterfaceScript = script;
			m_labelTime.text = Common.GetTime(data["Time"].ToString()).ToString();
			m_labelName.text = data["NickName"].ToString();
			m_labelLevel.text = data["Level"].ToString();
			// The win rate is an integer percentage: Win 7 of Total 9 gives 700/9 = 77, shown as
			// 77%. A Total of 0 shows -- so there is no division by zero.
			if(int.Parse(data["Total"].ToString()) == 0)
			{
				m_labelRate.text = "--";
			}
			else
			{
				m_labelRate.text = (int.Parse(data["Win"].ToString()) * 100 / int.Parse(data["Total"].ToString())).ToString() + "%";
			}
			
			m_labelCnt.text = data["Total"].ToString();
			ResourceSystem.LoadAsync(Common.GetCardHeadPath(data["Avatar"].ToString(),data["Sex"].ToString()), (asset) => 
			{
                m_objHeaderTex.mainTexture = asset as Texture;
            });

            // IsWin may arrive as a JSON boolean or as the string 1. Only a win sets the result
            // texture; otherwise the existing texture is left as it is.
            if (data["IsWin"].IsBoolean)
            {
                if ((bool)data["IsWin"])
                {
                    m_objBattleResult.mainTexture = Resources.Load("Localization/" + GameClient.Instance.m_strLanguage + "/textures/text/text_win", typeof(Texture)) as Texture;
                }
            }
            else if (data["IsWin"].ToString() == "1")
            {
                m_objBattleResult.mainTexture = Resources.Load("Localization/" + GameClient.Instance.m_strLanguage + "/textures/text/text_win", typeof(Texture)) as Texture;
            }
			
			// Types 1 to 4 each choose a mode label id; any other type clears the label.
			if (data["Type"].ToString() == "1")
			{
				m_objRecordType.stringID = "Label_ziqc";
			} 
			else if (data["Type"].ToString() == "2")
			{
				m_objRecordType.stringID = "Label_pwz";
			}
			else if (data["Type"].ToString() == "3")
			{
				m_objRecordType.stringID = "xiuxianmoshi";
			}
			else if (data["Type"].ToString() == "4")
			{
				m_objRecordType.stringID = "jingjimoshi";
			}
			else
			{
				m_objRecordType.stringID = "";
			}
		}
		catch (System.Exception)
		{
		}
	}
	
	void Update()
	{
	}
	
	public void Cancel()
	{
        // Sets alpha to 0 on every sprite under selectedFlag. The flag must be assigned, because
        // Init calls this method first.
        foreach (UISprite sp in selectedFlag.GetComponentsInChildren<UISprite>())
        {
            Color tmpColor = sp.color;
            tmpColor.a = 0;
            sp.color = tmpColor;
        }
	}
	
	/// <summary>
	/// Marks the row as selected and notifies the list before opening the battle window. The replay
	/// then starts from the entry's Url with a result handler that does nothing.
	/// </summary>
	void OnClickPlay()
	{
		OnClickRecord ();
		// 战斗
		UISystem.Instance.CreateWindow ("GUI/Battle/BattleGround", (layer) =>
            {
                layer.GetComponent<BattleGroundBase>().StartStageRecord(m_JsData["Url"].ToString(), OnBattleResult);
            });
	}
	
	void OnBattleResult(bool bWin, JsonData result)
	{	
	}
	//  选中返回数据玩法类型
	void OnClickRecord()
	{
        foreach (UISprite sp in selectedFlag.GetComponentsInChildren<UISprite>())
        {
            Color tmpColor = sp.color;
            tmpColor.a = 255;
            sp.color = tmpColor;
        }

		m_objInterfaceScript.SelectRecord(this);
	}

	// 打开玩家信息
	void OnClickAvatar()
	{
		PlayerInfo.ShowOther (GetUid (), true);
	}
}
