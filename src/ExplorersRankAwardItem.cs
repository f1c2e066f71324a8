/*
 * Fills one row of the rank-award list from a JSON record. Init shows the rank, resets the icon
 * elements, then shows a sprite, texture, card head or rune head, with name, type label and count
 * chosen by award type. Card and rune heads are created under the card parent on first need and
 * then reused. Update keeps the row's colliders matched to the background size every frame.
 */
using UnityEngine;

public class ExplorersRankAwardItem : MonoBehaviour {

	public BoxCollider m_objBigCollider = null;

	public BoxCollider m_objSmallCollider = null;

	public UISprite m_objBackground = null;

	public UILabel m_labelRankNum = null;

	LitJson.JsonData m_JsData;

	public Transform m_tranCardParent = null;

	public UISprite m_sprHeaderPic = null;
	public UITexture m_texHeaderPic = null;
	public StringIDLabel m_strlabelType = null;

	public UILabel m_lblAwardDetailName;
    public UILabel m_lblAwardCount;

    CardObject m_cardObj;
    RuneObject m_runeObj;

	public void Init(LitJson.JsonData data)
	{
		m_labelRankNum.text = data ["Rank"].ToString ();

		// Both icon elements start hidden, so the award type this row showed last does not stay
		// visible.
		m_sprHeaderPic.gameObject.SetActive(false);
		m_texHeaderPic.gameObject.SetActive(false);
		if (m_runeObj)
			m_runeObj.gameObject.SetActive(false);

		m_JsData = data;
		m_lblAwardDetailName.text = "";
		// Counts are appended to this prefix; for example, AwardValue 500 gives "x 500".
		m_lblAwardCount.text = "x ";
		m_sprHeaderPic.transform.localEulerAngles = Vector3.zero;
			int type = int.Parse(data["AwardType"].ToString());
			switch (type)
			{
			case 1:					//金钱
				if (m_cardObj)
					m_cardObj.gameObject.SetActive(false);
				m_sprHeaderPic.gameObject.SetActive(true);
				m_sprHeaderPic.spriteName = "icon_coin_1";
				m_lblAwardCount.text += data["AwardValue"].ToString();
				m_strlabelType.stringID = "Award_1";
				// Only types 1 and 2 set this scale; other types keep whatever scale the sprite
				// already had.
				m_sprHeaderPic.transform.localScale = new Vector3(70,70,0);
				break;
			case 2:					//金币
				if (m_cardObj)
					m_cardObj.gameObject.SetActive(false);
				m_sprHeaderPic.gameObject.SetActive(true);
				m_sprHeaderPic.spriteName = "icon_dimond_2";
				m_lblAwardCount.text += data["AwardValue"].ToString();
				m_strlabelType.stringID = "Award_2";
				m_sprHeaderPic.transform.localScale = new Vector3(70,70,0);
				break;
			case 3:					//经验
				if (m_cardObj)
					m_cardObj.gameObject.SetActive(false);
				m_sprHeaderPic.gameObject.SetActive(true);
				m_sprHeaderPic.spriteName = "icon_piece_1";
				m_lblAwardCount.text += data["AwardValue"].ToString();
				m_strlabelType.stringID = "Award_3";
				break;
			case 4:					//卡牌头像
			if (m_cardObj)
				m_cardObj.gameObject.SetActive(true);
			else
			{
				m_cardObj = CardObject.Create(CardObject.Type.Head,m_tranCardParent);
			}
			m_cardObj.independentPanel = false;
			m_sprHeaderPic.gameObject.SetActive(false);
			// When the card id is unknown, the name and type labels are blanked and the head is
			// still initialised with null.
			CardData cardinfo = Singleton<CardDataBase>.Instance.GetCardForID(data["AwardValue"].ToString());
			if (cardinfo != null)
			{
				m_lblAwardDetailName.text = cardinfo.CardName;
				m_strlabelType.stringID = "Award_4";
			}
			else
			{
				m_lblAwardDetailName.text = "";
				m_strlabelType.text = "";
			}
			m_cardObj.Init(cardinfo,0);
			m_cardObj.showWait = false;
			// Types 4, 5, 7 and 10 take the count from AwardNum; types 1, 2, 3, 11 and 13 use
			// AwardValue.
			m_lblAwardCount.text += data["AwardNum"].ToString();
			break;
		case 5:
			if (m_cardObj)
				m_cardObj.gameObject.SetActive(false);
			// The rune head is created once per row and then reused by later rune awards.
			if (m_runeObj)
				m_runeObj.gameObject.SetActive(true);
			else
				m_runeObj = RuneObject.Create(RuneObject.Type.Head,m_tranCardParent);
			RuneObject roc = m_runeObj;
			roc.independentPanel = false;
			m_sprHeaderPic.gameObject.SetActive(false);
			RuneData runeinfo = Singleton<RuneDataBase>.Instance.GetRuneForID(data["AwardValue"].ToString());
			if (runeinfo != null)
			{
				m_lblAwardDetailName.text = runeinfo.RuneName;
				m_strlabelType.stringID = "Award_4";
			}
			else
			{
				m_lblAwardDetailName.text = "";
				m_strlabelType.text = "";
			}

			roc.Init(runeinfo);
			roc.showHalo = false;
			m_lblAwardCount.text += data["AwardNum"].ToString();
			break;
		case 7:					//碎片卡牌
			if (m_cardObj)
				m_cardObj.gameObject.SetActive(true);
			else
			{
				m_cardObj = CardObject.Create(CardObject.Type.Head,m_tranCardParent);
			}
			m_cardObj.independentPanel = false;
			m_sprHeaderPic.gameObject.SetActive(false);
			CardData cardinfo2 = Singleton<CardDataBase>.Instance.GetCardForID(data["AwardValue"].ToString());
			if (cardinfo2 != null)
			{
				m_lblAwardDetailName.text = cardinfo2.CardName;
				m_strlabelType.stringID = "chip";
			}
			else
			{
				m_lblAwardDetailName.text = "";
				m_strlabelType.text = "";
			}
			// Chip awards use a different Init overload of the card head, with an extra true
			// argument, and the "chip" type label.
			m_cardObj.Init(cardinfo2,true, 0);
			m_cardObj.showWait = false;
			m_lblAwardCount.text += data["AwardNum"].ToString();
			break;
		case 10:
			if (m_cardObj)
				m_cardObj.gameObject.SetActive(false);
			Common.LoadPropImg(data["AwardValue"].ToString(),m_texHeaderPic);
			m_texHeaderPic.gameObject.SetActive(true);
			m_sprHeaderPic.gameObject.SetActive(false);
			m_lblAwardCount.text += data["AwardNum"].ToString();
			m_strlabelType.stringID = "";
			// The prop name from the prop database is written straight into the label after the
			// string id is cleared.
			m_strlabelType.text = Singleton<PropDataBase>.Instance.GetPropDataForID(data["AwardValue"].ToString()).Name;
			break;
		case 11:
			// The texture is assigned when the load finishes, which may be after Init returns.
			ResourceSystem.LoadAsync("Imgs/props/ICON12",delegate(UnityEngine.Object asset) 
			{
				m_texHeaderPic.mainTexture = asset as Texture;
			});
			if (m_cardObj)
				m_cardObj.gameObject.SetActive(false);
			m_texHeaderPic.gameObject.SetActive(true);
			m_sprHeaderPic.gameObject.SetActive(false);
			m_lblAwardCount.text += data["AwardValue"].ToString();
			m_strlabelType.stringID = "ui_warehouse_Type_6";
			break;
		case 13:
			ResourceSystem.LoadAsync("UIAtlas/strengthen/Hero/longjin_icon",delegate(UnityEngine.Object asset) 
			{
				m_texHeaderPic.mainTexture = asset as Texture;
			});
			m_sprHeaderPic.gameObject.SetActive(false);
			if (m_cardObj)
				m_cardObj.gameObject.SetActive(false);
			m_texHeaderPic.gameObject.SetActive(true);
			m_sprHeaderPic.gameObject.SetActive(false);
			if (data.Contains("AwardValue"))
			{
				// Unlike the other types, the count replaces the prefix, giving "x500" without a
				// space; without AwardValue the label stays "x ".
				m_lblAwardCount.text = "x" + data["AwardValue"].ToString();
				m_strlabelType.stringID = "ui_warehouse_Type_11";
			}
			break;
		}
	}

	void Update()
	{
		// The big collider takes the background's width and its height plus 7, with its centre
		// half a width to the right. For example, a 300 by 80 background gives size (300, 87) and
		// centre (150, 0). The small collider is likewise shifted by half its own width, and
		// running every frame keeps both in step with the background's scale.
		m_objBigCollider.size = new Vector3(m_objBackground.transform.localScale.x,m_objBackground.transform.localScale.y + 7,m_objBigCollider.size.z);
		m_objBigCollider.center = new Vector3(m_objBackground.transform.localScale.x / 2,0,m_objBigCollider.center.z);
		m_objSmallCollider.center = new Vector3(m_objSmallCollider.size.x / 2,m_objSmallCollider.center.y,m_objSmallCollider.center.z);
	}

}
