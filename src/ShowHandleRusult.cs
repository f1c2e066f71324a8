/*
 * Builds the result list for a rune handling step from one row prefab under a grid: a header row
 * and one row per reward, a header row and one row per sold item, a coin-gain row, then filler
 * rows. Each row's ShowItem gets this box's GameObject, so a click on any row is forwarded here as
 * OnClick, which raises a guide event and confirms the box. Row labels are built by reading back
 * the localized text of a string ID and wrapping it in color markup.
 */
using UnityEngine;
using System;
using LitJson;

public class ShowHandleRusult : UIMessageBox {
	
	public GameObject m_objItemPrefab;
	public UIGrid m_objGrid;

	private MuseMainInterface m_objScript;
	
	public void Init(JsonData data, MuseMainInterface script) {
		m_objScript = script;
		
		if (data["Rewards"].Count > 0) {
			GameObject itemObj = GameObject.Instantiate(m_objItemPrefab);
			StringIDLabel labelLine = itemObj.GetComponentInChildren<StringIDLabel>();
			// Header rows are created with showBG false, while data rows use the default that
			// shows the background. The name records the section and position: 0_ for rewards, 1_
			// for sells, 3_ for coins and 4_ for fillers.
			itemObj.name = "0_0";
			itemObj.transform.parent = m_objGrid.transform;
			itemObj.transform.localScale = Vector3.one;
			itemObj.transform.localPosition = new Vector3(0, 0, -2);
			labelLine.FontSize = new Vector2(22, 22);
			labelLine.stringID = "恭喜你,获得:";
			// The string ID is set first so the label's text can be read back and wrapped in a
			// color tag. The ID is then cleared before the wrapped text is assigned, which leaves
			// the label holding the literal markup.
			string str = "[FFEB82]"+labelLine.text+"[-]";
			labelLine.stringID = "";
			labelLine.text = str;
			itemObj.GetComponent<ShowItem>().Init(this.gameObject, false);
		}
		for (int i=0; i<data["Rewards"].Count; i++) {
			GameObject itemObj = GameObject.Instantiate(m_objItemPrefab);
			itemObj.name = "0_"+(i+1);
			itemObj.transform.parent = m_objGrid.transform;
			itemObj.transform.localScale = Vector3.one;
			itemObj.transform.localPosition = new Vector3(0, 0, -2);
			StringIDLabel label = itemObj.GetComponentInChildren<StringIDLabel>();
			itemObj.GetComponent<ShowItem>().Init(this.gameObject);
			// Piece rewards use the same Value codes 3, 4 and 5 as RunePiece, and any other Value
			// leaves the row label unset. The count follows after a tab, so a Value 4 entry with
			// Num 2 shows the ff00ff-tagged name followed by "* 2".
			if (data["Rewards"][i]["Type"].ToString() == "1") {
				if (data["Rewards"][i]["Value"].ToString() == "3") {
					label.stringID = "蓝色碎片";
					string str = "[0000ff]"+label.text+"[-]";
					label.stringID = "";
					label.text = str+"\t[ffffff]* "+data["Rewards"][i]["Num"]+"[-]";
				}
				else if (data["Rewards"][i]["Value"].ToString() == "4") {
					label.stringID = "紫色碎片";
					string str = "[ff00ff]"+label.text+"[-]";
					label.stringID = "";
					label.text = str+"\t[ffffff]* "+data["Rewards"][i]["Num"]+"[-]";
				}
				else if (data["Rewards"][i]["Value"].ToString() == "5") {
					label.stringID = "金色碎片";
					string str = "[ffff11]"+label.text+"[-]";
					label.stringID = "";
					label.text = str+"\t[ffffff]* "+data["Rewards"][i]["Num"]+"[-]";
				}
			}
			else if (data["Rewards"][i]["Type"].ToString() == "2") {
				string type = "[ffffff]";
				// A rune star level from 1 to 5 selects the color tag, and any other star level
				// keeps the white tag.
				if (Singleton<RuneDataBase>.Instance.GetRuneForID(data["Rewards"][i]["Value"].ToString()).Star == 1) {
					type = "[ffffff]";
				}
				else if (Singleton<RuneDataBase>.Instance.GetRuneForID(data["Rewards"][i]["Value"].ToString()).Star == 2) {
					type = "[00ff00]";
				}
				else if (Singleton<RuneDataBase>.Instance.GetRuneForID(data["Rewards"][i]["Value"].ToString()).Star == 3) {
					type = "[0000ff]";
				}
				else if (Singleton<RuneDataBase>.Instance.GetRuneForID(data["Rewards"][i]["Value"].ToString()).Star == 4) {
					type = "[ff00ff]";
				}
				else if (Singleton<RuneDataBase>.Instance.GetRuneForID(data["Rewards"][i]["Value"].ToString()).Star == 5) {
					type = "[ffff00]";
				}
				label.text = type+Singleton<RuneDataBase>.Instance.GetRuneForID(data["Rewards"][i]["Value"].ToString()).RuneName+"[-]"+"\t[ffffff]* "+data["Rewards"][i]["Num"]+"[-]";
			}
		}
		if (data["Sells"].Count > 0) {
			GameObject itemObj = GameObject.Instantiate(m_objItemPrefab);
			StringIDLabel labelLine = itemObj.GetComponentInChildren<StringIDLabel>();
			itemObj.name = "1_0";
			itemObj.transform.parent = m_objGrid.transform;
			itemObj.transform.localScale = Vector3.one;
			itemObj.transform.localPosition = new Vector3(0, 0, -2);
			labelLine.FontSize = new Vector2(22, 22);
			labelLine.stringID = "你出售了以下物品：";
			string str = "[FFEB82]"+labelLine.text+"[-]";
			labelLine.stringID = "";
			labelLine.text = str;
			itemObj.GetComponent<ShowItem>().Init(this.gameObject, false);
		}
		for (int i=0; i<data["Sells"].Count; i++) {
			GameObject itemObj = GameObject.Instantiate(m_objItemPrefab);
			itemObj.name = "1_"+(i+1);
			itemObj.transform.parent = m_objGrid.transform;
			itemObj.transform.localScale = Vector3.one;
			itemObj.transform.localPosition = new Vector3(0, 0, -2);
			StringIDLabel label = itemObj.GetComponentInChildren<StringIDLabel>();
			itemObj.GetComponent<ShowItem>().Init(this.gameObject);
			// Sold entries are read by Value alone, using the same five codes RunePiece shows for
			// Type 3. An unmatched Value leaves the ID unset, but the row still gets white tags
			// and the count.
			if (data["Sells"][i]["Value"].ToString() == "1") {
				label.stringID = "破碎的符文";
			}
			else if (data["Sells"][i]["Value"].ToString() == "2") {
				label.stringID = "遗失的符文";
			}
			else if (data["Sells"][i]["Value"].ToString() == "3") {
				label.stringID = "奇怪的符文";
			}
			else if (data["Sells"][i]["Value"].ToString() == "4") {
				label.stringID = "断裂的符文";
			}
			else if (data["Sells"][i]["Value"].ToString() == "5") {
				label.stringID = "孩子的涂鸦";
			}
			string str = "[ffffff]"+label.text+"[-]";
			label.stringID = "";
			label.text = str+"\t[ffffff]* "+data["Sells"][i]["Num"]+"[-]";
		}

		// The coin gain is the server's coin total minus the locally cached total, so 1500 against
		// 1200 gives a row reading 300. A zero or negative difference adds no row.
		long coins = long.Parse (data ["Coins"].ToString ()) - UserData.Instance.Info.Coins;
		if (coins > 0) {
			GameObject itemObj = GameObject.Instantiate(m_objItemPrefab);
			StringIDLabel labelLine = itemObj.GetComponentInChildren<StringIDLabel>();
			itemObj.name = "3_0";
			itemObj.transform.parent = m_objGrid.transform;
			itemObj.transform.localScale = Vector3.one;
			itemObj.transform.localPosition = new Vector3(0, 0, -2);
			labelLine.FontSize = new Vector2(22, 22);
			labelLine.stringID = "共获得金币：";
			string str = "[FFEB82]"+labelLine.text;
			labelLine.stringID = "";
			labelLine.text = str + "  " + coins +"[-]";
			itemObj.GetComponent<ShowItem>().Init(this.gameObject, false);
		}
		// Filler rows pad the grid, counting from rewards plus sells plus 2 up to 8. For example,
		// 2 rewards and 1 sell give i = 5 to 8, which is four blank rows with a background. When
		// rewards plus sells reach 7 or more, no fillers are added.
		for (int i=data["Rewards"].Count+data["Sells"].Count+2; i<=8; i++) {
			GameObject itemObj = GameObject.Instantiate(m_objItemPrefab);
			StringIDLabel label = itemObj.GetComponentInChildren<StringIDLabel>();
			itemObj.name = "4_"+i;
			itemObj.transform.parent = m_objGrid.transform;
			itemObj.transform.localScale = Vector3.one;
			itemObj.transform.localPosition = new Vector3(0, 0, -2);
			itemObj.GetComponent<ShowItem>().Init(this.gameObject);
		}
		// Called once every row is parented, so the grid lays all of them out together.
		m_objGrid.Reposition();
	}

	void OnClick() {
		// guide
		Singleton<GuideSystem>.Instance.OnEvent(GuideEvent.ClickMuseHandleResult, 
                                                m_objScript.m_objWrapper);
		// The guide event is raised before Confirm closes the box.
		Confirm();
	}
	
}
