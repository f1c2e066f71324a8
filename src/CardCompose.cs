/*
 * Shows the player's card fragment list in pages of twenty and composes a card from the selected
 * entry through the server. NetSGetCardChip requests the list, and NetRGetCardChip stores it in
 * m_FragData, sets the page count and reads the fragment totals that UpdateList hands to each grid
 * entry. Selecting an entry sets m_mSelectFragCard and its coin cost; OnCompose sends its id with
 * the m_IsSuper flag, and NetRCompositeChip updates coins, refetches the list and opens the result
 * window. The grid is rebuilt when the page changes or OnComposeOver is called.
 */
using LitJson;
using System;
using System.Linq;
using UnityEngine;

public class CardCompose : UIWindow
{
    private int m_nPage = 1;
    private int m_MaxPage = 1;
    private const int m_cnOnePageNum = 20;//一頁顯示數量
    /// <summary>
    /// Last chip-list response; UpdateList reads its CardChips array, and it is replaced after each
    /// compose.
    /// </summary>
    private JsonData m_FragData;
    public UILabel m_objPage;
    public UILabel m_objFrag1;
    public UILabel m_objFrag2;
    public UILabel m_objFrag3;
    public UILabel m_objFrag4;
    public UILabel m_objMyCoin;
    public UILabel m_objNeedCoin;
    public UIGrid m_objGrid;
    public GameObject m_FragMaterialCard;
    public GameObject m_objCongratulations;
    public Transform m_transMsgCardParent;
    public UILabel m_labMsgCardName;
    private CardObject m_msgCardObj;
    /// <summary>
    /// The selected grid entry; UpdateList resets it to null because the entries it could point to
    /// are destroyed there.
    /// </summary>
    private FragMaterialCard m_mSelectFragCard;

    /// <summary>
    /// Fragment totals handed to grid entries: m_nFrag3 to m_nFrag5 come from the chip entries with
    /// CardId 6001 to 6003 and match Star values 3 to 5 in UpdateList, while m_nFrag6 comes from
    /// supernum6 in the response body and is used for Race "5" entries.
    /// </summary>
    int m_nFrag3;
    int m_nFrag4;
    int m_nFrag5;
    int m_nFrag6;
    /// <summary>
    /// Set by OnUseAllFrag, passed to each grid entry's Init and sent as IsSuper, 1 or 0, in the
    /// compose request.
    /// </summary>
    bool m_IsSuper = false;

    protected override void OnLoad(UISystem.Navigation op)
    {
        // The loading state ends in NetRGetCardChip through OnLoadOK.
        op.startLoading = true;
        m_objMyCoin.text = UserData.Instance.Info.Coins.ToString();
        NetSGetCardChip();
    }

    public void NetSGetCardChip()
    {
        UISystem.Instance.StartLoading(gameObject);
        GameServer.Instance.Request("cardchip.php?do=GetCardChip", null, NetRGetCardChip);
    }
    private void NetRGetCardChip(GameServer.Response ret)
    {
        // Loading is ended before the success check, so a failed request also dismisses it and
        // leaves the previous data in place.
        UISystem.Instance.OnLoadOK(gameObject);
        if (ret.Success)
        {
            DebugLog.Log(ret.Data.ToJson());
            m_FragData = ret.Data;
            //換頁按鈕
            int chipCount = ret.Data["CardChips"].Count;
            // Page count is the ceiling of chipCount/20, with at least 1. For example, 40 entries gives
            // 2 pages, 41 gives 3, and 0 gives 1.
            m_MaxPage = (chipCount / m_cnOnePageNum) + 1;
            if (m_MaxPage > 1 && (chipCount % m_cnOnePageNum) == 0)
                m_MaxPage -= 1;
            m_nPage = 1;

            // 碎片數量
            m_nFrag6 = int.Parse(ret.Body["supernum6"].ToString());
            m_objFrag4.text = m_nFrag6.ToString();

            // Entries whose CardId is 6001, 6002 or 6003 set the three totals and their labels; a
            // total with no matching entry keeps its previous value.
            for (int i = 0; i < chipCount; i++)
            {
                if (ret.Data["CardChips"][i]["CardId"].ToString() == "6001")
                {
                    m_nFrag3 = int.Parse(ret.Data["CardChips"][i]["ChipNum"].ToString());
                    m_objFrag1.text = m_nFrag3.ToString();
                }
                else if (ret.Data["CardChips"][i]["CardId"].ToString() == "6002")
                {
                    m_nFrag4 = int.Parse(ret.Data["CardChips"][i]["ChipNum"].ToString());
                    m_objFrag2.text = m_nFrag4.ToString();
                }
                else
                    if (ret.Data["CardChips"][i]["CardId"].ToString() == "6003")
                    {
                        m_nFrag5 = int.Parse(ret.Data["CardChips"][i]["ChipNum"].ToString());
                        m_objFrag3.text = m_nFrag5.ToString();
                    }
            }

            UpdateList();
            UpdatePage();
        }
    }

