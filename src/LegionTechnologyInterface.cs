/*
 * Shows the player's legion details and its tech icons. InitLegionInfoShow fills the header from
 * cached legion data and stores the tab control used by every loading call, so it must run before
 * InitLegionTech or Refresh. Each GetTech response rebuilds one icon per tech index 0 to 9 found
 * in Techs and reselects the last chosen tech. Donate opens a coin window for tech 0 and a type
 * window for techs 1 to 9, and those windows call back into this component.
 */
using UnityEngine;
using System;

public class LegionTechnologyInterface : MonoBehaviour {

	public GameObject m_objLegionName;
	public GameObject m_objLegionCapitalName;
	public GameObject m_objLevelContribute;
	public GameObject m_objLegionResource;
	public GameObject m_objLegionlevel;
	public GameObject m_objMembers;
	public GameObject m_objBadgeFrame;
	public GameObject m_objBadge;
	public GameObject m_objGrids;
	public GameObject m_objTechIconPrefab;
	public GameObject m_objSelectTechHints;
	public GameObject m_objSelectTechLabelLevel;
	public GameObject m_objSelectTechLabelPro;
	public GameObject m_objSelectTechLevel;
	public GameObject m_objSelectTechPro;
	public GameObject m_objDonateResourceWindowPrefab;
	public GameObject m_objDateTypeWindowPrefabe;
	public GameObject m_objLegionShopPrefab;
	public Transform m_transInfoParent;
	public Transform m_transTechParent;

	private int m_nWidthRecord;
	private GameObject m_objTabControl;
	private GameObject[] m_objTechs;
	private TechIconPrefab m_curTechItem;
	/// <summary>
	/// Index of the selected tech. It starts at 0, so the first GetTech response selects tech 0 if
	/// it exists.
	/// </summary>
	private int m_n32ID;
	private LitJson.JsonData m_objTechData;
	public LitJson.JsonData GetTechInfo()
	{
		return m_objTechData;
	}


	public void InitLegionInfoShow(GameObject control)
	{
		//初始化联盟基本信息
		LitJson.JsonData item = UserData.Instance.Legions.m_pobjData["MyLegion"];
		m_objTabControl = control;
		m_objLegionName.GetComponent<UILabel>().text = item["Name"].ToString();
		// A null HeadName leaves the label empty.
		m_objLegionCapitalName.GetComponent<UILabel>().text = item["HeadName"] == null ?"":item["HeadName"].ToString();
		m_objLegionlevel.GetComponent<UILabel>().text =  item["LegionLevel"].ToString();
		UILabel objMembers = m_objMembers.GetComponent<UILabel>();
		objMembers.text = item["MemberCount"].ToString();
		char[] separators ={'/','\\'};
		objMembers.text.Split(separators);
		m_objLevelContribute.GetComponent<UILabel>().text = item["Contribute1"].ToString();
		m_objLegionResource.GetComponent<UILabel>().text = item["Resources"].ToString();
		// EmblemLevel is appended to a fixed prefix, so 2 gives legion_frame02.
		m_objBadgeFrame.GetComponent<UISprite>().spriteName = "legion_frame0"+item["EmblemLevel"].ToString();
		// The badge texture arrives in a callback, so it may appear after this method returns.
		ResourceSystem.LoadAsync("Imgs/legion/badge"+item["Emblem"].ToString(), delegate(UnityEngine.Object tex) {
			m_objBadge.GetComponent<UITexture>().mainTexture = tex as Texture;
		});		
	}
	
	void OnAckGetTech(GameServer.Response res) {
		// Loading is cleared before the result is checked, so a failed request still clears the
		// indicator.
		UISystem.Instance.OnLoadOK(m_objTabControl);		
		if (res.NetError || !res.Success) {
			return;
		}
		ShowTechInfo(res);	
	}

	void ShowTechInfo(GameServer.Response res)
	{
		if(res.NetError || !res.Success)
		{
			m_objTabControl.GetComponent<LegionTabControl>().ChangeTab();
			this.gameObject.SetActive(false);
			return;
		}
		// Kept for SelectTech and GetTechInfo.
		m_objTechData = res.Data;
		UIGrid grids = m_objGrids.GetComponent<UIGrid>();
		if(m_objTechs != null)
		{
			for(int i = 0; i < m_objTechs.Length; i++)
			{
				Destroy(m_objTechs[i]);
			}
			m_objGrids.transform.DetachChildren();
			m_objTechs = null;
		}
		// Fixed at 10 slots for tech indices 0 to 9. An index missing from Techs leaves its slot
		// null and gets no icon.
		m_objTechs = new GameObject[10];
		for(int i = 0; i < m_objTechs.Length; i++)
		{
			if(!res.Data["Techs"].Contains(i.ToString()))
			{
				continue;	
			}
			m_objTechs[i] = GameObject.Instantiate(m_objTechIconPrefab);
			m_objTechs[i].name = i.ToString("000000");
			m_objTechs[i].transform.parent = m_objGrids.transform;
			m_objTechs[i].transform.localPosition = new Vector3(0,0,-1);
			m_objTechs[i].transform.localScale = Vector3.one;	
			TechIconPrefab script = m_objTechs[i].GetComponent<TechIconPrefab>();
			script.Init(
				gameObject,
				i
			);
			// Clicking the icon that matches m_n32ID keeps the selection and its detail labels
			// across a refresh.
			if(m_n32ID == i)
			{
				script.OnClick();
			}
		}
		grids.Reposition();
	}

