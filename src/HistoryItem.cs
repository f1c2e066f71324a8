/*
 * Fills one row of a draw-history list from a single JSON record. Init alternates the row
 * background by the row index, copies the time and activity name into their labels, then branches
 * on the record's "Type". Each branch looks up the item in the card, rune or prop database and
 * writes "name*count" into label 1, adding a colour tag for some rarities. It also writes a
 * localized category string into label 0.
 */
using UnityEngine;
using LitJson;
public class HistoryItem : MonoBehaviour {

	/// <summary>
	/// Labels are addressed by index: 0 category, 1 item name and count, 2 time, 3 activity. Init
	/// writes all four, so the array needs at least four entries.
	/// </summary>
	public UILabel[]    m_labInformation ;
	public UISprite     m_sprBg ;

	/// <summary>
	/// index is the row's position in the list and only decides the background: 0, 2, 4 get the
	/// first sprite and 1, 3, 5 the second, which gives striped rows.
	/// </summary>
	public void Init(JsonData data,int index)
	{
		if(index % 2 == 0){
			m_sprBg.spriteName = "shenlanse_di";
		}
		else{
			m_sprBg.spriteName = "biaoge_di";
		}

		// Labels 2 and 3 are filled before the type switch, so they are set even when the type
		// matches no case.
		m_labInformation[2].text = data["InoriTime"].ToString();
		m_labInformation[3].text = data["ActivityName"].ToString();
		// Type is compared as text. There is no default case, so an unknown type leaves labels 0
		// and 1 with whatever text the row held before.
		switch(data["Type"].ToString())
		{
		case "1":
			CardData cdata = Singleton<CardDataBase>.Instance.GetCardForID(data["ProductId"].ToString());
			if(cdata ==null)
			{
                    // When the card id is not found, the literal text "null" is shown with the
                    // count, still in the colour tag.
                    m_labInformation[1].text = "[F8DA7B]null" + "*" + data["Num"].ToString();
			}else{
				// Only RairtyId "1" and "2" get an NGUI colour tag; any other value is shown
				// plain. Example: card name Alpha, Num 3, RairtyId "2" gives "[f7cd61]Alpha*3".
				if(data["RairtyId"].ToString() == "1"){
				        m_labInformation[1].text = "[ff9dde]" + cdata.CardName + "*" + data["Num"].ToString();
				}
				else if(data["RairtyId"].ToString() == "2"){
					m_labInformation[1].text = "[f7cd61]" + cdata.CardName + "*" + data["Num"].ToString();
				}
				else{
					m_labInformation[1].text = cdata.CardName + "*" + data["Num"].ToString();
				}
			}
			m_labInformation[0].text = LanguageSystem.Instance.IDTable.GetUIString("Award_4");
			break;
		case "2":
			RuneData rdata = Singleton<RuneDataBase>.Instance.GetRuneForID(data["ProductId"]. ToString());
            m_labInformation[1].text = "[F8DA7B]" + rdata.RuneName + "*" + data["Num"].ToString();
			if(data["RairtyId"].ToString() == "1"){
				m_labInformation[1].text = "[ff9dde]" + rdata.RuneName + "*" + data["Num"].ToString();
			}
			else if(data["RairtyId"].ToString() == "2"){
				m_labInformation[1].text = "[f7cd61]" + rdata.RuneName + "*" + data["Num"].ToString();
			}
			else{
				m_labInformation[1].text = rdata.RuneName + "*" + data["Num"].ToString();
			}
			m_labInformation[0].text = LanguageSystem.Instance.IDTable.GetUIString("Award_5");
			break;
		case "3":
			 // cdata was declared in the case "1" section, and C# scopes a switch's locals to the
			 // whole switch block, so this case assigns the same variable rather than declaring it
			 // again.
			 cdata = Singleton<CardDataBase>.Instance.GetCardForID(data["ProductId"].ToString());
              if(cdata ==null){
                  // Unlike case "1", the "null" fallback here carries no colour tag.
                  m_labInformation[1].text = "null" +"*" +data["Num"].ToString();
              }else{
                  if(data["RairtyId"].ToString() == "1"){
                      m_labInformation[1].text = "[ff9dde]" + cdata.CardName + "*" + data["Num"].ToString();
                  }
                  else if(data["RairtyId"].ToString() == "2"){
                      m_labInformation[1].text = "[f7cd61]" + cdata.CardName + "*" + data["Num"].ToString();
                  }
                  else{
                      m_labInformation[1].text = cdata.CardName + "*" + data["Num"].ToString();
                  }
              }
            m_labInformation[0].text = LanguageSystem.Instance.IDTable.GetUIString("contract");
			break;
		case "4":
			// Cases "4", "5" and "6" differ only in the localization key written to label 0; each
			// looks up the same prop database by ProductId.
			PropData pdata = Singleton<PropDataBase>.Instance.GetPropDataForID(data["ProductId"]. ToString());
			if(data["RairtyId"].ToString() == "1"){
				m_labInformation[1].text = "[ff9dde]" + pdata.Name + "*" + data["Num"].ToString();
			}
			else if(data["RairtyId"].ToString() == "2"){
				m_labInformation[1].text = "[f7cd61]" + pdata.Name + "*" + data["Num"].ToString();
			}
			else{
				m_labInformation[1].text = pdata.Name + "*" + data["Num"].ToString();
			}
			m_labInformation[0].text = LanguageSystem.Instance.IDTable.GetUIString("ui_warehouse_Type_10");
			break;
		case "5":
			// pdata is the variable declared in case "4", reused here under the same switch-block
			// scoping.
			pdata = Singleton<PropDataBase>.Instance.GetPropDataForID(data["ProductId"]. ToString());
			if(data["RairtyId"].ToString() == "1"){
				m_labInformation[1].text = "[ff9dde]" + pdata.Name + "*" + data["Num"].ToString();
			}
			else if(data["RairtyId"].ToString() == "2"){
				m_labInformation[1].text = "[f7cd61]" + pdata.Name + "*" + data["Num"].ToString();
			}
			else{
				m_labInformation[1].text = pdata.Name + "*" + data["Num"].ToString();
			}
			m_labInformation[0].text = LanguageSystem.Instance.IDTable.GetUIString("Pray_DecomposeSetting_StrengthenMaterial");
			break;
			case "6":
			pdata = Singleton<PropDataBase>.Instance.GetPropDataForID(data["ProductId"]. ToString());
			if(data["RairtyId"].ToString() == "1"){
				m_labInformation[1].text = "[ff9dde]" + pdata.Name + "*" + data["Num"].ToString();
			}
			else if(data["RairtyId"].ToString() == "2"){
				m_labInformation[1].text = "[f7cd61]" + pdata.Name + "*" + data["Num"].ToString();
			}
			else{
				m_labInformation[1].text = pdata.Name + "*" + data["Num"].ToString();
			}
			m_labInformation[0].text = LanguageSystem.Instance.IDTable.GetUIString("Pray_DecomposeSetting_BindingMaterial");
			break;
		// Card fragments are looked up with the same null check used for types 1 and 3.
		case "7":
			cdata = Singleton<CardDataBase>.Instance.GetCardForID(data["ProductId"].ToString());
			if(cdata == null){
				m_labInformation[1].text = "null" + "*" + data["Num"].ToString();
			}
			else if(data["RairtyId"].ToString() == "1"){
				m_labInformation[1].text = "[ff9dde]" + cdata.CardName + "*" + data["Num"].ToString();
			}
			else if(data["RairtyId"].ToString() == "2"){
				m_labInformation[1].text = "[f7cd61]" + cdata.CardName + "*" + data["Num"].ToString();
			}
			else{
				m_labInformation[1].text = cdata.CardName + "*" + data["Num"].ToString();
			}
			m_labInformation[0].text = LanguageSystem.Instance.IDTable.GetUIString("chip");
			break;
		}
	}
}
