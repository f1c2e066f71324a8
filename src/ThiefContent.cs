/*
 * Builds the thief activity reward panel from UserActivity.Instance.m_thief, showing the date
 * range, a normal/elite tab pair, a progress bar and a grid of ThiefPrefable rows. init decides
 * which tabs exist and which one is selected. refreshThiefImg and showReward then draw from the
 * shared fields thiefNum, currentSelect and current_item, and the tab and level-button handlers
 * change those fields and redraw. showReward clears the grid and builds one JsonData per reward
 * tier, and CreateConsumePrefab passes each one to a row.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class ThiefContent : MonoBehaviour {
	public UILabel ActivityTime;
	public UITexture texture;

	LitJson.JsonData data;

	public UITexture Normal_texture;
	public UITexture Elite_texture;

	public UITexture Thief_img;

	public GameObject ConsumePrefable;
	public GameObject m_list;
	public UIGrid m_grid;
	public GameObject ScrollBar;

	public UISprite m_Bar;
	public UILabel m_BarLab;
	public UILabel m_ThiefLevel;

	/// <summary>
	/// 1 shows a single tier's reward and 2 shows every tier; OnClickLevelBtn toggles between them.
	/// </summary>
	private int current_item = 1;
	ThiefNum thiefNum;
	/// <summary>
	/// 0 selects the normal award data and 1 the elite data.
	/// </summary>
	int currentSelect;
	//0 none
	//1 normal
	//2 elite
	//3 both


	public enum ThiefNum{
		None,
		Normal,
		Elite,
		Both
	}

	/// <summary>
	/// A positive item overrides the view mode, while 0 keeps the mode from the previous call.
	/// </summary>
	public void init(int item=0)
	{
		data = UserActivity.Instance.m_thief;
		ActivityTime.text = "[ffe371]"+data["StartDate"].ToString ()+" - "+data["OverDate"].ToString ();

		if(item>0){
			current_item = item;
		}
		
		// Mode 1 pairs with text_quanbujiangli and mode 2 with text_dangqianjiangli, the same
		// pairing OnClickLevelBtn uses.
		if (current_item == 1) {
			ResourceSystem.LoadAsync ("Localization/" + GameClient.Instance.m_strLanguage + "/textures/text/text_quanbujiangli", (Object a) => {
				texture.mainTexture = a as Texture;
			});
		} else {
			ResourceSystem.LoadAsync ("Localization/" + GameClient.Instance.m_strLanguage + "/textures/text/text_dangqianjiangli", (Object a) => {
				texture.mainTexture = a as Texture;
			});
		}



		thiefNum = ThiefNum.None;
		// Both tab images start with suffix 3; a tab that has data is reloaded below with 1 when
		// it is selected, or with 2 when it is the unselected tab in Both mode.
		ResourceSystem.LoadAsync ("Localization/" + GameClient.Instance.m_strLanguage + "/textures/text/putong3", (Object a) => {
			Normal_texture.mainTexture = a as Texture;
		});
		ResourceSystem.LoadAsync ("Localization/" + GameClient.Instance.m_strLanguage + "/textures/text/jingying3", (Object a) => {
			Elite_texture.mainTexture = a as Texture;
		});



		// Both tabs are enabled only when each side has a level entry; otherwise normal takes
		// precedence over elite. If neither key exists, thiefNum stays None and currentSelect
		// keeps its previous value.
		if(data["Award"].Contains("normal") && data["Award"].Contains("elite")&& data["Award"]["normal"].Contains("level")&& data["Award"]["elite"].Contains("level"))
		{
			thiefNum = ThiefNum.Both;
			currentSelect = 0;
			ResourceSystem.LoadAsync ("Localization/" + GameClient.Instance.m_strLanguage + "/textures/text/putong1", (Object a) => {
				Normal_texture.mainTexture = a as Texture;
			});
			ResourceSystem.LoadAsync ("Localization/" + GameClient.Instance.m_strLanguage + "/textures/text/jingying2", (Object a) => {
				Elite_texture.mainTexture = a as Texture;
			});
		}
		else if(data["Award"].Contains("normal"))
		{
			currentSelect = 0;
			thiefNum = ThiefNum.Normal;
			ResourceSystem.LoadAsync ("Localization/" + GameClient.Instance.m_strLanguage + "/textures/text/putong1", (Object a) => {
				Normal_texture.mainTexture = a as Texture;
			});
		}
		else if(data["Award"].Contains("elite"))
		{
			currentSelect = 1;
			thiefNum = ThiefNum.Elite;
			ResourceSystem.LoadAsync ("Localization/" + GameClient.Instance.m_strLanguage + "/textures/text/jingying1", (Object a) => {
				Elite_texture.mainTexture = a as Texture;
			});
		}

		refreshThiefImg();
		showReward();
	}

	private void refreshThiefImg()
	{
		if (currentSelect == 0) {
			ResourceSystem.LoadAsync ("Localization/" + GameClient.Instance.m_strLanguage + "/textures/text/putong_di", (Object a) => {
				Thief_img.mainTexture = a as Texture;
			});
		} else if (currentSelect == 1) {
			ResourceSystem.LoadAsync ("Localization/" + GameClient.Instance.m_strLanguage + "/textures/text/jingying_di", (Object a) => {
				Thief_img.mainTexture = a as Texture;
			});
		}

	}



	/// <summary>
	/// The normal and elite branches are identical except for the data key, the fight count key and
	/// the Type value of 0 or 1.
	/// </summary>
	private void showReward()
	{
		clearGrid();

		Dictionary<int,LitJson.JsonData> newAwardData = new Dictionary<int, LitJson.JsonData>();

		LitJson.JsonData currentAwardData;



		if (currentSelect == 0) {
			LitJson.JsonData normalData = data ["Award"] ["normal"];
			// Quotes are stripped so that both a JSON string and a JSON number show as bare
			// digits.
			string levelStr = normalData["level"].ToJson();
			levelStr = levelStr.Replace("\"","");

			if(GameClient.Instance.m_strLanguage=="en"){
				m_ThiefLevel.text = "over level" + levelStr;
			}else{
				m_ThiefLevel.text =levelStr+"级以上";
			}
			// The fight count must be a JSON number, because int.Parse reads its ToJson text.
			int fightNum = int.Parse(normalData["Normal_fightNum"].ToJson());

			List<int> tmpIntList = new List<int>();
			
			// Every key other than level and the fight count is a tier threshold, and non-numeric
			// keys are logged and skipped. Each tier becomes an object with NeedNum, items and
			// Type.
			foreach(DictionaryEntry keyvalue in (IDictionary)normalData){
				if(!keyvalue.Key.ToString().Equals("level") && !keyvalue.Key.ToString().Equals("Normal_fightNum")){
					try{
						tmpIntList.Add(int.Parse(keyvalue.Key.ToString()));
						
						LitJson.JsonData oddign = keyvalue.Value as LitJson.JsonData;
						
						LitJson.JsonData outdata = new LitJson.JsonData();
						outdata["NeedNum"] = int.Parse(keyvalue.Key.ToString());
						outdata["items"] = oddign;
						outdata["Type"] = 0;
						
						newAwardData.Add(int.Parse(keyvalue.Key.ToString()),outdata);
					}catch{
						Debug.Log("普通盗贼奖励中有除了level和Normal_fightNum以外的不是纯数字的字段");
					}
				}
			}
			// The thresholds are sorted ascending, and the highest tier is the fallback once the
			// player has passed them all.
			tmpIntList.Sort();
			currentAwardData = newAwardData[tmpIntList[tmpIntList.Count-1]];

			// needNum is the first threshold above fightNum. With tiers 10, 50 and 100 and a
			// fightNum of 30, needNum is 50 and width is 134*30/50 = 80. With a fightNum of 120,
			// needNum is 100 and the computed width of 160 is capped at 134.
			int needNum = tmpIntList[tmpIntList.Count - 1];
			for(int i = 0; i < tmpIntList.Count;i++){
				if(fightNum < tmpIntList[i]){
					needNum = tmpIntList[i];
					break;
				}
			}
			m_BarLab.text = fightNum.ToString()+"/"+needNum.ToString();
			int width = 134 * fightNum / needNum;
			if(fightNum > needNum)
				width = 134;
			m_Bar.gameObject.transform.localScale = new Vector3(width,28,1);

			// Mode 1 shows only the next unreached tier, or the highest tier once every tier is
			// reached; mode 2 lists all tiers in ascending order.
			if(current_item == 1)
			{
				for(int i = 0; i < tmpIntList.Count;i++){
					if(fightNum < tmpIntList[i]){
						currentAwardData = newAwardData[tmpIntList[i]];
						break; 
					}
				}

				CreateConsumePrefab(currentAwardData);
			}else if(current_item == 2)
			{
				for(int i = 0; i < tmpIntList.Count;i++){
					CreateConsumePrefab(newAwardData[tmpIntList[i]]);
				}
			}
		} else if (currentSelect == 1) {
			LitJson.JsonData eliteData = data ["Award"]["elite"];
			string levelStr = eliteData["level"].ToJson();
			levelStr = levelStr.Replace("\"","");

			if(GameClient.Instance.m_strLanguage=="en"){
				m_ThiefLevel.text = "over level" + levelStr;
			}else{
				m_ThiefLevel.text =levelStr+"级以上";
			}

			int fightNum = int.Parse(eliteData["Elite_fightNum"].ToJson());
			List<int> tmpIntList = new List<int>();

			foreach(DictionaryEntry keyvalue in (IDictionary)eliteData){
				if(!keyvalue.Key.ToString().Equals("level") && !keyvalue.Key.ToString().Equals("Elite_fightNum")){
					try{
						tmpIntList.Add(int.Parse(keyvalue.Key.ToString()));

						LitJson.JsonData oddign = keyvalue.Value as LitJson.JsonData;
					
						LitJson.JsonData outdata = new LitJson.JsonData();
						outdata["NeedNum"] = int.Parse(keyvalue.Key.ToString());
						outdata["items"] = oddign;
						outdata["Type"] = 1;
						
						newAwardData.Add(int.Parse(keyvalue.Key.ToString()),outdata);
					}catch{
						Debug.Log("普通盗贼奖励中有除了level和Elite_fightNum以外的不是纯数字的字段");
					}
				}
			}
			tmpIntList.Sort();
			currentAwardData = newAwardData[tmpIntList[tmpIntList.Count-1]];

			int needNum = tmpIntList[tmpIntList.Count - 1];
			for(int i = 0; i < tmpIntList.Count;i++){
				if(fightNum < tmpIntList[i]){
					needNum = tmpIntList[i];
					break; 
				}
			}
			m_BarLab.text = fightNum.ToString()+"/"+needNum.ToString();
			int width = 134 * fightNum / needNum;
			if(fightNum > needNum)
				width = 134;
			m_Bar.gameObject.transform.localScale = new Vector3(width,28,1);

			if(current_item == 1)
			{
				for(int i = 0; i < tmpIntList.Count;i++){
					if(fightNum < tmpIntList[i]){
						currentAwardData = newAwardData[tmpIntList[i]];
						break; 
					}
				}
				
				CreateConsumePrefab(currentAwardData);
			}else if(current_item == 2)
			{
				for(int i = 0; i < tmpIntList.Count;i++){
					CreateConsumePrefab(newAwardData[tmpIntList[i]]);
				}
			}
		}
		// The scroll position returns to the top after the rows are laid out.
		m_grid.Reposition();
		ScrollBar.GetComponent<UIScrollBar>().scrollValue = 0;
	}

	private void CreateConsumePrefab(LitJson.JsonData data)
	{
		// Each row is parented to the grid with a zero position and unit scale so that Reposition
		// can lay it out.
		GameObject temp = Instantiate(this.ConsumePrefable);
		temp.transform.parent = m_grid.transform;
		temp.transform.localPosition = Vector3.zero;
		temp.transform.localScale = Vector3.one;
		temp.GetComponent<ThiefPrefable>().initConsume(data);
	}

	private void clearGrid()
	{
		if(m_grid.transform.childCount ==0)
		{
			return;
		}
		
		// Destroy takes effect only at the end of the frame, so childCount stays constant during
		// this loop. DetachChildren then removes every child from the grid at once, so Reposition
		// ignores them.
		for (int i = 0; i < m_grid.transform.childCount; i++) 
		{	
			Destroy(m_grid.transform.GetChild(i).gameObject);		
		}
		m_grid.transform.DetachChildren();

		m_grid.Reposition();
	}

	public void OnClick_Normal()
	{
		// Elite-only activities ignore this click; otherwise the panel is redrawn, and the tab
		// images swap only when Both mode moves from elite to normal.
		if (thiefNum == ThiefNum.Elite) {
			return;
		}
		if (thiefNum == ThiefNum.Both && currentSelect == 1) {
			currentSelect = 0;
			ResourceSystem.LoadAsync ("Localization/" + GameClient.Instance.m_strLanguage + "/textures/text/putong1", (Object a) => {
				Normal_texture.mainTexture = a as Texture;
			});
			ResourceSystem.LoadAsync ("Localization/" + GameClient.Instance.m_strLanguage + "/textures/text/jingying2", (Object a) => {
				Elite_texture.mainTexture = a as Texture;
			});
		}
		refreshThiefImg();
		showReward();
	}

	public void OnClick_Elite()
	{
		// Normal-only activities ignore this click; otherwise the panel is redrawn, and the images
		// swap only when Both mode moves from normal to elite.
		if (thiefNum == ThiefNum.Normal) {
			return;
		}
		if (thiefNum == ThiefNum.Both && currentSelect == 0) {
			currentSelect = 1;
			ResourceSystem.LoadAsync ("Localization/" + GameClient.Instance.m_strLanguage + "/textures/text/putong2", (Object a) => {
				Normal_texture.mainTexture = a as Texture;
			});
			ResourceSystem.LoadAsync ("Localization/" + GameClient.Instance.m_strLanguage + "/textures/text/jingying1", (Object a) => {
				Elite_texture.mainTexture = a as Texture;
			});
		}
		refreshThiefImg();
		showReward();
	}

	public void OnClickLevelBtn()
	{
		// Flips between the two view modes, swaps the header image to match, then redraws the
		// current tab.
		if (current_item == 1) {
			ResourceSystem.LoadAsync ("Localization/" + GameClient.Instance.m_strLanguage + "/textures/text/text_dangqianjiangli", (Object a) => {
				texture.mainTexture = a as Texture;
			});
			current_item = 2;

		}else{
			ResourceSystem.LoadAsync ("Localization/" + GameClient.Instance.m_strLanguage + "/textures/text/text_quanbujiangli", (Object a) => {
				texture.mainTexture = a as Texture;
			});
			current_item = 1;
		}
		showReward();
	}
}
