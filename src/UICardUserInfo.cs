/*
 * Shows the current user's profile and the default card group's stats through labels, an
 * experience bar and a head texture. updateUserInfo reads the user info from UserData. updateAck
 * reads the default group's attack, energy, name and camp counts, then rebuilds one camp row per
 * camp key other than "a". It also keeps the camp list for OnCooperationPower's message box. The
 * write-only properties each format one value onto a label. Awake must run first, because ExpVal
 * scales the bar relative to the width recorded there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class UICardUserInfo : MonoBehaviour
{
	//角色、属性的显示
	public UILabel m_uilabHeroName;

	public UILabel m_uilabExpNum;

	public UISprite m_uisprExpRed;

	public UILabel m_uilabHP;

	public UILabel m_uilabCost;

	public UILabel m_uilabGroupID;

	public UILabel m_uilabAck;

	public UILabel m_uilabEnergy;

	public StringIDLabel m_stringIDServerName;

	public UILabel m_uilabServerName;

	public UILabel m_uilabLevel;

	public UITexture m_uitexHeadImg;

	public UILabel m_uilabPower;

	public GameObject m_linePower;
	public GameObject m_line_allack;
	public GameObject m_line_allenergy;
	public UIGrid m_gridItem;
	public GameObject m_uiCampItem;
	//combat power
	private List<DictionaryEntry> camp_Powerlist = new List<DictionaryEntry>();

	// 经验条最初的X
	private float m_nExpOriginalX = 0f;
	
	private int m_nWidthRecord = 0;
	//阵营
	public JsonData CameData;
	/// <summary>
	/// The bar's starting x scale is treated as a full bar by ExpVal.
	/// </summary>
	private void Awake()
	{
		m_stringIDServerName.stringID = "所在服务器";
		m_nExpOriginalX = this.m_uisprExpRed.transform.localScale.x;
	}

	public void updateUserInfo()
	{
		UserInfo info = UserData.Instance.Info;
		this.HeroName = info.NickName;
		// Remaining experience to the next level; a negative result is shown as 0 by ExpNum.
		this.ExpNum = info.NextExp - info.Exp;
		// Progress within the current level: with PrevExp 100, NextExp 300 and Exp 250 this is 150
		// / 200 = 0.75. When Exp equals NextExp the bar is shown full.
		this.ExpVal = (info.Exp == info.NextExp) ? 1f : (info.Exp - info.PrevExp) / (float)(info.NextExp - info.PrevExp);
		this.Hp = info.HP;
		this.Cost = info.LeaderShip;
		this.Energy = info.Energy;
		this.Level = info.Level;
		
		this.ServerName = UserPassportData.ServerName;
		// A male user passes sex 0 to the head path, anyone else passes 1.
		this.HeadTexID(info.Avatar, info.isMale ? 0 : 1);
		
	}

	public void updateAck()
	{

		UserInfo info = UserData.Instance.Info;
		this.Attack = UserData.Instance.CardGroup.GetAttack(info.DefaultGroup);
		// updateUserInfo also writes this label from info.Energy, so the label shows whichever of
		// the two calls ran last.
		this.Energy = UserData.Instance.CardGroup.GetEnergy(info.DefaultGroup);

		this.GroupName = UserData.Instance.CardGroup.GetUserCardGroup(info.DefaultGroup).Name;
		this.ServerName = UserPassportData.ServerName;

		CameData = UserData.Instance.CardGroup.GetUserCardGroup(info.DefaultGroup).CampNum;
		JsonData usercampdata = CameData;
		List<DictionaryEntry> camplist = new List<DictionaryEntry>();
		// CampNum is treated as a dictionary, and its entries are copied in enumeration order.
		foreach (DictionaryEntry item in usercampdata as IDictionary)
		{
			camplist.Add(item);
		}

		// Kept whole, including any "a" entry, for OnCooperationPower.
		camp_Powerlist = camplist;
		Transform girtransform = m_gridItem.transform;
		// Destroy is deferred to the end of the frame, so each child is unparented first. Without
		// this, childCount would never drop and the loop would not end.
		while (girtransform.transform.childCount > 0)
		{
			Transform child = girtransform.transform.GetChild(0);
			child.parent = null;
			GameObject.Destroy(child.gameObject);
		}
		for (int i = 0; i < camplist.Count; i++)
		{
			// The "a" key gets no row but stays in camp_Powerlist.
			if (camplist[i].Key.ToString() != "a")
			{
				GameObject playeritem = GameObject.Instantiate(m_uiCampItem);
				playeritem.transform.parent = m_gridItem.transform;
				playeritem.transform.localScale = Vector3.one;
				playeritem.transform.localPosition = new Vector3(0, 0, 0);
				// Names use the index in the full list, so a skipped "a" entry leaves a gap in the
				// numbering.
				playeritem.name = i.ToString();
				playeritem.GetComponent<CampItem>().Init(camplist[i].Key.ToString(), camplist[i].Value.ToString());
			}
		}
		m_gridItem.Reposition();

	}

	public void OnCooperationPower()
	{		
		UISystem.Instance.CreateMessageBox("GUI/CompettionSeason/CardGroupSeasonCamp", delegate(UIMessageBox box)
		{
			box.GetComponent<CooperationPower>().CampInit(camp_Powerlist);
		});
	}

	public string HeroName
	{
		set
		{
			m_uilabHeroName.text = value;
		}
	}
	
	public long ExpNum
	{
		set
		{
			if (value < 0L)
				value = 0L;
			
			m_uilabExpNum.text = value.ToString();
		}
	}
	
	public float ExpVal
	{
		set
		{
			Vector3 vscal = m_uisprExpRed.transform.localScale;
			// Clamp01 keeps the bar between empty and full: a value of 0.75 with a starting width
			// of 200 gives 150, and 1.4 gives 200.
			vscal.x = m_nExpOriginalX * Mathf.Clamp01(value);
			m_uisprExpRed.transform.localScale = vscal;
		}
	}

	public int Power
	{
		set
		{
			m_uilabPower.text = value.ToString();
		}
	}

	public int Hp
	{
		set
		{
			m_uilabHP.text = value.ToString();
		}
	}
	
	public int Cost
	{
		set
		{
			m_uilabCost.text = value.ToString();
		}
		
	}
	
	public string GroupName
	{
		set
		{
			m_uilabGroupID.text = value;
		}
	}
	
	public int Attack
	{
		set
		{
			m_uilabAck.text = value.ToString();
		}
	}
	
	public int Energy
	{
		set
		{
			m_uilabEnergy.text = value.ToString();
		}
	}
	
	public int Level
	{
		set
		{
			m_uilabLevel.text = value.ToString();
		}
	}

	public string ServerName
	{
		set
		{
			m_uilabServerName.text = value;
		}
	}

	public void HeadTexID(string id, int sex)
	{
		
		// The texture is assigned when loading finishes, after this method has returned.
		ResourceSystem.LoadAsync
		(
			Common.GetCardHeadPath(id, sex.ToString()), 
			delegate(UnityEngine.Object asset)
			{
				m_uitexHeadImg.mainTexture = (asset as Texture);
			}
		);
	}

	/// <summary>
	/// Scales the parent objects of the five stat labels uniformly on all axes.
	/// </summary>
	public void ChangeLayout(float ratio)
	{
		Vector3 scale = new Vector3(ratio, ratio, ratio);
		m_uilabHP.transform.parent.localScale = scale;
		m_uilabCost.transform.parent.localScale = scale;
		m_uilabGroupID.transform.parent.localScale = scale;
		m_uilabAck.transform.parent.localScale = scale;
		m_uilabEnergy.transform.parent.localScale = scale;
	}
}
