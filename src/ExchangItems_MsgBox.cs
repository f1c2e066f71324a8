/*
 * Runs a quantity picker for exchanging goods in one of three modes, chosen by which init method
 * runs: Init for points, PtInit for PT crystal, DiamondExchangeInit for stones. Each init stores
 * the owned amount, the unit price and the stock, and derives processMax, the count that a full
 * slider stands for. Update turns the slider position into the shown count, price, remaining stock
 * and totalPrice every frame, while the plus and minus handlers move the slider by one unit.
 * OnClickRight asks for confirmation and sends the mode's request, and OnGoodsExchange moves on
 * when it succeeds.
 */
using LitJson;
using UnityEngine;

public class ExchangItems_MsgBox : UIMessageBox
{
    [SerializeField] public UISprite m_sprSubtractBtn;  //滑块减号按钮
    [SerializeField] public UISprite m_sprAddBtn;       //滑块加号按钮
    [SerializeField] public UISprite m_sprPropIcon;     //物品icon
    [SerializeField] public UILabel m_labGoodsName;     //物品名称
    [SerializeField] public UILabel m_labGoodsPrice;    //兑换某物品价格
    [SerializeField] public UILabel m_labStock;         //库存
    [SerializeField] public UILabel m_labStockTxt;      //库存文本
    [SerializeField] public UILabel m_labExchangeNum;   //兑换个数
    [SerializeField] public UILabel tip;
    [SerializeField] public UILabel m_labTitle;
    [SerializeField] public SimpleProcessBar mProcessBar;
    [SerializeField] public UISlider m_ExchangeSlider;
    /// <summary>
    /// Index 0 is shown while a nonzero count is chosen, and index 1 while the count is zero.
    /// </summary>
    [SerializeField] public GameObject[] BtnStatus;

    public CommonReward _boxReward;

    private bool isUnlimited;           //商品是否无限兑换次数
    /// <summary>
    /// Held as text and parsed wherever it is compared; in the stone mode it is the player's stone
    /// count.
    /// </summary>
    private string point;               //已拥有点数
    private bool isPTExchange = false;    //是否是结晶兑换
    private int interfaceType;              //判断接口类型：1、点数兑换，2、PT结晶，3、祈愿石兑换
    /// <summary>
    /// Owned amount divided by unit cost with integer division; for example, 250 points at 100 each
    /// give 2. The point and PT inits set it only when the owned amount cannot cover the whole
    /// stock.
    /// </summary>
    private int buytimes;                   //商品已拥有够兑换个数
    private int praytype;
    /// <summary>
    /// Stones one exchange step costs in the stone mode; OnClickAddNum compares the owned stones
    /// with this value instead of price.
    /// </summary>
    private int _inoriStone;
    private float times;                    //兑换祈愿石时，多少钻石兑换一个祈愿石
    /// <summary>
    /// Unit cost as text: points per item, PT per item, or the diamond argument in the stone mode.
    /// </summary>
    private string price;
    private string goodsname;
    private float processNow;               //当前进度
    /// <summary>
    /// Every step handler sets the slider to usenum / processMax.
    /// </summary>
    private float processMax;               //进度条最大值
    private int usenum;                     //兑换个数
    private int stock;                      //库存
    private int id;
    private float process;
    /// <summary>
    /// Written by Update each frame and read by OnClickRight for the confirm message and, in the
    /// stone mode, for the request.
    /// </summary>
    private string totalPrice;
    ///点数兑换,点数兑换到右侧兑换panel
    ///bool _isUnlimited 此次请求是否是无限商品兑换
    ///string point      玩家拥有的点数
    public void Init(JsonData _data, bool _isUnlimited, string _point)
    {
        interfaceType = 1;
        isPTExchange = false;
        m_sprPropIcon.spriteName = "jifen_xiaoicon";
        // Shows the entry's first award with its button collider off, so the preview cannot be
        // clicked.
        _boxReward.GetComponent<CommonReward>().SetData(_data["AwardList"][0], true);
        _boxReward.GetComponent<CommonReward>().btn.GetComponent<BoxCollider>().enabled = false;
        point = _point;
        isUnlimited = _isUnlimited;
        price = _data["Points"].ToString();
        goodsname = _data["Title"].ToString();
        m_labGoodsName.text = goodsname;
        m_labGoodsPrice.text = price;
        id = int.Parse(_data["Id"].ToString());
        // When the owned points cannot buy even one item, the plus button is dimmed and the slider
        // stops taking touches.
        if (int.Parse(point) < int.Parse(price))
        {
            m_sprAddBtn.alpha = 0.3f;
            m_ExchangeSlider.GetComponent<BoxCollider>().enabled = false;
        }

        if (!_isUnlimited)
        {
            // Remaining stock is Times minus InoriTimes. processMax is the whole stock when the
            // points cover it, else the affordable count: with 250 points, price 100 and stock 5,
            // 250 < 500, so processMax is 2.
            stock = int.Parse(_data["Times"].ToString()) - int.Parse(_data["InoriTimes"].ToString());
            if (int.Parse(point) >= stock * int.Parse(price))
            {
                processMax = stock;
            }
            else
            {
                buytimes = int.Parse(point) / int.Parse(price);
                processMax = buytimes;
            }
            m_labStock.text = stock.ToString();
            if (stock == 0)
            {
                m_ExchangeSlider.GetComponent<BoxCollider>().enabled = false;
            }
        }
        else
        {
            // Unlimited goods cap the slider only by what the points afford, and the stock labels
            // are hidden.
            int showtime = int.Parse(point) / int.Parse(price);
            processMax = showtime;
            m_labStockTxt.gameObject.SetActive(false);
            m_labStock.gameObject.SetActive(false);

        }
        // usenum is shown as it stands (0 on a fresh box), while the slider restarts at 0 with the
        // minus button dimmed.
        m_labExchangeNum.text = usenum.ToString();
        m_sprSubtractBtn.alpha = 0.3f;
        float _process = 0;
        m_ExchangeSlider.sliderValue = _process;
    }

