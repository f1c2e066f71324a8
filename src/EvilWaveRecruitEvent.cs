/*
 * Runs the recruit step of a map block. Init reads stepInfo from the section JSON, builds one card
 * item per RecruitInfo entry, sets the refresh button state and shows the currency totals.
 * Clicking a card posts a RecruitCards request, and its reply replaces RecruitInfo before Init
 * runs again on the same section data. Refreshing first asks for confirmation in a prop-consume
 * box, then posts resetCards and runs Init with the server's reply. Leaving posts BlockActions and
 * opens the select-event window; token, prop and card counts in EvilWaveDataCenter are adjusted
 * locally after each successful reply.
 */
using UnityEngine;
using LitJson;
using UnityEngine.UI;
public class EvilWaveRecruitEvent : UIWindow
{
    [SerializeField] private UILabel TitleLabel;
    [SerializeField] private GameObject CardContent;
    [SerializeField] private UILabel tokenLabel;
    [SerializeField] private UILabel integralLabel;

    [SerializeField] private GameObject ItemPrefab;
    [SerializeField] private UIGrid ContentGrid;
    [SerializeField] private UIDraggablePanel ContentPanel;
    
    public UILabel PropNum;
    public UILabel ResetCardPropNum;
    public UILabel ResetCardTips;
    public UITexture CanRefresh;
    public UITexture Refreshed;

    /// <summary>
    /// Section JSON from the last full Init; recruit and refresh requests read StepId, x, y and
    /// ResetCardPropNum from it, so Init must run before any click.
    /// </summary>
    private LitJson.JsonData m_SectionData;
    private LitJson.JsonData m_RecruitInfo;
    /// <summary>
    /// Set when the confirm box opens and read again by OnRefreshResult, so the amount subtracted
    /// is the one shown in the box.
    /// </summary>
    string resetcardpropNum;
    protected override void OnLoad(UISystem.Navigation op)
    {

    }
    /// <summary>
    /// 初始化招募界面
    /// </summary>
    /// <param name="SectionData"></param>
    public void Init(JsonData SectionData)
    {
        // The title is set before the RecruitInfo check, so it updates even when Init returns
        // early.
        TitleLabel.text = Singleton<EvilWaveDataCenter>.Instance.CurrentMapData.LastBuildingName;
        // When RecruitInfo is absent or null, Init returns without clearing cards or storing the
        // data, and m_SectionData keeps its previous value.
        if (SectionData["stepInfo"].Contains("RecruitInfo") == false || SectionData["stepInfo"]["RecruitInfo"] == null) 
        {
            return;
        }
        //下来应该创建招募卡片
        ClearCards();
        //刷新按钮
        if (SectionData["stepInfo"].Contains("ResetCardTimes") == true)//如果存在减少则说明已使用
        {
            Refreshed.gameObject.SetActive(true);
            CanRefresh.gameObject.SetActive(false);
            ResetCardTips.text = LanguageSystem.Instance.IDTable.GetUIString("EvilWave_Recruit_Refreshed"); ;
    
        }
        else
        {
            Refreshed.gameObject.SetActive(false);
            CanRefresh.gameObject.SetActive(true);
            ResetCardTips.text = LanguageSystem.Instance.IDTable.GetUIString("EvilWave_Recruit_Refresh"); ;
        }
        // The same JSON object is stored, so SendRecruit can later overwrite its RecruitInfo in
        // place.
        m_RecruitInfo = SectionData["stepInfo"]["RecruitInfo"];
        m_SectionData = SectionData;
        for (int i = 0; i < m_RecruitInfo.Count; i++) 
        {
            GameObject cardGo = Instantiate<GameObject>(ItemPrefab, ContentGrid.transform);
            // Mystical entries may lack CardId, so a missing key gives an empty id; Status and
            // Price must exist, and int.Parse throws partway through the loop if Price is not an
            // integer.
            string cardid = m_RecruitInfo[i].Contains("CardId") ? m_RecruitInfo[i]["CardId"].ToString() : "" ;
            string cardstatus = m_RecruitInfo[i]["Status"].ToString();
            int cardPrice = int.Parse(m_RecruitInfo[i]["Price"].ToString());
            cardGo.GetComponent<EvilWaveRecruitCardItem>().Init(m_SectionData, i, cardid, cardPrice, cardstatus);
            // The loop index i becomes this item's Index, which SendRecruit posts as ChooseId.
            cardGo.GetComponent<EvilWaveRecruitCardItem>().OnClickCardRecruit += EvilWaveRecruitEvent_OnClickCardRecruit;
        }
        // Repositioning waits one tick for the new items to be in the grid; a second tick lets the
        // panel see the new layout before it is checked for scrolling.
        GameClient.Instance.NextTick(() =>
        {
            ContentGrid.Reposition();
            GameClient.Instance.NextTick(() =>
            {
                if (ContentPanel.shouldMoveHorizontally == false)//没能移动则需要调整到中央
                {
                    // When the cards fit without horizontal scrolling, a horizontal drag amount of
                    // 0.5 centres the row.
                    ContentPanel.SetDragAmount(0.5f, 0, false);
                }
            });
        });
        // Runs last because it reads the m_SectionData stored above.
        SetConsInfo();
    }
    /// <summary>
    /// 设置拥有的货币
    /// </summary>
    private void SetConsInfo()
    {
        tokenLabel.text = Singleton<EvilWaveDataCenter>.Instance.CurrentMapData.Tokens.ToString();
        integralLabel.text = Singleton<EvilWaveDataCenter>.Instance.CurrentMapData.Integral.ToString();
        PropNum.text = Singleton<EvilWaveDataCenter>.Instance.CurrentMapData.PropNum.ToString();
        
        // A per-step ResetCardPropNum in stepInfo takes priority over the global consume setting;
        // OnClickRefresh follows the same rule.
        if (m_SectionData["stepInfo"].Contains("ResetCardPropNum") == true)
        {
            ResetCardPropNum.text= m_SectionData["stepInfo"]["ResetCardPropNum"].ToString();
           
        }
        else 
        {
            ResetCardPropNum.text = Singleton<EvilWaveDataCenter>.Instance.ConsumePropInfos.ResetCardPropNum.ToString();
        }
    }
    
