/*
 * Row for one friend in the tournament list. The data is an array of that friend's records: the
 * first element supplies name and head, the last supplies the group label and bonus. The bonus
 * icon follows the shared tournament type. The detail button hands the whole array to
 * DynamisCreate, so each record becomes a row.
 */
using System;
using UnityEngine;
using LitJson;
 
public class FriendInfoItem : MonoBehaviour
{
    public UITexture m_texHead;
    public UILabel m_labelName;
    public StringIDLabel m_strLabelStatus;
    public UILabel m_labelBonus;
    public UISprite m_uiSpriteBonus;

    JsonData m_JsData;

    public void Init ( JsonData data)
    {
        if (Singleton<TournamentLogicData>.Instance.type == "1")
        {
            m_uiSpriteBonus.spriteName = "icon_coin_1";
        }
        else if (Singleton<TournamentLogicData>.Instance.type == "2")
        {
            m_uiSpriteBonus.spriteName = "icon_dimond_2";
        }
        m_JsData = data;
        m_labelName.text = data[0]["NickName"].ToString();
        ResourceSystem.LoadAsync(Common.GetCardHeadPath(data[0]["Avatar"].ToString(),data[0]["Sex"].ToString()), delegate(UnityEngine.Object texture)
        {
            m_texHead.mainTexture = texture as Texture;
        });
        // Groups "1", "2" and "3" each set a label key; any other value keeps the previous key.
        if (data[data.Count - 1]["Group"].ToString() == "1")
        {
            m_strLabelStatus.stringID = "winner_group";
        }
        else if (data[data.Count - 1]["Group"].ToString() == "2")
        {
            m_strLabelStatus.stringID = "loser_group";
        }
        else if (data[data.Count - 1]["Group"].ToString() == "3")
        {
            m_strLabelStatus.stringID = "obsolete_group";
        }
        m_labelBonus.text = data[data.Count - 1]["Bonus"].ToString();
    }
    void OnClickDetail()
    {
        UISystem.Instance.CreateWindow("GUI/Arena/Tournament/FriendDetailGamesInterface", delegate(UIWindow obj)
        {
            obj.GetComponent<DynamisCreate>().Init(m_JsData);
        });
    }
}
