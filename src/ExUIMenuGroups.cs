/*
 * Recharge menu that groups goods by pay ID behind a row of channel buttons. ActivateMenu numbers
 * the buttons whose channel matches, AddGoods files goods under their pay ID, and ShowPageGoods
 * rebuilds the goods grid for one menu index. Selections come back through OnClickRechargeGoods.
 * Goods under the YEEPAY pay ID are expanded into one element per name in m_yiBaoPayName, and
 * GetSelectGoods reverses that encoding to rebuild the chosen item. The YEEPAY pay ID is static,
 * so every instance shares it and it is kept once set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 新的充值系统菜单
/// </summary>
public class ExUIMenuGroups : MonoBehaviour
{
    public const string m_YiBaoPayChannel = "YEEPAY";

    public ExUIMenuBtn[] m_ExUIMenuBtn;
    public UIGrid m_GridMenuBtns;
    public UIGrid m_GridGoods;
    /// <summary>
    /// Counts activated buttons and becomes each button's menu index. It is not reset here, so
    /// indices keep rising across ActivateMenu calls.
    /// </summary>
    private int m_n32MenuNum;

    private int m_n32SelectMenu = -1;
    private int m_n32SelectGoods = -1;
    private Dictionary<string, List<GoodsData>> m_DicGoods = new Dictionary<string, List<GoodsData>>();

    public static string m_YiBaoPayID = null;
    /// <summary>
    /// Holds fifteen names. Each YEEPAY goods item is shown once per name, and selection indices
    /// are encoded with this length.
    /// </summary>
    public static string[] m_yiBaoPayName = new string[] { "QQCARD", "TELECOM", "JIUYOU", "ZHENGTU", "JUNNET", "UNICOM", "SNDACARD", "SOHU", "TIANHONG", "TIANXIA", "WANMEI", "NETEASE", "SZX", "YPCARD", "ZONGYOU" };

    void Awake()
    {
        ClearUI();
        // Every button starts hidden; ActivateMenu shows the ones that match a channel.
        for (int i = 0; i < m_ExUIMenuBtn.Length; i++)
        {
            m_ExUIMenuBtn[i].gameObject.SetActive(false);
        }
        if (m_ExUIMenuBtn.Length != 0)
        {
            m_n32SelectMenu = -1;
            m_n32SelectGoods = -1;
        }

    }

    /// <summary>
    /// 激活可用的菜单
    /// </summary>
    /// <param name="channel"></param>
    public void ActivateMenu(string channel, string payID)
    {
        for (int i = 0; i < m_ExUIMenuBtn.Length; i++)
        {
            // Substring match: a button is activated when its own channel string occurs anywhere
            // in the given channel, so an empty button channel matches every call.
            if (channel.IndexOf(m_ExUIMenuBtn[i].PayChannel) != -1)
            {
                m_ExUIMenuBtn[i].gameObject.name = m_n32MenuNum.ToString() + channel;
                m_ExUIMenuBtn[i].gameObject.SetActive(true);
                m_ExUIMenuBtn[i].Init(m_n32MenuNum, payID);
                // The first matching button becomes the default selection.
                if (m_n32SelectMenu == -1)
                    m_n32SelectMenu = m_n32MenuNum;
                m_n32MenuNum++;
            }

            // Only the first pay ID seen with a YEEPAY channel is kept, since this is skipped once
            // the field is non-empty.
            if (string.IsNullOrEmpty(m_YiBaoPayID) && channel.IndexOf(m_YiBaoPayChannel) != -1)
            {
                m_YiBaoPayID = payID;
            }
        }
    }

    /// <summary>
    /// 重定排列顺序
    /// </summary>
    public void Reposition()
    {
        m_GridMenuBtns.repositionNow = true;
    }

    /// <summary>
    /// 增加商品
    /// </summary>
    /// <param name="good"></param>
    public void AddGoods(GoodsData goods)
    {
        // Goods keep their insertion order inside each pay ID's list, and that order becomes their
        // element index.
        if (m_DicGoods.ContainsKey(goods.payID))
        {
            m_DicGoods[goods.payID].Add(goods);
        }
        else
        {
            List<GoodsData> goodses = new List<GoodsData>();
            goodses.Add(goods);
            m_DicGoods.Add(goods.payID, goodses);
        }

    }

    /// <summary>
    /// 清除所有商品UI
    /// </summary>
    private void ClearUI()
    {
        if (m_GridGoods.transform.childCount > 0)
        {
            m_GridGoods.transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();
        }
        for (int i = 0; i < m_GridGoods.transform.childCount; i++)
        {
            Destroy(m_GridGoods.transform.GetChild(i).gameObject);
        }
        // Destroy takes effect at the end of the frame. The children are therefore also detached
        // now, leaving the grid empty for the rebuild that follows.
        m_GridGoods.transform.DetachChildren();
    }
    private void ClearGoodsData()
    {
        m_DicGoods.Clear();
    }
    /// <summary>
    /// 清除不能操作菜单的商品
    /// </summary>
    /// <param name="index"></param>
    public void ClearMenu(string payID)
    {
        if (m_DicGoods.ContainsKey(payID))
        {
            m_DicGoods.Remove(payID);
        }
    }

    /// <summary>
    /// 显示当前菜单的商品
    /// </summary>
    public void ShowNowPageGoods()
    {
        ShowPageGoods(SelectMenu);
    }
    /// <summary>
    /// 展示某个菜单的商品
    /// </summary>
    private void ShowPageGoods(int selectIndex)
    {
        // selectIndex is a menu index, not an array position. It is bounded by the array length
        // here and mapped to a position in the loop below.
        if (selectIndex < 0 || selectIndex >= m_ExUIMenuBtn.Length)
        {
            return;
        }
        ClearUI();

        m_n32SelectMenu = selectIndex;
        // Showing a page drops any previous goods selection.
        m_n32SelectGoods = -1;

        int index = -1;
        //找到对应的index
        for (int i = 0; i < m_ExUIMenuBtn.Length; i++)
        {
            if (m_ExUIMenuBtn[i].Index == selectIndex)
            {
                index = i;
                break;
            }
        }
        if (index == -1)
        {
            return;
        }

        string payID = m_ExUIMenuBtn[index].PayID;


        if (m_DicGoods.ContainsKey(payID))
        {
            List<GoodsData> goods = m_DicGoods[payID];
            for (int i = 0; i < goods.Count; i++)
            {
                GoodsData data = goods[i];
                // YEEPAY goods branch off and expand into several elements. Other goods take their
                // list position as index and as element name prefix.
                if (!string.IsNullOrEmpty(m_YiBaoPayID) && data.payID == m_YiBaoPayID)
                {
                    yiBaoAddGoods(i, index, data);
                    continue;
                }
                data.index = i;
                GameObject element = m_ExUIMenuBtn[index].CreateElement(data);
                element.transform.parent = m_GridGoods.transform;
                element.transform.localPosition = Vector3.zero;
                element.transform.localScale = Vector3.one;
                element.name = data.index.ToString() + "_Goods";
            }
            m_GridGoods.repositionNow = true;
        }

        //刷新菜单状态
        for (int i = 0; i < m_ExUIMenuBtn.Length; i++)
        {
            // Runs even when the pay ID has no goods, so the highlight always follows the page
            // shown.
            m_ExUIMenuBtn[i].SetMenuSelect(selectIndex);
        }
    }


    void yiBaoAddGoods(int n, int btnIndex, GoodsData data)
    {
        for (int i = 0; i < m_yiBaoPayName.Length; i++)
        {
            GoodsData tempData = new GoodsData(data.data, false, false);
            // The index encodes goods position and name, so goods 1 with name 2 gives 2 + 1 * 15 =
            // 17.
            tempData.index = i + n * m_yiBaoPayName.Length;
            tempData.productName = m_yiBaoPayName[i];
            GameObject element = m_ExUIMenuBtn[btnIndex].CreateElement(tempData);
            element.transform.parent = m_GridGoods.transform;
            element.transform.localPosition = Vector3.zero;
            element.transform.localScale = Vector3.one;
            element.name = tempData.index.ToString() + "_Goods";
        }
    }

    void OnClickRechargeGoods(int index)
    {
        // Stores the element index; on YEEPAY pages this is the encoded value built in
        // yiBaoAddGoods.
        m_n32SelectGoods = index;
    }

    public int SelectMenu
    {
        get
        {
            return m_n32SelectMenu;
        }
        set
        {
            m_n32SelectMenu = value;
        }
    }

    /// <summary>
    /// 获取菜单的payid
    /// </summary>
    /// <returns></returns>
    public string GetMenuPayID(int index)
    {
        // Maps a menu index to the button carrying it, returning null when no button has that
        // index.
        int btnIndex = -1;
        //找到对应的btnIndex
        for (int i = 0; i < m_ExUIMenuBtn.Length; i++)
        {
            if (m_ExUIMenuBtn[i].Index == index)
            {
                btnIndex = i;
                break;
            }
        }
        if (btnIndex == -1)
        {
            return null;
        }
        if (btnIndex >= 0 && btnIndex < m_ExUIMenuBtn.Length)
        {
            return m_ExUIMenuBtn[btnIndex].PayID;
        }
        return null;
    }
    /// <summary>
    /// 获取菜单的payChannel
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public string GetMenuPayChannel(int index)
    {
        int btnIndex = -1;
        //找到对应的btnIndex
        for (int i = 0; i < m_ExUIMenuBtn.Length; i++)
        {
            if (m_ExUIMenuBtn[i].Index == index)
            {
                btnIndex = i;
                break;
            }
        }
        if (btnIndex == -1)
        {
            return null;
        }
        if (btnIndex >= 0 && btnIndex < m_ExUIMenuBtn.Length)
        {
            return m_ExUIMenuBtn[btnIndex].PayChannel;
        }
        return null;
    }
    /// <summary>
    /// 获得选中的商品
    /// </summary>
    /// <returns></returns>
    public GoodsData GetSelectGoods()
    {
        string payId = GetMenuPayID(m_n32SelectMenu);
        if (!string.IsNullOrEmpty(payId))
        {
            if (!string.IsNullOrEmpty(m_YiBaoPayID) && payId == m_YiBaoPayID)
            {
                // Decodes the selection: 17 gives goods 17 / 15 = 1 and name 17 % 15 = 2, and a
                // fresh GoodsData is built with that name.
                int goodIndex = m_n32SelectGoods / m_yiBaoPayName.Length;
                int index = m_n32SelectGoods % m_yiBaoPayName.Length;
                // The non-negative check matters because with -1, meaning no selection, the
                // division gives 0 and the remainder gives -1.
                if (m_n32SelectGoods >= 0 && goodIndex >= 0 && goodIndex < (m_DicGoods[payId].Count))
                {
                    GoodsData data = m_DicGoods[payId][goodIndex];
                    GoodsData tempData = new GoodsData(data.data, false, false);
                    tempData.index = data.index;
                    tempData.productName = m_yiBaoPayName[index];
                    return tempData;
                }
            }
            else if (m_n32SelectGoods >= 0 && m_n32SelectGoods < (m_DicGoods[payId].Count))
            {
                return m_DicGoods[payId][m_n32SelectGoods];
            }
        }
        return null;
    }

    /// <summary>
    /// True only when the selected menu's pay ID equals the stored YEEPAY pay ID.
    /// </summary>
    public bool IsYiBaoPay()
    {
        string payId = GetMenuPayID(m_n32SelectMenu);
        if (!string.IsNullOrEmpty(payId) && !string.IsNullOrEmpty(m_YiBaoPayID) && payId == m_YiBaoPayID)
        {
            return true;
        }
        return false;
    }
}
