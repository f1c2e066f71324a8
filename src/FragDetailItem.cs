/*
 * Builds one row of up to four award cells from a JSON array: the first cell shows the card, and
 * each remaining cell shows one chip.
 */
using UnityEngine;

public class FragDetailItem : MonoBehaviour {

    public FragDecoAward[] Items = new FragDecoAward[4];
    public UILabel m_pobjTitle;

    public void Init(string usercardID, LitJson.JsonData data)
    {
        m_pobjTitle.text = LanguageSystem.Instance.IDTable.GetUIString("FragDetailItemTitle");
        //carddata的数据只需要取0上的就可以
        LitJson.JsonData admin = new LitJson.JsonData();
        admin["AwardNum"] = "1";
        admin["AwardType"] = "4";
        admin["AwardValue"] = data[0]["CardId"].ToString();
        Items[0].Init(admin);
        // At most three chip entries are shown. For example, with data.Count 2 the fourth cell is
        // hidden.
        for (int i = 0; i < 3; i++)
        {
            if (i < data.Count)
            {
                admin["AwardNum"] = data[i]["ChipNum"].ToJson();
                admin["AwardType"] = "7";
                admin["AwardValue"] = data[i]["ChipId"].ToString();
                Items[i + 1].Init(admin);
            }
            else
            {
                Items[i + 1].gameObject.SetActive(false);
            }
        }
    }
}
