/*
 * One row of the exchange shop: Init shows title, price, remaining stock and the first award, and
 * OnClickExchange opens ExchangItems_MsgBox with the record, the unlimited flag and the points
 * value.
 */
using UnityEngine;
using LitJson;
public class PrayShopItem : MonoBehaviour {
    public UILabel m_labGoodsName;
    public UILabel m_labGoodsPrice;
    public UILabel m_labStockNum;
    public CommonReward _boxReward;
    public Transform mRewardParent;
    public GameObject saleout;
    private JsonData data;
    private bool isUnlimited;
    private string point;
    public void Init(JsonData _data,string _point,JsonData _awardData,bool _issaleout)
    {
        point = _point;
        _boxReward.GetComponent<CommonReward>().SetData(_awardData, true);
        data = _data;
        m_labGoodsName.text = _data["Title"].ToString();
        m_labGoodsPrice.text = _data["Points"].ToString();
        // Remaining stock is Times minus InoriTimes, e.g. 5 and 2 give 3.
        int cunhuo = int.Parse(_data["Times"].ToString()) - int.Parse(_data["InoriTimes"].ToString());
        m_labStockNum.text = LanguageSystem.Instance.IDTable.GetUIString("Pray_ExchangItems_StoreNum") +cunhuo.ToString();
        // Times of "0" means unlimited and replaces the stock text.
        if (_data["Times"].ToString() == "0")
        {
            m_labStockNum.text = LanguageSystem.Instance.IDTable.GetUIString("StarExpeditionRemainder4");
            isUnlimited = true;
        }
        else
        {
            isUnlimited = false;
        }

        // Sold out overrides both: the stock shows 0 and the reward count is hidden.
        if (_issaleout)
        {
            _boxReward.GetComponent<CommonReward>().mLabNum.gameObject.SetActive(false);
            m_labStockNum.text = LanguageSystem.Instance.IDTable.GetUIString("Pray_ExchangItems_StoreNum") + "0";
            saleout.SetActive(true);
        }
        else
        {
            saleout.SetActive(false);
        }
    }

    //点击兑换
    private void OnClickExchange()
    {
        UISystem.Instance.CreateMessageBox("GUI/Pray/ExchangItems_MsgBox",delegate(UIMessageBox layer)
        {
            layer.GetComponent<ExchangItems_MsgBox>().Init(data, isUnlimited,point);
        });
    }
}
