/*
 * Fills one shop entry from JSON: title, description, item ID and an asynchronously loaded icon.
 * It then shows either a sold-out layout or a priced layout whose buy button targets the given
 * object. GetID returns the stored item ID.
 */
using LitJson;
using UnityEngine;

/*
 * 星船祭道具
 */

public class StarExpeditionShopItem : MonoBehaviour  ,IShopItem
{
    // 道具图片
    public UITexture m_titleImage;

    // 道具名字
    public UILabel m_titleText;

    // 道具介绍
    public UILabel m_introduce;

    // 价钱
    public UILabel m_const;

    // 剩余兑换数
    public StringIDLabel m_remainder;

    public GameObject m_SXObj;

    // 按钮
    public UIButtonMessage m_btnBuy;

    // 价格
    public int  Price { get; private set; }

    // 数据
    public LitJson.JsonData item;

    string occultId;

    public void Init(LitJson.JsonData data , GameObject ob)
    {
        m_titleText.text = data["title"].ToString();

        m_introduce.text = data["info"].ToString();

        occultId = data["OccultId"].ToString();

        ResourceSystem.LoadAsync("UIAtlas/StarExpedition/shopIcon/icon_" + data["iconId"].ToString(), (asset) => {
            m_titleImage.mainTexture = asset as Texture;
        });

        // Status "1" shows the remaining count and the sold-out marker and hides the price and buy
        // button. Price is not set in this branch.
        if (data["status"].ToString() == "1")// 售罄
        {
            m_remainder.Format(data["validNum"].ToString());
          
            m_const.transform.parent.gameObject.SetActive(false);
            m_SXObj.SetActive(true);
            m_btnBuy.gameObject.SetActive(false);
        }
        else// 正常
        {

            m_const.text = data["price"].ToString();

            // The price must be an integer string, or int.Parse throws.
            Price = int.Parse(data["price"].ToString());

            m_remainder.transform.parent.gameObject.SetActive(false);
            m_SXObj.SetActive(false);
            m_btnBuy.gameObject.SetActive(true);
            // Clicks on the buy button are sent to this object.
            m_btnBuy.target = ob;
        }
               
    }

    public string GetID()
    {
        return occultId;
    }

}
