/*
 * Shows one card's fragment totals in a compose list and tracks whether it can be composed. The
 * card holds its own fragment count, a shared fragment pool count, the total needed, and a minimum
 * number of its own fragments. Init reads these from JSON and calls SetCard before UpdateNum,
 * because UpdateNum's label format and CanCompose depend on the own-fragment minimum that SetCard
 * loads. subNum spends fragments for one compose, with userAllFarg deciding the shared part.
 * Parent objects change the pool setting and count through OnUseAllFarg and OnUpdateAllFarg, and a
 * click reports this card upward as OnSelectCard.
 */
using Spine.Unity;
using UnityEngine;
using Spine;
using System;
public class FragMaterialCard : MonoBehaviour {
	public StringIDLabel m_labelName = null;
	public UILabel m_ChipNum = null;
	public UILabel m_AllFargNum = null;
	public UILabel m_labNonSynthetic = null; //不可合成；
	public GameObject m_objNormalFrame = null;
	public Transform m_tranChipParent = null;
	public GameObject m_objCanCompose = null;
	public GameObject m_objSelectCompose = null;

	string m_strID = null;
	int m_nNum = 0;
	int m_nAllNum = 0;
	int m_nMaxNum = 0;
	string m_nNeedCoins = null;
	string m_star = "";
	int m_nSelfFragNeed = 0;

	bool m_bUseAllFarg = false;
	CardObject m_chipObj = null;

	/// <summary>
	/// True when own fragments reach the own minimum and own plus shared reach the total. Example:
	/// own 3, minimum 2, shared 5, total 8 gives 3 &gt;= 2 and 8 &gt;= 8, so true.
	/// </summary>
	public bool CanCompose()
	{
		if (m_nNum < m_nSelfFragNeed)
			return false;
		if (m_nNum + m_nAllNum < m_nMaxNum)
			return false;
		return true;
	}

    public string GetID()
    {
        return m_strID;
    }
    public string GetNeedCoins()
	{
        return m_nNeedCoins;
	}
    public string GetStar()
    {
        return m_star;
    }

	public void Init(LitJson.JsonData data, int allFargNum, bool isUse, string star)
	{
		m_bUseAllFarg = isUse;
		m_star = star;
		m_strID = data["CardId"].ToString();
		m_nNum = int.Parse(data["ChipNum"].ToString());
		m_nMaxNum = int.Parse(data["ChipAmount"].ToString());
		// A total of 0 marks the card as not composable, and UpdateNum's check on the total keeps
		// the compose marker hidden afterwards.
		if (m_nMaxNum == 0)
        {
			m_labNonSynthetic.gameObject.SetActive(true); //不可合成；
			m_objCanCompose.SetActive(false);
		}
		m_nNeedCoins = data["Coins"].ToString();

		// For these four IDs the passed shared count is used as the card's own count, and the
		// shared count is zeroed and shown as "-".
		if (m_strID == "6001" ||
            m_strID == "6002" ||
            m_strID == "6003" ||
            m_strID == "6004")
		{
			
			m_AllFargNum.text = "-";
            m_nAllNum = 0;
			m_nNum = allFargNum;
		}
		else
		{
			m_AllFargNum.text = allFargNum.ToString();
			m_nAllNum = allFargNum;
		}

		SetCard(m_strID);

		UpdateNum(m_nNum, m_nAllNum);
	}

	public void SetCard(string id)
    {        
		m_strID = id;
		CardData info = CardDataBase.Instance.GetCardForID(id);


		// The head CardObject is created only on the first call and reused after that; creating it
		// also hides the plain frame.
		if (!m_chipObj) {
			m_chipObj = CardObject.Create (CardObject.Type.Head, m_tranChipParent);
			m_chipObj.independentPanel = false;
			m_objNormalFrame.SetActive(false);
		}
		m_chipObj.Init(info);
		m_chipObj.isFragment = true;

		// Unknown IDs get a minimum of 0 and an empty name, so UpdateNum uses the two-part label.
		if (info != null) 
		{
			m_nSelfFragNeed = info.SelfFragNeed;
			m_labelName.text = info.CardName;
		} 
		else 
		{
			m_nSelfFragNeed = 0;
			m_labelName.text = "";
		}
		m_objSelectCompose.SetActive(false);
	}