    private void UpdateList()//只顯示這頁的卡
    {
        // With no data or an empty chip list nothing is rebuilt, so the old grid stays.
        if (m_FragData == null || m_FragData["CardChips"].Count == 0)
            return;
        for (int i = 0; i < m_objGrid.transform.childCount; i++)
            GameObject.Destroy(m_objGrid.transform.GetChild(i).gameObject);
        // Destroy takes effect only at the end of the frame, so the children are also detached to
        // keep the grid from laying them out with the new entries.
        m_objGrid.transform.DetachChildren();
        m_mSelectFragCard = null;
        m_objNeedCoin.text = "0";

        // The first index is (page - 1) * 20, falling back to 0 when out of range, and the end is
        // clamped to the list size. With 45 entries, page 3 covers indices 40 to 44 and page 1
        // covers 0 to 19.
        int nStart = 0;
        nStart += ((m_nPage - 1) * m_cnOnePageNum);
        if (nStart == 0 || nStart >= m_FragData["CardChips"].Count)
            nStart = 0;

        int nEnd = nStart + m_cnOnePageNum;
        if (nEnd > m_FragData["CardChips"].Count)
            nEnd = m_FragData["CardChips"].Count;

        for (int i = nStart; i < nEnd; i++)
        {
            GameObject ChipObj = Instantiate(m_FragMaterialCard);
            ChipObj.transform.parent = m_objGrid.transform;
            ChipObj.transform.localScale = new Vector3(1, 1, 1);
            ChipObj.transform.localPosition = new Vector3(0, 0, 0);
            FragMaterialCard drawCardObj = ChipObj.GetComponent<FragMaterialCard>();
            int fragCount = 0;
            if (m_FragData["CardChips"][i]["CardId"].ToString() == "6004")
            {
                fragCount = m_nFrag6;
                drawCardObj.Init(m_FragData["CardChips"][i], fragCount, m_IsSuper, "6");
            }
            // Entries whose card has Race "5" get m_nFrag6 and type "6"; the others take the total
            // matching their Star value 3, 4 or 5, and any other Star leaves the count at 0.
            if (Singleton<CardDataBase>.Instance.GetCardForID(m_FragData["CardChips"][i]["CardId"].ToString()).Race == "5")//神族
            {
                fragCount = m_nFrag6;
                drawCardObj.Init(m_FragData["CardChips"][i], fragCount, m_IsSuper, "6");
            }
            else
            {
                switch (m_FragData["CardChips"][i]["Star"].ToString())
                {
                    case "3":
                        {
                            fragCount = m_nFrag3;
                            break;
                        }
                    case "4":
                        {
                            fragCount = m_nFrag4;
                            break;
                        }
                    case "5":
                        {
                            fragCount = m_nFrag5;
                            break;
                        }
                }
                drawCardObj.Init(m_FragData["CardChips"][i], fragCount, m_IsSuper, m_FragData["CardChips"][i]["Star"].ToString());
            }
        }
        // The panel position is reset and the grid repositioned after the rebuild so the new
        // entries are laid out.
        m_objGrid.transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();
        m_objGrid.repositionNow = true;
    }

    private void OnBackButton()
    {
        UISystem.Instance.Backward(gameObject);
    }

    private void OnPageLeft()
    {
        if (m_nPage > 1)
        {
            m_nPage -= 1;
            UpdateList();
            UpdatePage();
        }

    }

    private void OnPageRight()
    {
        if (m_nPage < m_MaxPage)
        {
            m_nPage += 1;
            UpdateList();
            UpdatePage();
        }

    }

    private void UpdatePage()
    {
        m_objPage.text = m_nPage.ToString() + "/" + m_MaxPage.ToString();
    }

    private void OnSelectCard(FragMaterialCard sel)
    {
        // The first pick selects sel directly; later picks switch only when sel has a different
        // id, so clicking the selected entry again keeps it selected. Either way the cost label
        // shows the selected entry's GetNeedCoins.
        if (m_mSelectFragCard == null)
        {
            m_mSelectFragCard = sel;
            m_mSelectFragCard.UpdateSelect(true);
            m_objNeedCoin.text = m_mSelectFragCard.GetNeedCoins();
        }
        if (m_mSelectFragCard != null && m_mSelectFragCard.GetID() != sel.GetID())
        {
            m_mSelectFragCard.UpdateSelect(false);
            m_mSelectFragCard = sel;
            m_mSelectFragCard.UpdateSelect(true);
            m_objNeedCoin.text = m_mSelectFragCard.GetNeedCoins();
        }
    }