    /// <summary>
    /// 清楚卡片信息
    /// </summary>
    private void ClearCards()
    {
        // Unity defers Destroy to the end of the frame, so childCount stays the same during the
        // loop and every child is visited.
        for (int i = 0; i < CardContent.transform.childCount; i++) 
        {
            Destroy(CardContent.transform.GetChild(i).gameObject);
        }
    }
    /// <summary>
    /// 单个卡片的招募界面
    /// </summary>
    /// <param name="obj"></param>
    void EvilWaveRecruitEvent_OnClickCardRecruit(EvilWaveRecruitCardItem obj)
    {
        SendRecruit(obj);
       
    }
    /// <summary>
    /// A leave request passes a null card and isLeave true; ChooseId is then 0 and BlockEnd is
    /// added.
    /// </summary>
    void SendRecruit(EvilWaveRecruitCardItem card,bool isLeave=false)
    {
       
            WWWForm wwwForm = new WWWForm();
            wwwForm.AddField("MapId", Singleton<EvilWaveDataCenter>.Instance.CurrentMapData.MapId);
            wwwForm.AddField("CoordinateX", Singleton<EvilWaveDataCenter>.Instance.CurrentSectionData.X);
            wwwForm.AddField("CoordinateY", Singleton<EvilWaveDataCenter>.Instance.CurrentSectionData.Y);
            // Map id and coordinates come from the data center, while StepId comes from the stored
            // section JSON.
            wwwForm.AddField("StepId", m_SectionData["stepInfo"]["StepId"].ToString());
            
            if (card == null)
            {
                wwwForm.AddField("ChooseId", 0);
            }
            else
            {
                wwwForm.AddField("ChooseId", card.Index);
                 
            }
            if (isLeave == true)//如果是离开则重置
            {
                wwwForm.AddField("BlockEnd", "1");//1时表示离开收兵
              
            }
           
            GameServer.Instance.Request("evilWave.php?do=RecruitCards", wwwForm, (GameServer.Response ret) =>
            {
                
                if (ret.Success)
                {
                    if (isLeave == true)//如果是离开则重置
                    {
                        // After a leave reply the window returns to the map and skips all local
                        // updates.
                        EvilWaveMap.Instance.SetUpdate(false, null);
                        UISystem.Instance.BackwardTo("GUI/EvilWave/EvilWaveMap");
                        return;
                    }
                    // Tokens drop only after the server accepts, by the clicked item's price; for
                    // example, 120 tokens and a price of 30 show 90 once Init calls SetConsInfo.
                    Singleton<EvilWaveDataCenter>.Instance.CurrentMapData.Tokens -= card.Price;
                    //判断是否是卡片，如果是则加一下
                    if (card.Status == "1") 
                    {
                        UISystem.Instance.CreateMessageBox("GUI/EvilWave/MapEvent/EvilWaveRecruitSuccess", (box) =>
                        {
                            box.GetComponent<EvilWaveRecruitSuccess>().Init(card.cardid);
                        });
                        Singleton<EvilWaveDataCenter>.Instance.CurrentMapData.SumCardCount++;
                        Singleton<EvilWaveDataCenter>.Instance.CurrentMapData.EnableCardCount++;
                        
                    }
                    // Only RecruitInfo is taken from the reply; the rest of the stored section,
                    // ResetCardTimes included, is kept, and Init rebuilds every card from it.
                    m_SectionData["stepInfo"]["RecruitInfo"] = ret.Data["stepInfo"]["RecruitInfo"];
                    Init(m_SectionData);
                }
            });



    }
   