	void OnClickItem()
	{
		SendMessageUpwards("OnSelectCard", this);
	}

	public void UpdateSelect(bool bSel)
	{
		m_objSelectCompose.SetActive(bSel);
	}

    /// <summary>
    /// 独立碎片减少；
    /// </summary>
    /// <returns></returns>
    public int subNum()
    {

        // Returns -1 without changing counts when the card cannot compose. Otherwise the shared
        // pool pays userAllFarg and own fragments pay the rest of the total. Example: total 10,
        // own 6, minimum 2, shared 8, pool not forced: 4 come from shared and 6 from own, leaving
        // shared 4 and own 0.
        if (!CanCompose()) 
			return -1;

        int nueFarg = userAllFarg();//合成  需求的碎片

		m_nAllNum -= nueFarg;
		m_nNum -= m_nMaxNum - nueFarg;
		UpdateNum (m_nNum, m_nAllNum);

        
		// 6001 to 6004 return the own count; the others return the shared count.
		if (m_strID == "6001" ||
            m_strID == "6002" ||
            m_strID == "6003" ||
            m_strID == "6004")
		{
			return m_nNum;
		}
		else
		{
			return m_nAllNum;
		}
	}

	public int userAllFarg()
	{
		// Unless use of the shared pool is forced, own fragments above the minimum are spent
		// first; otherwise only the minimum is kept from own. The result is capped at the shared
		// count, and a negative need gives 0. Forced example: total 10, minimum 2, shared 8 uses
		// 8.
		int nTempNum = m_nMaxNum - (!m_bUseAllFarg && m_nNum > m_nSelfFragNeed ? m_nNum : m_nSelfFragNeed);
		if (nTempNum >= 0)
		{
			if (m_nAllNum >= nTempNum)
				return nTempNum;
			return m_nAllNum; // 没有全局碎片，返回所有持有的碎片数
		}
		else return 0;
	}

	public void UpdateNum(int num, int allNum)
	{
		m_nNum = num;
		m_nAllNum = allNum;

		if (m_nSelfFragNeed > 0)
		{
			// The text is own/minimum/total, for example "3/[00ff00]2[-]/8"; the minimum is green
			// once own reaches it and red before.
			string name_color = "[ff0000]";
			if (m_nNum >= m_nSelfFragNeed)
				name_color = "[00ff00]";

			m_ChipNum.text = m_nNum.ToString () + "/" + name_color + m_nSelfFragNeed + "[-]" + "/" + m_nMaxNum;
		}
		else
		{
            if (m_strID == "6004")
            {
                DebugLog.Log("111111");
            }

            m_ChipNum.text = m_nNum.ToString () + "/" + m_nMaxNum;
		}

		// These IDs keep no shared count even if one is passed in.
		if (m_strID == "6001" ||
            m_strID == "6002" ||
            m_strID == "6003"||
            m_strID == "6004")
		{
			m_AllFargNum.text = "-";
            m_nAllNum = 0;
		}
		else
		{
			m_AllFargNum.text = m_nAllNum.ToString ();
		}

		if (CanCompose())
		{
			// The compose marker is shown only when composing is possible and the total is
			// non-zero.
			if (m_nMaxNum != 0)
			{
				m_objCanCompose.SetActive(true);
			}
		}
		else
		{
            m_objCanCompose.SetActive(false);
		}
	}

	void OnCardHead()		//点击卡牌物品的头像
	{
		// No card is assigned yet, so there is nothing to open.
		if (string.IsNullOrEmpty (m_strID))
			return;
        DebugLog.Log("-------- " + m_strID);

        CardRuneDetailsWindow.ShowBaseCard (m_strID, 0,"","",0,0);
	}

	void OnUseAllFarg(bool isUse)
	{
		m_bUseAllFarg = isUse;
		UpdateNum (m_nNum,m_nAllNum);
	}

	void OnUpdateAllFarg(string s)
	{
		if (string.IsNullOrEmpty(s))
			return;

		// Expects "star_count", for example "3_12", which sets the shared count to 12 only on
		// cards whose star is "3". Any other part count is ignored.
		string[] data = s.Split('_');
		if (data.Length != 2)
			return;

		if (m_star == data[0]) {
			m_nAllNum = int.Parse (data [1]);
			UpdateNum (m_nNum, m_nAllNum);
		} 
	}


}
