/*
 * Shows a prayer pool's detail popup: rules, an optional list of featured cards, and per-rarity
 * item lists with their rates. Init requests the details for one pool type. OnPrayDetails fills
 * the labels, keeps the rarity lists and rates, and opens the first rarity tab. Each of the five
 * tab handlers pairs RarityIndex with StatusDisplay, so the text, rate and picture shown always
 * match the highlighted tab.
 */
using LitJson;
using UnityEngine;

public class PrayDetails : UIMessageBox
{
    public GameObject m_pobjURUP;
    public UIGrid m_RewardGrid;
    public GameObject m_pobjDetails;
    public GameObject m_pobjUR;
    public GameObject m_pobjReward;
    public UILabel m_labTips;
    public UILabel m_labRule;
    public UIGrid m_grid;
    public UITexture m_texRairty;
    public UILabel m_labProbability;
    public UILabel m_labUrProbability;
    public UISprite m_sprLine;
    public UISprite m_sprRairtyBg;
    public UILabel m_pobjGoodsList;
    public UISprite[] m_sprPossess;
    public UISprite[] m_sprNothing;
    public UISprite m_sprGoodsListBg;

    public UIDraggablePanel m_drgpanelItems;

    int prayType;
    /// <summary>
    /// Both come from the server response. rarityInfo is read from index 0, and rateInfo one
    /// position higher for the same rarity.
    /// </summary>
    JsonData rarityInfo, rateInfo;
    int Height;

    public void Init(int type)
    {
        prayType = type;
        WWWForm form = new WWWForm();
        form.AddField("Type", type);
        GameServer.Instance.Request("Inori.php?do=GetInoriDetails", form, OnPrayDetails);
    }

    void OnPrayDetails(GameServer.Response res)
    {
        if (!res.Success)
        {
            // Closes the popup if the request fails, so no half-filled view is shown.
            Cancel();
            return;
        }
        if (res.Data.Contains("UPInfos"))
        {
            for (int i = 0; i < res.Data["UPInfos"].Count; i++)
            {
                // Builds one reward item per featured card, as award type "4" carrying the card
                // id, and takes its name label from the card database.
                GameObject reward = Instantiate(m_pobjReward);
                reward.SetActive(true);
                reward.transform.parent = m_RewardGrid.transform;
                reward.transform.localScale = Vector3.one;
                reward.name = i.ToString();
                reward.transform.localPosition = new Vector3(0, 0, 0);
                JsonData asss = new JsonData();
                asss["AwardType"] = "4";
                asss["AwardValue"] = res.Data["UPInfos"][i]["PropertyConf"].ToString();
                CardData cardData = Singleton<CardDataBase>.Instance.GetCardForID(res.Data["UPInfos"][i]["PropertyConf"].ToString());
                reward.GetComponent<CommonReward>().m_labName.text = cardData.CardName;
                reward.GetComponent<CommonReward>().SetData(asss, true);
            }
            // Runs once all rewards are parented, so the grid lays them out together.
            m_RewardGrid.Reposition();
            m_pobjURUP.SetActive(true);
        }
        else
        {
            m_pobjURUP.SetActive(false);
        }

        m_labTips.text = res.Data["InoriDetails"].ToString();
        m_labRule.text = res.Data["InoriRules"].ToString();
        rarityInfo = res.Data["ActivityDetail"];
        rateInfo = res.Data["RateInfo"];
        m_labUrProbability.text = res.Data["RateInfo"]["URUPRate"].ToString();
        // Opens on the first rarity tab, which matches the first highlight drawn by
        // StatusDisplay(0).
        RarityIndex(1);
        StatusDisplay(0);
        m_drgpanelItems.ResetPosition();
    }

    private JsonData goodsData = new JsonData();
    private void PropProbability()
    {
        if (rarityInfo == null) return;

        for (int i = 0; i < rarityInfo.Count; i++)
        {
            GameObject menu = Instantiate(m_pobjUR);
            menu.SetActive(true);
            menu.transform.parent = m_grid.transform;
            menu.transform.localScale = Vector3.one;
            menu.name = i.ToString();
            menu.transform.localPosition = new Vector3(0, 0, 0);
            // Row i gets rarity number i + 1, a value of (i + 1) * 40 and rateInfo[i + 1]. For
            // example, row 0 gets 1, 40 and rateInfo[1].
            menu.GetComponent<DetailsList>().Init(i + 1, rarityInfo[i].ToString(), (i + 1) * 40, rateInfo[i + 1].ToString());
            Height = (int)m_grid.transform.Find(i.ToString() + "/goodslist").GetComponent<UILabel>().relativeSize.y;
            // Stores each row's list-label height under its index string, for ModifyLocation to
            // read.
            goodsData[i.ToString()] = Height;
        }

    }

