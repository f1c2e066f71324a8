/*
 * Window that lists pending reward records and lets the player claim them. OnLoad requests the
 * list, and OnAckGetAwards fills awardDic, sums four currency totals and hands the count to the
 * ListCycle, whose UpdateCallback fills each row. Claiming adds those totals to the local user
 * data and turns the reply into a queue of BoxData. ShowBox shows the queue one box at a time,
 * OnBoxSure clears the items and shows the next box after a delay, and the window closes once the
 * queue is empty. A 404-type reply instead shows the server message and reloads the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LitJson;

public class AwardInterface : UIWindow
{
    public UIGrid m_objGrids;

    public GameObject m_objAwardRecordPrefab;

    public UILabel m_labelCount;

    /// <summary>
    /// Records from the last list reply, keyed by position, read by UpdateCallback to fill rows.
    /// </summary>
    Dictionary<int, JsonData> awardDic = new Dictionary<int, JsonData>();

    private string m_strCash;

    private GameObject[] m_objRecords;

    /// <summary>
    /// Currency totals from the last list reply; OnAckReceive adds them to the user data after a
    /// successful claim.
    /// </summary>
    private int m_n32Coins = 0;
    private int m_n32Gem = 0;
    private int m_n32Ticket = 0;
    private int m_n32Stone = 0;

    public GameObject m_prefabItem;
    public UIGrid m_gridItem;
    public UIDraggablePanel m_drgpanelItems;
    public GameObject m_objBoxView;
    public UILabel m_labTitle;
    public ListCycle m_Cycle;

    /// <summary>
    /// Reward boxes built from the claim reply, shown in order; Box_idx is the next one to show.
    /// </summary>
    List<BoxData> ListBox = new List<BoxData>();

    int Box_idx = 0;

    protected override void OnLoad(UISystem.Navigation op)
    {
        // Marks the window as loading; OnAckGetAwards ends that with OnLoadOK whatever the
        // outcome.
        op.startLoading = true;
        GameServer.Instance.Request("user.php?do=GetUserSalary", null, OnAckGetAwards);
    }

    private void OnAckGetAwards(GameServer.Response res)
    {
        UISystem.Instance.OnLoadOK(gameObject);

        if (res.NetError || !res.Success)
        {
            // A failed list request closes the window.
            UISystem.Instance.Backward(gameObject);
            return;
        }
        // The totals are reset here so that a reload sums the listed rewards afresh.
        m_n32Coins = 0;
        m_n32Gem = 0;
        m_n32Ticket = 0;
        m_n32Stone = 0;
        m_objRecords = new GameObject[res.Data["SalaryInfos"].Count];

        awardDic.Clear();

        // Type "1" adds to coins, "2" to gems, "3" to tickets and "88" to stones; other types are
        // stored for display but not summed. For example, two type-1 records worth 100 and 50 give
        // m_n32Coins = 150.
        for (int i = 0; i < res.Data["SalaryInfos"].Count; ++i)
        {
            if (res.Data["SalaryInfos"][i]["AwardType"].ToString() == "1")
            {
                m_n32Coins += int.Parse(res.Data["SalaryInfos"][i]["AwardValue"].ToString());
            }
            else if (res.Data["SalaryInfos"][i]["AwardType"].ToString() == "2")
            {
                m_n32Gem += int.Parse(res.Data["SalaryInfos"][i]["AwardValue"].ToString());
            }
            else if (res.Data["SalaryInfos"][i]["AwardType"].ToString() == "3")
            {
                m_n32Ticket += int.Parse(res.Data["SalaryInfos"][i]["AwardValue"].ToString());
            }
            else if (res.Data["SalaryInfos"][i]["AwardType"].ToString() == "88")
            {
                m_n32Stone += int.Parse(res.Data["SalaryInfos"][i]["AwardValue"].ToString());
            }

            // Add throws on a duplicate key, which is why awardDic is cleared before the loop.
            awardDic.Add(i, res.Data["SalaryInfos"][i]);
        }
        // The cycle only gets the count; rows pull their data by index through UpdateCallback.
        m_Cycle.Init(res.Data["SalaryInfos"].Count, UpdateCallback);
        m_objGrids.Reposition();

        // Shows the record count against 200, so 12 records give "12/200".
        m_labelCount.text = res.Data["SalaryInfos"].Count.ToString() + "/200";
    }

    void UpdateCallback(int index, GameObject change)
    {
        // Indexes with no stored record leave the row untouched.
        if (!awardDic.ContainsKey(index))
            return;

        // Each row object is expected to carry an AwardPrefab that renders one record.
        AwardPrefab prefab = change.GetComponent<AwardPrefab>();
        prefab.Init(awardDic[index]);
    }

    private void OnClickReceive()
    {
        GameServer.Instance.Request("user.php?do=AwardSalary", null, OnAckReceive);

        UISystem.Instance.StartLoading(gameObject);
    }

    private void OnAckReceive(GameServer.Response res)
    {
        UISystem.Instance.OnLoadOK(gameObject);

        if (res.NetError || !res.Success)
            return;

        // The totals added here come from the last list reply, not from this claim reply.
        if (res.Type != 404)
        {
            UserData.Instance.Info.SalaryCount = 0;
            if (m_n32Coins != 0)
                UserData.Instance.Info.Coins += m_n32Coins;
            if (m_n32Gem != 0)
                UserData.Instance.Info.Cash += m_n32Gem;
            if (m_n32Ticket != 0)
                UserData.Instance.Info.Ticket += m_n32Ticket;
            if (m_n32Stone != 0)
                UserData.Instance.Info.InoriStone += m_n32Stone;
        }
        
        if (res.Type == 404)
        {
            // After the player dismisses the message, any record objects are removed and the list
            // is requested again, which resets the totals and awardDic.
            GeneralMessageBoxController.Pop("", res.Body["message"].ToString(),
            (int ret) =>
            {
                for (int i = 0; i < m_objRecords.Length; ++i)
                {
                    if (m_objRecords[i] == null)
                        continue;
                    m_objRecords[i].transform.parent = null;
                    DestroyImmediate(m_objRecords[i]);
                }
                m_objGrids.Reposition();

                GameServer.Instance.Request("user.php?do=GetUserSalary", null, OnAckGetAwards);
            });                  
            return;
        }
        else
        {
            
            JsonData data = res.Data;

            Box_idx = 0;

            ListBox.Clear();

            // Rewards under "base" are flattened into entries keyed by AwardType and AwardValue,
            // with AwardAmount added for cards, runes, chips and props.
            List<JsonData> ListData01 = new List<JsonData>();

            BoxData boxData = new BoxData();

            if (data.Contains("base"))
            {
                JsonData baseData = data["base"];

                if(baseData.Contains("Coins"))
                {
                    JsonData coinData = new JsonData();
                    coinData["AwardType"] = "1";
                    coinData["AwardValue"] = baseData["Coins"];

                    ListData01.Add(coinData);
                }

                if(baseData.Contains("Cash"))
                {
                    JsonData cashData = new JsonData();
                    cashData["AwardType"] = "2";
                    cashData["AwardValue"] = baseData["Cash"];

                    ListData01.Add(cashData);
                }

                if(baseData.Contains("Ticket"))
                {
                    JsonData ticketData = new JsonData();
                    ticketData["AwardType"] = "3";
                    ticketData["AwardValue"] = baseData["Ticket"];

                    ListData01.Add(ticketData);
                }

                if(baseData.Contains("Cards"))
                {
                    JsonData cardData = baseData["Cards"];

                    // Each card or rune counts as one; chips take their amount from Num.
                    for (int i = 0; i < cardData.Count; i++)
                    {
                        JsonData card = new JsonData();
                        card["AwardType"] = "4";
                        card["AwardValue"] = cardData[i]["CardId"];
                        card["AwardAmount"] = "1";

                        ListData01.Add(card);
                    }
                }

                if(baseData.Contains("Runes"))
                {
                    JsonData runeData = baseData["Runes"];

                    for(int i = 0; i < runeData.Count; i++)
                    {
                        JsonData rune = new JsonData();
                        rune["AwardType"] = "5";
                        rune["AwardValue"] = runeData[i]["RuneId"];
                        rune["AwardAmount"] = "1";

                        ListData01.Add(rune);
                    }
                }

                if (baseData.Contains("Chips"))
                {
                    JsonData chipData = baseData["Chips"];

                    for (int i = 0; i < chipData.Count; i++)
                    {
                        JsonData rune = new JsonData();
                        rune["AwardType"] = "7";
                        rune["AwardValue"] = chipData[i]["CardId"];
                        rune["AwardAmount"] = chipData[i]["Num"];

                        ListData01.Add(rune);
                    }
                }

                if(baseData.Contains("Props"))
                {
                    // Props arrive as an object mapping id to amount; each key becomes AwardValue
                    // and its value AwardAmount.
                    foreach (System.Collections.DictionaryEntry a in baseData["Props"] as System.Collections.IDictionary)
                    {
                        JsonData prop = new JsonData();
                        prop["AwardType"] = "10";
                        prop["AwardValue"] = a.Key.ToString();
                        prop["AwardAmount"] = a.Value.ToString();

                        ListData01.Add(prop);
                    }
                }

                if (baseData.Contains("TrialCoins"))
                {
                    JsonData prop = new JsonData();
                    prop["AwardType"] = "11";
                    prop["AwardValue"] = baseData["TrialCoins"];

                    ListData01.Add(prop);
                }

                if (baseData.Contains("ContractTicket"))
                {
                    JsonData prop = new JsonData();
                    prop["AwardType"] = "12";
                    prop["AwardValue"] = baseData["ContractTicket"];

                    ListData01.Add(prop);
                }

                if (baseData.Contains("InoriStone"))
                { 
                    JsonData prop = new JsonData();
                    prop["AwardType"] = "88";
                    prop["AwardValue"] = baseData["InoriStone"];

                    ListData01.Add(prop);
                }

                if (baseData.Contains("DragonGlass"))
                {
                    JsonData prop = new JsonData();
                    prop["AwardType"] = "13";
                    prop["AwardValue"] = baseData["DragonGlass"];

                    ListData01.Add(prop);
                }

                boxData.m_pobjData = ListData01;
                boxData.title = baseData["Title"].ToString();
            }

            // Each "replace" entry becomes its own box that holds only its props.
            if(data.Contains("replace"))
            {
                JsonData replaceData = data["replace"];

                for (int i = 0; i < replaceData.Count; i++)
				{
                    BoxData box = new BoxData();
                    box.title = replaceData[i]["Title"].ToString();
                    List<JsonData> ListData = new List<JsonData>();

                        foreach (System.Collections.DictionaryEntry a in replaceData[i]["Props"] as System.Collections.IDictionary)
                        {
                            JsonData prop = new JsonData();
                            prop["AwardType"] = "10";
                            prop["AwardValue"] = a.Key.ToString();
                            prop["AwardAmount"] = a.Value.ToString();

                            ListData.Add(prop);
                        }

                    box.m_pobjData = ListData;
                    ListBox.Add(box);
				}
            }

            // The base box is queued after the replace boxes, so it is shown last.
            if (data.Contains("base"))
                ListBox.Add(boxData);

            ShowBox();
        }
    }

    /// <summary>
    /// Closes the window; the result argument is ignored.
    /// </summary>
    private void click(int ret)
    {
        OnClickBack();
    }
    private void OnClickBack()
    {
        UISystem.Instance.Backward(gameObject);
    }

    void OnBoxSure()
    {
        if (m_gridItem.transform.childCount == 0)
            return;

        // Destroy is deferred to the end of the frame, so the detach keeps the old items out of
        // the Reposition that follows.
        for (int i = 0; i < m_gridItem.transform.childCount; ++i)
            Destroy(m_gridItem.transform.GetChild(i).gameObject);
        m_gridItem.transform.DetachChildren();

        m_gridItem.Reposition();

        m_objBoxView.gameObject.SetActive(false);

        // Shows the next queued box after 0.3 seconds, or closes the window if none is left.
        GameClient.Instance.NextTick(ShowBox, 0.3f);
    }

    BoxItem NewItem()
    {
        Transform trans = Instantiate(m_prefabItem, m_gridItem.transform).transform;
        // Named from the child count after parenting, so the first item is "001" and the second
        // "002".
        trans.name = m_gridItem.transform.childCount.ToString("000");
        trans.localScale = Vector3.one;
        trans.localPosition = Vector3.zero;
        trans.localRotation = Quaternion.identity;

        return trans.GetComponent<BoxItem>();
    }

    private void ShowBox()
    {
        // Each call shows one box and advances Box_idx; once past the last box, the window closes.
        if (Box_idx < ListBox.Count)
        {
            BoxData boxData = ListBox[Box_idx];

            m_labTitle.text = boxData.title;

            m_objBoxView.gameObject.SetActive(true);

            for (int i = 0; i < boxData.m_pobjData.Count; i++)
            {
                NewItem().Init(boxData.m_pobjData[i]);
            }

            m_gridItem.Reposition();
            m_drgpanelItems.ResetPosition();

            Box_idx++;
        }
        else
        {
            OnClickBack();

            return;
        }
    }
}
