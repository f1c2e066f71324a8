/*
 * Shows one store slot in one of three modes, and on purchase sends the matching message up the
 * hierarchy. InitPP sets up platform products: mode 1 is for tabShop 1 items, which may get the
 * cheapest usable discount coupon, and mode 2 is for every other product, which shows a struck-out
 * old price and purchase-limit tips. Init sets up in-game goods as mode 0, showing the first
 * positive currency amount. OnBuy reads PPType and sends the product data, the coupon product
 * bundle or the goods id. Both initializers ask requestIcon for a picture by product name; it uses
 * the shared banner cache or downloads the picture, and the path field ties each download to the
 * latest request.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.Networking;

public class UIStoreNewItem : MonoBehaviour
{
      public UITexture m_TexIcon;
      public UITexture m_TexMonthBuy;
      public StringIDLabel m_LabMonthTips;
      public UITexture m_TexXianshiBuy;
      public UISprite m_spriteGold;

      public UITexture m_pobjContract;
      public UILabel m_LabNum;
      public UILabel m_LabName;
      public UILabel m_LabMoney;
      public UILabel m_LabMoneyOld;
      public UILabel m_LabMoneyOldLine;
      public GoodsData data;
      /// <summary>
      /// 0 after Init, 1 or 2 after InitPP; OnBuy branches on this value.
      /// </summary>
      private int PPType;
      private string channelName;
      /// <summary>
      /// URL of the most recent icon request; OnAckGetPicIcon ignores responses for any other URL.
      /// </summary>
      private string path;
      public StoreGoods Goods { get; protected set; }
      /// <summary>
      /// Maps a product name without newlines to JSON whose "icon" value is the picture URL; names
      /// with no entry get no icon.
      /// </summary>
      public Dictionary<string, JsonData> ItemInfoDic = new Dictionary<string, JsonData>();
      private Product product = new Product();
      /// <summary>
      /// Bundle sent by OnBuy in mode 1; couponId is "" when no coupon applies.
      /// </summary>
      public class Product
      {
            public GoodsData data;
            public string couponId;
      }
      /// <summary>
      /// Candidate coupon prices built by InitPP; the list is not cleared at the start of InitPP.
      /// </summary>
      private List<FavourablePrice> favourablePriceList = new List<FavourablePrice>();
      private class FavourablePrice
      {
            public float price;
            public string couponId;
            public FavourablePrice(float _price,string _id)
            {
                  price = _price;
                  couponId = _id;
            }
      }
      public void InitPP(GoodsData _data, string _channelName)
      {
            channelName = _channelName;
            m_TexMonthBuy.gameObject.SetActive(false);
            m_TexXianshiBuy.gameObject.SetActive(false);
            m_LabMonthTips.gameObject.SetActive(false);
            m_LabMoneyOld.gameObject.SetActive(false);
            m_LabMoneyOldLine.gameObject.SetActive(false);
            m_LabNum.gameObject.SetActive(false);
            m_spriteGold.gameObject.SetActive(false);
            m_pobjContract.gameObject.SetActive(false);
            data = _data;
            PPType = 2;
            // CNY becomes ¥ and USD becomes $; any other code is shown uppercased, so "eur" shows
            // as "EUR".
            string currency = _data.productDefaultCurrency.ToUpper();
            if(_data.productDefaultCurrency.ToUpper() == "CNY")
            {
                  currency = "¥";
            }
            else if(_data.productDefaultCurrency.ToUpper() == "USD")
            {
                  currency = "$";
            }

            if (_data.tabShop == 1)  //首充礼包
            {
                  PPType = 1;
                  product.data = data;
                  // Coupons are considered only when the channel supports them and the user holds
                  // at least one.
                  if (PP.PassportPay.IsAppSupportCoupon(channelName) && UserInfo.DiscountCouponList.Count > 0)
                  {
                        for (int i = 0; i < UserInfo.DiscountCouponList.Count; i++)
                        {
                              JsonData tempData = UserInfo.DiscountCouponList[i];
                              if(tempData["couponType"].ToString() == "1")
                              {
                                    // discountRatio counts in tenths: a price of 30 with ratio 8
                                    // gives 30 / 10 * 8 = 24.
                                    FavourablePrice price = new FavourablePrice(float.Parse(data.productDefaultPrice) / 10 * int.Parse(tempData["discountRatio"].ToString()),tempData["couponId"].ToString());
                                    favourablePriceList.Add(price);
                              }
                              else if(tempData["couponType"].ToString() == "2")
                              {
                                    FavourablePrice price;
                                    // A threshold coupon applies only when the price reaches
                                    // fullAmount. With a price of 30, fullAmount 25 and
                                    // discountAmount 5, the price becomes 25. With fullAmount 50,
                                    // it gets the 99999 marker for an unusable coupon.
                                    if (float.Parse(tempData["fullAmount"].ToString()) <= float.Parse(_data.productDefaultPrice.ToString()))
                                    {
                                          price = new FavourablePrice(float.Parse(data.productDefaultPrice) - int.Parse(tempData["discountAmount"].ToString()), tempData["couponId"].ToString());
                                          favourablePriceList.Add(price);
                                    }
                                    else
                                    {
                                          price = new FavourablePrice(99999, tempData["couponId"].ToString());
                                          favourablePriceList.Add(price);
                                    }
                                    
                              }
                        }
                        // An ascending sort puts the cheapest price at index 0.
                        favourablePriceList.Sort(delegate (FavourablePrice a, FavourablePrice b)
                        {
                              return a.price > b.price ? 1 : (a.price < b.price ? -1 : 0);
                        });
                        // If even the cheapest entry carries the 99999 marker, no coupon qualifies
                        // and the plain price is shown.
                        if(favourablePriceList.Count > 0 && favourablePriceList[0].price != 99999)
                        {
                              product.couponId = favourablePriceList[0].couponId;
                              m_LabMoney.text = currency + favourablePriceList[0].price.ToString("f2");
                              m_LabMoneyOld.gameObject.SetActive(true);
                              m_LabMoneyOldLine.gameObject.SetActive(true);
                              m_LabMoneyOld.text = currency + data.productDefaultPrice;
                              m_TexMonthBuy.gameObject.SetActive(true);
                              m_LabMonthTips.gameObject.SetActive(true);
                              // Text is set directly on the UILabel here, unlike the limit tips,
                              // which go through stringID and Format.
                              m_LabMonthTips.transform.GetComponent<UILabel>().text = LanguageSystem.Instance.IDTable.GetUIString("ui_NewShop_Discount_1");
                        }
                        else
                        {
                              product.couponId = "";
                              m_LabMoney.text = currency + data.productDefaultPrice;
                        }
                  }
                  else
                  {
                        product.couponId = "";
                        m_LabMoney.text = currency + data.productDefaultPrice;
                  }
            }
            else //开心商城
            {
                  m_LabMoney.text = currency + data.productDefaultPrice;
                  m_LabMoneyOld.gameObject.SetActive(true);
                  m_LabMoneyOldLine.gameObject.SetActive(true);
                  // showPrice from the product data is shown as the old price.
                  m_LabMoneyOld.text = currency + data.data["showPrice"].ToString();
                  // Two underscores plus one per character of the old price text: "$9.99" has 5
                  // characters, so the line has 7 underscores.
                  string tmpStr = "__";
                  for (int i = 0; i < m_LabMoneyOld.text.Length; i++)
                  {
                        tmpStr += "_";
                  }
                  m_LabMoneyOldLine.text = tmpStr;

                  // Any endDate other than "0" shows the limited-time marker.
                  if (data.data["endDate"].ToString() != "0") //折扣
                  {
                        m_TexXianshiBuy.gameObject.SetActive(true);
                  }
                  // Each limit mode sets its own string id, and Format fills in limitMax as the
                  // cap.
                  if (data.data["limitMode"].ToString() == "day") //日上限
                  {
                        m_TexMonthBuy.gameObject.SetActive(true);
                        m_LabMonthTips.gameObject.SetActive(true);
                        m_LabMonthTips.stringID = "ui_NewShop_Limit_Daily";
                        m_LabMonthTips.Format(data.data["limitMax"].ToString());
                  }
                  if (data.data["limitMode"].ToString() == "week") //周上限
                  {
                        m_TexMonthBuy.gameObject.SetActive(true);
                        m_LabMonthTips.gameObject.SetActive(true);
                        m_LabMonthTips.stringID = "ui_NewShop_Limit_Week";
                        m_LabMonthTips.Format(data.data["limitMax"].ToString());
                  }
                  if (data.data["limitMode"].ToString() == "month")	//月上限
                  {
                        m_TexMonthBuy.gameObject.SetActive(true);
                        m_LabMonthTips.gameObject.SetActive(true);
                        m_LabMonthTips.stringID = "ui_NewShop_Limit_Month";
                        m_LabMonthTips.Format(data.data["limitMax"].ToString());
                  }
            }
            // Newlines are removed both for display and for the ItemInfoDic key.
            m_LabName.text = data.productName.Replace("\n", "");
            string name = data.productName.Replace("\n", "");
            requestIcon(name);
      }

      public void Init(StoreGoods gData)
      {
            // Mode 0 makes OnBuy send the goods id.
            PPType = 0;

            m_TexMonthBuy.gameObject.SetActive(false);
            m_TexXianshiBuy.gameObject.SetActive(false);
            m_LabMonthTips.gameObject.SetActive(false);
            m_LabMoneyOld.gameObject.SetActive(false);
            m_LabMoneyOldLine.gameObject.SetActive(false);
            m_LabNum.gameObject.SetActive(false);
            m_pobjContract.gameObject.SetActive(false);
            Goods = gData;
            m_LabName.text = Goods.Name;
            StoreGoodsType tType = StoreGoodsType.eGold;
            int tNum = 0;
            // The first positive field among Coins, Cash, Ticket and ConTicket sets the type and
            // amount. If none is positive, the type stays gold with an amount of 0.
            if (Goods.Coins > 0)
            {
                  tType = StoreGoodsType.eGold;
                  tNum = Goods.Coins;
            }
            else if (gData.Cash > 0)
            {
                  tType = StoreGoodsType.eCash;
                  tNum = Goods.Cash;
            }
            else if (gData.Ticket > 0)
            {
                  tType = StoreGoodsType.eTicket;
                  tNum = Goods.Ticket;
            }
            else if (gData.ConTicket > 0)
            {
                  tType = StoreGoodsType.eContract;
                  tNum = gData.ConTicket;
            }
            LanguageSystem.Instance.IDTable.GetUIString("今天已经购买了$0个");
            string _icon = "icon_coin_1";
            switch (tType)
            {
                  case StoreGoodsType.eCash:
                        _icon = "icon_dimond_2";
                        break;
                  case StoreGoodsType.eTicket:
                        _icon = "icon_piece_1";
                        LanguageSystem.Instance.IDTable.GetUIString("今天已经兑换了$0个");
                        break;
                  case StoreGoodsType.eContract:
                        _icon = "icon_piece_1";
                        m_pobjContract.gameObject.SetActive(true);
                        m_spriteGold.gameObject.SetActive(false);
                        break;
            }
            m_spriteGold.spriteName = _icon;
            // The shown amount is the base amount plus Add times Count. For example, Coins 100,
            // Add 10 and Count 3 show "    130", with four leading spaces.
            m_LabMoney.text = "    " + (tNum + Goods.Add * Goods.Count).ToString();
            string name = Goods.Name.Replace("\n", "");
            requestIcon(name);

      }

      /// <summary>
      /// Each mode sends a different message upward: mode 2 sends the product data, mode 1 sends
      /// the product with its chosen coupon, and mode 0 sends the goods id.
      /// </summary>
      void OnBuy()
      {
            if (PPType == 2)
            {
                  SendMessageUpwards("OnGUIBuyGift", data);
            }
            else if (PPType == 1) //pp首充礼包
            {
                  SendMessageUpwards("OnGUIBuyProducts", product);
            }
            else
            {
                  SendMessageUpwards("OnGUIBuy", Goods.GoodsId);
            }
      }

      private void requestIcon(string name)
      {
            if (ItemInfoDic.ContainsKey(name))
            {
                  path = ItemInfoDic[name]["icon"].ToString();
                  // The shared banner cache is checked first, so a URL already downloaded is not
                  // requested again.
                  if(UserData.Instance.m_objStoreBanner.ContainsKey(path))
                  {
                        m_TexIcon.mainTexture = UserData.Instance.m_objStoreBanner[path];
                  }
                  else
                  {
                        WebRequest.GetUrl(path, OnAckGetPicIcon);
                  }
            }
      }
      private void OnAckGetPicIcon(UnityWebRequest request)
      {
            // Failed downloads are only logged, and the icon keeps its current texture.
            if (!string.IsNullOrEmpty(request.error))
            {

                  DebugLog.Log(request.error);
                  return;
            }
            // A response whose URL differs from the latest path belongs to an earlier request and
            // is dropped.
            if (request.url == path)
            {

                  Texture2D tex = (request.downloadHandler as DownloadHandlerTexture).texture;
                  if (tex != null)
                  {
                        // The texture is stored in the shared cache, then read back from that
                        // cache for display.
                        UserData.Instance.AddStoreBanner(path, tex);
                        m_TexIcon.mainTexture = UserData.Instance.m_objStoreBanner[path];
                  }
            }
      }
}