    //PT结晶兑换
    public void PtInit(JsonData _data, bool _isUnlimited, string _point, string ptNum, int num, string name, int ptId, int _type)
    {

        interfaceType = 2;
        praytype = _type;
        id = ptId;
        m_sprPropIcon.spriteName = "PT_dizi";
        isPTExchange = true;
        _boxReward.GetComponent<CommonReward>().SetData(_data, true);
        _boxReward.GetComponent<CommonReward>().btn.GetComponent<BoxCollider>().enabled = false;
        m_labGoodsName.text = name;
        goodsname = name;
        point = ptNum;
        // Here _point is the unit cost and ptNum is the owned PT.
        price = _point;
        if (int.Parse(ptNum) < int.Parse(price))
        {
            m_sprAddBtn.alpha = 0.3f;
            m_ExchangeSlider.GetComponent<BoxCollider>().enabled = false;
        }
        isUnlimited = _isUnlimited;
        stock = num;
        // processMax comes from stock as in the limited point path, whatever _isUnlimited says. A
        // stock of 0 also dims the plus button.
        if (int.Parse(point) >= stock * int.Parse(price))
        {
            processMax = stock;
        }
        else
        {
            buytimes = int.Parse(point) / int.Parse(price);
            processMax = buytimes;
        }
        m_labStock.text = stock.ToString();
        if (stock == 0)
        {
            m_sprAddBtn.alpha = 0.3f;
            m_ExchangeSlider.GetComponent<BoxCollider>().enabled = false;
        }
        m_labExchangeNum.text = usenum.ToString();
        m_sprSubtractBtn.alpha = 0.3f;
        float _process = 0;
        m_ExchangeSlider.sliderValue = _process;
    }

