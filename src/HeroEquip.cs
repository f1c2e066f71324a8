/*
 * Runs a four-tab equipment window whose tab index is held in idx. ChangeIndex resets every tab
 * sprite, panel and action button, then shows one panel and sends the server request that fills
 * it. Server responses arrive in callback methods that repaint labels from the response JSON. Each
 * action button checks the selection and opens a confirm box, whose callback posts a request. The
 * fields idx, selectEquips, userEquip, groupId, res and isAdvance are shared across calls: idx
 * picks the branch that OnRefresh and OnGetUserEquips take, selectEquips holds the current pick,
 * and res caches the affordability result that onZhuZhao reads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HeroEquip : UIWindow
{
	/// <summary>
	/// Three slots that EquipGroupInfoRes fills by type: index 0 for wuqi, 1 for fangju and 2 for
	/// fujian. Loops index m_sprSelectBtns with this array's Length, so that array needs at least
	/// as many entries.
	/// </summary>
	public EquipInfo[] m_objTiHuan = new EquipInfo[3];
	public GameObject m_objTihuan;
	public GameObject m_objDuanzhao;
	public GameObject m_objRoulian;
	public GameObject m_objZhouzhao;
	public UISprite[] m_sprSelectBtns = new UISprite[3];
	/// <summary>
	/// Tab backgrounds, from tab 0 to tab 3: Jinjie, HpChongxiu, HpHuishou, HpDuihuan. ChangeIndex
	/// gives the active tab "button_huodong1" at depth 2 and every other tab "button_huodong2" at
	/// depth 0.
	/// </summary>
	public UISprite m_sprBtnBgJinjie;
	public UISprite m_sprBtnBgHpChongxiu;
	public UISprite m_sprBtnBgHpHuishou;
	public UISprite m_sprBtnBgHpDuihuan;

	//锻造界面
	public UIButton m_btnDuanzhao;
	public UIButton m_btnJinjie;
	public EquipInfo	m_objDuanzhao_Equip;
	public UILabel m_label_Jindu;
	public UISprite m_spr_Bar;
	public UISprite m_spr_Bar_Yellow;
	public UILabel m_label_Percent;
	public UILabel m_label_Yxsm;
	public UILabel m_label_BloodValue;
	public UILabel m_label_dzxh;
	public UILabel m_label_Gold;
	public UILabel m_label_Gen;
	public UILabel m_label_Prop;
	public GameObject m_objCost;
	public GameObject m_objMaxLevel;

	//肉炼界面
	[HideInInspector]
	public string groupId = "";
	/// <summary>
	/// Equipment named by the keys of the EquipGroupInfo "card" object, resolved through UserData;
	/// keys with no local record are skipped.
	/// </summary>
	private List<UserEquipInfo> userEquip = new List<UserEquipInfo>();
	/// <summary>
	/// Current pick. ChangeIndex clears it on every tab change, and OnSureSelectEquips replaces it
	/// with the list reference it is given. Tabs 1 and 3 use only entry 0, while tab 2 uses every
	/// entry.
	/// </summary>
	private List<UserEquipInfo> selectEquips = new List<UserEquipInfo>();
	public UIButton m_btnRoulian;
	public UILabel m_label_longjinNum;
	public DynamisObj	m_DynamisObj_Card;
	public UILabel m_label_UserlongjinNum;
	//珠照
	public Dictionary<string, LitJson.JsonData> m_user_dictProp = new Dictionary<string, LitJson.JsonData>();
	public EquipMap m_objZhuzhao_Map;
	public UILabel m_label_Zhuzhao_Hp;
	public UILabel m_label_Zhuzhao_Desc;
	public UILabel m_label_Zhuzhao_Gold;
	public UILabel m_label_Zhuzhao_Gen;
	public UIButton m_btnZhuzhao;
	public GameObject m_preObjMaterials;
	public UIGrid m_gridItem;

	/// <summary>
	/// Starts at -1 so the first ChangeIndex call is not swallowed by its equal-index guard.
	/// </summary>
	private int idx;
	/// <summary>
	/// Result of the last showZhuZhaoCost: 0 means affordable, 1 coins short, 2 cash short, 3 a
	/// prop short; the first failure found wins.
	/// </summary>
	private int res;
	/// <summary>
	/// Set when an Advace request succeeds; the next OnGetUserEquips for tab 0 or 1 shows the
	/// EquipAdvanced box once, then clears it.
	/// </summary>
	private bool isAdvance;

	protected override void OnLoad(UISystem.Navigation op)
	{
		UserData.Instance.RequestUserInfo();
		// Forces the reset so ChangeIndex(0) always rebuilds tab 0 on load, even if idx was
		// already 0.
		idx = -1;
		ChangeIndex(0);
	}

	// TabBtn 0
	private void OnClickTihuan()
	{
		ChangeIndex(0);
	}

	private void EquipGroupInfoRes(GameServer.Response ret)
	{
		// Dismisses the loading indicator before the success check, so a failed request still ends
		// the loading state.
		UISystem.Instance.OnLoadOK(this.gameObject);
		if(ret.Success)
		{
			// ToString of the JSON value turns a boolean false or a numeric zero into "False" or
			// "0", which are both normalized to empty here.
			groupId = ret.Body["info"]["groupId"].ToString();
			if(groupId == "False" || groupId == "0")
			{
			 	groupId = "";
			}
			LitJson.JsonData userEquips = ret.Body["info"]["card"];
			userEquip.Clear ();
			// LitJson's JsonData implements IDictionary for JSON objects; only the keys, which are
			// card ids, are used.
			System.Collections.IDictionary dict = userEquips;
			if(dict.Count > 0)
			{
				foreach(DictionaryEntry item in dict)
				{
					string strEquipId = item.Key.ToString();
					UserEquipInfo info = UserData.Instance.Equips.GetUserEquipInfo(strEquipId);
					if(info != null)
					{
						userEquip.Add (info);
					}
				}
			}
			// Blanks all slots first, so a type with no equipment in the response shows an empty
			// slot.
			for(int i = 0; i < m_objTiHuan.Length; i ++)
			{
				m_objTiHuan[i].InitBg(i + 1);
				m_sprSelectBtns[i].spriteName = "button_rect_red";
			}
			// A slot is re-initialized for each item of its type, so when two items share a type
			// the later one is shown.
			for(int i = 0 ; i < userEquip.Count; i ++)
			{
				if(userEquip[i].Type == SelectEquip.EquipType.wuqi)
				{
					m_objTiHuan[0].init(userEquip[i], userEquip, true);
				}
				else if(userEquip[i].Type == SelectEquip.EquipType.fangju)
				{
					m_objTiHuan[1].init(userEquip[i], userEquip, true);
				}
				else if(userEquip[i].Type == SelectEquip.EquipType.fujian)
				{
					m_objTiHuan[2].init(userEquip[i], userEquip, true);
				}
			}
		}
	}

	// TabBtn 1
	private void OnClickDuanzhao()
	{
		ChangeIndex(1);
	}
	// TabBtn 2
	private void OnClickRoulian()
	{
		ChangeIndex(2);
	}
	// TabBtn 3
	public void OnClickZhouzhao()
	{
		ChangeIndex(3);
	}

	public void ChangeIndex(int _idx )
	{
		// Clicking the current tab does nothing, which keeps the selection and panel state intact.
		if( idx == _idx)
		{
			return;
		}
		idx = _idx;
		// Clearing here means a pick made in one tab never carries into another.
		selectEquips.Clear();
		m_sprBtnBgJinjie.spriteName = "button_huodong2";
		m_sprBtnBgHpChongxiu.spriteName = "button_huodong2";
		m_sprBtnBgHpHuishou.spriteName = "button_huodong2";
		m_sprBtnBgHpDuihuan.spriteName = "button_huodong2";
		m_sprBtnBgJinjie.depth = 0;
		m_sprBtnBgHpChongxiu.depth = 0;
		m_sprBtnBgHpHuishou.depth = 0;
		m_sprBtnBgHpDuihuan.depth = 0;
		m_objTihuan.gameObject.SetActive(false);
		m_objDuanzhao.gameObject.SetActive(false);
		m_objRoulian.gameObject.SetActive(false);
		m_objZhouzhao.gameObject.SetActive(false);
		m_btnDuanzhao.gameObject.SetActive(false);
		m_btnJinjie.gameObject.SetActive(false);
		m_btnRoulian.gameObject.SetActive(false);
		m_btnZhuzhao.gameObject.SetActive(false);
		// Set on every change so the callback is in place before DynamisAddCards builds cards in
		// tab 2.
		m_DynamisObj_Card.m_CreateObjCallback = this.AddObjCallBack_Card;
		if(idx == 0)
		{
			m_sprBtnBgJinjie.spriteName = "button_huodong1";
			m_sprBtnBgJinjie.depth = 2;
			m_objTihuan.gameObject.SetActive(true);
			for (int i = 0; i < m_objTiHuan.Length; i++) {
				m_objTiHuan[i].InitBg(i+1);
				m_sprSelectBtns[i].spriteName = "button_rect_red";
			}
			// Tabs 0 and 2 both request EquipGroupInfo. The response always repaints the tab 0
			// slots and refreshes userEquip and groupId, which the SelectEquip windows need.
			UISystem.Instance.StartLoading(this.gameObject);
			WWWForm form = new WWWForm();
			GameServer.Instance.Request("equip.php?do=EquipGroupInfo", form, EquipGroupInfoRes);
		}
		else if(idx == 1)
		{
			m_sprBtnBgHpChongxiu.spriteName = "button_huodong1";
			m_sprBtnBgHpChongxiu.depth = 2;
			m_objDuanzhao.gameObject.SetActive(true);
			m_btnDuanzhao.gameObject.SetActive(true);
			// Shows placeholder values ("coins / 0", 0% bar, no blood value) until a selection
			// triggers a ForgeInfo request in OnRefresh.
			m_objDuanzhao_Equip.InitBg(0);
			m_label_Jindu.text = LanguageSystem.Instance.IDTable.GetUIString("UI_Equip_daunzaojindu");
			m_spr_Bar.fillAmount = 0;
			m_label_Percent.text ="0%";
			m_label_Yxsm.text = LanguageSystem.Instance.IDTable.GetUIString("UI_Equip_yingxiongshengming");
			m_label_BloodValue.text ="";
			m_label_dzxh.text = LanguageSystem.Instance.IDTable.GetUIString("UI_Equip_daunzaoxiaohao");
			// "[FFFFFF]" is an NGUI color tag: the text before it keeps the label's default color
			// and the text after it is white.
			m_label_Gold.text = UserData.Instance.Info.Coins.ToString() + "[FFFFFF] / 0";
			m_label_Gen.text = UserData.Instance.Info.Cash.ToString() + "[FFFFFF] / 0";
			m_label_Prop.text = "";
			m_spr_Bar_Yellow.gameObject.SetActive(false);
			m_objCost.gameObject.SetActive(true);
			m_objMaxLevel.gameObject.SetActive(false);
		}
		else if(idx == 2)
		{
			m_sprBtnBgHpHuishou.spriteName = "button_huodong1";
			m_sprBtnBgHpHuishou.depth = 2;
			m_objRoulian.gameObject.SetActive(true);
			m_btnRoulian.gameObject.SetActive(true);
			// The selection was just cleared, so this shows an empty card list and a total of 0.
			DynamisAddCards();
			m_label_UserlongjinNum.text = UserData.Instance.Info.DragonGlass.ToString();
			UISystem.Instance.StartLoading(this.gameObject);
			WWWForm form = new WWWForm();
			GameServer.Instance.Request("equip.php?do=EquipGroupInfo", form, EquipGroupInfoRes);
		}
		else if(idx == 3)
		{
			m_sprBtnBgHpDuihuan.spriteName = "button_huodong1";
			m_sprBtnBgHpDuihuan.depth = 2;
			m_objZhouzhao.gameObject.SetActive(true);
			m_btnZhuzhao.gameObject.SetActive(true);
			m_objZhuzhao_Map.initBg(1, 2);
			m_label_Zhuzhao_Gold.text = UserData.Instance.Info.Coins.ToString() + "[FFFFFF] / 0";
			m_label_Zhuzhao_Gen.text = UserData.Instance.Info.Cash.ToString() + "[FFFFFF] / 0";
			m_label_Zhuzhao_Hp.text = "+0";
			m_label_Zhuzhao_Desc.text = m_label_Zhuzhao_Desc.text;
			// Needs exactly six material slots. Existing grid children are reused and the prefab
			// is instantiated only for missing ones, so the grid never drops below six, which
			// showZhuZhaoCost relies on when it calls GetChild(0..5).
			for (int i = 0; i < 6; i++)
			{
				GameObject obj = i < m_gridItem.transform.childCount ? m_gridItem.transform.GetChild(i).gameObject : GameObject.Instantiate(m_preObjMaterials);
				obj.transform.parent = m_gridItem.transform;
				obj.transform.localScale = Vector3.one;
				obj.transform.localPosition = new Vector3(0,0,0);
				obj.name = i.ToString();
				obj.GetComponent<EnhanceMaterial>().Init("0", "0", "0", true, null);
			}
			m_gridItem.Reposition();
			// Prop counts are loaded after the panel is built, so the cost display can compare
			// owned props with the required amounts.
			requestUserProp();
		}
	}

	private void OnClickClose()
	{
		UISystem.Instance.Backward(gameObject);
	}

	private void OnSureSelectEquips(List<UserEquipInfo> _selectEquips)
	{
		// Stores the caller's list reference without copying it; OnRefresh and the action buttons
		// read it later.
		selectEquips =  _selectEquips;
	}

	protected override void OnRefresh(UISystem.Navigation op)
	{
		// Repeats the tab's data load: tab 0 re-fetches the group, tab 1 shows entry 0 and fetches
		// ForgeInfo, tab 2 rebuilds the card list and tab 3 redraws the detail and cost.
		if(idx == 0)
		{
			UISystem.Instance.StartLoading(this.gameObject);
			WWWForm form = new WWWForm();
			GameServer.Instance.Request("equip.php?do=EquipGroupInfo", form, EquipGroupInfoRes);
		}
		else if(idx == 1)
		{
			// With no selection, tab 1 keeps its placeholder values.
			if(selectEquips.Count > 0)
			{
				m_objDuanzhao_Equip.init(selectEquips[0], userEquip, false);
				UISystem.Instance.StartLoading(this.gameObject);
				WWWForm form = new WWWForm();
				form.AddField("UserCardId", selectEquips[0].UserCardId);
				GameServer.Instance.Request("equip.php?do=ForgeInfo", form, SetEquitGroupRes);
			}
		}
		else if(idx == 2)
		{
			DynamisAddCards();
		}
		else if(idx == 3)
		{
			if(selectEquips.Count > 0)
			{
				m_objZhuzhao_Map.initDetail(selectEquips[0]);
				showZhuZhaoCost();
			}
		}
	}

	private void requestUserProp()
	{
		// The request is sent before loading starts; OnNetGetUserProps ends the loading state.
		GameServer.Instance.Request("prop.php?do=GetUserProps", null, OnNetGetUserProps);
		UISystem.Instance.StartLoading(this.gameObject);
	}

	private void OnNetGetUserProps(GameServer.Response res)
	{
		UISystem.Instance.OnLoadOK(this.gameObject);
		// With a null body the previous dictionary is kept, but the cost is still recalculated
		// below.
		if(res.Body != null)
		{
			LitJson.JsonData data = res.Body["data"]["Props"];
			// Rebuilt rather than merged, so props missing from the new response count as 0; Add
			// throws if the response repeats a PropId.
			m_user_dictProp = new Dictionary<string, LitJson.JsonData>();
			for(int i = 0; i < data.Count; i++)
			{
				LitJson.JsonData prop_data = data[i];
				m_user_dictProp.Add(prop_data["PropId"].ToString(), prop_data);
			}
		}
		if(selectEquips.Count > 0)
		{
			showZhuZhaoCost();
		}
	}

	//更新铸照界面数据
	private void showZhuZhaoCost()
	{
		// With no selection, res keeps its previous value.
		if(selectEquips.Count == 0)
			return ;
		m_label_Zhuzhao_Hp.text = "+" + selectEquips[0].OriginData["BaseBlood"] + "[ffffff]/" + selectEquips[0].OriginData["MaxBlood"];
		m_label_Zhuzhao_Desc.text = selectEquips[0].OriginData["Info"].ToString();
		// Reset before the checks so a stale failure from an earlier item cannot block onZhuZhao.
		res = 0;
		LitJson.JsonData synthetiseData = selectEquips[0].OriginData["Synthetise"];
		List<LitJson.JsonData> propDatas = new List<LitJson.JsonData>();
		int needGold = 0;
		int needGen = 0;
		for(int i = 0; i < synthetiseData.Count; i++)
		{
			// ToJson followed by removing quotes lets a JSON string "10" and a JSON number 10
			// compare the same way.
			string synType = synthetiseData[i]["SynType"].ToJson().Replace("\"", "");

			// Example: Synthetise [{SynType:1,SynValue:500},{SynType:10,SynValue:"p1",SynNum:3}]
			// gives needGold 500, needGen 0 and one prop entry. A repeated type 1 or 2 keeps only
			// its last value.
			if(synType == "10")//道具
			{
				propDatas.Add(synthetiseData[i]);
			}
			else if(synType == "1")//玛露片
			{
				needGold = int.Parse(synthetiseData[i]["SynValue"].ToJson().Replace("\"", ""));
			}
			else if(synType == "2")//源石
			{
				needGen = int.Parse(synthetiseData[i]["SynValue"].ToJson().Replace("\"", ""));
			}
		}
		if(UserData.Instance.Info.Coins < needGold)
		{
			// A coin shortage is recorded first, so it takes priority over the cash and prop
			// checks.
			res = 1;
			m_label_Zhuzhao_Gold.text = "[ff0000]" + UserData.Instance.Info.Coins.ToString() + "[ffffff]/" + needGold.ToString();
		}
		else
		{
			m_label_Zhuzhao_Gold.text = "[00ff00]" + UserData.Instance.Info.Coins.ToString() + "[ffffff]/" + needGold.ToString();
		}
		if(UserData.Instance.Info.Cash < needGen)
		{
			// Only recorded when coins were enough, keeping the first failure.
			if(res == 0)
				res = 2;
			m_label_Zhuzhao_Gen.text = "[ff0000]" + UserData.Instance.Info.Cash.ToString() + "[ffffff]/" + needGen.ToString();
		}
		else
		{
			m_label_Zhuzhao_Gen.text = "[00ff00]" + UserData.Instance.Info.Cash.ToString() + "[ffffff]/" + needGen.ToString();
		}
		// Blanks all six slots before filling, so slots past the item's prop count show zero
		// values.
		for(int i = 0; i < 6; i++)
		{
			m_gridItem.transform.GetChild (i).GetComponent<EnhanceMaterial>().Init("0", "0", "0", true, null);
		}
		m_gridItem.Reposition();
		for(int i = 0; i < propDatas.Count; i++)
		{
			// Only the first six props are shown and checked; any beyond six never affect res.
			if(i < 6)
			{
				string propId = propDatas[i]["SynValue"].ToString();
				int needCount = int.Parse(propDatas[i]["SynNum"].ToString());
				// A prop the user does not own counts as 0.
				int userHaveCount = 0;
				if(m_user_dictProp.ContainsKey(propId))
				{
					userHaveCount = int.Parse(m_user_dictProp[propId]["Cnt"].ToString());
				}
				if(m_user_dictProp.ContainsKey(propId))
				{
					userHaveCount = int.Parse(m_user_dictProp[propId]["Cnt"].ToString());
				}
				// Example: needCount 3 and userHaveCount 1 give res 3, unless res is already 1 or
				// 2.
				if(userHaveCount < needCount && res == 0)
				{
					res = 3;
				}
				m_gridItem.transform.GetChild (i).GetComponent<EnhanceMaterial>().Init(propId, userHaveCount.ToString(), needCount.ToString(), true, null);
			}
		}
		m_gridItem.Reposition();
	}

	private void SetEquitGroupRes(GameServer.Response ret)
	{
		UISystem.Instance.OnLoadOK(this.gameObject);
		if(ret.Success)
		{
			LitJson.JsonData data = ret.Body["info"];
			// Fills the tab 1 cost labels from ForgeInfo. Each resource turns red with "[FF0000]"
			// when the owned amount is below the cost.
			int consumeGold = int.Parse(data["Consume"]["Coin"].ToString());
			// Coins are parsed as float and printed with "G20", so large values are shown at full
			// precision instead of in rounded form.
			float userGold = float.Parse(data["UserHave"]["Coin"].ToString());
			if(userGold >= consumeGold)
			{
				m_label_Gold.text = userGold.ToString("G20") + "[FFFFFF] / " + consumeGold.ToString();
			}
			else
			{
				m_label_Gold.text = "[FF0000]"+ userGold.ToString("G20") + "[FFFFFF] / " + consumeGold.ToString();
			}
			
			int consumeGen = int.Parse(data["Consume"]["Cash"].ToString());
			int userGen = int.Parse(data["UserHave"]["Cash"].ToString());
			if(userGen >= consumeGen)
			{
				m_label_Gen.text = userGen.ToString() + "[FFFFFF] / " + consumeGen.ToString();
			}
			else
			{
				m_label_Gen.text ="[FF0000]"+  userGen.ToString() + "[FFFFFF] / " + consumeGen.ToString();
			}
			
			int consumePropLongjing = int.Parse(data["Consume"]["DragonGlass"].ToString());
			int userPropLongjing = int.Parse(data["UserHave"]["DragonGlass"].ToString());
			if(userPropLongjing >= consumePropLongjing)
			{
				m_label_Prop.text = userPropLongjing.ToString() + "[FFFFFF] / " + consumePropLongjing.ToString();
			}
			else
			{
				m_label_Prop.text = "[FF0000]"+ userPropLongjing.ToString()+ "[FFFFFF] / " + consumePropLongjing.ToString();
			}
			
			float userProgress = float.Parse(data["ForgeProcess"].ToString());
			// "exp" is an "min_max" pair. Example: "100_300" with ForgeProcess 200 gives percent
			// (200-100)*100/(300-100) = 50, a bar fill of 0.5 and the label "50%".
			float maxProgress = float.Parse(data["exp"].ToString().Split('_')[1]);
			float minProgress = float.Parse(data["exp"].ToString().Split('_')[0]);
			m_label_BloodValue.text = "+" + data["ForgeProcess"].ToString() + "[FFFFFF]/" + maxProgress.ToString();
			float percent = ((userProgress - minProgress) * 100) / (maxProgress - minProgress);
			m_spr_Bar.fillAmount = percent / 100;
			// Rounds to two decimals for the label only; the bar uses the unrounded value.
			float ret_percent = (float)System.Math.Round(percent, 2);
			m_label_Percent.text = ret_percent.ToString() + "%";
			// At the top of the range a full yellow bar and the Jinjie button replace the normal
			// bar and the Duanzhao button.
			if(userProgress == maxProgress)
			{
				m_label_Percent.text = "MAX";
				m_spr_Bar_Yellow.gameObject.SetActive(true);
				m_spr_Bar_Yellow.fillAmount = 1;
				m_spr_Bar.gameObject.SetActive(false);
				m_btnDuanzhao.gameObject.SetActive(false);
				m_btnJinjie.gameObject.SetActive(true);
			}
			else
			{
				m_spr_Bar_Yellow.gameObject.SetActive(false);
				m_spr_Bar.gameObject.SetActive(true);
				m_btnDuanzhao.gameObject.SetActive(true);
				m_btnJinjie.gameObject.SetActive(false);
			}
			// Compares the float's string form with cfgData.maxExp, so only an exact text match
			// (e.g. 300f gives "300") hides the cost panel and shows the max-level panel.
			if(userProgress.ToString() == selectEquips[0].cfgData.maxExp)
			{
				
				m_objCost.gameObject.SetActive(false);
				m_objMaxLevel.gameObject.SetActive(true);
			}
			else
			{
				m_objCost.gameObject.SetActive(true);
				m_objMaxLevel.gameObject.SetActive(false);
			}
		}
	}

	private void onBtnRule()
	{
		// Opens the rule box with an empty callback.
		UISystem.Instance.CreateMessageBox("GUI/StrengthenRoom/HeroEquipRule", delegate (UIMessageBox box)
		{
		});
	}

	/// <summary>
	/// Btn
	/// </summary>
	private void OnSelectWuqi () {
		UISystem.Instance.CreateWindow ("GUI/StrengthenRoom/Equip/SelectEquip", delegate (UIWindow layer) {
			// Opens a picker limited to wuqi in putong mode, with the current group and equipment
			// list; the fangju and fujian handlers below differ only in the type.
			layer.GetComponent<SelectEquip> ().init (SelectEquip.EquipType.wuqi, SelectEquip.SelectType.putong, groupId, userEquip, null, null, null);
		}, default(Color));
	}
	
	/// <summary>
	/// Btn
	/// </summary>
	private void OnSelectFangju () {
		UISystem.Instance.CreateWindow ("GUI/StrengthenRoom/Equip/SelectEquip", delegate (UIWindow layer) {
			layer.GetComponent<SelectEquip> ().init (SelectEquip.EquipType.fangju, SelectEquip.SelectType.putong, groupId, userEquip, null, null, null);
		}, default(Color));
	}
	
	/// <summary>
	/// Btn
	/// </summary>
	private void OnSelectFujian () {
		UISystem.Instance.CreateWindow ("GUI/StrengthenRoom/Equip/SelectEquip", delegate (UIWindow layer) {
			layer.GetComponent<SelectEquip> ().init (SelectEquip.EquipType.fujian, SelectEquip.SelectType.putong, groupId, userEquip, null, null, null);
		}, default(Color));
	}

	/// <summary>
	/// 锻造界面
	/// </summary>
	private void OnSelectDuanzhao()
	{
		UISystem.Instance.CreateWindow("GUI/StrengthenRoom/Equip/SelectEquip", delegate (UIWindow layer) {
			SelectEquip se = layer.GetComponent<SelectEquip>();
			// Defaults to wuqi unless an item is already picked. It passes selectEquips so the
			// picker opens with the current choice.
			SelectEquip.EquipType type = SelectEquip.EquipType.wuqi;
			if(selectEquips != null && selectEquips.Count > 0)
				type = selectEquips[0].Type;

			se.init(type , SelectEquip.SelectType.duanzao, groupId, userEquip, selectEquips, null, null);
		}, default(Color));
	}

	private void OnSelectZhuzhao()
	{
		UISystem.Instance.StartLoading(this.gameObject);
		WWWForm form = new WWWForm();
		// The picker for tab 3 opens only after EquipSynList succeeds, and it receives that
		// response's "info" together with the prop dictionary.
		GameServer.Instance.Request("equip.php?do=EquipSynList", form, OnEquipSynListRes);
	}
	
	private void OnEquipSynListRes(GameServer.Response ret)
	{
		UISystem.Instance.OnLoadOK(this.gameObject);
		if(ret.Success)
		{
			LitJson.JsonData data = ret.Body["info"];
			UISystem.Instance.CreateWindow("GUI/StrengthenRoom/Equip/SelectEquip", delegate (UIWindow layer) {
				SelectEquip se = layer.GetComponent<SelectEquip>();
				SelectEquip.EquipType type = SelectEquip.EquipType.wuqi;
				if(selectEquips != null && selectEquips.Count > 0)
					type = selectEquips[0].Type;
				
				se.init(type , SelectEquip.SelectType.zhuzao, groupId, userEquip, selectEquips, data, m_user_dictProp);
			}, default(Color));
		}
	}

/// <summary>
/// 锻造钮
/// </summary>
	private void onBtnDuanZhao()
	{
		// Without a selection the button only shows a notice and sends nothing.
		if(selectEquips.Count == 0)
		{
			UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", delegate (UIMessageBox layer) {
				layer.GetComponent<AlphaBox>().Init("UI_Equip_qxxzyjzb", "dialog_sclose");
			});
			return;
		}
		UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelBoxPrefab", delegate (UIMessageBox layer) {
			AgreeCancelBox box = layer.GetComponent<AgreeCancelBox>();
			box.Init("HeroSure_duanzao");
			box.SetCallback(SureDuanZhao);
		});
	}

/// <summary>
/// 锻造钮确定
/// </summary>
/// <param name="ret">Ret.</param>
	private void SureDuanZhao(int ret)
	{
		// Only result code 1 sends the request; any other code does nothing.
		if(ret == 1)
		{
			UISystem.Instance.StartLoading(this.gameObject);
			WWWForm form = new WWWForm();
			form.AddField("UserCardId", selectEquips[0].UserCardId);
			GameServer.Instance.Request("equip.php?do=Forge", form, ForgeRes);
		}	
	}

	private void ForgeRes(GameServer.Response ret)
	{
		UISystem.Instance.OnLoadOK(this.gameObject);
		if(ret.Success)
		{
			UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", delegate (UIMessageBox layer) {
				layer.GetComponent<AlphaBox>().Init("UI_Equip_daunzaochenggong", "dialog_sclose");
			});
			// Re-requests equipment and user info after success; the on-screen values are not
			// updated here.
			UserData.Instance.RequestUserEquip();
			UserData.Instance.RequestUserInfo();
		}
	}

	private void OnGetUserEquips(GameServer.Response ret)
	{
		UISystem.Instance.OnLoadOK(this.gameObject);
		// For tab 0 or 1 with a pick, entry 0 is replaced by the fresh record with the same
		// UserCardId, redrawn, and its ForgeInfo is requested again.
		if((idx == 0 || idx == 1) && selectEquips.Count > 0)
		{
			selectEquips[0] = UserData.Instance.Equips.GetUserEquipInfo(selectEquips[0].UserCardId);
			m_objDuanzhao_Equip.init(selectEquips[0], userEquip,false);
			UISystem.Instance.StartLoading(this.gameObject);
			WWWForm form = new WWWForm();
			form.AddField("UserCardId", selectEquips[0].UserCardId);
			GameServer.Instance.Request("equip.php?do=ForgeInfo", form, SetEquitGroupRes);
			// Shows the EquipAdvanced box once, using the refreshed entry 0.
			if(isAdvance)
			{
				isAdvance = false;
				UISystem.Instance.CreateMessageBox("GUI/StrengthenRoom/Equip/EquipAdvanced", delegate (UIMessageBox layer) {
					layer.GetComponent<EquipAdvanced> ().Init(selectEquips[0]);
				});
			}
		}
		else if(idx == 2)
		{
			// In tab 2 the selection is cleared and the card list rebuilt empty, with a total of
			// 0.
			selectEquips.Clear();
			DynamisAddCards();
		}
	}

	private void onBtnJinJie()
	{
		// Same selection guard as onBtnDuanZhao, but the confirm leads to the Advace request.
		if(selectEquips.Count == 0)
		{
			UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", delegate (UIMessageBox layer) {
				layer.GetComponent<AlphaBox>().Init("UI_Equip_qxxzyjzb", "dialog_sclose");
			});
			return;
		}
		UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelBoxPrefab", delegate (UIMessageBox layer) {
			AgreeCancelBox box = layer.GetComponent<AgreeCancelBox>();
			box.Init("HeroSure_jinjie");
			box.SetCallback(onSureJinJie);
		});
	}

	private void onSureJinJie(int ret)
	{
		if(ret == 1)
		{
			UISystem.Instance.StartLoading(this.gameObject);
			WWWForm form = new WWWForm();
			form.AddField("UserCardId", selectEquips[0].UserCardId);
			GameServer.Instance.Request("equip.php?do=Advace", form, AdvaceRes);
		}
	}
	
	private void AdvaceRes(GameServer.Response ret)
	{
		UISystem.Instance.OnLoadOK(this.gameObject);
		if(ret.Success)
		{
			isAdvance = true;
			UserData.Instance.RequestUserEquip();
			UserData.Instance.RequestUserInfo();
		}
	}

	private void onRouLian()
	{
		if(selectEquips.Count == 0)
		{
			UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", delegate (UIMessageBox layer) {
				layer.GetComponent<AlphaBox>().Init("UI_Equip_qxxzyjzb", "dialog_sclose");
			});
			return;
		}
		UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelBoxPrefab", delegate (UIMessageBox layer) {
			AgreeCancelBox box = layer.GetComponent<AgreeCancelBox>();
			box.Init("HeroSure_rouLian");
			box.SetCallback(onSureRouLian);
		});
	}

	private void onSureRouLian(int ret)
	{
		if(ret == 1)
		{
			string ids = "";
			// Joins ids with "_": picks with ids 12, 34 and 56 send "12_34_56".
			for(int i = 0; i < selectEquips.Count; i++)
			{
				if(i == 0)
				{
					ids = selectEquips[i].UserCardId;
				}
				else
				{
					ids += "_" + selectEquips[i].UserCardId;
				}
			}
			UISystem.Instance.StartLoading(this.gameObject);
			WWWForm form = new WWWForm();
			form.AddField("UserCardIds", ids);
			GameServer.Instance.Request("equip.php?do=Terminate", form, TerminateRes);
		}
	}

	private void TerminateRes(GameServer.Response ret)
	{
		UISystem.Instance.OnLoadOK(this.gameObject);
		if(ret.Success)
		{
			UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", delegate (UIMessageBox layer) {
				layer.GetComponent<AlphaBox>().Init("UI_Equip_ronglianchenggong", "dialog_sclose");
			});
			// Adds the returned "num" to the local DragonGlass total and shows the new value, then
			// re-requests equipment.
			UserData.Instance.Info.DragonGlass += long.Parse(ret.Data["num"].ToString());
			m_label_UserlongjinNum.text= UserData.Instance.Info.DragonGlass.ToString();
			UserData.Instance.RequestUserEquip();
		}
	}

	private void OnClickSelectRouLian()
	{
		UISystem.Instance.CreateWindow("GUI/StrengthenRoom/Equip/SelectEquip", delegate (UIWindow layer) {
			SelectEquip se = layer.GetComponent<SelectEquip>();
			SelectEquip.EquipType type = SelectEquip.EquipType.wuqi;
			// The picker always opens with wuqi as the type in roulian mode, and it receives the
			// current selection.
			se.init(type, SelectEquip.SelectType.roulian, groupId, userEquip, selectEquips, null, null);
		}, default(Color));
	}


	private void DynamisAddCards()
	{
		// Builds a JSON array of the selected UserCardIds and sums their Terminate values; two
		// picks with 5 and 8 show 13. m_DynamisObj_Card is then re-initialized with the array.
		LitJson.JsonData	cards = LitJson.JsonMapper.ToObject("[]");
		int terminateTotal = 0;
		for(int i = 0; i < selectEquips.Count; i ++)
		{
			cards.Add(selectEquips[i].UserCardId);
			terminateTotal += selectEquips[i].Terminate;
		}
		m_label_longjinNum.text = terminateTotal.ToString();
		m_DynamisObj_Card.Init(cards);
	}

	private void AddObjCallBack_Card (GameObject obj, LitJson.JsonData data)
	{
		// Each array entry is a card id string, passed as it is to the EquipMaterial component.
		string item = data.ToString();
		obj.GetComponent<EquipMaterial>().SetCard(item);
	}

	private void OnRemoveCard(string id)
	{
		// Removes every selected entry whose UserCardId matches, then rebuilds the card list and
		// total.
		for(int i = 0; i < selectEquips.Count; i ++)
		{
			if(selectEquips[i].UserCardId == id)
			{
				selectEquips.RemoveAt(i);
			}
		}
		DynamisAddCards();
	}

///<summary>
///铸照按钮
///</summary>
	private void onZhuZhao()
	{
		if(selectEquips.Count == 0)
		{
			UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", delegate (UIMessageBox layer) {
				layer.GetComponent<AlphaBox>().Init("UI_Equip_qxxzyjzb", "dialog_sclose");
			});
			return;
		}
		// Uses res from the last showZhuZhaoCost and checks coins, cash and props in that order
		// before showing the confirm box.
		if(res == 1)
		{
			UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", delegate (UIMessageBox layer) {
				// The coins case passes literal text to AlphaBox instead of a string-table key as
				// the other cases do.
				layer.GetComponent<AlphaBox>().Init("没有足够的金币", "dialog_sclose");
			});
			return;
		}
		else if(res == 2)
		{
			UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", delegate (UIMessageBox layer) {
				layer.GetComponent<AlphaBox>().Init("arcade_401", "dialog_sclose");
			});
			return;
		}
		else if(res == 3)
		{
			UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", delegate (UIMessageBox layer) {
				layer.GetComponent<AlphaBox>().Init("UI_Equip_LackProp", "dialog_sclose");
			});
			return;
		}
		UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelBoxPrefab", delegate (UIMessageBox layer) {
			AgreeCancelBox box = layer.GetComponent<AgreeCancelBox>();
			box.Init("HeroSure_zhuzao");
			box.SetCallback(onSureZhuzao);
		});
	}
	
	private void onSureZhuzao(int ret)
	{
		if(ret == 1)
		{
			UISystem.Instance.StartLoading(this.gameObject);
			WWWForm form = new WWWForm();
			// Sends the selected item's EquipId, not its UserCardId as the other actions do.
			form.AddField("EquipId", selectEquips[0].EquipId);
			GameServer.Instance.Request("equip.php?do=Syn", form, EquipSynListRes);
		}
	}

	private void OnGetUserInfo(GameServer.Response ret)
	{
		// Recalculates tab 3 costs, since the user's coins and cash may have changed.
		if(idx == 3)
		{
			showZhuZhaoCost();
		}
	}

	private void EquipSynListRes(GameServer.Response ret)
	{
		UISystem.Instance.OnLoadOK(this.gameObject);
		if(ret.Success)
		{
			UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", delegate (UIMessageBox layer) {
				layer.GetComponent<AlphaBox>().Init("UI_Equip_zhuzhaochenggong", "dialog_sclose");
			});
			
			// Shows the current local DragonGlass value, then re-requests user info, equipment and
			// props so the cost display can be rebuilt.
			m_label_UserlongjinNum.text= UserData.Instance.Info.DragonGlass.ToString();
			
			UserData.Instance.RequestUserInfo();
			UserData.Instance.RequestUserEquip();
			requestUserProp();
		}
	}
}