	public void SelectTech(TechIconPrefab item)
	{
		// Unhighlights the previous icon before highlighting the new one, so the highlight moves
		// rather than spreads.
		if(m_curTechItem)
		{
			m_curTechItem.Select(false);
		}	
		m_curTechItem = item;
		m_curTechItem.Select(true);
		// Recorded before the data check, so a tech missing from Techs still becomes the one
		// OnClickDonate uses and the one reselected on refresh.
		m_n32ID = item.ID;
		//Level
		if(!m_objTechData["Techs"].Contains(m_n32ID.ToString()))
		{
			return;
		}
		DebugLog.Log(m_objTechData["Techs"][m_n32ID.ToString()].ToJson());
		m_objSelectTechHints.GetComponent<StringIDLabel>().text = m_objTechData["Techs"][m_n32ID.ToString()]["Description"].ToString();
		if(m_objTechData["Techs"][m_n32ID.ToString()].Contains("Level"))
		{
			m_objSelectTechLevel.SetActive(true);
			m_objSelectTechLabelLevel.SetActive(true);
			// Parsing and printing normalises the level text, so "03" shows as 3.
			m_objSelectTechLevel.GetComponent<UILabel>().text = int.Parse(m_objTechData["Techs"][m_n32ID.ToString()]["Level"].ToString()).ToString();
		}
		else
		{
			m_objSelectTechLevel.SetActive(false);
			m_objSelectTechLabelLevel.SetActive(false);
		}
		//Pro
		if(m_objTechData["Techs"][m_n32ID.ToString()].Contains("Progress"))
		{
			m_objSelectTechPro.SetActive(true);
			m_objSelectTechLabelPro.SetActive(true);
			m_objSelectTechPro.GetComponent<UILabel>().text = m_objTechData["Techs"][m_n32ID.ToString()]["Progress"].ToString();
		}
		else
		{
			m_objSelectTechPro.SetActive(false);
			m_objSelectTechLabelPro.SetActive(false);
		}
	}

	public void ChangeLegionResource(String resource)
	{
		UILabel label = m_objLegionResource.GetComponent<UILabel>();
		// Adds the amount to the shown total, so "5000" plus "1000" shows 6000; Int32.Parse throws
		// if either text is not an integer.
		label.text = (Int32.Parse(label.text)+ Int32.Parse(resource)).ToString();
	}
	public void ChangeLegionLevelContribute(String v)
	{
		UILabel label = m_objLevelContribute.GetComponent<UILabel>();
		label.text = (Int32.Parse(label.text)+ Int32.Parse(v)).ToString();
	}
	public void InitLegionTech()
	{
		UISystem.Instance.StartLoading(m_objTabControl);
		Refresh();
	}

	public void Refresh()
	{
		// OnAckGetTech clears the loading indicator and rebuilds the icons; the donation windows
		// call this after a successful donation.
		GameServer.Instance.Request("legion.php?do=GetTech",null,OnAckGetTech);
		UISystem.Instance.StartLoading(m_objTabControl);
	}

	void OnClickBack()
	{
		UISystem.Instance.Backward(m_objTabControl);
	}

	void OnClickLegionShop()
	{
		GameObject shop = GameObject.Instantiate(m_objLegionShopPrefab);
		shop.transform.parent = gameObject.transform;
		shop.transform.localScale = Vector3.one;
		shop.transform.localPosition = new Vector3(0,0,-15);	
		shop.GetComponent<LegionShopInterface>().Init(m_objTabControl);
	}

	void OnClickDonate()
	{
		// Index 0 takes a coin amount, and indices 1 to 9 go through the type window; other values
		// do nothing.
		switch(m_n32ID)
		{
		case 0:
			CreateDonateResourceWindow();
			break;
		case 1:
		case 2:
		case 3:
		case 4:
		case 5:
		case 6:
		case 7:
		case 8:
		case 9:
			CreateDonateTypeWindow();
			break;
		default:
			break;
		}
	}

	private void CreateDonateResourceWindow()
	{
		GameObject donate = GameObject.Instantiate(m_objDonateResourceWindowPrefab);
		// Parented here so DonateCoinWindow finds this component through transform.parent; a z of
		// -15 puts it in front.
		donate.transform.parent = gameObject.transform;
		donate.transform.localScale = Vector3.one;
		donate.transform.localPosition = new Vector3(0,0,-15);		
		donate.GetComponent<DonateCoinWindow>().Init(m_objTabControl, m_n32ID);
	}
	private void CreateDonateTypeWindow()
	{
		GameObject donate = GameObject.Instantiate(m_objDateTypeWindowPrefabe);
		donate.transform.parent = gameObject.transform;
		donate.transform.localScale = Vector3.one;
		donate.transform.localPosition = new Vector3(0,0,-15);		
		donate.GetComponent<ChangeDonateTypeWindow>().Init(m_objTabControl, m_n32ID);
	}

	void Update()
	{
		if(Screen.width == m_nWidthRecord)
		{
			return ;
		}
		m_nWidthRecord = Screen.width;
		float ratio = Screen.height / ((float)Screen.width);
		// Screens whose height is more than 0.59375 of their width shrink both panels to 0.9. For
		// example, 1024x768 gives 0.75 and so 0.9, while 1920x1080 gives 0.5625 and so 1.
		ratio = ratio > 0.59375f? 0.9f:1;
		Vector3 v3 = new Vector3(ratio, ratio,1);
		m_transInfoParent.localScale = v3;
		m_transTechParent.localScale = v3;
	}
}
