/*
 * Exchange dialog for one cargo product. Init sets the unit price (the discount price if nonzero,
 * else the raw price). It sets the slider's maximum from the remaining stock, or for unlimited
 * products from how many units the player's currency covers, and grays the dialog out for locked
 * or sold-out items. The slider and the plus and minus buttons keep the exchange count and total
 * price in step. Confirming sends the purchase, updates the local currency caches, reports the
 * count to the caller, shows a toast, and closes.
 */
using P31RestKit;
using RO;
using System;
using UnityEngine;
using UnityEngine.UI;

public class CrystalAbyssShopExchang_MsgBox : UIWindow
{
    public UISprite m_sprSubtractBtn;
    public UISprite m_sprAddBtn;
    public GameObject[] m_currencyTypes;
    public UILabel m_labGoodsName;
    public UILabel m_labGoodsDec;
    public UILabel m_labGoodsPrice;
    public UILabel m_labExchangeNum;
    public UILabel NotExchange;
    public UISlider m_ExchangeSlider;
    public GameObject[] BtnStatus;
    public CommonReward _boxReward;
    public UILabel m_labGoodQuantity;

    /// <summary>
    /// Defaults only; Init overwrites the price and usually the maximum.
    /// </summary>
    private int _sliderMax = 20;
    private int _shopPrice = 100;
    private int _currencyType;
    private int _exchangeNum;
    private int _shopTotalPrice;
    private int _shopId;
    private int Cargo_Index;
    private Action<int> m_funBuyCall;

    protected override void OnLoad(UISystem.Navigation op)
    {
        op.startTransferEffect = false;
        op.transparent = true;
    }