    public void DiamondExchangeInit(long userInoriStone, int inoriStone, int diamond)
    {
        // English text moves the count label to a fixed position.
        if (GameClient.Instance.m_strLanguage == "en")
        {
            m_labExchangeNum.transform.localPosition = new Vector3(75, 31, -1);
        }
        interfaceType = 3;
        m_labTitle.text = LanguageSystem.Instance.IDTable.GetUIString("StoreNew_DiamondExchange");
        // Both integers divide before the result is stored as a float, so times is a whole
        // quotient: 100 diamonds over 10 stones give 10.
        times = diamond / inoriStone;
        m_sprPropIcon.spriteName = "xingshi_xiaoicon";
        // Builds a fixed reward entry for the preview and hides its count label.
        JsonData result = new JsonData();
        result["AwardType"] = "2";
        result["AwardValue"] = "100";
        _boxReward.GetComponent<CommonReward>().SetData(result, true);
        _boxReward.GetComponent<CommonReward>().mLabNum.gameObject.SetActive(false);
        m_labGoodsName.text = LanguageSystem.Instance.IDTable.GetUIString("Award_2");
        point = userInoriStone.ToString();
        _inoriStone = inoriStone;
        price = diamond.ToString();
        if (userInoriStone < inoriStone)
        {
            m_sprAddBtn.alpha = 0.3f;
            m_ExchangeSlider.GetComponent<BoxCollider>().enabled = false;
        }
        // This mode is always unlimited, so the step handlers take their unlimited path.
        // processMax is the number of whole steps the owned stones allow: 35 stones at 10 per step
        // give 3.
        isUnlimited = true;
        buytimes = (int)userInoriStone / inoriStone;
        processMax = buytimes;
        m_labStockTxt.gameObject.SetActive(false);
        m_labStock.gameObject.SetActive(false);
        m_labExchangeNum.text = (usenum * (diamond / inoriStone)).ToString();
        m_sprSubtractBtn.alpha = 0.3f;
        float _process = 0;
        m_ExchangeSlider.sliderValue = _process;
        tip.gameObject.SetActive(true);

    }
    /// <summary>
    /// Adds one to the chosen count while keeping any drag. A positive rounded slider count becomes
    /// that count plus one; otherwise usenum is incremented. The slider is then set to usenum /
    /// processMax. Update rewrites the labels from the slider each frame, so the slider position is
    /// what lasts.
    /// </summary>
    public void OnClickAddNum()
    {
        // In the stone mode the owned stones must reach one step's stone cost, and in the others
        // the owned amount must reach the unit price; otherwise a lack tip opens.
        if (int.Parse(point) < (interfaceType == 3 ? _inoriStone : int.Parse(price)))
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", UILayer.ZOrder.Layer_Dialogue, (box) =>
            {
                box.GetComponent<AlphaBox>().Init("UI_Equip_LackProp", "dialog_sclose");
            });
        }
        else
        {
            if (!isUnlimited)
            {
                if (usenum >= stock)
                {
                    return;
                }
                if (Round(int.Parse(point) >= stock * int.Parse(price) ? stock : buytimes * m_ExchangeSlider.sliderValue, 0) > 0.5f)
                {
                    // Example: with stock 4 fully affordable and the slider at 0.5, the count is
                    // 2, so usenum becomes 3 and the slider moves to 0.75.
                    usenum = (int)Round((int.Parse(point) >= stock * int.Parse(price) ? stock : buytimes) * m_ExchangeSlider.sliderValue, 0) + 1;
                }
                else
                {
                    usenum++;
                }
                processNow = usenum;
                m_labExchangeNum.text = usenum.ToString();
                m_labStock.text = (stock - usenum).ToString();
                m_labGoodsPrice.text = (int.Parse(price) * usenum).ToString();
                Debug.LogWarning("price" + (int.Parse(price) * usenum).ToString());
                if (usenum > 0)
                {
                    BtnStatus[1].SetActive(false);
                    BtnStatus[0].SetActive(true);
                    m_sprSubtractBtn.alpha = 1;
                }
                process = processNow / processMax;
                float value = process;
                if (m_ExchangeSlider != null)
                {
                    m_ExchangeSlider.sliderValue = value;

                }
                m_ExchangeSlider.onValueChange = (float a) =>
                {
                    value = a;
                };
                if (processNow >= processMax)
                {
                    mProcessBar.SetProcess(1);
                }
                else
                {
                    mProcessBar.SetProcess(process);
                }

            }
            else
            {
                // Same step on the unlimited cap: processMax 3 with the slider at 1/3 rounds to 1,
                // so usenum becomes 2 and the slider moves to 2/3.
                if (Round(processMax * m_ExchangeSlider.sliderValue, 0) > 0.5f)
                {
                    usenum = (int)Round(processMax * m_ExchangeSlider.sliderValue, 0) + 1;
                }
                else
                {
                    usenum++;
                }
                processNow = usenum;
                // The stone mode shows steps times the quotient as the count, and the step number
                // as the price.
                if (interfaceType == 3)
                {
                    m_labExchangeNum.text = (usenum * times).ToString();
                    m_labGoodsPrice.text =usenum.ToString();
                }
                else
                {
                    m_labExchangeNum.text = usenum.ToString();
                    m_labGoodsPrice.text = (int.Parse(price) * usenum).ToString();
                }
                if (usenum > 0)
                {
                    BtnStatus[1].SetActive(false);
                    BtnStatus[0].SetActive(true);
                    m_sprSubtractBtn.alpha = 1;
                }
                process = processNow / processMax;
                float value = process;
                if (m_ExchangeSlider != null)
                {
                    m_ExchangeSlider.sliderValue = value;

                }
                m_ExchangeSlider.onValueChange = (float a) =>
                {
                    value = a;
                };
                if (processNow >= processMax)
                {
                    mProcessBar.SetProcess(1);
                }
                else
                {
                    mProcessBar.SetProcess(process);
                }
            }
        }
    }
    /// <summary>
    /// Mirrors OnClickAddNum: a positive rounded slider count becomes that count minus one,
    /// otherwise usenum is decremented. The slider, bar and button states follow.
    /// </summary>
    public void OnClickSubtractNum()
    {
        if (!isUnlimited)
        {
            // At zero, with the slider count also rounding to zero, the buttons are set to their
            // empty state and nothing else changes.
            if (usenum <= 0)
            {
                if (Round(int.Parse(point) >= stock * int.Parse(price) ? stock : buytimes * m_ExchangeSlider.sliderValue, 0) < 0.5f)
                {
                    BtnStatus[1].SetActive(true);
                    BtnStatus[0].SetActive(false);
                    m_sprSubtractBtn.alpha = 0.3f;
                    return;
                }
            }
            if (Round(int.Parse(point) >= stock * int.Parse(price) ? stock : buytimes * m_ExchangeSlider.sliderValue, 0) > 0.5f)
            {
                usenum = (int)Round((int.Parse(point) >= stock * int.Parse(price) ? stock : buytimes) * m_ExchangeSlider.sliderValue, 0) - 1;
            }
            else
            {
                usenum--;
            }
            m_labExchangeNum.text = usenum.ToString();
            m_labStock.text = (stock - usenum).ToString();
            m_labGoodsPrice.text = (int.Parse(price) * usenum).ToString();
            if (usenum > 0)
            {
                m_sprSubtractBtn.alpha = 1;
            }
            else
            {
                BtnStatus[1].SetActive(true);
                BtnStatus[0].SetActive(false);
                m_sprSubtractBtn.alpha = 0.3f;
            }
            processNow = usenum;
            process = processNow / processMax;
            float value = process;
            if (m_ExchangeSlider != null)
            {
                m_ExchangeSlider.sliderValue = value;

            }
            m_ExchangeSlider.onValueChange = (float a) =>
            {
                value = a;
            };
            if (processNow >= processMax)
            {
                mProcessBar.SetProcess(1);
            }
            else
            {
                mProcessBar.SetProcess(process);
            }
        }
        else
        {
            if (usenum <= 0)
            {
                if (Round(processMax * m_ExchangeSlider.sliderValue, 0) < 0.5f)
                {
                    BtnStatus[1].SetActive(true);
                    BtnStatus[0].SetActive(false);
                    m_sprSubtractBtn.alpha = 0.3f;
                    return;
                }
            }
            if (Round(processMax * m_ExchangeSlider.sliderValue, 0) > 0.5f)
            {
                usenum = (int)Round(processMax * m_ExchangeSlider.sliderValue, 0) - 1;
            }
            else
            {
                usenum--;
            }

            if (interfaceType==3)
            {
                m_labExchangeNum.text = (usenum * times).ToString();
                m_labGoodsPrice.text = usenum.ToString();
            }
            else
            {
                m_labExchangeNum.text = usenum.ToString();
                m_labGoodsPrice.text = (int.Parse(price) * usenum).ToString();
            }
            
            if (usenum > 0)
            {
                m_sprSubtractBtn.alpha = 1;
            }
            else
            {
                BtnStatus[1].SetActive(true);
                BtnStatus[0].SetActive(false);
                m_sprSubtractBtn.alpha = 0.3f;
            }
            processNow = usenum;
            process = processNow / processMax;
            float value = process;
            if (m_ExchangeSlider != null)
            {
                m_ExchangeSlider.sliderValue = value;

            }
            m_ExchangeSlider.onValueChange = (float a) =>
            {
                value = a;
            };
            if (processNow >= processMax)
            {
                mProcessBar.SetProcess(1);
            }
            else
            {
                mProcessBar.SetProcess(process);
            }
        }
    }
    /// <summary>
    /// Opens a consume dialog whose text names totalPrice and the goods name. Only a result of 2
    /// from it sends the mode's request, and each request is answered by OnGoodsExchange.
    /// </summary>
    public void OnClickRight()
    {
        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/PropInfoBox/PropConsumeBoxPrefab", UILayer.ZOrder.Layer_Dialogue, (layer) =>
        {

            // The second value gets an NGUI colour prefix; the stone mode replaces this whole
            // message with its own text below.
            var containString = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("Pray_ExchangItems_ExchangeTips"), new string[] { totalPrice, "[ffdf7e]" + goodsname });
            var subButtonNameText = LanguageSystem.Instance.IDTable.GetUIString("Use");
            var propConsumeBox = layer.GetComponent<PropConsumeBox>();
            propConsumeBox.m_texPropIcon.gameObject.transform.localPosition = new Vector3(-42, 52, propConsumeBox.m_texPropIcon.transform.localPosition.z);
            if(GameClient.Instance.m_strLanguage == "en")
            {
                propConsumeBox.m_texPropIcon.gameObject.transform.localPosition = new Vector3(-115, 52, propConsumeBox.m_texPropIcon.transform.localPosition.z);
            }
            if(interfaceType == 3)
            {
                containString= LanguageSystem.Instance.IDTable.GetUIString("DiamondExchange_ExchangeTips");
            }
            propConsumeBox.Init(containString, (interfaceType == 2 || interfaceType == 3) ? "000" : "9001", interfaceType == 3 ? false : true, "", subButtonNameText, (ret) =>
            {
                if (ret == 2)
                {
                    var data = new WWWForm();
                    if (interfaceType == 1)
                    {
                        data.AddField("Uid", UserData.Instance.Info.UID);
                        data.AddField("StoreId", id);
                        // Amount is parsed from the count label, which Update keeps at the
                        // slider's rounded count.
                        data.AddField("Amount", int.Parse(m_labExchangeNum.text.ToString()));
                        GameServer.Instance.Request("InoriStore.php?do=PointExchange", data, OnGoodsExchange);
                    }
                    else if (interfaceType == 2)
                    {
                        data.AddField("Uid", UserData.Instance.Info.UID);
                        data.AddField("StoreId", id);
                        data.AddField("Amount", int.Parse(m_labExchangeNum.text.ToString()));
                        data.AddField("Type", praytype);
                        GameServer.Instance.Request("Inori.php?do=PTExchange", data, OnGoodsExchange);
                    }
                    else
                    {
                        // The stone request sends only totalPrice, the rounded step count.
                        data.AddField("InoriStoneNum", totalPrice);
                        GameServer.Instance.Request("InoriExchange.php?do=StoneExchangeCash", data, OnGoodsExchange);                   
                    }
                }

            });
        });
    }
    /// <summary>
    /// A failed response leaves the box open. On success, a tip opens on the medium layer and
    /// Confirm is called. The mode then decides what follows: back to the shop view for points,
    /// closing low-layer boxes and going back to the pray view for PT, and a user info refresh for
    /// stones.
    /// </summary>
    void OnGoodsExchange(GameServer.Response res)
    {
        if (!res.Success)
            return;
        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", UILayer.ZOrder.Layer_MessageBox_Medium, (box) =>
        {
            box.GetComponent<AlphaBox>().Init("Pray_havesended", "dialog_sclose");
        });
        Confirm();
        if (interfaceType == 1)
        {
            UISystem.Instance.BackwardTo("GUI/Pray/PrayShop");
        }
        else if (interfaceType == 2)
        {
            UISystem.Instance.CloseAllMessagebox(UILayer.ZOrder.Layer_MessageBox_Low);
            UISystem.Instance.BackwardTo("GUI/Pray/Pray");
        }
        else
        {
            UserData.Instance.RequestUserInfo();
        }
    }
    void OnClickClose()
    {
        Confirm();
    }
    
    /// <summary>
    /// Recomputes the chosen count from the slider each frame and writes the count, price,
    /// remaining stock and totalPrice, so dragging the slider needs no handler of its own. It
    /// parses point and price every frame, so one of the init methods must run first.
    /// </summary>
    void Update()
    {

        if (interfaceType != 3)
        {
            // Unlimited point goods leave stock at 0 on a fresh box, so this branch runs with
            // processMax as the base. For limited goods, price 100, stock 4 all affordable and the
            // slider at 0.5 give count 2, totalPrice 200 and a stock label of 2.
            if (int.Parse(point) >= stock * int.Parse(price))
            {
                m_labExchangeNum.text = Round((!isUnlimited ? stock : processMax) * m_ExchangeSlider.sliderValue, 0).ToString();
                totalPrice = (int.Parse(price) * Round((!isUnlimited ? stock : processMax) * m_ExchangeSlider.sliderValue, 0)).ToString();
                m_labGoodsPrice.text = (int.Parse(price) * Round((!isUnlimited ? stock : processMax) * m_ExchangeSlider.sliderValue, 0)).ToString();
                m_labStock.text = (stock - Round(stock * m_ExchangeSlider.sliderValue, 0)).ToString();
            }
            else
            {
                // When the points fall short of the whole stock, buytimes is the base: buytimes 2,
                // price 100 and the slider at 0.5 give count 1 and totalPrice 100.
                m_labExchangeNum.text = Round((!isUnlimited ? buytimes : processMax) * m_ExchangeSlider.sliderValue, 0).ToString();
                totalPrice =(int.Parse(price) * Round((!isUnlimited ? buytimes : processMax) * m_ExchangeSlider.sliderValue, 0)).ToString();
                m_labGoodsPrice.text = (int.Parse(price) * Round((!isUnlimited ? buytimes : processMax) * m_ExchangeSlider.sliderValue, 0)).ToString();
                m_labStock.text = (stock - Round(buytimes * m_ExchangeSlider.sliderValue, 0)).ToString();
            }
        }
        else
        {            
                // The stone mode also syncs usenum with the slider, so the step handlers start
                // from a drag. The count label is the step count times the quotient.
                m_labExchangeNum.text = (times * Round((!isUnlimited ? stock : processMax) * m_ExchangeSlider.sliderValue, 0)).ToString();
                totalPrice = Round(processMax * m_ExchangeSlider.sliderValue, 0).ToString();
                m_labGoodsPrice.text = Round(processMax * m_ExchangeSlider.sliderValue, 0).ToString();
                usenum =(int)Round(processMax * m_ExchangeSlider.sliderValue, 0);
        }
        
        // The button pair follows whether the rounded count on the stock or unlimited cap is at
        // least 1.
        if (Round((!isUnlimited ? stock : processMax) * m_ExchangeSlider.sliderValue, 0) > 0.5f)
        {
            m_sprSubtractBtn.alpha = 1;
            BtnStatus[1].SetActive(false);
            BtnStatus[0].SetActive(true);
        }
        else
        {
            m_sprSubtractBtn.alpha = 0.3f;
            BtnStatus[1].SetActive(true);
            BtnStatus[0].SetActive(false);
        }
    }

    /// <summary>
    /// Rounds half up at the given number of decimal digits by flooring value times 10^digits plus
    /// 0.5: Round(2.5, 0) is 3, Round(3.14159, 2) is 3.14, and Round(-2.5, 0) is -2.
    /// </summary>
    public static float Round(float value, int digits = 1)
    {
        float mult = Mathf.Pow(10.0f, digits);
        return Mathf.FloorToInt(value * mult + 0.5f) / mult;
    }
}