    private void OnUseAllFrag(bool isActive)
    {
        // The broadcast reaches every grid entry even when the flag is unchanged; only the
        // assignment is skipped when m_IsSuper already matches.
        m_objGrid.BroadcastMessage("OnUseAllFarg", isActive, SendMessageOptions.DontRequireReceiver);
        if (m_IsSuper == isActive)
        {
            return;
        }
        m_IsSuper = isActive;
    }
    private void OnCompose()
    {
        // Nothing happens without a selection or when the selected entry reports it cannot
        // compose.
        if (m_mSelectFragCard != null)
            if (m_mSelectFragCard.CanCompose())
            {
                
                int userFragCount = m_mSelectFragCard.userAllFarg();
                // A positive userAllFarg count first asks for confirmation with that count filled
                // into the message, and the request goes out only when the callback reports 1;
                // otherwise the same request is sent at once.
                if (userFragCount > 0)
                {
                    string[] formatArgs = new string[1];
                    formatArgs[0] = userFragCount.ToString();
                    UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelBoxPrefab", delegate(UIMessageBox layer)
                    {
                        AgreeCancelBox agreeBox = layer.GetComponent<AgreeCancelBox>();
                        agreeBox.Init("superCardUseTips$0");
                        agreeBox.Format(formatArgs);
                        agreeBox.SetCallback(delegate(int ret)
                        {
                            if (ret == 1)
                            {
                                UISystem.Instance.StartLoading(gameObject);
                                WWWForm form = new WWWForm();
                                form.AddField("ChipId", m_mSelectFragCard.GetID());
                                form.AddField("IsSuper", (m_IsSuper ? 1 : 0));

                                GameServer.Instance.Request("cardchip.php?do=CompositeChip", form, NetRCompositeChip);
                            }
                        });
                    });
                    return;
                }

                // Loading started here ends in NetRCompositeChip, at once on failure or inside the
                // refetch callback on success.
                UISystem.Instance.StartLoading(gameObject);
                WWWForm composeForm = new WWWForm();
                composeForm.AddField("ChipId", m_mSelectFragCard.GetID());
                composeForm.AddField("IsSuper", (m_IsSuper ? 1 : 0));

                GameServer.Instance.Request("cardchip.php?do=CompositeChip", composeForm, NetRCompositeChip);
            }
    }

    private void NetRCompositeChip(GameServer.Response ret)
    {
        if (!ret.Success)
        {
            UISystem.Instance.OnLoadOK(gameObject);
            return;
        }
        DebugLog.Log(ret.Body.ToJson());
        // The entry's count and the local coin total are adjusted using the entry's own cost
        // string rather than values from this response.
        m_mSelectFragCard.subNum();
        UserData.Instance.Info.Coins -= int.Parse(m_mSelectFragCard.GetNeedCoins());
        m_objMyCoin.text = UserData.Instance.Info.Coins.ToString();
        // The card data for the result window is looked up by the chip id before the list is
        // refetched.
        CardData data = Singleton<CardDataBase>.Instance.GetCardForID(m_mSelectFragCard.GetID());
        GameServer.Instance.Request("cardchip.php?do=GetCardChip", null, delegate (GameServer.Response retList)
        {
            UISystem.Instance.OnLoadOK(gameObject);
            m_FragData = retList.Data;
            int chipCount = retList.Data["CardChips"].Count;
            // The page count is recomputed as in NetRGetCardChip and the current page pulled back
            // if the list shrank; the grid itself stays as it is until OnComposeOver.
            m_MaxPage = (chipCount / m_cnOnePageNum) + 1;
            if (m_MaxPage > 1 && (chipCount % m_cnOnePageNum) == 0)
            {
                m_MaxPage -= 1;
            }
            if (m_nPage > m_MaxPage)
            {
                m_nPage = m_MaxPage;
            }

            m_nFrag6 = int.Parse(retList.Body["supernum6"].ToString());
            m_objFrag4.text = m_nFrag6.ToString();

            // 卡牌碎片数量
            for (int i = 0; i < chipCount; i++)
            {
                // 白星
                if (retList.Data["CardChips"][i]["CardId"].ToString() == "6001")
                {
                    m_nFrag3 = int.Parse(retList.Data["CardChips"][i]["ChipNum"].ToString());
                    m_objFrag1.text = m_nFrag3.ToString();
                }
                // 蓝星
                else if (retList.Data["CardChips"][i]["CardId"].ToString() == "6002")
                {
                    m_nFrag4 = int.Parse(retList.Data["CardChips"][i]["ChipNum"].ToString());
                    m_objFrag2.text = m_nFrag4.ToString();
                }
                // 紫星
                else if (retList.Data["CardChips"][i]["CardId"].ToString() == "6003")
                {
                    m_nFrag5 = int.Parse(retList.Data["CardChips"][i]["ChipNum"].ToString());
                    m_objFrag3.text = m_nFrag5.ToString();
                }
            }
            UISystem.Instance.CreateWindow("GUI/CommonWindows/CardRuneBorn/CardRuneBornWindowPrefab", delegate(UIWindow layer)
            {
                (layer as CardRuneBornWindow).InitCompose(data);
            });
        });
    }
    public void OnComposeOver()
    {
        // Rebuilds the grid for the current page, which also drops the selection and resets the
        // cost label to 0.
        UpdateList();
        UpdatePage();
    }

    private void OnClickCloseMsg()
    {
        m_objCongratulations.SetActive(false);
    }
}
