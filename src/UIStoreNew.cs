/*
 * Drives a shop window with four tabs: one lists goods from the game server, and three list paid
 * packs and gifts fetched per payment channel from the PassportPay service. OnLoad starts the
 * coupon, tips, goods and channel requests. GetPassportPayChannels and GetPassportProducts fill
 * StoreController's channel and tabShopDic tables, counting pending callbacks in
 * GetPassportProductsNum. When the last callback returns, hasGetAllPPData is set and any tab click
 * that arrived early is replayed through toWillType. showAllPayChannels and showItemList then
 * build the channel buttons and item grid. showDetail, OnBuy and the coupon methods handle the
 * detail panel and payment.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LitJson;
using static UISystem;
using UnityEngine;
using ZFramework.Utilities;
using UnityEngine.Networking;
using PP;

public class UIStoreNew : UIWindow
{
	/// <summary>
	/// Tab background slots whose positions showShopIndex copies onto the tab buttons;
	/// showShopIndex reads four entries by index.
	/// </summary>
	public GameObject[] shopTypeBg=new GameObject[4];
	/// <summary>
	/// Tab buttons in tab order; each must have "name_chs" and "name_en" children, because OnLoad
	/// switches them by language.
	/// </summary>
	public GameObject[] shopTypeBtn=new GameObject[4];

	public UILabel m_labelCoins;
	public UILabel m_labelCash;
	public UILabel m_labelInoriStone;
	public UILabel m_labelTicket;
	public UILabel m_labelContract;
	public UILabel m_labShopName_chs;//商城名
	public UILabel m_labShopName_en;//商城名
	public UILabel m_labShopTips;//商店老板说的话
	public UITexture m_texCharacter;

	/// <summary>
	/// Channel buttons with their sprite and label at the same index; changeChannel restyles every
	/// element, so the three arrays must have equal length.
	/// </summary>
	public UIButton[] payChannelBtn = new UIButton[3];
	public UISprite[] payChannelSpr = new UISprite[3];
	public UILabel[] payChannelLab = new UILabel[3];
	public Dictionary<int, string> m_dic_Btm_Channel = new Dictionary<int, string>();//支付渠道能显示几条就放几条(最多3条)

	/// <summary>
	/// Entries from the "buyGiftAct" object of the shop.php NewShop reply, keyed by gift or product
	/// id; showItemList draws a matching grid entry with an activity frame above the plain items.
	/// </summary>
	private Dictionary<string, LitJson.JsonData> buyGiftActDic = new Dictionary<string, LitJson.JsonData>();
	/// <summary>
	/// Goods from shop.php GetGoods keyed by GoodsId, rebuilt on every reply; tab 2 lists these,
	/// and OnGUIBuy and OnRefresh look entries up here.
	/// </summary>
	private Dictionary<string, StoreGoods> m_dictGoods = new Dictionary<string, StoreGoods>();
	public GameObject m_prefabItem;
	public GameObject m_pobjDiamondExchange;
	public UIGrid m_gridItem;
	public UIDraggablePanel m_drgpanelItems;
	public GameObject m_pobjCardShow;
	public GameObject m_adBtn;
	/// <summary>
	/// Becomes true only when every Passport products and gifts request has answered; tabs 0, 1 and
	/// 3 defer their clicks until then.
	/// </summary>
	private bool hasGetAllPPData = false;
	private int GetPassportProductsNum = 0;//当前渠道PP请求回调次数
	private int repetShowNum = 0;//重复展示购买界面

	/// <summary>
	/// Index into m_dic_Btm_Channel, which is the button position and not a pcId.
	/// </summary>
	private int curChannel;//支付渠道序号
	private string curChanneName;//当前渠道的名字
	/// <summary>
	/// Selected tab: 0 to 3, with 2 meaning the server goods list; showViewByTips matches it to
	/// shopboss type curTable + 1.
	/// </summary>
	private int curTable;//类型序号
	
	//记录状态，等到返回PP数据后进行下步操作
	private bool willChangeShopIdex = false;
	/// <summary>
	/// Tab to open once Passport data arrives: 1 to 4 map to tabs 0 to 3, and 0 means none.
	/// </summary>
	private int willChangeType = 0;

	/// <summary>
	/// Amounts NetSBuy takes off the local balances after a successful purchase; in a ten-times
	/// batch each nonzero one is replaced by TenTimesBatchCost.
	/// </summary>
	private int m_n32CutCoins;
	private int m_n32CutCash;
	private int m_n32CutTicket;
	private int m_n32CutContract;
	private string m_strCardIDs;
	private string m_strContractBasicSkill;
	private string m_strFragIDs;
	private string m_strSelectID;
	/// <summary>
	/// Set for 3 seconds by NetSBuy; while set, OnGUIBuy ignores clicks.
	/// </summary>
	private bool OpenStoreMsf_lock = false;

	//详情面板
	private bool isBuyGift = true;
	/// <summary>
	/// Gift shown by the detail panel when isBuyGift is true; OnApplicationFocus may replace it
	/// with a fresh copy.
	/// </summary>
	private GoodsData giftData;
	private GoodsData productData;
	private string couponId;
	private string path;
	private Dictionary<string, LitJson.JsonData> ItemInfoDic = new Dictionary<string, LitJson.JsonData>();
	public GameObject m_prefabDetail;
	public UILabel m_labGiftTitle;
	public UILabel m_labGiftLeftTips;
	public StringIDLabel m_labGiftRightTips;
	public UITexture m_pobjBanner;
	public UILabel m_LabMoney;
	public GameObject m_LabMoneyBottom;
	public UILabel m_LabMoneyOld;
	public UILabel m_LabMoneyOldLine;
	public UIStoreNewIcon m_preObjMaterials;
	public UIGrid m_gridItem_Icon;
	public UIDraggablePanel m_drgpanelIcon;
	/// <summary>
	/// Three-second debounce flag for OnBuy.
	/// </summary>
	private bool isBuyInterval = false;
	/// <summary>
	/// Last shop.php NewShop reply; showViewByTips reads its "shopboss" array. It stays null until
	/// that reply arrives.
	/// </summary>
	private LitJson.JsonData TipsData;
	public GameObject m_tips;
	/// <summary>
	/// Maps channel names to sort keys; lower keys come first, and showAllPayChannels gives names
	/// not listed here 100.
	/// </summary>
	private Dictionary<string, int> payChannel_Config;

	//优惠券
	public GameObject m_Discount_Btn;
	public UILabel m_CurPrice;
	public UILabel m_DiscountPrice;
	public UIPanel m_gridUiPanel;
	public GameObject m_prefabDiscountResonance;
	public GameObject m_prefabDiscountDetail;
	public UIGrid m_prefabDiscountListGrid;
	public UILabel discountPrice;
	public UILabel discountAmount;
	/// <summary>
	/// Index into UserInfo.DiscountCouponList of the coupon committed for payment, or -1 for none;
	/// OnBuy passes it to PayByPassportForProduct.
	/// </summary>
	public int checkNum;
	/// <summary>
	/// Coupon highlighted in the open coupon list; ConfirmDiscountBtn copies it into checkNum, and
	/// closing resets it to checkNum.
	/// </summary>
	public int selectNum;
	/// <summary>
	/// Coupon entries built by showDiscountDetailBtn, indexed like DiscountCouponList;
	/// closeDiscountDetailBtn destroys and clears them.
	/// </summary>
	private List<DiscountCoupon> discountList = new List<DiscountCoupon>();

    /// <summary>
    /// Sets up the window and starts loading. If the app supports coupons, the coupon list is
    /// awaited first, so the tips, goods and channel requests only begin after it returns.
    /// </summary>
    protected override async void OnLoad(Navigation op)
    {
		//获取passport通道缓存配置
		init_payChannel_Config();
		getUserInfo();

		m_adBtn.gameObject.SetActive(false);
		// Loading is released by the UISystem.Instance.OnLoadOK calls in the completion paths of
		// NetSGetGoods, GetPassportProducts and the timeout.
		op.startLoading = true;

		m_prefabDetail.gameObject.SetActive(false);

		// Only "chs" and "en" are handled; with any other language both shop-name labels and name
		// children stay as the prefab sets them.
		if (GameClient.Instance.m_strLanguage == "chs"){
			m_labShopName_chs.transform.parent.gameObject.SetActive(true);
			m_labShopName_en.transform.parent.gameObject.SetActive(false);
			for(int i=0;i<shopTypeBtn.Length;i++)
			{
				shopTypeBtn[i].transform.Find("name_chs").gameObject.SetActive(true);
				shopTypeBtn[i].transform.Find("name_en").gameObject.SetActive(false);
			}
		}
		else if (GameClient.Instance.m_strLanguage == "en"){
			m_labShopName_chs.transform.parent.gameObject.SetActive(false);
			m_labShopName_en.transform.parent.gameObject.SetActive(true);
			for(int i=0;i<shopTypeBtn.Length;i++)
			{
				shopTypeBtn[i].transform.Find("name_chs").gameObject.SetActive(false);
				shopTypeBtn[i].transform.Find("name_en").gameObject.SetActive(true);
			}
			m_labShopTips.transform.parent.gameObject.SetActive(false);
		}

        //如果当前渠道存在优惠券
        if (PassportPay.IsAppSupportCoupon(null))
        {
	        // Turns the callback-based coupon request into an awaitable task; the 0f price
	        // argument requests the list without a product price.
	        var tc = new TaskCompletionSource<bool>();
	        PassportPay.RequestDiscountCoupon(1, () =>
	        {
		        tc.SetResult(true);
	        }, 0f);
	        await tc.Task;
        }
        
		// Three independent requests begin here. Their replies may arrive in any order, which is
		// why NetSGetGoods and the Passport counter each check whether the other side has
		// finished. A 15-second timer is also queued: if the window is still on top and inited is
		// false, it shows an error box and closes the window.
		NetSGetTips();
		NetSGetGoods ();
        
        GetPassportPayChannels();

        //超时处理
        Loom.QueueOnMainThread(15f, async () => {
			// A destroyed Unity object compares equal to null, so this stops the timer from
			// touching a window that has already closed.
			if (this == null)
	        {
		        return;
	        }
            if(UISystem.Instance.TopWindow == this && inited == false)
            {
				var alphaBox = (await UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab")) as AlphaBox;
				alphaBox.Init("http_io","dialog_sclose");
				UISystem.Instance.OnLoadOK(gameObject);
				UISystem.Instance.Backward(gameObject,null);
            }
        });
	}

    /// <summary>
    /// Fetches the payment channels, then starts one products request and one gifts request for
    /// every returned channel.
    /// </summary>
    private void GetPassportPayChannels()
    {
	    // Reset so tabs opened during this reload wait again for complete data.
	    hasGetAllPPData = false;
        PassportPay.GetPayChannels(result =>
        {
            if (result.Success == false)
            {
                PassportServer.ShowPassportError("passport_" + result.ReturnCode, null);
                return;
            }
            // The callback reads this path without checking that it exists; a reply of the wrong
            // shape fails here.
            JsonData channels = result.data["returnObjs"]["PAY_CHANNEL"];
            //0809iOS 阿拉伯语直接请求会返回String类型
            if (channels.IsString)
            {
	            channels = JsonMapper.ToObject(channels.ToString());
            }
            //清空数据
            Singleton<StoreController>.Instance.m_dicPayChannel.Clear();
            // The counter is reset before any product requests start, so callbacks from an earlier
            // load cannot mix with the new total.
            GetPassportProductsNum = 0;
            for (int i = 0; i < channels.Count; i++)
            {
	            // The "微信" channel is kept only on Android and iPhone players. APPLE_IAP is left
	            // out of the button table but still gets product requests in the second loop.
	            if (channels[i]["payChannel"].ToString() == "微信" && (Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer))
	            {
		            continue;
	            }
	            //APPLE_IAP 渠道不展示
	            if (channels[i]["payChannel"].ToString() != "APPLE_IAP")
	            {
		            Singleton<StoreController>.Instance.m_dicPayChannel.Add(channels[i]["pcId"].ToString(), channels[i]["payChannel"].ToString());
	            }
            }
            //第二大项数据清除（因为用了延时刷新所以不能放在下面请求回调里）
            Singleton<StoreController>.Instance.tabShopDic.Clear();
            // This loop walks every returned channel, including those skipped above, so tabShopDic
            // can hold pcIds that never get a button; showAllPayChannels only shows pcIds present
            // in both tables.
            for (int i = 0; i < channels.Count; i++)
            {
	            string pcId = channels[i]["pcId"].ToString();
	            GetPassportProducts(pcId);
            }
        });
    }


    /// <summary>
    /// Issues two Passport requests for one channel: products, keyed by productId, and gifts, keyed
    /// by giftId. Both go into tabShopDic[payID][tabShop]. Each request adds one to
    /// GetPassportProductsNum and its callback takes one away. For example, with two channels the
    /// count reaches 4, and only the fourth callback marks the data complete.
    /// </summary>
    private void GetPassportProducts(string payID)
    {
	    // Counted before the request is sent, so a quick reply cannot bring the count to zero
	    // while other channels are still pending.
	    GetPassportProductsNum++;
	    string _payId = payID;
        //先获取礼包数据
        PassportPay.GetProductsForChannel(_payId, result =>
        {
            // Every exit path, success or error, decrements and runs the same completion check, so
            // one failing channel does not leave the window loading.
            if (result.Success == false)
            {
	            PassportServer.ShowPassportError("passport_" + result.ReturnCode, null);
	            GetPassportProductsNum--;
	            if (GetPassportProductsNum <= 0)
	            {
		            this.hasGetAllPPData = true;
		            toWillType();
		            UISystem.Instance.OnLoadOK(this.gameObject);
	            }
	            return;
            }
            //91303渠道号对应的商品数据不存在。配置错误造成的原因。屏蔽掉。继续下面正确的流程。
            if (result.ReturnCode == "91303")
            {
	            GetPassportProductsNum--;
	            if (GetPassportProductsNum <= 0)
	            {
		            this.hasGetAllPPData = true;
		            toWillType();
		            UISystem.Instance.OnLoadOK(this.gameObject);
	            }
	            return;
            }

            // Products use the "PRODUCTS" array, and gifts below use "GIFTS".
            JsonData gifts = result.data["returnObjs"]["PRODUCTS"];
            //0809iOS 阿拉伯语直接请求会返回String类型
            if (gifts.IsString)
            {
	            gifts = JsonMapper.ToObject(gifts.ToString());
            }

            for (int i = 0; i < gifts.Count; i++)
            {
	            GoodsData data = new GoodsData(gifts[i], false, false);
	            data.payID = _payId;
	            // Inner tables are created on demand; a repeated productId for the same tab
	            // overwrites the earlier entry.
	            if(!Singleton<StoreController>.Instance.tabShopDic.ContainsKey(payID))
	            {
		            Singleton<StoreController>.Instance.tabShopDic.Add(payID,new Dictionary<int, Dictionary<string, GoodsData>>());
	            }
	            if(!Singleton<StoreController>.Instance.tabShopDic[payID].ContainsKey(data.tabShop))
	            {
		            Singleton<StoreController>.Instance.tabShopDic[payID].Add(data.tabShop,new Dictionary<string, GoodsData>());

	            }
	            Singleton<StoreController>.Instance.tabShopDic[payID][data.tabShop][data.productId] = data;
            }
            GetPassportProductsNum--;
            if (GetPassportProductsNum <= 0)
            {
	            this.hasGetAllPPData = true;
	            toWillType();
	            UISystem.Instance.OnLoadOK(this.gameObject);
            }
        });
        
        //再获取商品数据
        GetPassportProductsNum++;
        
        //ucgame 不需要等待商品数据
        if (GameClient.Instance.m_eAuthPlatforms == GameClient.AuthPlatform.UCGame)
        {
            // On UCGame the gifts request is removed from the count at once, so completion does
            // not wait for it. Its callback still decrements later, and the <= 0 checks allow the
            // counter to go below zero.
            GetPassportProductsNum--;
            if (GetPassportProductsNum <= 0)
            {
                this.hasGetAllPPData = true;
                toWillType();
                UISystem.Instance.OnLoadOK(this.gameObject);
            }
        }
        // Gift callback: same error and 91303 handling as above, but gifts are stored under
        // giftId, so a gift and a product can sit in the same tab under different keys.
        PassportPay.GetProductsForChannelNew(_payId, result =>
        {
            if (result.Success == false)
            {
	            PassportServer.ShowPassportError("passport_" + result.ReturnCode, null);
	            GetPassportProductsNum--;
	            if (GetPassportProductsNum <= 0)
	            {
		            this.hasGetAllPPData = true;
		            toWillType();
		            UISystem.Instance.OnLoadOK(this.gameObject);
	            }

	            return;
            }
            //91303渠道号对应的商品数据不存在。配置错误造成的原因。屏蔽掉。继续下面正确的流程。
            if (result.ReturnCode == "91303")
            {
	            GetPassportProductsNum--;
	            if (GetPassportProductsNum <= 0)
	            {
		            this.hasGetAllPPData = true;
		            toWillType();
		            UISystem.Instance.OnLoadOK(this.gameObject);
	            }

	            return;
            }

            JsonData gifts = result.data["returnObjs"]["GIFTS"];
            //0809iOS 阿拉伯语直接请求会返回String类型
            if (gifts.IsString)
            {
	            gifts = JsonMapper.ToObject(gifts.ToString());
            }

            string itemIds = "";
            for (int i = 0; i < gifts.Count; i++)
            {
	            GoodsData data = new GoodsData(gifts[i], false,true);
	            data.payID = _payId;
	            if (i == 0)
	            {
		            itemIds = data.productId;
	            }
	            else
	            {
		            itemIds = itemIds + "_" + data.productId;
	            }
	            if(!Singleton<StoreController>.Instance.tabShopDic.ContainsKey(payID))
	            {
		            Singleton<StoreController>.Instance.tabShopDic.Add(payID,new Dictionary<int, Dictionary<string, GoodsData>>());
	            }
	            if(!Singleton<StoreController>.Instance.tabShopDic[payID].ContainsKey(data.tabShop))
	            {
		            Singleton<StoreController>.Instance.tabShopDic[payID].Add(data.tabShop,new Dictionary<string, GoodsData>());
	            }
	            // Keyed by giftId. showItemList matches buyGiftActDic keys against these keys, so
	            // activity ids must use the same id space.
	            Singleton<StoreController>.Instance.tabShopDic[payID][data.tabShop][data.giftId] = data;
            }
            GetPassportProductsNum--;
            if (GetPassportProductsNum <= 0)
            {
	            this.hasGetAllPPData = true;
	            toWillType();
	            UISystem.Instance.OnLoadOK(this.gameObject);
            }
        });
    }

    /// <summary>
    /// Rebuilds the channel buttons. Channels are sorted by their payChannel_Config key, and only
    /// those that have products in tabShopDic are kept. Button i is mapped to the pcId of the i-th
    /// kept channel, the button is labelled, and the first one is selected. For example, ALIPAY_WEB
    /// (5), GOOGLE_IAP (15) and an unknown name (100) appear in that order.
    /// </summary>
    void showAllPayChannels()
	{
		List<string> shopLabels = new List<string>();


		List<PayChannelsItem> itemLis = new List<PayChannelsItem>();

		foreach (KeyValuePair<string, string> item in Singleton<StoreController>.Instance.m_dicPayChannel)
		{
			string PayName = item.Value;
			// Channels not in the config sort after all listed ones; OrderBy is stable, so ties
			// keep their dictionary order.
			int index = 100;
			if (payChannel_Config.ContainsKey(PayName))
			{
				index = payChannel_Config[PayName];
			}
			itemLis.Add(new PayChannelsItem()
			{
				PcId=item.Key,
				Name = PayName,
				index = index
			});
		}
		//对结果进行从小到大的排序
		foreach (var res in itemLis.OrderBy(x=>x.index))
		{
			// Channels without a tabShopDic entry get no button, which also drops pcIds whose
			// products or gifts all failed.
			string index = res.PcId;
			Debug.Log("排序后的结果"+res.PcId+res.Name+res.index.ToString());
			foreach (string key in Singleton<StoreController>.Instance.tabShopDic.Keys)
			{
				if (key == index)
				{
					shopLabels.Add(index);
					break;
				}
			}
		}

		// A new map is built on every call, so button indexes from earlier builds become invalid.
		m_dic_Btm_Channel = new Dictionary<int, string>();
		// Every button is hidden first; only the first shopLabels.Count buttons are shown again,
		// and extra channels beyond the button count are dropped.
		for(int i=0;i<payChannelBtn.Length;i++){
			payChannelBtn[i].gameObject.SetActive(false);
			if(i<shopLabels.Count){
				// The label uses the channel's payChannel name; names not in the switch keep the
				// generic "ui_recharge_pay" text.
				string channelTitle = Singleton<StoreController>.Instance.m_dicPayChannel[shopLabels[i]];
				string s = LanguageSystem.Instance.IDTable.GetUIString("ui_recharge_pay");
				switch(channelTitle){
					case "ALIPAY":
						s = LanguageSystem.Instance.IDTable.GetUIString("ui_recharge_alipay");
						break;
					case "ALIPAY_WEB":
						s = LanguageSystem.Instance.IDTable.GetUIString("ui_recharge_alipay");
						break;
					case "PAYPAL":
						s = LanguageSystem.Instance.IDTable.GetUIString("ui_recharge_paypal");
						break;					
					case "PAYPAL_EC":
						s = LanguageSystem.Instance.IDTable.GetUIString("ui_recharge_paypal");
						break;
					case "GOOGLE_IAP":
						s = LanguageSystem.Instance.IDTable.GetUIString("ui_recharge_google");
						break;
					case "APPLE_IAP":
						s = LanguageSystem.Instance.IDTable.GetUIString("ui_recharge_applepay");
						break;
					case "微信":
						s = LanguageSystem.Instance.IDTable.GetUIString("ui_recharge_wechat");
						break;
				}
				payChannelLab[i].text = s;

				payChannelBtn[i].gameObject.SetActive(true);
				m_dic_Btm_Channel.Add(i,shopLabels[i]);
			}
		}
		// This selects the first channel button after a rebuild, when some channel has products.
		if (m_dic_Btm_Channel.Count > 0)
		{
			OnClickbtn1();
		}
	}
    
	/// <summary>
	/// Runs when the window is shown again. If a gacha has finished, it opens the continue-buy
	/// window with the last purchase's card ids, fragments and batch flag, then refreshes the
	/// balances.
	/// </summary>
	protected override void OnRefresh (Navigation op)
	{
		// Set by OnGatchaOver and cleared here, so the continue-buy window opens once per finished
		// gacha.
		if (isGatchaOver)
        {
            isGatchaOver = false;
			UISystem.Instance.CreateWindow("GUI/Store/UIStoreContinueBuy", layer =>
			{
				var continueBuy = layer.GetComponent<UIStoreContinueBuy>();
				StoreGoods storeGoods = this.m_dictGoods[this.m_strSelectID];
				continueBuy.SetCards(this.m_strCardIDs,this.m_strFragIDs,storeGoods,this.isTenTimesBatch,this.m_strContractBasicSkill);
			});
        }
        showUserInfo();
        getUserInfo();
	}

    /// <summary>
    /// Loads the server-side goods list. It also drives the first display: it always opens tab 2,
    /// and it ends loading if the Passport data is already complete.
    /// </summary>
    private void NetSGetGoods()
    {
        GameServer.Instance.Request("shop.php?do=GetGoods", null, ret =>
        {
            // A failed goods request closes the whole window, because tab 2 is the tab opened by
            // default.
            if (ret.NetError || !ret.Success)
            {
                UISystem.Instance.OnLoadOK(gameObject);
                UISystem.Instance.Backward(gameObject, null);
                return;
            }
            if (ret.Success)
            {
	            // Cleared only on success. A duplicate GoodsId in one reply makes Add throw.
	            this.m_dictGoods.Clear();
                for (var i = 0; i < ret.Data.Count; i++)
                {
                    StoreGoods good = new StoreGoods(ret.Data[i]);
                    this.m_dictGoods.Add(good.GoodsId, good);
                }
            }
	        // This opens tab 2 on every reply, including the refresh after each purchase.
	        OnClickKapai();
            // If Passport data finished first, its completion call ran before the goods existed,
            // so the deferred tab and the end of loading are handled here instead.
            if (hasGetAllPPData)
            {
	            toWillType();
	            UISystem.Instance.OnLoadOK(gameObject);
            }
        });
    }
    public GameObject buyGiftAct;
    /// <summary>
    /// Rebuilds the item grid for the current tab and channel. Tab 2 lists m_dictGoods. Other tabs
    /// list tabShopDic entries for the selected channel: activity-framed items first, then the
    /// rest. If the channel is missing or the list comes out empty, channel buttons are rebuilt
    /// after 0.5 s.
    /// </summary>
    void showItemList(){
        // Unity Destroy is deferred, so DetachChildren below is what empties the grid right away,
        // making new item names and Reposition ignore the old entries.
        for (int i = 0; i < m_gridItem.transform.childCount; i++)
        {
            Destroy(m_gridItem.transform.GetChild(i).gameObject);
        }
        // Activity frames are siblings of the grid rather than children, so they are removed
        // separately.
        BuyGiftAct[] oldBuyGiftActs = m_gridItem.transform.parent.GetComponentsInChildren<BuyGiftAct>();
        if (oldBuyGiftActs != null)
        {
	        foreach (BuyGiftAct buyGiftActObj in oldBuyGiftActs)
	        {
		        Destroy(buyGiftActObj.gameObject);
	        }
        }
        m_gridItem.transform.DetachChildren();
		// Fixed start position; the activity rows below shift it further down.
		m_gridItem.transform.localPosition = new Vector3(-283, 121, 0);

		
		// Tab 2 does not depend on the payment channel.
		if(curTable==2){
			foreach (var key in m_dictGoods.Keys)
			{
				var storeGoods = m_dictGoods[key];
				var item = NewItem();
				item.Init(storeGoods);
			}
		}
		else{

			string paychannel="";
			try
			{
				// Throws when no button exists at curChannel, for example before any channel data
				// arrived. The catch retries the channel build after 0.5 s.
				paychannel = m_dic_Btm_Channel[curChannel];
			}
			catch (Exception)
			{
				GameClient.Instance.NextTick(() =>
				{
					showAllPayChannels();
				}, 0.5f);
				return;
			}

			
			// gateway is the payChannel name, which is passed to each item.
			string gateway = Singleton<StoreController>.Instance.m_dicPayChannel[paychannel];
			int itemNum = 0;
			// Returns before Reposition when the channel has nothing in this tab, which leaves an
			// empty grid.
			if(!Singleton<StoreController>.Instance.tabShopDic[paychannel].ContainsKey(curTable))
			{
				return;
			}
			Dictionary<string, GoodsData> curShopdic = Singleton<StoreController>.Instance.tabShopDic[paychannel][curTable];
			int nowShowNum = 0;
			float cellHeight = m_gridItem.cellHeight;//因为showItemList是动态做的 所以是动态创建ui去展示
			// Each activity gift with a matching id gets a frame in the grid's parent, stacked one
			// cellHeight apart from y = 0. For example, with a cellHeight of 150 and two matches,
			// the frames sit at 0 and -150.
			foreach (KeyValuePair<string,LitJson.JsonData> jdb in buyGiftActDic)
			{
				string tObjID = jdb.Key;
				if (curShopdic.ContainsKey(tObjID))
				{
					// The framed item itself is still created in the grid by NewItem, so the grid
					// needs its own offset below.
					GameObject buyGiftActObj = Instantiate(buyGiftAct,m_gridItem.transform.parent);
					buyGiftActObj.name = "buyGiftAct"+nowShowNum.ToString("000");
					buyGiftActObj.transform.localScale = Vector3.one;
					buyGiftActObj.transform.localPosition = new Vector3(0,-nowShowNum*cellHeight,0);
					UIStoreNewItem tNewItem = NewItem();
					tNewItem.InitPP(curShopdic[tObjID],gateway);
					buyGiftActObj.GetComponent<BuyGiftAct>().Init(tNewItem, jdb.Value);
					nowShowNum++;
				}
			}
			// The grid moves down by one cell per frame so that plain items start below the
			// frames; with two frames and a cellHeight of 150, it moves 300 units lower.
			m_gridItem.transform.localPosition -= new Vector3(0,nowShowNum*cellHeight,0);
			// Ids handled as activity frames above are skipped here so no item is listed twice.
			foreach (KeyValuePair<string,GoodsData> kbv in curShopdic)
			{
				if (!buyGiftActDic.ContainsKey(kbv.Key))
				{
					// With LevelUPAwardStatus set, the gift whose type string (quotes removed)
					// equals this exact text is hidden; every other gift is listed and counted.
					if (kbv.Value.giftType != null
					    && UserData.Instance.Info.LevelUPAwardStatus
					    && kbv.Value.giftType.Replace("\"", "") == "{fixed:{10:{518:1}}}\n"
					) //现在是等级礼包 {fixed:{10:{518:1}}} 不是先打钱而是领取
					{
					}
					else
					{
						NewItem().InitPP(kbv.Value,gateway);
						itemNum++;
					}
				}
			}
			// Only plain items are counted, so a tab with activity frames alone also retries.
			// repetShowNum is never reset, so the window allows at most three retries in total.
			if(itemNum==0 && repetShowNum < 3)
			{
				repetShowNum++;
				GameClient.Instance.NextTick(() =>
				{
					showAllPayChannels();
				}, 0.5f);
				return;
			}
		}

		m_gridItem.Reposition();
		m_drgpanelItems.ResetPosition();
	}

	/// <summary>
	/// Creates one grid entry under the grid and shares ItemInfoDic with it. The name is the child
	/// count after insertion, so the first entry after a clear is "001", which keeps grid order by
	/// creation.
	/// </summary>
	UIStoreNewItem NewItem(){
		var item = Instantiate(m_prefabItem, m_gridItem.transform).transform;
		item.name = m_gridItem.transform.childCount.ToString("000");
		item.localScale=Vector3.one;
		item.localPosition=Vector3.zero;
		item.localRotation=Quaternion.identity;

		// Passes the reference and not a copy; NetSGetTips later assigns a new dictionary, which
		// items created before it do not see.
		item.GetComponent<UIStoreNewItem>().ItemInfoDic=ItemInfoDic;
		return item.GetComponent<UIStoreNewItem>();
	}
	void OnClickbtn1(){
		changeChannel(0);
	}
	void OnClickbtn2(){
		changeChannel(1);
	}
	void OnClickbtn3(){
		changeChannel(2);
	}

	/// <summary>
	/// Selects a channel button by position, stores its payChannel name in curChanneName for the
	/// coupon check, restyles all buttons and redraws the list. A position missing from
	/// m_dic_Btm_Channel throws.
	/// </summary>
	void changeChannel(int idx=0){
		curChannel = idx;
		curChanneName = Singleton<StoreController>.Instance.m_dicPayChannel[m_dic_Btm_Channel[curChannel]];
		for(int i=0;i<payChannelBtn.Length;i++){
			if(i==curChannel){
				payChannelSpr[i].spriteName = "yeqian_xuanzhong";
				payChannelLab[i].color =Color.white;
			}else{
				payChannelSpr[i].spriteName = "yeqian_weixuanzhong";
				payChannelLab[i].color =new Color(100/255f,117/255f,124/255f,1);
			}
		}
		showItemList();
	}

	/// <summary>
	/// Rotates the four tab buttons so that the chosen tab takes one fixed slot.
	/// </summary>
	void showShopIndex(int TableIndex=0){
		curTable = TableIndex;

		for(int i=0;i<4;i++){
			Vector3 vec3;
			vec3 = new Vector3();
			//0,1,2,3右中左上
			int wz= (5 - curTable + i) % 4;
			vec3 = shopTypeBg[wz].transform.localPosition;
			shopTypeBtn[i].transform.localPosition=  new Vector3(vec3.x,vec3.y,-1);
		}
	}

	/// <summary>
	/// Replays a tab click stored while Passport data was loading, then clears the request so it
	/// runs only once.
	/// </summary>
	private void toWillType()
	{
		if(willChangeShopIdex)
		{
			if(willChangeType==1)
			{
				OnClickHeishi();
			}
			else if(willChangeType==2)
			{
				OnClickJinnzhuan();
			}
			else if(willChangeType==3)
			{
				OnClickKapai();
			}
			else if(willChangeType==4)
			{
				OnClickMibao();
			}
			willChangeShopIdex=false;
			willChangeType=0;
		}
	}
	/// <summary>
	/// Opens tab 0 ("Special Packs"). The panels are switched before the data check, so they are
	/// already correct while the click waits.
	/// </summary>
	public void OnClickHeishi(){
		// Sends only when UserInfo.NewbieTaskShow is set, and ignores the reply. The request goes
		// out again when a deferred click is replayed.
		if (UserInfo.NewbieTaskShow)
            GameServer.Instance.Request("shop.php?do=BlackMarketShop", null);
        m_pobjDiamondExchange.SetActive(false);
		m_pobjCardShow.SetActive(false);
		// Stores the click and returns; toWillType calls this method again once hasGetAllPPData
		// becomes true.
		if(!hasGetAllPPData){
			willChangeShopIdex=true;
			willChangeType=1;
			return;
		}
		showShopIndex(0);
		if(GameClient.Instance.m_strLanguage == "chs"){
			this.m_labShopName_chs.text = "黑市";
		}else if(GameClient.Instance.m_strLanguage == "en"){
			m_labShopName_en.text = "Special Packs";
		}

        ResourceSystem.LoadAsync("UIAtlas/Store/ren_hs", asset=>
        {
            m_texCharacter.mainTexture = asset as Texture;
        });

		showAllPayChannels();
		showViewByTips();
	}

	/// <summary>
	/// Opens tab 1 ("Buy Diamond") with the diamond exchange panel; it defers like tab 0.
	/// </summary>
	public void OnClickJinnzhuan(){
		m_pobjDiamondExchange.SetActive(true);
		m_pobjCardShow.SetActive(false);
		if(!hasGetAllPPData){
			willChangeShopIdex=true;
			willChangeType=2;
			return;
		}
		showShopIndex(1);
		if(GameClient.Instance.m_strLanguage == "chs"){
			this.m_labShopName_chs.text = LanguageSystem.Instance.IDTable.GetUIString("ui_NewShop_jzsc");
		}else if(GameClient.Instance.m_strLanguage == "en"){
			// The exchange panel is moved only for English. The position set here stays for later
			// visits to this tab.
			m_pobjDiamondExchange.transform.localPosition = new Vector3(-330,-100,0);
			m_labShopName_en.text = "Buy Diamond";
		}
        ResourceSystem.LoadAsync("UIAtlas/Store/ren_jzsc", asset=>
        {
            m_texCharacter.mainTexture = asset as Texture;
        });

		showAllPayChannels();
		showViewByTips();
	}

	/// <summary>
	/// Opens tab 2 ("Normal Packs"). It never defers, because its list comes from m_dictGoods and
	/// not from Passport.
	/// </summary>
	public void OnClickKapai(){

		m_pobjDiamondExchange.SetActive(false);
		m_pobjCardShow.SetActive(true);
		showShopIndex(2);
		if(GameClient.Instance.m_strLanguage == "chs"){
			this.m_labShopName_chs.text = "卡牌商城";
		}else if(GameClient.Instance.m_strLanguage == "en"){
			m_labShopName_en.text = "Normal Packs";
		}
        ResourceSystem.LoadAsync("UIAtlas/Store/ren_kpsc", asset=>
        {
            m_texCharacter.mainTexture = asset as Texture;
        });

        // Only the buttons are hidden; m_dic_Btm_Channel and curChannel are kept for the next
        // Passport tab.
        for (int i = 0; i < payChannelBtn.Length; i++)
        {
            payChannelBtn[i].gameObject.SetActive(false);
        }
        //卡牌商城不需要展示购买方式
        showItemList();
		showViewByTips();

	}
	/// <summary>
	/// Opens tab 3 ("Material Packs"); it defers like tab 0.
	/// </summary>
	public void OnClickMibao(){
		m_pobjDiamondExchange.SetActive(false);
		m_pobjCardShow.SetActive(false);
		if(!hasGetAllPPData){
			willChangeShopIdex=true;
			willChangeType=4;
			return;
		}
		showShopIndex(3);
		if(GameClient.Instance.m_strLanguage == "chs"){
			this.m_labShopName_chs.text = "秘宝商店";
		}else if(GameClient.Instance.m_strLanguage == "en"){
			m_labShopName_en.text = "Material Packs";
		}
        ResourceSystem.LoadAsync("UIAtlas/Store/ren_mbsd", asset=>
        {
            m_texCharacter.mainTexture = asset as Texture;
        });

		showAllPayChannels();
		showViewByTips();
	}

	void OnClickClose()
    {
        UISystem.Instance.Backward(gameObject, null);
    }

    /// <summary>
    /// Asks the server for the exchange rate; the reply goes to OnDiamondExchange.
    /// </summary>
    void OnClickDiamondExchange()
    {
        GameServer.Instance.Request("InoriExchange.php?do=GetChangeInfoByStone", null, OnDiamondExchange);
    }

    /// <summary>
    /// Opens the exchange box with the current stone balance and the two amounts from the reply; a
    /// failed reply opens nothing.
    /// </summary>
    void OnDiamondExchange(GameServer.Response res)
    {
        if (!res.Success)
            return;

        // int.Parse throws if either field is missing or not a whole number.
        var inoriStoneNum = int.Parse(res.Data["InoriStoneChangeNum"].ToString());
        var diamondNum = int.Parse(res.Data["StoneChangeToCashNum"].ToString());
        UISystem.Instance.CreateMessageBox(
            "GUI/Pray/ExchangItems_MsgBox", layer =>
            {
                layer.GetComponent<ExchangItems_MsgBox>().DiamondExchangeInit(
                    UserData.Instance.Info.InoriStone, inoriStoneNum,
                    diamondNum);
            });
    }

    /// <summary>
    /// Consumed by OnRefresh.
    /// </summary>
    bool isGatchaOver = false;

    void OnGatchaOver()
    {
        isGatchaOver = true;
    }

    /// <summary>
    /// Set by NetSBuy; OnRefresh passes it to the continue-buy window.
    /// </summary>
    public bool isTenTimesBatch
    {
        get;
        protected set;
    }

    /// <summary>
    /// Checks balances for a server good and opens the purchase box. For every currency with a
    /// positive price, the balance must cover price + Add * Count. For example, Coins 100, Add 10
    /// and Count 3 need 130 coins. The ten-times option is hidden when TenTimesBatchCost is 0 or
    /// below, or when any priced balance is below it.
    /// </summary>
    void OnGUIBuy(string goodsId)
    {
	    // Blocks new purchases for 3 seconds after NetSBuy starts.
	    if (OpenStoreMsf_lock == true)
	    {
		    return;
	    }
        m_strSelectID = goodsId;
        // Throws if goodsId is not in the last goods list.
        StoreGoods gData = m_dictGoods[goodsId];
        // Starts true and can only be turned off below.
        bool showTenTimesBatch = true;
        if(gData.TenTimesBatchCost <= 0)
        {
	        showTenTimesBatch = false;
        }
        if(gData.Coins>0)
        {
            // The first balance that is too low shows its own message and stops; later currencies
            // are not checked.
            if (UserData.Instance.Info.Coins < (gData.Coins + gData.Add * gData.Count))
            {
                UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", layer =>
                {
                    layer.GetComponent<AlphaBox>().Init("没有足够的金币", null);
                });
                return;
            }
            if (UserData.Instance.Info.Coins < gData.TenTimesBatchCost){
	            showTenTimesBatch = false;
            }
        }
        if(gData.Cash>0)
        {
            if (UserData.Instance.Info.Cash < (gData.Cash + gData.Add*gData.Count))
            {
                UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/CancelRechargeBoxPrefab", layer =>
                {
                    layer.GetComponent<CancelRechargeBox>().Init("没有足够的游戏币");
                });
                return;
            }
            if (UserData.Instance.Info.Cash < gData.TenTimesBatchCost){
	            showTenTimesBatch = false;
            }
        }
        if(gData.Ticket>0)
        {
            if (UserData.Instance.Info.Ticket < (gData.Ticket + gData.Add*gData.Count))
            {
                UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", layer =>
                {
                    layer.GetComponent<AlphaBox>().Init("你还没有魔幻劵", "dialog_sclose");
                });
                return;
            }
            if (UserData.Instance.Info.Ticket < gData.TenTimesBatchCost){
	            showTenTimesBatch = false;
            }
        }
        if(gData.ConTicket>0)
        {
            if (UserData.Instance.Info.ContractTicket < (gData.ConTicket + gData.Add*gData.Count))
            {
                UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", layer =>
                {
                    layer.GetComponent<AlphaBox>().Init("没有足够的契约券", "dialog_sclose");
                });
                return;
            }
            if (UserData.Instance.Info.ContractTicket < gData.TenTimesBatchCost){
	            showTenTimesBatch = false;
            }
        }
        
        
        
        // An open Store_MsgBox is reused. Otherwise MsgBoxUI is taken from the creation callback,
        // which must have run before the next line reads it.
        var MsgBoxUI = GameObject.Find("Store_MsgBox");
        if (MsgBoxUI == null)
        {
            UISystem.Instance.CreateMessageBox("GUI/Store/Store_MsgBox", layer =>
            {
                MsgBoxUI = layer.gameObject;
            });
        }
        var MsgBox = MsgBoxUI.GetComponent<Store_MsgBox>();

        MsgBox.Init(gData,showTenTimesBatch);
        
        // Reply 1 buys once and 10 buys the ten-times batch; any other reply does nothing.
        MsgBox.SetCallback(ret =>
        {
            if (ret == 1)
            {
                NetSBuy(gData,false);
            }else if (ret == 10)
            {
	            NetSBuy(gData,true);
            }
        });
    }

    /// <summary>
    /// Sends the purchase, then takes the price off the local balances, refreshes the goods, and
    /// opens the card reveal window with the cards from the reply.
    /// </summary>
    void NetSBuy(StoreGoods goodData,bool buyTen)
    {
	    //点击购买后的3秒内点击购买按钮无效
	    OpenStoreMsf_lock = true;
	    GameClient.Instance.NextTick(() =>
	    {
		    OpenStoreMsf_lock = false;
	    }, 3f);

	    // Stored on the window because OnRefresh later passes it to the continue-buy window.
	    this.isTenTimesBatch = buyTen;
        this.m_n32CutCoins = goodData.Coins;
        this.m_n32CutCash = goodData.Cash;
        this.m_n32CutTicket = goodData.Ticket;
        this.m_n32CutContract = goodData.ConTicket;
        // A ten-times batch charges TenTimesBatchCost in every currency that has a nonzero price,
        // not ten times the single price.
        if (this.isTenTimesBatch)
        {
	        if (this.m_n32CutCoins > 0)
	        {
                this.m_n32CutCoins = goodData.TenTimesBatchCost;
	        }
	        if (this.m_n32CutCash > 0)
	        {
                this.m_n32CutCash = goodData.TenTimesBatchCost;
	        }
	        if (this.m_n32CutTicket > 0)
	        {
                this.m_n32CutTicket = goodData.TenTimesBatchCost;
            }
	        if (this.m_n32CutContract > 0)
	        {
                this.m_n32CutContract = goodData.TenTimesBatchCost;
            }
        }
        
        // Loading ends when the reply arrives, success or not.
        UISystem.Instance.StartLoading(gameObject);
        WWWForm form = new WWWForm();
        form.AddField("GoodsId", goodData.GoodsId);
        form.AddField("Chip", "1");
        if (this.isTenTimesBatch)
        {
	        form.AddField("TenTimesBatch", 1);
        }
        GameServer.Instance.Request("shop.php?do=Buy", form, ret =>
        {
            UISystem.Instance.OnLoadOK(gameObject);
            if (ret.Success)
            {
	            //直接提交只要cost请求成功就刷新  不然会出现买完了还能继续买的情况 商品的cost和获取不是原子的
                NetSGetGoods();
                DebugLog.Log(ret.Body.ToJson());
                // Balances are lowered locally instead of being reloaded; showUserInfo shows the
                // result at once.
                UserData.Instance.Info.Coins -= this.m_n32CutCoins;
                UserData.Instance.Info.Cash -= this.m_n32CutCash;
                UserData.Instance.Info.Ticket -= this.m_n32CutTicket;
                UserData.Instance.Info.ContractTicket -= this.m_n32CutContract;
                showUserInfo();
                
                // Data is cast straight to string, so the reply must carry card ids as a string.
                m_strCardIDs =(string)ret.Data;
                m_strContractBasicSkill = null;
                if (ret.Body.Contains("ConCondition"))
                {
	                m_strContractBasicSkill = ret.Body["ConCondition"].ToString();
                }
                if (ret.Body.Contains("chips"))
	                m_strFragIDs = ret.Body["chips"].ToString();
                UISystem.Instance.CreateWindow("GUI/CommonWindows/CardRuneBorn/CardRuneBornWindowPrefab",
	                layer =>
	                {
		                var bornWin = layer as CardRuneBornWindow;
                        // Card ids are split on "_". An id with an "&" part gets storeLevel 15
                        // from the id before the "&"; a plain id gets storeLevel 10 only when it
                        // is a contract card. For example, "12_34&2" gives card 12 unchanged
                        // (unless it is a contract card) and card 34 at level 15.
                        string[] card_ids = this.m_strCardIDs.Split('_');
                        List<CardData> list = new List<CardData>();
		                foreach (var strid in card_ids)
		                {
			                var id_ext_data = strid.Split('&');
			                CardData tCardData;
			                if (id_ext_data.Length == 1)
			                {
				                tCardData = Singleton<CardDataBase>.Instance.GetCardForID(strid);
				                if (tCardData.isContract)
				                {
					                tCardData.storeLevel = 10;
				                }
				                list.Add(tCardData);
			                }
			                else
			                {
				                tCardData = Singleton<CardDataBase>.Instance.GetCardForID(id_ext_data[0]);
				                tCardData.storeLevel = 15;
				                list.Add(tCardData);
			                }
		                }
		                bornWin.InitGatcha(list);
	                });
            }
        });
    }

	/// <summary>
	/// Opens the detail panel for a Passport gift.
	/// </summary>
	void OnGUIBuyGift(GoodsData _data)
	{
		isBuyGift = true;
		this.giftData = _data;
		showDetail();
	}

	/// <summary>
	/// Opens the detail panel for a Passport product with the coupon id chosen on the item. When
	/// coupons are supported, the coupon list is reloaded first, using the product price, and
	/// showDetail runs in its callback.
	/// </summary>
	void OnGUIBuyProducts(UIStoreNewItem.Product _data)
	{
		isBuyGift = false;
		this.productData = _data.data;
		this.couponId = _data.couponId;

		//如果需要判断优惠券是否有效。
		if (PassportPay.IsAppSupportCoupon(null))
		{
			// float.Parse uses the current culture and throws on a price it cannot read.
			PassportPay.RequestDiscountCoupon(1,
				showDetail, float.Parse(this.productData.productDefaultPrice));
		}
		else
		{
			showDetail();
		}
	}

	/// <summary>
	/// Adds one reward icon under the icon grid; type, amount, id and the random flag are passed to
	/// UIStoreNewIcon.Init.
	/// </summary>
	UIStoreNewIcon NewIcon(string _type,string _num,string _id="",bool random = false)
	{
		var item = Instantiate(m_preObjMaterials);
		item.transform.parent = m_gridItem_Icon.transform;
		item.transform.localScale=Vector3.one;
		item.transform.localPosition=new Vector3(0,0,0);
		item.GetComponent<UIStoreNewIcon>().Init(_type,_num,_id, random);
		return item;
	}
	//解码时间戳。Passport商品接口返回的是时间戳
	public DateTime GetPPTime(string timeStamp) {
		DateTime dateTimeStart = new DateTime(1970, 1, 1);
		// Four zeros are appended, which multiplies the value by 10,000 and turns milliseconds
		// into 100-ns ticks. For example, "1000" gives 10,000,000 ticks, which is one second after
		// 1970-01-01. That date has no Kind, and ToLocalTime treats it as UTC.
		long lTime = long.Parse(timeStamp + "0000");
		TimeSpan toNow = new TimeSpan(lTime);
		return dateTimeStart.Add(toNow).ToLocalTime();
	}
	/// <summary>
	/// Fills the detail panel. Gifts show the sale window, the purchase limit, the current and old
	/// price, and reward icons parsed from giftType. Products show one icon by productType, the
	/// month-card days and, for type 88, the coupon price. The reward grid is cleared in both
	/// branches before icons are added.
	/// </summary>
	void showDetail()
	{
		m_prefabDetail.gameObject.SetActive(true);
		getUserInfo();

		m_pobjBanner.mainTexture=Resources.Load("UIAtlas/Store/storebanner",typeof(Texture))as Texture;
		m_LabMoney.gameObject.SetActive(true);
		m_LabMoneyBottom.SetActive(true);
		if (isBuyGift) {
			m_Discount_Btn.SetActive(false);
			m_labGiftTitle.text = giftData.productName.Replace("\n", "");
			m_labGiftLeftTips.gameObject.SetActive(false);
			// A timestamp of "0" means no limit: no endDate hides the tip, and a startDate of "0"
			// shows only the end time.
			if (giftData.data["endDate"].ToString() != "0")
			{
				m_labGiftLeftTips.gameObject.SetActive(true);
				if (giftData.data["startDate"].ToString() != "0")
					m_labGiftLeftTips.text = GetPPTime(giftData.data["startDate"].ToString()).ToString("yyyy-MM-dd HH:mm:ss") + "-" + GetPPTime(giftData.data["endDate"].ToString()).ToString("yyyy-MM-dd HH:mm:ss") + LanguageSystem.Instance.IDTable.GetUIString("ui_NewShop_Limit_Sell"); //从UTC转成本地时间 运维传过来的是UTC时间
				else
					m_labGiftLeftTips.text = GetPPTime(giftData.data["endDate"].ToString()).ToString("yyyy-MM-dd HH:mm:ss") + LanguageSystem.Instance.IDTable.GetUIString("ui_NewShop_Limit_Sell_Before"); //从UTC转成本地时间 运维传过来的是UTC时间
			}
			m_labGiftRightTips.gameObject.SetActive(false);
			// Missing limitNum shows as 0. The three limit modes use the same format with
			// different string ids, and any other mode leaves the tip hidden.
			string buyedNum = "0";
			if(giftData.data.Contains("limitNum"))
			{
				buyedNum = giftData.data["limitNum"].ToString();
			}

			if (giftData.data["limitMode"].ToString() == "day")
			{
				m_labGiftRightTips.gameObject.SetActive(true);
				m_labGiftRightTips.stringID = "ui_NewShop_Limit_Daily";
				m_labGiftRightTips.Format(giftData.data["limitMax"].ToString());
				m_labGiftRightTips.text += "(" + buyedNum + "/" + giftData.data["limitMax"].ToString() + ")";
			}
			if (giftData.data["limitMode"].ToString() == "week")
			{
				m_labGiftRightTips.gameObject.SetActive(true);
				m_labGiftRightTips.stringID = "ui_NewShop_Limit_Week";
				m_labGiftRightTips.Format(giftData.data["limitMax"].ToString());
				m_labGiftRightTips.text += "(" + buyedNum + "/" + giftData.data["limitMax"].ToString() + ")";
			}
			if (giftData.data["limitMode"].ToString() == "month")
			{
				m_labGiftRightTips.gameObject.SetActive(true);
				m_labGiftRightTips.stringID = "ui_NewShop_Limit_Month";
				m_labGiftRightTips.Format(giftData.data["limitMax"].ToString());
				m_labGiftRightTips.text += "(" + buyedNum + "/" + giftData.data["limitMax"].ToString() + ")";
			}

			// The banner is looked up by the product name with line breaks removed, which must
			// match a key in ItemInfoDic.
			string name = giftData.productName.Replace("\n", "");
			requestIcon(name);
			string currency = "";
			// Only CNY and USD get a symbol; any other currency shows the bare number.
			if (giftData.productDefaultCurrency.ToUpper() == "CNY")
			{
				currency = "¥";
			}
			else if (giftData.productDefaultCurrency.ToUpper() == "USD")
			{
				currency = "$";
			}
			m_LabMoney.text = currency + giftData.productDefaultPrice;
			m_LabMoneyOld.text = currency + giftData.data["showPrice"].ToString();

			for (int i = 0; i < m_gridItem_Icon.transform.childCount; i++)
			{
				Destroy(m_gridItem_Icon.transform.GetChild(i).gameObject);
			}
			// Detach makes the grid empty at once, because Destroy takes effect later.
			m_gridItem_Icon.transform.DetachChildren();
			m_gridItem_Icon.Reposition();
			m_drgpanelIcon.ResetPosition();
			JsonData Gtype;
			// giftType may be JSON text with line breaks or already an object. If parsing fails,
			// the raw value is used.
			try
			{
				Gtype = JsonMapper.ToObject(giftData.data["giftType"].ToString().Replace("\n", ""));
			}
			catch (Exception)
			{
				Gtype = giftData.data["giftType"];
			}

			// Keys under "fixed" are reward types. Types 1, 2, 3, 88, 11, 12 and 13 are plain
			// amounts. Types 4, 5, 7 and 10 hold id-to-amount maps, one icon each. Type 110 also
			// shows the month-card days, and type 89 is a list of id-to-amount maps. Other keys
			// get no icon.
			if (Gtype.Contains("fixed"))
			{
				JsonData gFixed = Gtype["fixed"];
				foreach (DictionaryEntry de in (IDictionary)gFixed)
				{
					string gFKey = de.Key as string;
					JsonData gFValue = gFixed[gFKey];
					if (gFKey == "1" || gFKey == "2" || gFKey == "3" || gFKey == "88")
					{
						NewIcon(gFKey, gFValue.ToString());
					}
					else if (gFKey == "4" || gFKey == "5" || gFKey == "7" || gFKey == "10")
					{

						foreach (DictionaryEntry de1 in (IDictionary)gFValue)
						{
							string gF1Key = de1.Key as string; //是谁
							JsonData gF1Value = gFValue[gF1Key]; //数量
							NewIcon(gFKey, gF1Value.ToString(), gF1Key);
						}
					}
					else if (gFKey == "11" || gFKey == "12" || gFKey == "13")
					{
						NewIcon(gFKey, gFValue.ToString());
					}
					else if (gFKey == "110")
					{
						NewIcon(gFKey, gFValue.ToString());
						// Rounds the time left up to whole days. For example, 2 days and 3 hours
						// give 3, and exactly 2 days give 2. A remainder of one second alone does
						// not round up, and an expired card gives 0.
						int cardLastDay = 0; //计算剩余天数
						if (UserData.Instance.Info.CardExpire > UserData.Instance.Now)
						{
							TimeSpan cardExpireSpan = UserData.Instance.Info.CardExpire - UserData.Instance.Now;
							cardLastDay = cardExpireSpan.Days;
							if (cardExpireSpan.Hours > 0 || cardExpireSpan.Minutes > 0 || cardExpireSpan.Seconds > 1)
							{
								cardLastDay++;
							}

						}
						m_labGiftLeftTips.gameObject.SetActive(true);
						string[] ls = new string[1];
						ls[0] = cardLastDay.ToString();
						m_labGiftLeftTips.text = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("ui_recharge_monthCardTime"), ls);
					}
					else if (gFKey == "89"){
						// Each element of the array is its own id-to-amount map, and every pair
						// becomes an icon.
						for(int k=0;k<gFValue.Count;k++)
						{
							foreach (DictionaryEntry de1 in (IDictionary)gFValue[k])
							{
								NewIcon(gFKey, de1.Value.ToString(),de1.Key.ToString());
							}
						}
					}
				}
			}
			// Under "random", each type holds an "ids" string split on "_". An optional "&" suffix
			// is the amount shown, defaulting to "1"; for example, "5&3_6" gives id 5 with 3 and
			// id 6 with 1, both flagged random.
			if (Gtype.Contains("random"))
			{
				JsonData gRandom = Gtype["random"];
				foreach (DictionaryEntry de in (IDictionary)gRandom)
				{
					string gRdKey =de.Key as string;
					var ids = gRandom[gRdKey]["ids"].ToString().Split('_');
					foreach (var tId in ids)
					{
						var tExtData = tId.Split('&');
						string tRently = "1";
						if (tExtData.Length > 1)
						{
							tRently = tExtData[1];
						}

						NewIcon(gRdKey, tRently, tExtData[0],true);
					}
				}
			}
			m_gridItem_Icon.Reposition();
			m_drgpanelIcon.ResetPosition();
			// With more than six icons, the bouncing hint starts to show that the list scrolls.
			if (m_gridItem_Icon.transform.childCount > 6) {
				showDownTips();
			} else {
				m_tips.SetActive(false);
			}
		} else {
			// Product branch. The discount button and old price stay hidden unless a type 88
			// product has a usable coupon.
			m_Discount_Btn.SetActive(false);
			m_tips.SetActive(false);
			m_labGiftTitle.text = productData.productName.Replace("\n", "");
			m_labGiftLeftTips.gameObject.SetActive(false);
			m_labGiftRightTips.gameObject.SetActive(false);

			string name = productData.productName.Replace("\n", "");
			requestIcon(name);
			m_LabMoneyOld.gameObject.SetActive(false);
			m_LabMoneyOldLine.gameObject.SetActive(false);
			// Unlike gifts, an unknown currency shows its upper-case code.
			string currency = productData.productDefaultCurrency.ToUpper();
			if (productData.productDefaultCurrency.ToUpper() == "CNY")
			{
				currency = "¥";
			}
			else if (productData.productDefaultCurrency.ToUpper() == "USD")
			{
				currency = "$";
			}
			m_LabMoney.text = currency + " " + productData.productDefaultPrice;

			for (int i = 0; i < m_gridItem_Icon.transform.childCount; i++)
			{
				Destroy(m_gridItem_Icon.transform.GetChild(i).gameObject);
			}
			m_gridItem_Icon.transform.DetachChildren();
			m_gridItem_Icon.Reposition();
			m_drgpanelIcon.ResetPosition();
			// Type 1 shows its productPoint amount with icon type "2".
			if (productData.productType == "1") //石头礼包
			{
				NewIcon("2", productData.productPoint);
			}
			if (productData.productType == "88") //聚财
			{
				NewIcon(productData.productType, productData.productPoint);
	            // Finds the item's coupon in the user's list. An id that is not found leaves
	            // checkNum and selectNum at their previous values.
	            if (couponId != "")
	            {
		            for (int i = 0; i < UserInfo.DiscountCouponList.Count; i++)
		            {
			            if (couponId == UserInfo.DiscountCouponList[i]["couponId"].ToString())
			            {
				            checkNum = i;
				            selectNum = i;
			            }

		            }
	            }
	            else
	            {
		            checkNum = -1;
                    selectNum = -1;
                }
	            
	            //如果当前渠道存在优惠券
	            if (PassportPay.IsAppSupportCoupon(curChanneName)
	                && UserInfo.DiscountCouponList.Count > 0
	                && checkNum != -1)
	            {
		            // When the coupon applies, the discount button replaces the plain price.
		            m_LabMoney.gameObject.SetActive(false);
		            m_LabMoneyBottom.SetActive(false);
		            m_Discount_Btn.SetActive(true);
		            string finalPrice = ""; //优惠后的价格
		            // Type 1 is a ratio out of 10: price / 10 * ratio. For example, price 30 with
		            // ratio 8 gives 24.00.
		            if (UserInfo.DiscountCouponList[checkNum]["couponType"].ToString() == "1")
		            {
			            //折扣
			            float discount = (float.Parse(productData.productDefaultPrice) / 10) *
			                             float.Parse(
				                             UserInfo.DiscountCouponList[checkNum]["discountRatio"].ToString());
			            finalPrice = discount.ToString("f2");
			            //打完折后就默认选中当前的下标代表折扣生效
			            clickDiscountCoupon(selectNum);
		            }
		            else if (UserInfo.DiscountCouponList[checkNum]["couponType"].ToString() == "2")
		            {
			            // Type 2 applies only when the price reaches fullAmount. For example,
			            // fullAmount 30 with discountAmount 5 turns price 30 into 25.00, while
			            // price 20 keeps the plain price.
			            if (float.Parse(productData.productDefaultPrice) <
			                float.Parse(UserInfo.DiscountCouponList[checkNum]["fullAmount"].ToString()))
			            {
				            //满减 没条件
				            m_LabMoney.gameObject.SetActive(true);
				            m_LabMoneyBottom.SetActive(true);
				            m_Discount_Btn.SetActive(false);
			            }
			            else
			            {
				            //满减 满足条件优惠
				            string disAmount = UserInfo.DiscountCouponList[checkNum]["discountAmount"].ToString();
				            finalPrice = (float.Parse(productData.productDefaultPrice) - float.Parse(disAmount))
					            .ToString("f2");
				            clickDiscountCoupon(selectNum);
                        }
		            }

		            m_CurPrice.text = productData.productDefaultPrice;
		            m_DiscountPrice.text = LanguageSystem.Instance.IDTable.GetUIString("ui_NewShop_Discount_5") +
		                                   currency + finalPrice;
	            }
	            else
	            {
		            m_Discount_Btn.SetActive(false);
	            }

            }

            // Month-card product: one icon, plus the remaining days rounded up as in the gift
            // branch.
            if (productData.productType == "110") //月卡
			{
				NewIcon("110", "1");
				int cardLastDay = 0; //计算剩余天数
				if (UserData.Instance.Info.CardExpire > UserData.Instance.Now)
				{
					TimeSpan cardExpireSpan = UserData.Instance.Info.CardExpire - UserData.Instance.Now;
					cardLastDay = cardExpireSpan.Days;
					if (cardExpireSpan.Hours > 0 || cardExpireSpan.Minutes > 0 || cardExpireSpan.Seconds > 1)
					{
						cardLastDay++;
					}

				}
				m_labGiftLeftTips.gameObject.SetActive(true);
				string[] ls = new string[1];
				ls[0] = cardLastDay.ToString();
				m_labGiftLeftTips.text = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("ui_recharge_monthCardTime"), ls);
			}
			// Type 222 shows a type "4" icon whose id is productPoint.
			if (productData.productType == "222")
			{
				NewIcon("4", "1", productData.productPoint);
			}
			m_gridItem_Icon.Reposition();
			m_drgpanelIcon.ResetPosition();
		}
	}
	/// <summary>
	/// Sets the banner from ItemInfoDic. It uses the texture cached in UserData when present;
	/// otherwise it downloads it, and the panel keeps the default banner until then. Names without
	/// an entry keep the default banner.
	/// </summary>
	void requestIcon(string name)
	{
		//图标同理GiftsData  -- 2015.12.2
		if (ItemInfoDic.ContainsKey(name))
		{
			// path records the latest request, so OnAckGetPicIcon can ignore older downloads.
			path = ItemInfoDic[name]["banner"].ToString();
			if (UserData.Instance.m_objStoreBanner.ContainsKey(path))
			{
				this.m_pobjBanner.mainTexture = UserData.Instance.m_objStoreBanner[path];
			}
			else
			{
				WebRequest.GetUrl(path, OnAckGetPicIcon);
			}
		}
	}

	/// <summary>
	/// Caches a downloaded banner and shows it. It is shown only if its URL still matches the
	/// current path, so a late reply for an item the user has left does not replace the newer
	/// banner.
	/// </summary>
	void OnAckGetPicIcon(UnityWebRequest www)
	{
		if (!string.IsNullOrEmpty(www.error))
		{
			DebugLog.Log(www.error);
		}
		else
		{
			Texture2D tex = ((DownloadHandlerTexture)www.downloadHandler).texture;

			if (www.url == path && tex != null)
			{
				UserData.Instance.AddStoreBanner(path, tex);
				this.m_pobjBanner.mainTexture = UserData.Instance.m_objStoreBanner[path];
			}
		}
	}
	/// <summary>
	/// Closes the detail panel, switches the shop tip to the "buy" text and refreshes the balances.
	/// With coupons, it first reloads the coupon list and rebuilds the item list in the callback.
	/// </summary>
	void OnClickBackButton()
	{
		//如果当前渠道存在优惠券
		if (PassportPay.IsAppSupportCoupon(null))
		{
			PassportPay.RequestDiscountCoupon(1, () =>
			{
				showItemList();
				m_prefabDetail.gameObject.SetActive(false);
				showViewByTips(true);
				getUserInfo();
			}, 0f);
		}
		else
		{
			m_prefabDetail.gameObject.SetActive(false);
			showViewByTips(true);
			getUserInfo();
		}
		
	}
	/// <summary>
	/// Pays for the item in the detail panel through the selected channel. Clicks within 3 seconds
	/// of the last one are ignored.
	/// </summary>
	async void OnBuy()
	{
		if (isBuyInterval == true)
		{
			return;
		}

		isBuyInterval = true;
		GameClient.Instance.NextTick(() =>
		{
			isBuyInterval = false;
		},3f);
		

		// The gateway comes from the channel button selected when the panel opened; a missing
		// button index throws here.
		string curpaychannel = m_dic_Btm_Channel[curChannel];
		string gateway = Singleton<StoreController>.Instance.m_dicPayChannel[curpaychannel];

		// Gifts return to the list only when the result reports isAliOrWX. Products return
		// whenever the result is true, and the checkNum coupon is sent with them.
		if (isBuyGift)
		{
			var result=await Singleton<StoreController>.Instance.PayByPassportForGift(gateway, giftData);
			if(result.isAliOrWX)
				OnClickBackButton();
		}

		else
		{
			var ret=await Singleton<StoreController>.Instance.PayByPassportForProduct(gateway,this.productData,this.checkNum);
			if(ret)
				OnClickBackButton();
		}
	}

	/// <summary>
	/// Loads the shop tips, the per-item info used for banners, and the activity gift list. It only
	/// fills data; showItemList reads buyGiftActDic on its next run.
	/// </summary>
	void NetSGetTips() {
		GameServer.Instance.Request("shop.php?do=NewShop", null, ret => {
			if(ret.NetError || !ret.Success){
				return;
			}
			if(ret.Success)
			{
				// Stored before use; showViewByTips reads it right away for the current tab.
				TipsData = ret.Data;
				showViewByTips();
				// A new dictionary is created instead of clearing the old one, so items made
				// earlier keep the previous table.
				ItemInfoDic = new Dictionary<string, LitJson.JsonData>();
				foreach (DictionaryEntry de in TipsData["shopgoods"])
				{
					string itemKey = de.Key as string;
					ItemInfoDic.Add(itemKey, TipsData["shopgoods"][itemKey]);
				}
				// Without a "buyGiftAct" key the old activity list is kept; with an empty object
				// it is cleared and the method returns.
				if(TipsData.Contains("buyGiftAct"))
				{
					buyGiftActDic.Clear();
					System.Collections.IDictionary idc1 = TipsData["buyGiftAct"];
					if (idc1.Count == 0)    return;
					foreach (DictionaryEntry de in idc1)
					{
						string kkey = (string)de.Key;
						LitJson.JsonData vvalue = (LitJson.JsonData)de.Value;
						buyGiftActDic.Add(kkey, vvalue);
					}                       
				}
			}
		});
	}
	/// <summary>
	/// Sets the shop tip from the "shopboss" entry whose type is curTable + 1, showing "buy" when
	/// isbuy is set and "welcome" otherwise. Nothing changes before TipsData arrives.
	/// </summary>
	void showViewByTips(bool isbuy=false)
	{
		// Tabs are 0-based here and 1-based in the server data; for example, tab 2 reads type "3".
		int nowTable = curTable+1;
		if(TipsData!=null&&TipsData.Contains("shopboss")){
			for(int i=0;i<TipsData["shopboss"].Count;i++){
				if(TipsData["shopboss"][i]["type"].ToString()==nowTable.ToString()){
					if(isbuy){
						m_labShopTips.text = TipsData["shopboss"][i]["buy"].ToString();
					}else{
						m_labShopTips.text = TipsData["shopboss"][i]["welcome"].ToString();
					}
				}
			}

		}
	}

	/// <summary>
	/// Only sends the request; no reply handling is attached here.
	/// </summary>
	void getUserInfo() {
		UserData.Instance.RequestUserInfo();
	}

	/// <summary>
	/// Refreshes the balance labels after a successful user-info reply.
	/// </summary>
	void OnGetUserInfo(GameServer.Response ret) {
		if(!ret.Success) {
			DebugLog.Log("Get User Info failure");
			return;
		}
		showUserInfo();
	}

	void showUserInfo() {
		m_labelCoins.text = UserData.Instance.Info.Coins.ToString();
		m_labelCash.text = UserData.Instance.Info.Cash.ToString();
		m_labelInoriStone.text = UserData.Instance.Info.InoriStone.ToString();
		m_labelTicket.text = UserData.Instance.Info.Ticket.ToString();
		m_labelContract.text = UserData.Instance.Info.ContractTicket.ToString();
	}

	/// <summary>
	/// Starts the hint loop: it clears showButtomItem so TipsDown shows and animates m_tips.
	/// </summary>
	public void showDownTips(){
	    showButtomItem = false;
	    TipsDown();
	}
	/// <summary>
	/// Hint start and end points: the hint bounces 7 units left and back.
	/// </summary>
	Vector3 upPos = new Vector3(427,-135,0);
	Vector3 downPos = new Vector3(420,-135,0);
	bool showButtomItem = true;
	/// <summary>
	/// One half of the loop: springs the hint from upPos to downPos, then TipsUp springs it back
	/// and TipsUpFinish calls TipsDown again. It repeats while showButtomItem is false.
	/// </summary>
	public void TipsDown(){
	    if(showButtomItem){
	        m_tips.SetActive(false);
	    }else{
	        m_tips.SetActive(true);
	        m_tips.transform.localPosition=upPos;
	        SpringPosition.Begin(m_tips, downPos, 40f);
	        m_tips.GetComponent<SpringPosition>().onFinished=TipsUp;
	    }
	}
	/// <summary>
	/// Return spring, slower than the outgoing one (25 against 40).
	/// </summary>
	public void TipsUp(SpringPosition sp){
	    SpringPosition.Begin(m_tips, upPos, 25f);
	    sp.onFinished=TipsUpFinish;
	}
	public void TipsUpFinish(SpringPosition sp){
	    TipsDown();
	}

	//更新支付渠道排序
	void init_payChannel_Config(){
		// Rebuilt on each load. APPLE_IAP has the lowest key, then the ALIPAY variants, then "微信".
		payChannel_Config = new Dictionary<string, int>();
		payChannel_Config.Add("APPLE_IAP", 1);
		payChannel_Config.Add("ALIPAY_MOBILE", 2);
		payChannel_Config.Add("ALIPAY_WEB_PC", 3);
		payChannel_Config.Add("ALIPAY_NATIVE", 4);
		payChannel_Config.Add("ALIPAY_WEB", 5);
		payChannel_Config.Add("微信", 10);
		payChannel_Config.Add("PAYPAL_NATIVE", 11);
		payChannel_Config.Add("PAYPAL_EC", 12);
		payChannel_Config.Add("MYCARD_WEB", 13);
		payChannel_Config.Add("TAPJOY", 14);
		payChannel_Config.Add("GOOGLE_IAP", 15);
		payChannel_Config.Add("TENPAY_WEB", 16);
		payChannel_Config.Add("YEEPAY_WEB", 17);
		payChannel_Config.Add("KRNHN", 18);
		payChannel_Config.Add("KRLG", 19);
		payChannel_Config.Add("KRKT", 20);
		payChannel_Config.Add("KRSKT", 21);
		payChannel_Config.Add("TELECOM_SMS", 22);
		payChannel_Config.Add("TELECOM_OTHERS", 23);
		payChannel_Config.Add("ANZHI", 24);
		payChannel_Config.Add("JUNKA_WEB", 25);
		payChannel_Config.Add("MM", 26);
		payChannel_Config.Add("MO9", 27);
		payChannel_Config.Add("APPDRIVER", 28);
		payChannel_Config.Add("UNION", 29);
		payChannel_Config.Add("SOHU", 30);
		payChannel_Config.Add("WINPHONE", 31);
		payChannel_Config.Add("TIANYI", 32);
		payChannel_Config.Add("UNIPAY", 33);
		payChannel_Config.Add("TIANYI_OFFLINE", 34);
		payChannel_Config.Add("NDUO", 35);
		payChannel_Config.Add("XSOLLA", 36);
		payChannel_Config.Add("PAYECO", 37);
		payChannel_Config.Add("MOL", 38);
		payChannel_Config.Add("BLACKBERRY", 39);
		payChannel_Config.Add("PEOPEL_MM_SMS", 40);
		payChannel_Config.Add("XSOLLA_WEB", 41);
		payChannel_Config.Add("FORTUMO", 42);
		payChannel_Config.Add("FACEBOOK", 43);
		payChannel_Config.Add("PAYMENTWALL", 44);
		payChannel_Config.Add("THAILAND_SMS", 45);
		payChannel_Config.Add("THAILAND_CASH_CARD", 46);
		payChannel_Config.Add("MOBIROO", 47);
		payChannel_Config.Add("QIHOO360", 48);
		payChannel_Config.Add("ONECARD", 49);
		payChannel_Config.Add("YEEFAST", 50);
		payChannel_Config.Add("CASHU", 51);
		payChannel_Config.Add("XIAOMI", 52);
		payChannel_Config.Add("XIAOCONG", 53);
		payChannel_Config.Add("SHENZHOUFU", 54);
		payChannel_Config.Add("UNIONWEB", 55);
		payChannel_Config.Add("OPENXLIVE", 56);
		payChannel_Config.Add("XBOXLIVE", 57);
		payChannel_Config.Add("BEECLOUD", 58);
		payChannel_Config.Add("GUAIMAO", 59);
		payChannel_Config.Add("XIAO7", 60);
		payChannel_Config.Add("DANGLE", 61);
		payChannel_Config.Add("YINGHE", 62);
		payChannel_Config.Add("YINGYONGBAO", 63);
		payChannel_Config.Add("WANME", 64);
		payChannel_Config.Add("KONGREGATE", 65);
		payChannel_Config.Add("HUAWEI", 66);
		payChannel_Config.Add("OPPO", 67);
		payChannel_Config.Add("CHONGCHONG", 68);
		payChannel_Config.Add("QUICK", 69);
		payChannel_Config.Add("STEAM", 77);
		payChannel_Config.Add("荣耀", 78);

	}

	void OnClickedAd()
	{
	}

	/// <summary>
	/// When the app regains focus, it reloads activity gifts and rebuilds the list when any were
	/// shown. If a gift's detail panel is open, it fetches that channel's gifts again and updates
	/// the panel.
	/// </summary>
	private void OnApplicationFocus(bool focus)
	{
		if (!focus)
		{
			return;
		}
		//重新请求下新商城活动数据
		if (buyGiftActDic!=null && buyGiftActDic.Count!=0)
		{
			// Only reloads when activities were already shown; an empty or missing list leaves
			// buyGiftActDic unchanged.
			GameServer.Instance.Request("shop.php?do=NewShop", null, ret =>
			{
				if(ret.Success)
				{
					TipsData = ret.Data;
					if(TipsData.Contains("buyGiftAct"))
					{
						buyGiftActDic.Clear();
						System.Collections.IDictionary idc1 = TipsData["buyGiftAct"];
						if (idc1.Count == 0)    return;
						foreach (DictionaryEntry de in idc1)
						{
							string kkey = (string)de.Key;
							LitJson.JsonData vvalue = (LitJson.JsonData)de.Value;
							buyGiftActDic.Add(kkey, vvalue);
						}
						showItemList();
					}
				}
			});
		}

		//如果详情面板打开着，需要重新判断商品是否需要显示，以免影响背景活动刷新的优惠数据
		if (m_prefabDetail.gameObject.activeInHierarchy && giftData != null)
		{
			// Loading starts inside the callback, not before the request, and every exit below
			// ends it.
			PassportPay.GetProductsForChannelNew(giftData.payID, result =>
			{
				UISystem.Instance.StartLoading(gameObject);
				if (result.Success == false)
				{
					UISystem.Instance.OnLoadOK(gameObject);
					return;
				}
				//91303渠道号对应的商品数据不存在。配置错误造成的原因。屏蔽掉。继续下面正确的流程。
				if (result.ReturnCode == "91303")
				{
					UISystem.Instance.OnLoadOK(gameObject);
					return;
				}

				JsonData gifts = result.data["returnObjs"]["GIFTS"];
				//0809iOS 阿拉伯语直接请求会返回String类型
				if (gifts.IsString)
				{
					gifts = JsonMapper.ToObject(gifts.ToString());
				}

				for (int i = 0; i < gifts.Count; i++)
				{
					GoodsData data = new GoodsData(gifts[i], false, true);
					// Only the gift currently on display is updated; it is written back only if
					// tabShopDic already holds it, so removed gifts are not added again.
					if (data.giftId == this.giftData.giftId)
					{
						data.payID = this.giftData.payID;
						this.giftData = data;
						int tabShop = data.tabShop;
						string payID = data.payID;
						string giftId = data.giftId;
						if (!Singleton<StoreController>.Instance.tabShopDic.ContainsKey(payID))
						{
							return;
						}
						if (!Singleton<StoreController>.Instance.tabShopDic[payID].ContainsKey(tabShop))
						{
							return;
						}
						if (!Singleton<StoreController>.Instance.tabShopDic[payID][tabShop].ContainsKey(giftId))
						{
							return;
						}

						Singleton<StoreController>.Instance.tabShopDic[payID][tabShop][giftId] = data;
						showDetail();
						showItemList();
						break;
					}
				}

				UISystem.Instance.OnLoadOK(gameObject);
			});
		}
	}

	//显示优惠券信息按钮
	void showDiscountDetailBtn()
	{
		// Builds one coupon entry per user coupon and opens the list. Each entry is named by its
		// index, so clickDiscountCoupon indexes match discountList positions. Only the checkNum
		// coupon starts highlighted, and only if its entry reports IsActive.
		for (int i = 0; i < UserInfo.DiscountCouponList.Count; i++)
		{
			GameObject go = Instantiate(m_prefabDiscountResonance);
			go.transform.name = i.ToString();
			go.transform.parent = m_prefabDiscountListGrid.transform;
			go.transform.localScale = Vector3.one;
			go.transform.localPosition = new Vector3(0, 0, 0);
			var enterCoupon = go.GetComponent<DiscountCoupon>();
			enterCoupon.Init(UserInfo.DiscountCouponList[i], productData, clickDiscountCoupon);
			//激活项
			if (i == checkNum && enterCoupon.IsActive)
			{
				// The entry calls clickDiscountCoupon when chosen; it was set up with productData
				// so it can judge its own validity.
				enterCoupon.SetChecked(true);
				enterCoupon.SetActivate(true);
			}

			discountList.Add(enterCoupon);
		}

		//优惠券详情面板显示最新的优惠券信息
		RefreshDiscountInfo(checkNum);

		// The list replaces the discount button until closeDiscountDetailBtn runs.
		m_prefabDiscountDetail.SetActive(true);
		//购买按钮隐藏
		m_Discount_Btn.SetActive(false);
		//重新排版
		m_prefabDiscountListGrid.Reposition();
        // Resets the scroll view clip and position so the list opens at the top.
        m_gridUiPanel.clipRange = new Vector4(0, 36.175f, m_gridUiPanel.clipRange.z, m_gridUiPanel.clipRange.w);
        m_gridUiPanel.transform.localPosition = Vector3.zero;
    }

    //关闭优惠券信息界面
    void closeDiscountDetailBtn()
	{
		// Throws away the highlight, recomputes the price for checkNum, then closes the list and
		// destroys its entries. Requires checkNum >= 0.
		selectNum = checkNum;
		string finalPrice = "";
		// The same price rule as showDetail, except that type 2 is not checked against fullAmount
		// here.
		if (UserInfo.DiscountCouponList[checkNum]["couponType"].ToString() == "1")
		{
			//折扣
			float discount = (float.Parse(productData.productDefaultPrice) / 10) *
			                 float.Parse(UserInfo.DiscountCouponList[checkNum]["discountRatio"].ToString());
			finalPrice = discount.ToString("f2");
		}
		else if (UserInfo.DiscountCouponList[checkNum]["couponType"].ToString() == "2")
		{
			//满减
			string disAmount = UserInfo.DiscountCouponList[checkNum]["discountAmount"].ToString();
			finalPrice = (float.Parse(productData.productDefaultPrice) - float.Parse(disAmount)).ToString("f2");
		}

		m_CurPrice.text = productData.productDefaultPrice;
		// Always uses "¥", unlike showDetail, which uses the product currency.
		m_DiscountPrice.text = LanguageSystem.Instance.IDTable.GetUIString("ui_NewShop_Discount_5") + "¥" + finalPrice;
		m_prefabDiscountDetail.SetActive(false);
		//购买按钮显示
		m_Discount_Btn.SetActive(true);
		//清空优惠券列表项
		for (int i = 0; i < discountList.Count; i++)
		{
			// The list is rebuilt from scratch the next time it opens.
			Destroy(discountList[i].gameObject);
		}

		discountList.Clear();
	}
    /// <summary>
    /// Updates the final price and saving for one coupon. Type 1 saves price / 10 * (10 - ratio);
    /// for example, price 30 with ratio 8 shows 24.00 paid and 6.00 saved. Type 2 shows price -
    /// discountAmount with that amount saved.
    /// </summary>
    private void RefreshDiscountInfo(int index)
    {
	    //刷新右下角优惠抵扣
	    if (UserInfo.DiscountCouponList[index]["couponType"].ToString() == "1")
	    {
		    //折扣
		    float discount = (float.Parse(productData.productDefaultPrice) / 10) *
		                     float.Parse(
			                     UserInfo.DiscountCouponList[index]["discountRatio"].ToString());
		    discountPrice.text = discount.ToString("f2") + "元";
		    discountAmount.text = "已优惠¥" +
		                          ((float.Parse(productData.productDefaultPrice) / 10) *
		                           (10f - float.Parse(UserInfo.DiscountCouponList[index]["discountRatio"].ToString()))).ToString("f2");
	    } else if (UserInfo.DiscountCouponList[index]["couponType"].ToString() == "2")
	    {
		    //满减
		    string disAmount = UserInfo.DiscountCouponList[index]["discountAmount"].ToString();
		    discountPrice.text = (float.Parse(productData.productDefaultPrice) - float.Parse(disAmount))
			    .ToString("f2") + "元";
		    discountAmount.text = "已优惠¥" + disAmount;
        }
    }

    //确认勾选的优惠券
    private void ConfirmDiscountBtn()
	{
		// Commits the highlighted coupon; the payment uses checkNum.
		checkNum = selectNum;
		closeDiscountDetailBtn();
	}

	//点击选择其中一个优惠券
	private void clickDiscountCoupon(int index)
	{
		// Choosing the highlighted coupon again does nothing.
		if (index == selectNum)
		{
			return;
		}

		// Requires selectNum to be a valid discountList index, so a list opened with checkNum at
		// -1 throws here.
		discountList[selectNum].SetActivate(false);
		selectNum = index;
		discountList[selectNum].SetActivate(true);
        RefreshDiscountInfo(selectNum);
	}
	/// <summary>
	/// One channel row for sorting in showAllPayChannels: pcId, name and sort key.
	/// </summary>
	public class PayChannelsItem
	{
		public string PcId;
		public string Name;
		public int index;
	}
}