    /// <summary>
    /// Stacks each row below the one before it, using that earlier row's stored height. Previous
    /// rows must already be placed, so children are assumed to come in index order, as
    /// PropProbability creates them.
    /// </summary>
    private void ModifyLocation()
    {
        foreach (Transform item in m_grid.transform)
        {
            int index = int.Parse(item.name);
            if (item.name == "0")
            {
                int ab = int.Parse(goodsData["0"].ToString());
                item.transform.localPosition = new Vector3(0, 0, 0);
            }
            else
            {
                string last = (index - 1).ToString();
                int lastIndex = int.Parse(last);
                int indayd = int.Parse(goodsData[last].ToString());
                if (last == "0")
                {
                    // Row 1 is offset by 35 per unit of row 0's height; for example, a height of 2
                    // gives -70.
                    item.localPosition = new Vector3(0, -35 * indayd, 0);
                }
                else
                {
                    UnityEngine.Debug.LogWarning("PrevY" + m_grid.transform.Find(last).localPosition.y);

                    // The spacing per unit depends on the previous height. A height of 1 moves 70;
                    // heights 2 to 4 move 42 per unit; 5 to 9 move 35 per unit; 10 or more move 30
                    // per unit. For example, a previous row at -70 with height 3 gives -70 - 126 =
                    // -196.
                    if (indayd == 1)
                    {
                        item.localPosition = new Vector3(0, m_grid.transform.Find(last).localPosition.y + ((indayd + 1) * -35), 0);
                    }
                    else if (indayd > 1 && indayd < 5)
                    {
                        item.localPosition = new Vector3(0, m_grid.transform.Find(last).localPosition.y + (indayd * -35 * 1.2f), 0);
                    }
                    else
                    {
                        item.localPosition = new Vector3(0, m_grid.transform.Find(last).localPosition.y + (indayd >= 10 ? (indayd * -30) : (indayd * -35)), 0);
                    }
                }
            }
            // Every row ends up hidden after it is placed.
            item.gameObject.SetActive(false);
        }
    }

    void OnClickRarityTab1()
    {
        RarityIndex(1);
        StatusDisplay(0);
    }

    void OnClickRarityTab2()
    {
        RarityIndex(2);
        StatusDisplay(1);
    }

    void OnClickRarityTab3()
    {
        RarityIndex(3);
        StatusDisplay(2);
    }

    void OnClickRarityTab4()
    {
        RarityIndex(4);
        StatusDisplay(3);
    }

    void OnClickRarityTab5()
    {
        RarityIndex(5);
        StatusDisplay(4);
    }

    void StatusDisplay(int index)
    {
        // Expects at least five sprites in each array. Only the selected tab shows its "possess"
        // sprite, and the others show "nothing".
        for (int i = 0; i < 5; i++)
        {
            if (index == i)
            {
                m_sprPossess[i].gameObject.SetActive(true);
                m_sprNothing[i].gameObject.SetActive(false);
            }
            else
            {
                m_sprPossess[i].gameObject.SetActive(false);
                m_sprNothing[i].gameObject.SetActive(true);
            }
        }
    }
    void RarityIndex(int index)
    {
        // The tab index is 1-based. rarityInfo is read at index - 1 and rateInfo at index, so tab
        // 1 shows rarityInfo[0] and rateInfo[1].
        m_pobjGoodsList.text = rarityInfo[index - 1].ToString();
        m_labProbability.text = rateInfo[index].ToString();
        // The picture loads asynchronously, so it may appear after the text has changed.
        ResourceSystem.LoadAsync("UIAtlas/Pray/Rairty/" + index.ToString(), (asset) => { m_texRairty.mainTexture = asset as Texture; });
        Height = (int)m_pobjGoodsList.relativeSize.y;//UILabel多行文本后加载大小不更新
    }

    void OnClickClose()
    {
        Confirm();
    }
}
