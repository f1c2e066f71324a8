/*
 * Shows one player's battle panel from a JSON record: a name line with the level, a head image
 * loaded asynchronously, the HP text and three equipment slots. Entries in Cards with a CardId
 * above 20000 become equipment once an EquipId is derived for them. Each slot from 1 to 3 then
 * receives the items whose EquipType matches its number, in list order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class BattleGround_Equip : MonoBehaviour
{
    public EquipBattle[] equips = new EquipBattle[3];
    public StringIDLabel m_pobjLabelNickName;
    public UITexture m_pobjHeadImg;
    public UILabel m_pobjHP;

    public void Init(JsonData data)
    {
        m_pobjLabelNickName.text = "Lv." + data["Level"].ToString() + " " + data["NickName"].ToString();
        string avatar = data["Avatar"].ToString();
        string sex = data["Sex"].ToString();
        JsonData cards = data["Cards"];
        ResourceSystem.LoadAsync(Common.GetCardHeadPath(avatar, sex), delegate(UnityEngine.Object texture)
        {
            m_pobjHeadImg.mainTexture = texture as Texture;
        });
        if (data.Contains("addHP"))
        {
            // HP holds the total including the bonus, so the base is shown first and the bonus
            // follows in green, e.g. HP 500 and addHP 50 give "HP:450[00ff00] +50".
            int HP = int.Parse(data["HP"].ToString()) - int.Parse(data["addHP"].ToString());
            m_pobjHP.text = "HP:" + HP + "[00ff00] +" + data["addHP"];
        }
        else
        {
            int HP = int.Parse(data["HP"].ToString());
            m_pobjHP.text = "HP:" + HP + "[00ff00] +0";
        }
        List<UserEquipInfo> items = new List<UserEquipInfo>();
        for (int i = 0; i < cards.Count; i++)
        {
            JsonData json_0 = cards[i];
            if (int.Parse(json_0["CardId"].ToString()) > 20000)
            {
                // Writes the derived fields into the JSON entry itself, e.g. CardId 20003 gives
                // EquipId "3"; an entry with EquipId "100" is left out of the list.
                json_0["EquipId"] = (int.Parse(json_0["CardId"].ToString()) - 20000).ToString();
                if (json_0["EquipId"].ToString() != "100")
                {
                    json_0["ForgeProcess"] = json_0["AddHp"];
                    UserEquipInfo equipInfo = new UserEquipInfo(json_0);
                    items.Add(equipInfo);
                }
            }
        }
        for (int i = 0; i < 3; i++)
        {
            string type = (i + 1).ToString();
            equips[i].InitBg(i + 1);
            for (int j = 0; j < items.Count; j++)
            {
                if (items[j].EquipType == type)
                {
                    equips[i].init(items[j], items, true);
                }
            }
        }
    }
}
