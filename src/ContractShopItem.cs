/*
 * Shows one contract-shop entry from a JSON record and handles its detail and purchase clicks.
 * Init keeps the record and picks the icon, name and quantity by the ExchangeType string.
 * OnClickItem reads the same record to open a card, rune or prop detail view. onClickBuy compares
 * the user's certificate balance with ExchangeSpend before posting goodsId to the server. On
 * success, OnExGoods refreshes user info and, a tick later, invokes the callback passed to Init.
 */
using UnityEngine;
using LitJson;

public class ContractShopItem : MonoBehaviour
{
	public UITexture m_uitexCardTex;
	public UISprite m_uiHeaderSprite;
	public StarNumManager m_StarNumManager;
	public UITexture m_texChip;
	public UILabel m_LabelName;
	public UILabel m_texCost;
	public UILabel m_labShopValue;
	public UITexture m_qiyueQuan;
	/// <summary>
	/// The record given to Init; OnClickItem and onClickBuy read it, so they rely on Init having
	/// run first.
	/// </summary>
	JsonData _data;
	public void Init (JsonData data, refreshShowCallBack suc = null)
	{
		refreh = suc;
		_data = data;

		// ToJson writes the JSON text of the value, so a numeric 50 is shown as x50.
		m_texCost.text = "x" + data ["ExchangeSpend"].ToJson ();
 
		// Each type is tested separately, and an unmatched type leaves the widgets as the prefab
		// set them. Types 1 to 3 and 12 take the quantity from ExchangeValue. Item types 4, 5, 7
		// and 10 take the quantity from ExchangeNum and use ExchangeValue as the item id.
		if (data ["ExchangeType"].ToString () == "1") {
			m_labShopValue.text = "x" + data ["ExchangeValue"].ToJson ();
			m_LabelName.text = LanguageSystem.Instance.IDTable.GetUIString("Award_1");
			m_uiHeaderSprite.spriteName = "icon_coin_1";
			m_uiHeaderSprite.gameObject.SetActive (true);
			 
		}
		if (data ["ExchangeType"].ToString () == "2") {
			m_labShopValue.text = "x" + data ["ExchangeValue"].ToJson ();
			m_LabelName.text = LanguageSystem.Instance.IDTable.GetUIString("Award_2");
			m_uiHeaderSprite.spriteName = "icon_dimond_2";
			m_uiHeaderSprite.gameObject.SetActive (true);

		}
		if (data ["ExchangeType"].ToString () == "3") {
			m_labShopValue.text = "x" + data ["ExchangeValue"].ToJson ();
			m_LabelName.text = LanguageSystem.Instance.IDTable.GetUIString("Award_3");
			m_uiHeaderSprite.spriteName = "icon_piece_1";
			m_uiHeaderSprite.gameObject.SetActive (true);

		}
		if (data ["ExchangeType"].ToString () == "4") {
			m_labShopValue.text = "x" + data ["ExchangeNum"].ToJson ();
			CardData cardData= CardDataBase.Instance.GetCardForID (data ["ExchangeValue"].ToString ());
			m_LabelName.text = cardData.CardName;
			// The texture is assigned when loading completes, which can be after Init has
			// returned.
			ResourceSystem.LoadAsync (Common.GetCardHeadPath (cardData.CardId), (asset) => {
				m_uitexCardTex.mainTexture = asset as Texture;
			});
			m_uitexCardTex.gameObject.SetActive (true);
			m_StarNumManager.setStarNum (cardData.Star);
			m_StarNumManager.gameObject.SetActive (true);
			 
		}
		if (data ["ExchangeType"].ToString () == "5") {
			m_labShopValue.text = "x" + data ["ExchangeNum"].ToJson ();
			RuneData rd = RuneDataBase.Instance.GetRuneForID (data ["ExchangeValue"].ToString ());
			m_LabelName.text = rd.RuneName;
			ResourceSystem.LoadAsync (Common.GetRuneImgPath (rd.RuneId), (asset) => {
				m_uitexCardTex.mainTexture = asset as Texture; 
			});
			m_uitexCardTex.gameObject.SetActive (true);
			m_StarNumManager.setStarNum (rd.Star);
			m_StarNumManager.gameObject.SetActive (true);

		}
		// Type 7 is displayed like type 4 but with the chip overlay enabled.
		if (data ["ExchangeType"].ToString () == "7") {
			m_labShopValue.text = "x" + data ["ExchangeNum"].ToJson ();
			CardData cardData= CardDataBase.Instance.GetCardForID (data ["ExchangeValue"].ToString ());			m_LabelName.text = cardData.CardName;
			ResourceSystem.LoadAsync (Common.GetCardHeadPath (cardData.CardId), (asset) => {
				m_uitexCardTex.mainTexture = asset as Texture;
			});
			m_uitexCardTex.gameObject.SetActive (true);
			m_StarNumManager.setStarNum (cardData.Star);
			m_StarNumManager.gameObject.SetActive (true);
			m_texChip.gameObject.SetActive (true);
		}
		if (data ["ExchangeType"].ToString () == "10") {
			m_labShopValue.text = "x" + data ["ExchangeNum"].ToJson ();
			PropData propData= PropDataBase.Instance.GetPropDataForID (data ["ExchangeValue"].ToString ());
			m_LabelName.text = propData.Name;
			Common.LoadPropImg (data ["ExchangeValue"].ToString (), m_uitexCardTex);
			m_uitexCardTex.gameObject.SetActive (true);
			m_StarNumManager.gameObject.SetActive (false);

		}

		// Type 12 shows a certificate count and the certificate texture instead of a card image.
		if (data ["ExchangeType"].ToString () == "12") {
			m_labShopValue.text = "x" + data ["ExchangeValue"].ToJson ();
			m_LabelName.text=LanguageSystem.Instance.IDTable.GetUIString("Contract_quan");
			m_qiyueQuan.gameObject.SetActive (true);
		}
			
	}
	private void OnClickItem ()
	{
		// For a contract card, storeLevel is written onto the returned CardData from the record's
		// Level. The wash condition string is also passed on; other cards open with their existing
		// storeLevel and an empty condition.
		if (_data ["ExchangeType"].ToString () == "4") {
			CardData cardData= CardDataBase.Instance.GetCardForID (_data ["ExchangeValue"].ToString ());
			string stringWash="";
			if (cardData.isContract) {
				cardData.storeLevel=int.Parse(_data["Level"].ToString());
				stringWash=_data["ContractCondition"].ToString();
			}
			string newSkillId="";
			// SkillNew is optional in the record; without it an empty id is passed.
			if(_data.Contains("SkillNew"))
			{
				newSkillId=_data["SkillNew"].ToString();
			}
			CardRuneDetailsWindow.ShowBaseCard (cardData, cardData.storeLevel, newSkillId, stringWash);
		}
		if (_data ["ExchangeType"].ToString () == "5") {
			
			CardRuneDetailsWindow.ShowBaseRune (RuneDataBase.Instance.GetRuneForID (_data ["ExchangeValue"].ToString ()));
		}
		if (_data ["ExchangeType"].ToString () == "7") {

			CardRuneDetailsWindow.ShowBaseCard (CardDataBase.Instance.GetCardForID (_data ["ExchangeValue"].ToString ()), 0, "", "");
		}
		if (_data ["ExchangeType"].ToString () == "10") {
			// The prop detail box gets a new JsonData holding only Name and Description, filled
			// before the box callback captures it.
			JsonData data = new JsonData();
			PropData propData= PropDataBase.Instance.GetPropDataForID (_data["ExchangeValue"].ToString());
			data["Name"]= propData.Name;
			data["Description"]= propData.Description;
			UISystem.Instance.CreateMessageBox("GUI/CommonWindows/PropInfoBox/PropDetailBoxPrefab",(UIMessageBox box) =>
				{
					box.GetComponent<PropDetailBox>().init(data);
				});

		}
	}

