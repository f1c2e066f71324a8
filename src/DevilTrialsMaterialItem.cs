/*
 * Renders one item of the Devil Trials exchange list and sends its exchange request. setData must
 * come before updateData, which picks the mode's currency icon and fills the description, price,
 * image and remaining count from the stored JSON. After a successful exchange, it reduces the
 * cached currency in both the shop and the main trials window by the amount the response reports.
 */
using UnityEngine;
using LitJson;

public class DevilTrialsMaterialItem : MonoBehaviour {
	
	public UITexture image;
	public UILabel price;
	public UILabel des;
	public UIButton exchange;
	public UILabel exchangeNum;
	public UITexture tex_sizz;
	public UITexture tex_ryzz;
	
	private JsonData data;
	
	public void setData(JsonData data) {
		this.data = data;
	}
	
	void setPrice(string price) {
		this.price.text = price;
	}
	void setDescription(string des) {
		this.des.text = des;
	}
	
	void setExchangeNum(string exchangenum) {
		// A count of zero or more is shown in the remainder text. A negative count shows a
		// different UI string instead.
		if (int.Parse(exchangenum)> 0 || int.Parse(exchangenum) ==0) {
			exchangeNum.text = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("StarExpeditionRemainder3"),new string[]{exchangenum});
		}else {
			exchangeNum.text = LanguageSystem.Instance.IDTable.GetUIString("StarExpeditionRemainder4");
		}
	}
	
	void setMaterialImage(string materialId) {
		// The image is activated only once the icon for this PropId has loaded.
		ResourceSystem.LoadAsync("Imgs/props/ICON"+materialId, delegate(Object texture) {
			image.mainTexture = texture as Texture;
			image.gameObject.SetActive(true);
		});
	}
	public void updateData() {
		if(!MainInterface.Instace.isOldDevil)
		{
			tex_sizz.gameObject.SetActive(false);
			tex_ryzz.gameObject.SetActive(true);
		}
		else
		{
			tex_sizz.gameObject.SetActive(true);
			tex_ryzz.gameObject.SetActive(false);
		}
		setDescription(data["Description"].ToString());
		setPrice(data["Price"].ToString());
		setMaterialImage(data["PropId"].ToString());
		setExchangeNum(data["RemainTimes"].ToString());
	}
	
	void exchangeButton() {
		UISystem.Instance.StartLoading(gameObject);
		WWWForm d = new WWWForm();
		// The item is identified by its PropId, with goods type "1".
		d.AddField("GoodsId",data["PropId"].ToString());
		d.AddField("GoodsType","1");
		if(!MainInterface.Instace.isOldDevil)
		{
			GameServer.Instance.Request(DevilTrialsUrl.NEW_DEVILTRIALS_BUY_ITEMS, d, OnExchangeItem);
		}
		else
		{
			GameServer.Instance.Request(DevilTrialsUrl.DEVILTRIALS_BUY_ITEMS, d, OnExchangeItem);
		}
	}
	
	void OnExchangeItem( GameServer.Response res) {
		if(res.Success)
		{
			// Both windows are looked up in the scene, so each must be present when an exchange
			// succeeds.
			DevilTrialsShop DTS = (DevilTrialsShop)FindObjectOfType(typeof(DevilTrialsShop));
			DevilTrialsInterface DTI = (DevilTrialsInterface)FindObjectOfType(typeof(DevilTrialsInterface));
			if(!MainInterface.Instace.isOldDevil)
			{
				// Subtracts the spent amount from each cached balance. For example, 500
				// EvidenceGlory less 120 in the response leaves 380 on both screens.
				DTS.data["EvidenceGlory"] = int.Parse(DTS.data["EvidenceGlory"].ToString())-int.Parse(res.Data["EvidenceGlory"].ToString());
				DTS.setTrialCoins(DTS.data["EvidenceGlory"]);
				DTI.data["EvidenceGlory"] = int.Parse(DTI.data["EvidenceGlory"].ToString())-int.Parse(res.Data["EvidenceGlory"].ToString());
				DTI.setTrialProp(DTI.data["EvidenceGlory"]);
				// The remaining-count label is shown one lower than the stored RemainTimes.
				setExchangeNum((int.Parse(data["RemainTimes"].ToString())-1).ToString());
			}
			else
			{
				DTS.data["TrialCoins"] = int.Parse(DTS.data["TrialCoins"].ToString())-int.Parse(res.Data["TrialCoins"].ToString());
				DTS.setTrialCoins(DTS.data["TrialCoins"]);
				DTI.data["TrialCoins"] = int.Parse(DTI.data["TrialCoins"].ToString())-int.Parse(res.Data["TrialCoins"].ToString());
				DTI.setTrialCoins(DTI.data["TrialCoins"]);
				setExchangeNum((int.Parse(data["RemainTimes"].ToString())-1).ToString());
			}
			UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab",delegate(UIMessageBox layer) {
				AlphaBox box = layer.GetComponent<AlphaBox>();
				box.setInfoText(LanguageSystem.Instance.IDTable.GetUIString("ui_devilTrials_devilTrialsBuyOk"));
				box.setHintsID("dialog_sclose");
			});
		}
		// The loading indicator is closed whether or not the exchange succeeded.
		UISystem.Instance.OnLoadOK(gameObject);
	}
	
	void shopdata( GameServer.Response res) {
	}
}
