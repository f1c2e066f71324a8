/*
 * Builds the reward list shown after a sweep from the server's JSON, one prefab row per reward,
 * and applies the returned level and experience when the panel is clicked away. Init always adds a
 * header row, a coins row and an exp row. It adds rows for trial coins, trial stones and anger
 * when they are present, and one row for each card, chip and prop entry whose id is found in the
 * local databases. Each row is parented to the grid with the same scale and position and handed
 * this panel through ShowItem1.Init, and the grid is repositioned once at the end.
 */
using UnityEngine;

public class ShowSweepResult : MonoBehaviour {
	public GameObject m_objItemPrefab;
	public UIGrid m_objGrid;
	private LitJson.JsonData m_Jsdata;

	// Use this for initialization
	public void Init(LitJson.JsonData data) {
		// Award.Coins and Award.Exp are read without a Contains check, so both must be present;
		// the data is kept for OnClick.
		m_Jsdata = data;
		GameObject item = GameObject.Instantiate(m_objItemPrefab);
		StringIDLabel hurtLabel = item.GetComponentInChildren<StringIDLabel>();
		item.name = "0_0";
		item.transform.parent = m_objGrid.transform;
		item.transform.localScale = Vector3.one;
		item.transform.localPosition = new Vector3(0, 0, -2);
		// The text produced for the string id is read back and wrapped in an NGUI colour tag, and
		// the id is cleared before the wrapped text is written.
		hurtLabel.stringID = "恭喜你,获得:";
		string newTextcc = "[ff0000]" + hurtLabel.text + "[-]";
		hurtLabel.stringID = "";
		hurtLabel.text = newTextcc;
		item.GetComponent<ShowItem1>().Init(this.gameObject);

		item = GameObject.Instantiate(m_objItemPrefab);
		StringIDLabel hurtLabel1 = item.GetComponentInChildren<StringIDLabel>();
		item.name = "1_0";
		item.transform.parent = m_objGrid.transform;
		item.transform.localScale = Vector3.one;
		item.transform.localPosition = new Vector3(0, 0, -2);
		hurtLabel1.stringID = "dungeonAward1";
		string newText1 = "[ff0000]" + hurtLabel1.text ;
		hurtLabel1.stringID = "";
		hurtLabel1.text = newText1 + " * " + data["Award"]["Coins"].ToString() + "[-]";
		item.GetComponent<ShowItem1>().Init(this.gameObject);

		// 试炼金币
		if (data["Award"].Contains("TrialCoins") && int.Parse(data["Award"]["TrialCoins"].ToString()) > 0)
		{
			// Trial coins get a row only when the key is present and its value is above zero, so a
			// value of 0 adds nothing.
			item = GameObject.Instantiate(m_objItemPrefab);
			StringIDLabel hurtLabelTrialCoin = item.GetComponentInChildren<StringIDLabel>();
			item.name = "new_1_1";
			item.transform.parent = m_objGrid.transform;
			item.transform.localScale = Vector3.one;
			item.transform.localPosition = new Vector3(0, 0, -2);
			hurtLabelTrialCoin.stringID = "ui_devilTrials_award_11";
			string newText1TrialCoin = "[ff00a4]" + hurtLabelTrialCoin.text;
			hurtLabelTrialCoin.stringID = "";
			hurtLabelTrialCoin.text = newText1TrialCoin + " * " + data["Award"]["TrialCoins"].ToString() + "[-]";
			item.GetComponent<ShowItem1>().Init(this.gameObject);

		}

		// 试炼塔石			
		if (data["Award"].Contains("TrialStone") && int.Parse(data["Award"]["TrialStone"].ToString()) > 0)
		{
			item = GameObject.Instantiate(m_objItemPrefab);
			StringIDLabel hurtLabelTrialCoin = item.GetComponentInChildren<StringIDLabel>();
			item.name = "new_1_0";
			item.transform.parent = m_objGrid.transform;
			item.transform.localScale = Vector3.one;
			item.transform.localPosition = new Vector3(0, 0, -2);
			hurtLabelTrialCoin.stringID = "ui_devilTrials_trialsStone";
			string newText1TrialCoin = "[ff0000]" + hurtLabelTrialCoin.text;
			hurtLabelTrialCoin.stringID = "";
			hurtLabelTrialCoin.text = newText1TrialCoin + " * " + data["Award"]["TrialStone"].ToString() + "[-]";
			item.GetComponent<ShowItem1>().Init(this.gameObject);

		}

		item = GameObject.Instantiate(m_objItemPrefab);
		StringIDLabel hurtLabel2 = item.GetComponentInChildren<StringIDLabel>();
		item.name = "2_0";
		item.transform.parent = m_objGrid.transform;
		item.transform.localScale = Vector3.one;
		item.transform.localPosition = new Vector3(0, 0, -2);
		// Exp has no string id; its label text is built directly.
		string newText2 = "[ff0000]Exp";
		hurtLabel2.stringID = "";
		hurtLabel2.text = newText2 + " * " + data["Award"]["Exp"].ToString() + "[-]";
		item.GetComponent<ShowItem1>().Init(this.gameObject);

		// Anger only needs the key to exist; unlike trial coins, its value is not checked.
		if (data["Award"].Contains("Anger")) {
			item = GameObject.Instantiate(m_objItemPrefab);
			StringIDLabel hurtLabel3 = item.GetComponentInChildren<StringIDLabel>();
			item.name = "3_0";
			item.transform.parent = m_objGrid.transform;
			item.transform.localScale = Vector3.one;
			item.transform.localPosition = new Vector3(0, 0, -2);
			hurtLabel3.stringID = "dungeonAnger";
			string newText3 = "[ff0000]" + hurtLabel3.text ;
			hurtLabel3.stringID = "";
			hurtLabel3.text = newText3 + " * " + data["Award"]["Anger"].ToString() + "[-]";
			item.GetComponent<ShowItem1>().Init(this.gameObject);
		}

		if (data["Award"].Contains("Cards")) {
			for (int i = 0; i < data["Award"]["Cards"].Count; i++) {
				item = GameObject.Instantiate(m_objItemPrefab);
				StringIDLabel hurtLabel22 = item.GetComponentInChildren<StringIDLabel>();
				item.name = "4_" + i;
				item.transform.parent = m_objGrid.transform;
				item.transform.localScale = Vector3.one;
				item.transform.localPosition = new Vector3(0, 0, -2);
				CardData card = Singleton<CardDataBase>.Instance.GetCardForID(data["Award"]["Cards"][i]["CardId"].ToString());
				if (card == null) {
					// A card missing from the card database has its already created row destroyed
					// and is skipped.
					Destroy(item);
					continue;
				}
				string newText22;
				// Stars 3, 4 and 5 each get their own colour tag; any other star value, such as 1,
				// 2 or above 5, falls through to the last one.
				if (card.Star == 3) {
					newText22 = "[00ffff]" + card.CardName;
				} else if (card.Star == 4) {
					newText22 = "[ff00ff]" + card.CardName;
				} else if (card.Star == 5) {
					newText22 = "[ffaa00]" + card.CardName;
				} else {
					newText22 = "[0000ff]" + card.CardName;
				}
				hurtLabel22.stringID = "";
				hurtLabel22.text = newText22 + " " + LanguageSystem.Instance.IDTable.GetUIString("Award_4") + " X " + data["Award"]["Cards"][i]["Num"].ToString();
				item.GetComponent<ShowItem1>().Init(this.gameObject);
			}
		}

		if (data["Award"].Contains("Chips")) {
			for (int i = 0; i < data["Award"]["Chips"].Count; i++) {
				item = GameObject.Instantiate(m_objItemPrefab);
				StringIDLabel hurtLabel22 = item.GetComponentInChildren<StringIDLabel>();
				item.name = "7_" + i;
				item.transform.parent = m_objGrid.transform;
				item.transform.localScale = Vector3.one;
				item.transform.localPosition = new Vector3(0, 0, -2);
				// Chip ids are looked up in the card database and shown with the same star colours
				// as cards.
				CardData card = Singleton<CardDataBase>.Instance.GetCardForID(data["Award"]["Chips"][i]["ChipId"].ToString());
				if (card == null) {
					Destroy(item);
					continue;
				}
				string newText22;
				if (card.Star == 3) {
					newText22 = "[00ffff]" + card.CardName;
				} else if (card.Star == 4) {
					newText22 = "[ff00ff]" + card.CardName;
				} else if (card.Star == 5) {
					newText22 = "[ffaa00]" + card.CardName;
				} else {
					newText22 = "[0000ff]" + card.CardName;
				}
				hurtLabel22.stringID = "";
				hurtLabel22.text = newText22 + " " + LanguageSystem.Instance.IDTable.GetUIString("chip") + " X " + data["Award"]["Chips"][i]["Num"].ToString();
				item.GetComponent<ShowItem1>().Init(this.gameObject);
			}
		}

		if (data["Award"].Contains("Props")) {
			for (int i = 0; i < data["Award"]["Props"].Count; i++) {
				string id = data["Award"]["Props"][i]["PropId"].ToString();
				// Like cards, a prop id that is not found is skipped and gets no row.
				PropData prop = Singleton<PropDataBase>.Instance.GetPropDataForID(id);
				if (prop == null) {
					continue;
				}
				item = GameObject.Instantiate(m_objItemPrefab);
				StringIDLabel hurtLabel22 = item.GetComponentInChildren<StringIDLabel>();
				item.name = "Prop_" + i;
				item.transform.parent = m_objGrid.transform;
				item.transform.localScale = Vector3.one;
				item.transform.localPosition = new Vector3(0, 0, -2);
				hurtLabel22.stringID = "";
				// Prop rows carry no colour tag, only the name and the count.
				hurtLabel22.text = prop.Name + " X " + data["Award"]["Props"][i]["Num"].ToString();
				item.GetComponent<ShowItem1>().Init(this.gameObject);
			}

		}

		// Repositioning once, after all rows are added, lays them out in the grid.
		m_objGrid.Reposition();
	}

	private void OnClick() {
		// Destroy is deferred to the end of the frame, so the level update below still runs.
		Destroy(gameObject);

		// With no UserLevelInfo, or no Level inside it, the panel closes without touching the
		// local experience values.
		if (!m_Jsdata.Contains("UserLevelInfo")) {
			return;
		}
		if (!m_Jsdata["UserLevelInfo"].Contains("Level")) {
			return;
		}
		// A higher level from the server triggers a full user info request; the exp fields are
		// written either way.
		if (int.Parse(m_Jsdata["UserLevelInfo"]["Level"].ToString()) > UserData.Instance.Info.Level) {
			UserData.Instance.RequestUserInfo();
		}
		UserData.Instance.Info.Exp = long.Parse(m_Jsdata["UserLevelInfo"]["Exp"].ToString());
		UserData.Instance.Info.PrevExp = long.Parse(m_Jsdata["UserLevelInfo"]["PrevExp"].ToString());
		long nextExp = 0;
		// NextExp uses TryParse, so a value that does not parse leaves 0, while Exp and PrevExp
		// use Parse.
		long.TryParse(m_Jsdata["UserLevelInfo"]["NextExp"].ToString(),out nextExp);
		UserData.Instance.Info.NextExp = nextExp;
	}
}
