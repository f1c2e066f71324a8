/*
 * Shows one currency's icon, its name and its amount in the form "X" plus the count, and toggles a
 * selection highlight.
 */
using UnityEngine;

public class ExchangeStoreCurrencyItem : MonoBehaviour
{
    public UITexture m_propIcon;
    public UILabel m_num;
    public GameObject m_select;
    public UILabel m_name;
    public string m_propId;

    public void Init(string propId, int num)
    {
        m_propId = propId;

        // Prop id "88" is not looked up in the prop database: it uses icon key "00" and a
        // localized name instead. For any other id with no database entry, the name label keeps
        // its previous text.
        if (propId == "88")
        {
            Common.LoadPropImg("00", m_propIcon);
            m_name.text = LanguageSystem.Instance.IDTable.GetUIString("Award_88");
        }
        else
        {
            Common.LoadPropImg(propId, m_propIcon);
            var propData = Singleton<PropDataBase>.Instance.GetPropDataForID(propId);
            if (propData != null)
            {
                m_name.text = propData.Name;
            }
        }
        m_num.text = "X" + num.ToString();
    }

    public void SetCheckBg(bool state)
    {
        m_select.SetActive(state);
    }
}
