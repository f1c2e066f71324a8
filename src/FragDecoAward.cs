/*
 * Fills one award entry from a JSON record. An optional heading comes from "Type", and "AwardType"
 * chooses the value line, the icon sprite or texture and the star row. Textures load
 * asynchronously, so the picture can arrive after Init returns while its object is already active.
 * Card and chip awards store the card id in m_strID, which showDetail uses to open the card detail
 * window.
 */
using UnityEngine;
public class FragDecoAward : MonoBehaviour {
    public UITexture m_uitexCardTex;
    public UISprite m_uiHeaderSprite;
    /// <summary>
    /// Only the card (4) and chip (7) branches assign this. showDetail does nothing while it is
    /// empty.
    /// </summary>
    private string m_strID = "";
    public StarNumManager m_StarNumManager;
	public UITexture m_texChip;
	public UILabel m_LabelName;
    public UILabel m_LabelValue;
	public void Init(LitJson.JsonData data)
    {
		if( m_LabelName == null){
			m_LabelName = new UILabel();
		}
		if( m_LabelValue == null){
			m_LabelValue = new UILabel();
		}
        // The heading restarts empty on each call, so a record without "Type" shows no heading.
        m_LabelName.text = "";
		if(data.Contains("Type")){
			// Types 1, 2, 3 and 6 get a month/day prefix. For example, a time dated 5 March gives
			// "3/5", then the Award_login text and two spaces. Types 24 to 26 get their own
			// prefix.
			if(data["Type"].ToString() == "1" || data["Type"].ToString() == "2" || data["Type"].ToString() == "3"||data["Type"].ToString() == "6"){
				System.DateTime temptime = Common.GetTime(data["Time"].ToString());
				m_LabelName.text = temptime.Month.ToString() +"/"+ temptime.Day.ToString()+ LanguageSystem.Instance.IDTable.GetUIString("Award_login")+"  ";
			}else if(data["Type"].ToString() == "24"){
				m_LabelName.text = LanguageSystem.Instance.IDTable.GetUIString("Award_24");
			}else if( data["Type"].ToString() == "25"){
				m_LabelName.text = LanguageSystem.Instance.IDTable.GetUIString("Award_25");
			}else if(data["Type"].ToString() == "26"){
				m_LabelName.text = LanguageSystem.Instance.IDTable.GetUIString("Award_26");
			}
			// Every typed record then appends Award_type_<Type>, so type 2 reads as the date, the
			// login text, then the type text.
			m_LabelName.text +=LanguageSystem.Instance.IDTable.GetUIString("Award_type_"+data["Type"].ToString());
			// Types 31 and 41 to 44 replace the whole heading built above instead of extending it.
			if(data["Type"].ToString() == "31"){
				m_LabelName.text = LanguageSystem.Instance.IDTable.GetUIString("ui_devilTrials_award_type_31");
			}
			if(data["Type"].ToString() == "41"){
				m_LabelName.text = LanguageSystem.Instance.IDTable.GetUIString("Award_type_41");
			}
			if(data["Type"].ToString() == "42"){
				m_LabelName.text = LanguageSystem.Instance.IDTable.GetUIString("Award_type_42");
			}
			if(data["Type"].ToString() == "43"){
				m_LabelName.text = LanguageSystem.Instance.IDTable.GetUIString("Award_type_43");
			}
			if(data["Type"].ToString() == "44"){
				m_LabelName.text = LanguageSystem.Instance.IDTable.GetUIString("Award_type_44");
			}
		}

        // AwardType is read without a Contains check, so every record is expected to carry it.
        // Types 1, 3 and 6 show the amount followed by the Award_<AwardType> unit text, while type
        // 2 shows the bare amount. An AwardType that matches no branch leaves the value label,
        // icon and texture as they were.
        if (data["AwardType"].ToString() == "1")
        {
            m_LabelValue.text = data["AwardValue"].ToString() + LanguageSystem.Instance.IDTable.GetUIString("Award_" + data["AwardType"].ToString());
			m_uiHeaderSprite.spriteName="icon_coin_1";
			m_uiHeaderSprite.gameObject.SetActive(true);
        }
        else if (data["AwardType"].ToString() == "2")
        {
            m_LabelValue.text = data["AwardValue"].ToString();
			m_uiHeaderSprite.spriteName="icon_dimond_2";
			m_uiHeaderSprite.gameObject.SetActive(true);
        }
        else if (data["AwardType"].ToString() == "3")
        {
            m_LabelValue.text = data["AwardValue"].ToString() + LanguageSystem.Instance.IDTable.GetUIString("Award_" + data["AwardType"].ToString());
			m_uiHeaderSprite.spriteName="icon_piece_1";
			m_uiHeaderSprite.gameObject.SetActive(true);
        }
        else if (data["AwardType"].ToString() == "6")
        {
			m_LabelValue.text = data["AwardValue"].ToString() + LanguageSystem.Instance.IDTable.GetUIString("Award_" + data["AwardType"].ToString());
			m_uiHeaderSprite.spriteName="button_rect_stimina";
			m_uiHeaderSprite.gameObject.SetActive(true);
        }
        else if (data["AwardType"].ToString() == "4")
        {
            // Here AwardValue is a card id, not an amount. If the card database has no entry, the
            // method returns with the label and picture unchanged.
            CardData card = Singleton<CardDataBase>.Instance.GetCardForID(data["AwardValue"].ToString());
            if (card == null)
            {
                return;
            }
			m_strID = card.CardId;
            m_LabelValue.text = LanguageSystem.Instance.IDTable.GetUIString("Award_" + data["AwardType"].ToString()) + " " + card.CardName;

			// The texture is assigned only when the load callback runs, but the object is
			// activated right away below.
			ResourceSystem.LoadAsync(Common.GetCardHeadPath(card.CardId), delegate(UnityEngine.Object asset) {
				m_uitexCardTex.mainTexture = asset as Texture;
			});
            m_uitexCardTex.gameObject.SetActive(true);

            m_StarNumManager.setStarNum(card.Star);
            m_StarNumManager.gameObject.SetActive(true);
        }
        else if (data["AwardType"].ToString() == "5")
        {
            // Rune awards do not set m_strID, so showDetail opens nothing for them.
            RuneData rune = Singleton<RuneDataBase>.Instance.GetRuneForID(data["AwardValue"].ToString());
            if (rune == null)
            {
                return;
            }
            m_LabelValue.text = LanguageSystem.Instance.IDTable.GetUIString("Award_" + data["AwardType"].ToString()) + " " + rune.RuneName;

			ResourceSystem.LoadAsync(Common.GetRuneImgPath(rune.RuneId), delegate(UnityEngine.Object asset) {
				m_uitexCardTex.mainTexture = asset as Texture;
			});

            m_uitexCardTex.gameObject.SetActive(true);

            m_StarNumManager.setStarNum(rune.Star);
            m_StarNumManager.gameObject.SetActive(true);
        }
        else if (data["AwardType"].ToString() == "7")
        {
            // Chip ids are looked up in the card database and show the card's head picture plus
            // the chip overlay. The label shows AwardNum, because AwardValue holds the id.
            CardData chip = Singleton<CardDataBase>.Instance.GetCardForID(data["AwardValue"].ToString());
            if (chip == null)
            {
                return;
            }
			m_strID = chip.CardId;
            m_LabelValue.text = data["AwardNum"].ToString();
			ResourceSystem.LoadAsync(Common.GetCardHeadPath(chip.CardId), delegate(UnityEngine.Object asset) {
				m_uitexCardTex.mainTexture = asset as Texture;
			});
            m_uitexCardTex.gameObject.SetActive(true);

            m_StarNumManager.setStarNum(chip.Star);
            m_StarNumManager.gameObject.SetActive(true);

			m_texChip.gameObject.SetActive(true);
        }
        else if (data["AwardType"].ToString() == "9")
        {
            m_LabelValue.text = data["AwardValue"].ToString() + LanguageSystem.Instance.IDTable.GetUIString("Award_" + data["AwardType"].ToString());
			ResourceSystem.LoadAsync("Imgs/powerBattle/stone", delegate(UnityEngine.Object asset) {
				m_uitexCardTex.mainTexture = asset as Texture;
			});
            m_uitexCardTex.gameObject.SetActive(true);

            m_StarNumManager.gameObject.SetActive(false);
        }
		else if (data["AwardType"].ToString() == "10")
        {
			// AwardValue is a prop id and the count comes from AwardAmount. For example,
			// AwardAmount 3 shows the prop name followed by " X 3".
			Common.LoadPropImg(data["AwardValue"].ToString(),m_uitexCardTex);
            m_uitexCardTex.gameObject.SetActive(true);
            m_StarNumManager.gameObject.SetActive(false);

			PropData prop = Singleton<PropDataBase>.Instance.GetPropDataForID(data["AwardValue"].ToString());
			m_LabelValue.text = prop.Name+ " X " + data["AwardAmount"].ToString();
        }
        else if (data["AwardType"].ToString() == "11")//试炼证章
        {
            // Types 11 and 12 use fixed atlas textures and resize the widget to the texture's
            // pixel size once it loads. AwardValue is the count shown after " X ".
            ResourceSystem.LoadAsync("UIAtlas/devilTrials/shilianzhizheng_60", delegate(UnityEngine.Object asset)
            {
                m_uitexCardTex.mainTexture = asset as Texture;
                m_uitexCardTex.MakePixelPerfect();
            });
            m_uitexCardTex.gameObject.SetActive(true);
            m_StarNumManager.gameObject.SetActive(false);
            m_LabelValue.text = LanguageSystem.Instance.IDTable.GetUIString("ui_devilTrials_award_11") + " X " + data["AwardValue"].ToString();
        }
        else if (data["AwardType"].ToString() == "12")//礼券
        {
            ResourceSystem.LoadAsync("UIAtlas/strengthen/shangcheng_qiyuequan", delegate(UnityEngine.Object asset)
            {
                m_uitexCardTex.mainTexture = asset as Texture;
                m_uitexCardTex.MakePixelPerfect();
            });
            m_uitexCardTex.gameObject.SetActive(true);
            m_StarNumManager.gameObject.SetActive(false);
            m_LabelValue.text = LanguageSystem.Instance.IDTable.GetUIString("ui_devilTrials_award_12") + " X " + data["AwardValue"].ToString();
        }
    }

    /// <summary>
    /// Opens the base card details for the last card or chip shown. It does nothing until one of
    /// those has set m_strID.
    /// </summary>
    private void showDetail()
    {
        if(m_strID != ""){
			CardRuneDetailsWindow.ShowBaseCard(m_strID,0,"","",0,0);
        }
    }
}
