/*
 * Lets the player choose how many battle pass levels to buy with InoriStone, then sends the
 * purchase. InitMessageBox must run first. It reads the current level, the price per level and the
 * affordable maximum, and greys the controls when not even one level is affordable. The slider and
 * the plus/minus buttons both change _exchangeNum. OnSliderChange then refreshes the count label,
 * the total price, the resulting-level text and which BtnStatus object is shown. OnClickBuyBtn
 * sends _exchangeNum and closes the box on success.
 */
using DG.Tweening;
using LitJson;
using Newtonsoft.Json;
using P31RestKit;
using UnityEngine;

public class BuyBattlePassLevelMessageBox : UIMessageBox
{
    public UISprite m_sprSubtractBtn;
    public UISprite m_sprAddBtn;
    public UILabel m_labDec;
    public UILabel m_labPrice;
    public GameObject m_costCountLable;
    public GameObject m_icons;
    public UILabel m_labExchangeNum;
    public UILabel NotExchange;
    public UISlider m_ExchangeSlider;
    public GameObject[] BtnStatus;
    public UILabel m_labGoodQuantity;
    /// <summary>
    /// Highest count the slider can reach. InitMessageBox replaces it with the affordable count,
    /// and SetGray sets it to zero.
    /// </summary>
    private int _sliderMax = 120;
    private int _shopPrice = 100;
    private int _exchangeNum;
    private int _shopTotalPrice = 0;
    private int _level = 0;
    
    public void InitMessageBox()
    {
        if (UserData.Instance.Info.InoriStone < UserBattlePassData.Instance.BattlePassAllInfo.Confinfo.LevelConsume)
        {
            NotExchange.gameObject.SetActive(true);
            SetGray();
        }

        _level = (int)UserBattlePassData.Instance.BattlePassAllInfo.Roleinfo.Level;
        _shopPrice = (int)UserBattlePassData.Instance.BattlePassAllInfo.Confinfo.LevelConsume;
        // Affordable level count: 350 stones at 100 per level gives 3. The slider's 0 to 1 range
        // is scaled by this value.
        _sliderMax =
            (int)Mathf.Floor(
                UserData.Instance.Info.InoriStone / UserBattlePassData.Instance.BattlePassAllInfo.Confinfo.LevelConsume);
    }
    
    public void OnClickClose()
    {
        Cancel();
    }

    void SetGray()
    {
        // With a zero maximum, OnClickAddNum returns at once and OnSliderChange pushes a moved
        // slider back to 0.
        _sliderMax = 0;
        m_labPrice.gameObject.SetActive(false);
        m_costCountLable.gameObject.SetActive(false);
        m_icons.gameObject.SetActive(false);
        
        UISprite[] uiSprite = m_ExchangeSlider.gameObject.GetComponentsInChildren<UISprite>();
        UITexture[] uiTexture = m_ExchangeSlider.gameObject.GetComponentsInChildren<UITexture>();
        for (int i = 0; i < uiSprite.Length; i++)
        {
            uiSprite[i].color = new Color(uiSprite[i].color.r, uiSprite[i].color.g, uiSprite[i].color.b, 0.3f);
        }

        for (int i = 0; i < uiTexture.Length; i++)
        {
            uiTexture[i].color = new Color(0.3f, 0.3f, 0.3f, 1);
        }
        
        m_labExchangeNum.color = new Color(m_labExchangeNum.color.r, m_labExchangeNum.color.g, m_labExchangeNum.color.b, 0.3f) ;
        m_sprSubtractBtn.color = new Color(m_sprSubtractBtn.color.r, m_sprSubtractBtn.color.g, m_sprSubtractBtn.color.b, 0.3f) ;
        m_sprAddBtn.color = new Color(m_sprAddBtn.color.r, m_sprAddBtn.color.g, m_sprAddBtn.color.b, 0.3f) ;

    }
    
    /// <summary>
    /// Last slider position written by the plus/minus buttons. OnSliderChange compares against it
    /// to tell a drag from a button step.
    /// </summary>
    private float sliderValue = 0;
    
    public void OnSliderChange()
    {
        if (_sliderMax <= 0)
        {
            if (m_ExchangeSlider.sliderValue != 0)
            {
                m_ExchangeSlider.sliderValue = 0;
                return;
            }
        }
        
        // A dragged value is rounded up: 0.5 of a maximum of 3 gives 2. When the slider still
        // holds the value a button wrote, the button's count is kept, so float error in n/max
        // times max cannot push it up by one.
        if (sliderValue != m_ExchangeSlider.sliderValue)
        {
            _exchangeNum = Mathf.CeilToInt(m_ExchangeSlider.sliderValue * _sliderMax);
        }

        SetExchangeCount();
        _shopTotalPrice = _shopPrice * _exchangeNum;
        SetGoodsPrice();
        SetDescribe();

        // BtnStatus[0] is shown while at least one level is chosen, and BtnStatus[1] at zero. Both
        // are only touched when the current state disagrees.
        if (_exchangeNum > 0 && BtnStatus[0].activeSelf == false ||
            _exchangeNum <= 0 && BtnStatus[1].activeSelf == false)
        {
            BtnStatus[0].SetActive(_exchangeNum > 0);
            BtnStatus[1].SetActive(_exchangeNum <= 0);
        }
    }
    
    void SetGoodsPrice()
    {
        m_labPrice.text = _shopTotalPrice.ToString();
    }

    private void SetExchangeCount() 
    {
        m_labExchangeNum.text = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("BuyBattlePassLevelMessageBox_buyLevel"),
            new string[] {
                _exchangeNum.ToString()
            }); 
    }
    
    private void SetDescribe()
    {
        // Level reached after buying: level 12 plus 3 levels gives 15.
        string nowLevel = ((int)UserBattlePassData.Instance.BattlePassAllInfo.Roleinfo.Level + _exchangeNum).ToString();
        m_labDec.text = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("BattlePass_exchangeDescribe"),
            new string[] {
                _exchangeNum.ToString(),nowLevel
            }); 
    }
    
    public void OnClickAddNum()
    {
        // Also returns when the maximum is zero, so the division below is not reached with a zero
        // divisor.
        if (_exchangeNum >= _sliderMax)
        {
            return;
        }
        _exchangeNum += 1;
        // Writing the slider value moves the knob. The stored copy lets OnSliderChange keep this
        // exact count.
        sliderValue =  _exchangeNum / (float)_sliderMax ; 
        m_ExchangeSlider.sliderValue = sliderValue;
    }

    public void OnClickSubtractNum()
    {
        if (_exchangeNum <= 0) {
            return;
        }

        _exchangeNum -= 1;
        sliderValue =  _exchangeNum / (float)_sliderMax ;
        m_ExchangeSlider.sliderValue = sliderValue;
    }

    public async void OnClickBuyBtn()
    {
        // On failure the box stays open and the server's error text is shown.
        var resp = await BattlePassController.BuyBattlePassLevel(_exchangeNum);
        if (resp.success)
        {
            BattlePassController.OpenMessageBox(LanguageSystem.Instance.IDTable.GetUIString("ui_devilTrials_devilTrialsBuyOk"));
            OnClickClose();
        }
        else
        {
            BattlePassController.OpenMessageBox(resp.error);
        }
    }
}
