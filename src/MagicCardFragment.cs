/*
 * Window listing card fragments. On load it greys every card, hides the tip and requests the
 * user's fragment data; the response fills one entry per card and colours the owned ones. Clicking
 * a card sends its index to OnSetTipText, which formats a tip from that card's stored type and
 * count.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/*
 *  魔力卡牌碎片界面
 */

public class MagicCardFragment : UIWindow
{

    public MagicCard[] m_MagicCards;
    public StringIDLabel m_tipText;
    public List<MagicCardData> m_MagicDatas = new List<MagicCardData>();

    public class MagicCardData
    {
        public int index;
        public int type;
        public int num;
    }

    protected override void OnLoad(UISystem.Navigation op)
    {
        op.startLoading = true;
        for (int i = 0; i < m_MagicCards.Length; i++)
        {
            m_MagicCards[i].SetMagicCard(0, false);
        }
        m_tipText.gameObject.SetActive(false);

        NetSGetUserChip();
    }

    /// <summary>
    /// 返回按钮
    /// </summary>
    void OnGUIRetrun()
    {
        UISystem.Instance.Backward(this.gameObject);
    }

    void NetSGetUserChip()
    {
        GameServer.Instance.Request("chip.php?do=GetUserChip", null, NetRGetUserChip);
    }
    void NetRGetUserChip(GameServer.Response ret)
    {
        // On a network or server failure, the window ends its loading state and navigates back.
        if (ret.NetError || (!ret.Success))
        {
            UISystem.Instance.OnLoadOK(this.gameObject);
            UISystem.Instance.Backward(this.gameObject);
            return;
        }

        if (ret.Success)
        {
            m_MagicDatas.Clear();
            Debug.Log(ret.Data.ToJson());
            for (int i = 0; i < m_MagicCards.Length; i++)
            {
                MagicCardData data = new MagicCardData();
                data.index = i;
                // The response is keyed by one-based card numbers as strings, so card 0 reads key
                // "1". Every key up to the card count must be present.
                data.type = int.Parse(ret.Data[(i + 1).ToString()]["type"].ToString());
                data.num = int.Parse(ret.Data[(i + 1).ToString()]["num"].ToString());
                m_MagicDatas.Add(data);
                m_MagicCards[i].SetMagicCard(i, data.num >= 1 ? true : false);
            }
        }

        UISystem.Instance.OnLoadOK(this.gameObject);
    }

    void OnSetTipText(int index)
    {
        // Ignores indices outside the loaded data, such as clicks made before the response
        // arrives.
        if (index < 0 || index >= m_MagicDatas.Count)
            return;
        m_tipText.gameObject.SetActive(true);
        MagicCardData data = m_MagicDatas[index];
        // The tip string ID is chosen by fragment type, so type 2 gives getFragmentWay2. The
        // format arguments are the one-based card number and an owned or not-owned phrase.
        string stringID = "getFragmentWay" + data.type.ToString();
        m_tipText.stringID = stringID;
        string[] strs = new string[2];
        strs[0] = (index + 1).ToString();
        if (data.num > 0)
        {
            strs[1] = LanguageSystem.Instance.IDTable.GetUIString("gotFragment");
        }
        else
        {
            strs[1] = LanguageSystem.Instance.IDTable.GetUIString("ungotFragment");
        }
        m_tipText.Format(strs);
    }
}