    /// <summary>
    /// 离开帐篷地块按钮
    /// </summary>
    public void OnClickLeave()
    {
        WWWForm wwwForm = new WWWForm();
        wwwForm.AddField("MapId", Singleton<EvilWaveDataCenter>.Instance.CurrentMapData.MapId);
        wwwForm.AddField("CoordinateX", Singleton<EvilWaveDataCenter>.Instance.CurrentSectionData.X);
        wwwForm.AddField("CoordinateY", Singleton<EvilWaveDataCenter>.Instance.CurrentSectionData.Y);
        // Unlike SendRecruit, this takes StepId from CurrentSectionData.StepInfo, and ChooseId is
        // always 0.
        wwwForm.AddField("StepId", Singleton<EvilWaveDataCenter>.Instance.CurrentSectionData.StepInfo.StepId);
        wwwForm.AddField("ChooseId", 0);
        // OnActionBack ends this loading indicator whether or not the request succeeded.
        UISystem.Instance.StartLoading(gameObject);
        GameServer.Instance.Request("evilWave.php?do=BlockActions", wwwForm, OnActionBack);
    }
    /// <summary>
    /// 离开按钮发送后回包
    /// </summary>
    /// <param name="res"></param>
    private void OnActionBack(GameServer.Response res)
    {
        UISystem.Instance.OnLoadOK(gameObject);
        if (!res.Success) { return; }
        // The data from DoActionOperation's callback initialises a new EvilWaveSelectEvent window.
        EvilWaveMap.DoActionOperation(res, (data) =>
        {
            UISystem.Instance.CreateWindow("GUI/EvilWave/MapEvent/EvilWaveSelectEvent", (layer) =>
            {
                layer.GetComponent<EvilWaveSelectEvent>().Init(data);
            });
        });
    }
    /// <summary>
    /// 关闭界面
    /// </summary>
    public void CloseWindow()
    {
        UISystem.Instance.BackwardTo("GUI/EvilWave/EvilWaveMap");
    }
    /// <summary>
    /// 刷新按钮
    /// </summary>
    void OnClickRefresh()
    {
        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/PropInfoBox/PropConsumeBoxPrefab", layer =>
        {
            // The cost is worked out again each time the box opens, with the same precedence as
            // SetConsInfo.
            if (m_SectionData["stepInfo"].Contains("ResetCardPropNum") == true)
            {
                resetcardpropNum = m_SectionData["stepInfo"]["ResetCardPropNum"].ToString();

            }
            else
            {
                resetcardpropNum = Singleton<EvilWaveDataCenter>.Instance.ConsumePropInfos.ResetCardPropNum.ToString();
            }
            string content = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("EvilWave_Recruit_Refresh_Rules"), new string[] {resetcardpropNum});

            string cancelTip = LanguageSystem.Instance.IDTable.GetUIString("EvilWave_Recruit_Refresh_Cancel");
            string confirmTip = LanguageSystem.Instance.IDTable.GetUIString("DailyTask_ConfirmReset");
            Debug.LogWarning("content" + content);
            PropConsumeBox propBox = layer.GetComponent<PropConsumeBox>();
            // The prop icon is placed at a fixed offset, shifted further left when the client
            // language is "en".
            propBox.m_texPropIcon.gameObject.transform.localPosition = new Vector3(-18f, 52f, propBox.m_texPropIcon.transform.localPosition.z);
            if (GameClient.Instance.m_strLanguage == "en")
            {
                propBox.m_texPropIcon.gameObject.transform.localPosition = new Vector3(-54f, 52f, propBox.m_texPropIcon.transform.localPosition.z);
            }
            propBox.Init(content
                , "507", true, cancelTip, confirmTip, ret =>
                {
                    // Only result 2 sends the refresh; any other result sends no request.
                    if (ret == 2)
                    {
                        //发送刷新
                        WWWForm wwwForm = new WWWForm();
                        wwwForm.AddField("MapId", Singleton<EvilWaveDataCenter>.Instance.CurrentMapData.MapId);
                        // These coordinates come from the section JSON's x and y, not from
                        // CurrentSectionData as in SendRecruit.
                        wwwForm.AddField("CoordinateX", m_SectionData["x"].ToString());
                        wwwForm.AddField("CoordinateY", m_SectionData["y"].ToString());
                        wwwForm.AddField("StepId", m_SectionData["stepInfo"]["StepId"].ToString());
                        // resetCards marks this RecruitCards call as a refresh, and ChooseId 0 is
                        // sent because no card is picked.
                        wwwForm.AddField("resetCards", "1");
                        wwwForm.AddField("ChooseId", 0);
                        GameServer.Instance.Request("evilWave.php?do=RecruitCards", wwwForm, OnRefreshResult);
                    }

                });
        });

    }
    /// <summary>
    /// 招募卡片结果
    /// </summary>
    /// <param name="res"></param>
    private void OnRefreshResult(GameServer.Response res)
    {
        if (!res.Success) { return; }
        // Subtracts the cost stored when the box opened, so 5 props and a cost of 1 leave 4;
        // int.Parse throws if that stored value is not an integer.
        Singleton<EvilWaveDataCenter>.Instance.CurrentMapData.PropNum-=int.Parse(resetcardpropNum);
        // Init receives the whole reply instead of the old section, so the refresh state and cost
        // are read from the new stepInfo.
        Init(res.Data);
    }

}
