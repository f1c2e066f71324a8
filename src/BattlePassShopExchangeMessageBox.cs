/*
 * Runs a dialog that exchanges battle pass coins for a shop product. InitMessageBox reads the
 * product and the shared role info to work out the unit price and the highest count the player can
 * take, then either leaves the slider usable or greys it out. The slider and the plus and minus
 * buttons both drive _exchangeNum, and OnSliderChange turns that count into the labels and the
 * button state. OnClickBuyBtn sends the count to the server, copies the returned role and store
 * data into UserBattlePassData, raises refresh events, shows the awards and closes.
 */
using System;
using LitJson;
using UnityEngine;

public class BattlePassShopExchangeMessageBox : UIMessageBox
{
	public UISprite m_sprSubtractBtn;

	public UISprite m_sprAddBtn;

	public UILabel m_labGoodsName;

	public UILabel m_labGoodsDec;

	public UILabel m_labGoodsPrice;

	public UILabel m_labExchangeNum;

	public UILabel NotExchange;

	public UILabel CurrencyShortage;

	public GameObject m_currency;

	public UISlider m_ExchangeSlider;

	public GameObject[] BtnStatus;

	public CommonReward m_awardItem;

	public UILabel m_labGoodQuantity;

	private int _exchangeNum;

	private int _shopTotalPrice;

	private int _shopId;

	private int _sliderMax = 120;

	private int _shopPrice = 100;

	private Product product;

	/// <summary>
	/// Slider position last set by the plus or minus buttons, which OnSliderChange compares against
	/// to tell a button step from a drag.
	/// </summary>
	private float sliderValue;

	public void InitMessageBox(Product _product)
	{
		product = _product;
		m_labGoodsName.text = Common.GetAwardNameByAwardType(product.Award.AwardType.ToString(), product.Award.AwardValue.ToString(), product.Award.AwardNum.ToString());
		m_awardItem.SetData(JsonMapper.ToObject(JsonMapper.ToJson(product.Award)));
		m_labGoodsDec.text = product.Description;
		// A zero PriceDiscount means no discount, so the raw price is used; for example, raw 100
		// with discount 80 gives 80.
		_shopPrice = ((product.PriceDiscount == 0L) ? ((int)product.PriceRaw) : ((int)product.PriceDiscount));
		// Number of units the coins cover; for example, 250 coins at price 80 gives 3.
		int affordable = (int)Mathf.Floor(UserBattlePassData.Instance.BattlePassAllInfo.Roleinfo.Bpcoins / _shopPrice);
		int available = (int)product.Quantity - (int)product.Progress;
		NotExchange.gameObject.SetActive(available == 0);
		if (NotExchange.gameObject.activeSelf)
		{
			CurrencyShortage.gameObject.SetActive(value: false);
		}
		else
		{
			CurrencyShortage.gameObject.SetActive(UserBattlePassData.Instance.BattlePassAllInfo.Roleinfo.Bpcoins < _shopPrice);
		}
		// The cap is the smaller of the affordable count and the remaining stock; for example, 3
		// affordable with 2 left gives 2.
		_sliderMax = ((affordable <= available) ? affordable : available);
		m_labGoodQuantity.text = LanguageSystem.Instance.IDTable.GetUIString("ExchangeStore_Available") + available.ToString();
		// SetGray runs after the cap is computed and overwrites it with zero.
		if (UserBattlePassData.Instance.BattlePassAllInfo.Roleinfo.Bpcoins < _shopPrice || available < 1)
		{
			SetGray();
		}
	}

	public void OnClickClose()
	{
		Cancel();
	}

