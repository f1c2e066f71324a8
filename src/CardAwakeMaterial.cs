/*
 * Holds one source prop for the material exchange box: it builds a reward entry of AwardType "15"
 * with the player's held count from UserProp, and reads the Old and New exchange amounts from the
 * entry's JSON value.
 */
using UnityEngine;
using System.Collections;
using LitJson;
public class CardAwakeMaterial : MonoBehaviour
{
    public CommonReward     m_awardItem;
    public GameObject     m_checkBox;
    private JsonData      m_item;
    public int            m_new;
    public int            m_old;
    public int            m_num;
    public string           m_propID;

    public void InitItem(System.Collections.DictionaryEntry item)
    {
        JsonData itemOverride = new JsonData();
        itemOverride["AwardType"] = "15";
        itemOverride["AwardValue"] = item.Key.ToString();
        if (CardGrowthWindow.m_strengAndWashData.UserProp.ContainsKey(itemOverride["AwardValue"].ToString()))
        {
            itemOverride["AwardNum"] = CardGrowthWindow.m_strengAndWashData.UserProp[itemOverride["AwardValue"].ToString()];
        }
        else
            itemOverride["AwardNum"] = 0;

        // The held count; the exchange box compares it with m_old to see whether even one exchange
        // is affordable.
        m_num = int.Parse(itemOverride["AwardNum"].ToString());

        // Exchanging takes m_old of this prop and gives m_new of the target prop.
        m_new = (int)(item.Value as JsonData)["New"];
        m_old = (int)(item.Value as JsonData)["Old"];
        m_propID = item.Key.ToString();

        m_item = itemOverride;
        m_awardItem.Init(m_item, false);
    }

    public void SetSelect(bool state)
    {
        m_checkBox.gameObject.SetActive(state);
    }
}