	private void onClickBuy ()
	{
		// When the balance is below the cost, for example 30 against 50, the not-enough notice is
		// shown and no request is sent.
		if (UserData.Instance.Info.ConCertificate<int.Parse(_data["ExchangeSpend"].ToString()))
		{
			UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab",(UIMessageBox layer) =>
				{
				layer.GetComponent<AlphaBox>().Init("Contract_Not_Enough", "dialog_sclose");
				});
			return;
		}
		WWWForm form = new WWWForm();
		 
		// Only goodsId is sent; the server is not told the price or quantity.
		form.AddField("GoodsId",_data["goodsId"].ToString());
		GameServer.Instance.Request("contract.php?do=Exchange",form,OnExGoods);
		}
	private void OnExGoods (GameServer.Response ret)
	{
		if (ret.Success) {
			UserData.Instance.RequestUserInfo ();
			// The refresh callback is deferred through NextTick with argument 1 instead of running
			// right after RequestUserInfo is started.
			GameClient.Instance.NextTick (() => {
				if (refreh != null)
					refreh();
			}, 1);
			UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab",(UIMessageBox layer) =>
				{
					layer.GetComponent<AlphaBox>().Init("Contract_Buy_success", "dialog_sclose");
				});
		}
	}


	/// <summary>
	/// Callback type that Init accepts and stores in refreh; a null refreh is skipped on success.
	/// </summary>
	public delegate void refreshShowCallBack ();

	public refreshShowCallBack refreh;
}
