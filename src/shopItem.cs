/*
 * Fills one exchange-shop tile from a Product: rarity background, stock text by limit period,
 * lock, sold-out and new marks, reward icon, name and price. OnClickExchangeBtn checks the unlock
 * level again at click time and otherwise opens the exchange box for the stored product.
 */
using LitJson;
using UnityEngine;

/// <summary>
/// One exchange-shop tile. InitItem resets the overlays first, so refreshing a tile clears
/// a stale lock, sold-out mark or red point.
/// </summary>
public class shopItem : MonoBehaviour
{
    public GameObject m_rBg;
    public GameObject m_srBg;
    public GameObject m_ssrBg;
    public GameObject m_urBg;
    public GameObject m_sellOut;
    public GameObject m_lock;
    public UILabel m_lockDes;
    public UILabel m_num;
    public UILabel m_name;
    public UILabel m_inventoryNum;
    public CommonReward m_awardItem;
    public GameObject m_redPoint;

    private Product product;
    public void InitItem(Product _product)
    {
        product = _product;
        // A rarity outside the four listed cases switches on no background.
        switch (product.Rarity)
        {
            case Rarity.R:
                m_rBg.SetActive(true);
                break;
            case Rarity.Sr:
                m_srBg.SetActive(true);
                break;
            case Rarity.Ssr:
                m_ssrBg.SetActive(true);
                break;
            case Rarity.Ur:
                m_urBg.SetActive(true);
                break;
        }

        switch (product.Limit)
        {
            case Limit.Day:
                // Stock reads as progress against quantity, such as 2 of 5. The text key depends
                // on whether the limit is daily, weekly or per season.
                m_inventoryNum.text = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("BattlePass_dayInventory"),
                    new string[] {product.Progress.ToString(), product.Quantity.ToString()});
                break;
            case Limit.Week:
                m_inventoryNum.text = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("BattlePass_weekInventory"),
                    new string[] {product.Progress.ToString(), product.Quantity.ToString()});
                break;
            case Limit.Season:
                m_inventoryNum.text = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("BattlePass_seasonInventory"),
                    new string[] {product.Progress.ToString(), product.Quantity.ToString()});
                break;
        }
        
        m_lock.SetActive(false);
        m_inventoryNum.gameObject.SetActive(true);
        m_sellOut.SetActive(false);
        m_redPoint.SetActive(false);
        // A locked tile hides the stock text and shows the required level instead.
        if (UserBattlePassData.Instance.BattlePassAllInfo.Roleinfo.Level < product.UnlockLevel)
        {
            m_lockDes.text = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("BattlePassShopItem_lockDescribe"),
                new string[] {product.UnlockLevel.ToString()});
            m_lock.SetActive(true);
            m_inventoryNum.gameObject.SetActive(false);
        }

        // Sold out once progress reaches the quantity: quantity 5 with progress 5 leaves 0.
        if (product.Quantity - product.Progress <= 0)
        {
            m_sellOut.SetActive(true);
        }

        if (product.Newquantity == true)
        {
            m_redPoint.SetActive(true);
        }
        
        m_awardItem.SetData(JsonMapper.ToObject(JsonMapper.ToJson(product.Award)),true);
        m_name.text = Common.GetAwardNameByAwardType(product.Award.AwardType.ToString(), product.Award.AwardValue.ToString(),product.Award.AwardNum.ToString());
        // A zero discount price means no discount. Raw 200 with discount 0 shows 200, and discount
        // 150 shows 150.
        m_num.text = product.PriceDiscount == 0 ? product.PriceRaw.ToString() : product.PriceDiscount.ToString();
    }

    public void OnClickExchangeBtn()
    {
        // Uses the level at click time, which may have changed since the tile was drawn.
        if (UserBattlePassData.Instance.BattlePassAllInfo.Roleinfo.Level < product.UnlockLevel)
        {
            BattlePassController.OpenMessageBox(LanguageSystem.Instance.IDTable.GetUIString("BattlePass_lockDescribe"));
            return;
        }

        UISystem.Instance.CreateMessageBox("GUI/BattlePass/BattlePassShopExchangeMessageBox", layer =>
        {
            layer.gameObject.GetComponent<BattlePassShopExchangeMessageBox>().InitMessageBox(product);
        });
    }
}