	/// <summary>
	/// Marks the dialog as unusable: it zeroes the cap, hides the price and currency, fades the
	/// slider sprites and labels to 30% alpha and darkens the slider textures.
	/// </summary>
	private void SetGray()
	{
		_sliderMax = 0;
		m_labGoodsPrice.gameObject.SetActive(value: false);
		m_currency.SetActive(value: false);
		UISprite[] sprites = m_ExchangeSlider.gameObject.GetComponentsInChildren<UISprite>();
		UITexture[] textures = m_ExchangeSlider.gameObject.GetComponentsInChildren<UITexture>();
		for (int i = 0; i < sprites.Length; i++)
		{
			sprites[i].color = new Color(sprites[i].color.r, sprites[i].color.g, sprites[i].color.b, 0.3f);
		}
		for (int j = 0; j < textures.Length; j++)
		{
			textures[j].color = new Color(0.3f, 0.3f, 0.3f, 1f);
		}
		m_labExchangeNum.color = new Color(m_labExchangeNum.color.r, m_labExchangeNum.color.g, m_labExchangeNum.color.b, 0.3f);
		m_sprSubtractBtn.color = new Color(m_sprSubtractBtn.color.r, m_sprSubtractBtn.color.g, m_sprSubtractBtn.color.b, 0.3f);
		m_sprAddBtn.color = new Color(m_sprAddBtn.color.r, m_sprAddBtn.color.g, m_sprAddBtn.color.b, 0.3f);
	}

	public void OnSliderChange()
	{
		// With a zero cap, any slider movement is snapped back to 0 and the labels are left as
		// they were.
		if (_sliderMax <= 0 && m_ExchangeSlider.sliderValue != 0f)
		{
			m_ExchangeSlider.sliderValue = 0f;
			return;
		}
		// When the slider sits where a button step put it, the count from that step is kept rather
		// than rederived through CeilToInt, where float rounding could move it; a drag to 0.5 with
		// a cap of 5 gives Ceil(2.5) = 3.
		if (sliderValue != m_ExchangeSlider.sliderValue)
		{
			_exchangeNum = Mathf.CeilToInt(m_ExchangeSlider.sliderValue * _sliderMax);
		}
		SetExchangeCount();
		_shopTotalPrice = _shopPrice * _exchangeNum;
		SetGoodsPrice();
		// BtnStatus[0] shows for a positive count and BtnStatus[1] for zero; they are only toggled
		// when the wrong one is showing.
		if ((_exchangeNum > 0 && !BtnStatus[0].activeSelf) || (_exchangeNum <= 0 && !BtnStatus[1].activeSelf))
		{
			GameObject[] btnStatus = BtnStatus;
			btnStatus[0].SetActive(_exchangeNum > 0);
			btnStatus[1].SetActive(_exchangeNum <= 0);
		}
	}

	private void SetGoodsPrice()
	{
		m_labGoodsPrice.text = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("CrystalAbyss_CostTips"), _shopTotalPrice.ToString());
	}

	private void SetExchangeCount()
	{
		m_labExchangeNum.text = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("CrystalAbyss_ExchangeCount"), _exchangeNum.ToString());
	}

	public void OnClickAddNum()
	{
		if (_exchangeNum < _sliderMax)
		{
			_exchangeNum++;
			// With a cap of 4 and a count of 2, the slider goes to 0.5.
			sliderValue = _exchangeNum / (float)_sliderMax;
			m_ExchangeSlider.sliderValue = sliderValue;
		}
	}

	public void OnClickSubtractNum()
	{
		if (_exchangeNum > 0)
		{
			_exchangeNum--;
			sliderValue = _exchangeNum / (float)_sliderMax;
			m_ExchangeSlider.sliderValue = sliderValue;
		}
	}

	public async void OnClickBuyBtn()
	{
		// On failure the error text is shown and the dialog stays open.
		RestServiceClient.Response response = await BattlePassController.ExchangeGoods((int)product.ProductId, _exchangeNum);
		if (response.success)
		{
			ShopData shopData = response.body.ParseData<ShopData>();
			UserBattlePassData.Instance.BattlePassAllInfo.Roleinfo = shopData.Roleinfo;
			UserBattlePassData.Instance.BattlePassAllInfo.Stores = shopData.Store;
			BattlePassController.Trigger(eventName.updateCurrency);
			BattlePassController.Trigger(eventName.refreshShopProduct);
			BattlePassController.Trigger(eventName.checkRedPointForShop);
			UISystem.Instance.CreateMessageBox("GUI/CompettionSeason/SeasonReceiveAward", delegate(UIMessageBox box)
			{
				box.GetComponent<SeasonReceiveAward>().Init(JsonMapper.ToObject(JsonMapper.ToJson(shopData.Awards)));
			});
			OnClickClose();
		}
		else
		{
			BattlePassController.OpenMessageBox(response.error);
		}
	}
}