    public void Init(AbyssServiceController.CargoProductsData data, int cargoIndex, bool isSlaeOut, Action<int> Buy_Call)
    {
        this.m_funBuyCall = Buy_Call;

        _shopId = data.id;
        this.Cargo_Index = cargoIndex;
        // A price_discount of 0 means there is no discount.
        this._shopPrice = data.price_discount == 0 ? data.price_raw : data.price_discount;

        m_labGoodsName.text = data.name;
        m_labGoodsDec.text = data.description;
        if (data.quantity == 0)
        {
            if (data.pricing_unit == 0)
            {
                // Affordable count, rounded down: 250 crystal at price 100 gives 2. A pricing_unit
                // other than 0 or 1 leaves the maximum at its default of 20.
                _sliderMax = UserAbyssData.abyssData.abcrystal / _shopPrice;
            }
            else if (data.pricing_unit == 1)
            {
                _sliderMax = (int)UserData.Instance.Info.InoriStone / _shopPrice;
            }
        }
        else
        {
            // Remaining stock is quantity minus count, clamped at 0.
            _sliderMax = (data.quantity - data.count) <= 0 ? 0 : (data.quantity - data.count);
        }

        _currencyType = data.pricing_unit;
        // pricing_unit indexes m_currencyTypes, so it must be a valid index into that array.
        m_currencyTypes[data.pricing_unit].SetActive(true);

        var rewards = HttpUtility.Process(LitJson.JsonMapper.ToJson(data.product));

        _boxReward.SetData(rewards, true);
        if (data.quantity != 0)
        {
            m_labGoodQuantity.text = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("CrystalAbyss_Available"), new string[] { (data.quantity - data.count).ToString() });
        }
        else
        {
            m_labGoodQuantity.text = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("CrystalAbyss_Available"), new string[] { LanguageSystem.Instance.IDTable.GetUIString("CrystalAbyss_NotLimit") });
        }

        // Both the LOCK and UNLOCK states show the locked text here, and return before the
        // sold-out check.
        if (data.state == (int)RO.AbyssServiceController.CargoProductsState.LOCK || data.state == (int)RO.AbyssServiceController.CargoProductsState.UNLOCK)
        {
            Lock();
            return;
        }

        if (isSlaeOut)
        {
            SaleOut();
        }
    }

    private void SaleOut()
    {
        NotExchange.text = LanguageSystem.Instance.IDTable.GetUIString("CrystalAbyss_SoldOut");
        NotExchange.gameObject.SetActive(true);
        SetGray();
    }

    private void Lock()
    {
        NotExchange.text = LanguageSystem.Instance.IDTable.GetUIString("CrystalAbyss_locked");
        NotExchange.gameObject.SetActive(true);
        SetGray();
    }

    private void SetGray()
    {
        // A zero maximum makes OnSliderChange force the slider back to 0 and makes both plus and
        // minus return at once.
        _sliderMax = 0;
        m_labGoodsPrice.gameObject.SetActive(false);
        m_currencyTypes[0].transform.parent.gameObject.SetActive(false);

        UISprite[] sprites = m_ExchangeSlider.gameObject.GetComponentsInChildren<UISprite>();
        UITexture[] textures = m_ExchangeSlider.gameObject.GetComponentsInChildren<UITexture>();

        for (int i = 0; i < sprites.Length; i++)
        {
            sprites[i].color = new Color(sprites[i].color.r, sprites[i].color.g, sprites[i].color.b, 0.3f);
        }

        for (int i = 0; i < textures.Length; i++)
        {
            textures[i].color = new Color(0.3f, 0.3f, 0.3f, 1f);
        }

        m_labExchangeNum.color = new Color(m_labExchangeNum.color.r, m_labExchangeNum.color.g, m_labExchangeNum.color.b, 0.3f);
        m_sprSubtractBtn.color = new Color(m_sprSubtractBtn.color.r, m_sprSubtractBtn.color.g, m_sprSubtractBtn.color.b, 0.3f);
        m_sprAddBtn.color = new Color(m_sprAddBtn.color.r, m_sprAddBtn.color.g, m_sprAddBtn.color.b, 0.3f);
    }


    private void SetGoodsPrice()
    {
        m_labGoodsPrice.text = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("CrystalAbyss_CostTips"), new string[] { _shopTotalPrice.ToString() });
    }

    private void SetExchangeCount()
    {
        m_labExchangeNum.text = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("CrystalAbyss_ExchangeCount"), new string[] { _exchangeNum.ToString() });

    }

    public void OnSliderChange()
    {

        if (_sliderMax <= 0 && m_ExchangeSlider.sliderValue != 0)
        {
            m_ExchangeSlider.sliderValue = 0;
            return;
        }
        Debug.Log("=====>CrystalAbyssShopExchang_MsgBox: " + m_ExchangeSlider.sliderValue);

        var value = m_ExchangeSlider.sliderValue * _sliderMax;

        // TryParse succeeds only when slider times maximum prints as a whole number. For example,
        // 0.5 × 20 = 10 updates the count, price and buttons, while 0.33 × 20 = 6.6 fails and goes
        // to the else branch.
        if (Int32.TryParse(value.ToString(), out _exchangeNum))
        {
            _exchangeNum = Mathf.CeilToInt(m_ExchangeSlider.sliderValue * _sliderMax);
            SetExchangeCount();
            _shopTotalPrice = _shopPrice * _exchangeNum;
            SetGoodsPrice();
            // BtnStatus[0] shows when the count is positive and BtnStatus[1] when it is zero; they
            // are switched only when the wrong one is active.
            if (_exchangeNum > 0 && !this.BtnStatus[0].activeSelf
                || _exchangeNum <= 0 && !this.BtnStatus[1].activeSelf)
            {
                this.BtnStatus[0].SetActive(_exchangeNum > 0);
                this.BtnStatus[1].SetActive(_exchangeNum <= 0);

            }
        }
        else
        {
            _exchangeNum = Mathf.CeilToInt(m_ExchangeSlider.sliderValue * _sliderMax);

            // A fractional position is rounded up and the slider snapped to it: 6.6 becomes 7, and
            // the slider moves to 7 / 20 = 0.35.
            m_ExchangeSlider.sliderValue = _exchangeNum / (float)_sliderMax;
        }
    }

    public void OnClickAddNum()
    {
        // Stops at the maximum; with a maximum of 0 this also returns before any division by zero.
        if (_exchangeNum >= _sliderMax)
        {
            return;
        }
        _exchangeNum++;
        m_ExchangeSlider.sliderValue = _exchangeNum / (float)_sliderMax;
    }

    public void OnClickSubtractNum()
    {
        if (_exchangeNum <= 0)
        {
            return;
        }
        _exchangeNum--;
        m_ExchangeSlider.sliderValue = _exchangeNum / (float)_sliderMax;
    }

    public void OnClickRight()
    {
        this.CargoBuy();
    }

    public async void CargoBuy()
    {
        UISystem.Instance.StartLoading(gameObject);
        // The cargo tier is sent 1-based, the same as in the shop's unlock request.
        var resp = await AbyssServiceController.CargoBuy(Cargo_Index + 1, _shopId, _exchangeNum);
        UISystem.Instance.OnLoadOK(gameObject);
        // On failure the dialog closes without changing any cached balance.
        if (!resp.success)
        {
            this.OnClickClose();
            return;
        }

        AbyssServiceController.CargoBuyResp data = resp.body.ParseData<AbyssServiceController.CargoBuyResp>();

        // The cost returned by the server is deducted from the matching local balance: abyss
        // crystal or InoriStone.
        if (data.consume.AwardType == (int)ItemTypeDefine.ItemType.AbysCrystal)
        {
            UserAbyssData.abyssData.abcrystal -= data.consume.AwardValue;
        }
        else if (data.consume.AwardType == (int)ItemTypeDefine.ItemType.DiamondsOfPower)
        {
            UserData.Instance.Info.InoriStone -= data.consume.AwardValue;
        }


        // Only energy and crystal items are added to the local caches here.
        for (int i = 0; i < data.items.Count; i++)
        {
            if (data.items[i].AwardType == (int)ItemTypeDefine.ItemType.AbyssStrength)
            {
                UserAbyssData.abyssData.energy += data.items[i].AwardValue;
            }
            else if (data.items[i].AwardType == (int)ItemTypeDefine.ItemType.AbysCrystal)
            {
                UserAbyssData.abyssData.abcrystal += data.items[i].AwardValue;
            }
        }

        // The caller receives the purchased count before the toast appears and the dialog closes.
        m_funBuyCall?.Invoke(_exchangeNum);


        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", UILayer.ZOrder.Layer_MessageBox_Medium, delegate (UIMessageBox box) {
            box.GetComponent<AlphaBox>().Init("Pray_havesended", "dialog_sclose");
        });
        this.OnClickClose();
    }

    private void OnClickClose()
    {
        UISystem.Instance.Backward(gameObject);
    }
    #region 数学工具
    /// <summary>
    /// Rounds half up to the given number of decimals: Round(1.26f) computes floor(12.6 + 0.5) = 13
    /// and returns 1.3.
    /// </summary>
    public static float Round(float value, int digits = 1)
    {
        float mult = Mathf.Pow(10.0f, digits);
        return Mathf.FloorToInt(value * mult + 0.5f) / mult;
    }
    #endregion
}
