/*
 * Holds the client's activity data as LitJson JsonData fields on one shared instance, filled in by
 * GameServer request callbacks. init requests the activity summary, and OnGetAllData stores its
 * sections; if isCreate is set it then opens the activity window, with GuideCreate choosing the
 * variant that also repositions the window and triggers its exchange button. Each Get method sends
 * one request, passes the raw response to the caller's callback before checking success, and
 * stores the body only on success. The region marked as no longer used chains the CollectInfo,
 * FindExchangeCard and ActThive requests to set red-dot flags, while OnReflash reloads the summary
 * and then calls a stored callback.
 */
using UnityEngine;
using LitJson;

public class UserActivity
{
    /// <summary>
    /// Created eagerly when the class is first used, so the null branch in Instance only runs if
    /// this field is later cleared.
    /// </summary>
    private static UserActivity _instance = new UserActivity();
    public JsonData m_collectInfo;
    //累充
    public JsonData m_accumulativePen;
    //活动公告
    public JsonData m_updateLog;
    //单笔抽奖
    public JsonData m_sinlePen;
    //连续转盘
    public JsonData m_continuity;
    //充值福利
    public JsonData m_payWelfare;
    //等级福利
    public JsonData m_levelWelfare;
    //签到福利
    public JsonData m_quota;
    //服务器数据回调
    public GameServer.Response res;
    //回调
    protected System.Action callback;
    //图鉴卡牌数据包
    public JsonData m_collectionCard;
    //提升数据包
    public JsonData m_exchangeSkill;
	//小偷数据包
	public JsonData m_thief;
    //兑换卡数据包
    public JsonData m_cardExchange;
     //兑换契约二段活动数据包
    public JsonData m_exchangeContract;
    //提升技能活动信息
    public struct ExchangeSkillData
    {
        public string activityId;
        public AwardContent.ActivityType type;
        public JsonData data;

        public ExchangeSkillData(string activityId, AwardContent.ActivityType type,JsonData data)
        {
            this.activityId = activityId;
            this.type = type;
            this.data = data;
        }
    }
    /// <summary>
    /// 提升技能活动数据
    /// </summary>
    public ExchangeSkillData m_exchangeSkillData;
    //是否通过裂变卡牌图鉴刷新过
    private bool Notes = false;
    //记录是否使用过紧急通知（点击返回按钮）
    public bool payNote = false;
    //记录是否创建过窗口（红点初始化的时候不创建）
    public bool isCreate = false;
    //从公告的活动入口过来的
    public bool GuideCreate = false;
    /// <summary>
    /// Read-only view of Notes. Notes is reset by init and OnReflash and set by the collection and
    /// skill exchange callbacks.
    /// </summary>
    public bool hasNote{get{return Notes;}}

    /// <summary>
    /// Private so that instances come only through Instance.
    /// </summary>
    private UserActivity()
    {
    }
    // 静态属性
    public static UserActivity Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new UserActivity();
            }
            return _instance;
        }
    }


    //获取当前所有活动信息
    public void init()
    {

        // Notes is cleared only when no window is about to be opened; with isCreate set, the
        // previous red-dot value is kept.
        if (!isCreate)
        {
            Notes = false;
        }

        // The response is handled asynchronously in OnGetAllData, so init returns before any field
        // is updated.
        GameServer.Instance.Request("collectCard.php?do=GetActInfo", null, OnGetAllData);
    }

    private void OnGetAllData(GameServer.Response res)
    {
        // On failure the cached sections and res are left unchanged and no window is opened.
        if (!res.Success)
        {
            return;
        }

        this.res = res;
        m_accumulativePen = res.Data["AccumulativePen"];
        m_updateLog = res.Data["UpdateLog"];
        m_sinlePen = res.Data["SinlePen"];
        m_continuity = res.Data["Continuity"];
        m_levelWelfare = res.Data["Welfare"]["LevelWelfare"];
        m_quota = res.Data["Quota"];
        // The caller must set isCreate, and GuideCreate if needed, before calling init. Neither
        // flag is cleared here, so both still apply to later calls.
        if (isCreate)
        {
            //从公告过来的
            if (GuideCreate)
            {
                UnityEngine.Debug.LogWarning("true");
                // Inside the creation callback, the announcement panel is switched to the Activity
                // tab and moved to z -100 before OnExchangeBtnClick runs, so the exchange action
                // acts on a panel that is already set up.
                UISystem.Instance.CreateWindow("GUI/Activity/NewActive/ActiveInterface", layer => {
                    //活动的通用入口
                    layer.GetComponent<ActiveInterface>().Announcement.GetComponent<AnnouncementInterface>().Init( AnnouncementInterface.TabType.Activity);
                    layer.transform.localPosition=new Vector3(0,0,-100);

                    layer.GetComponent<ActiveInterface>().OnExchangeBtnClick();

                    
                });
            }
            else
            {
                UnityEngine.Debug.LogWarning("false");
                // The plain entry only selects the Activity tab and keeps the window's default
                // position.
                UISystem.Instance.CreateWindow("GUI/Activity/NewActive/ActiveInterface", layer => {
                    layer.GetComponent<ActiveInterface>().Announcement.GetComponent<AnnouncementInterface>().Init( AnnouncementInterface.TabType.Activity);
                });
            }

        }
    }




    //获取图鉴卡牌信息（进入活动界面时调用）
    public void GetCollectCards(System.Action<GameServer.Response> callback)
    {
        // The callback runs before the success check and before the assignment, so inside it
        // m_collectionCard still holds the previous value, and failed responses reach it too.
        GameServer.Instance.Request("collectCard.php?do=CollectInfo", null, (GameServer.Response _res) => {
            callback?.Invoke(_res);
            if (!_res.Success)
            {
                return;
            }
            m_collectionCard = _res.Body;
        });
    }
    //获取提升技能活动信息（进入活动界面时调用）
    public void GetSkillExchange(System.Action<GameServer.Response> callback)
    {
        // Same order as GetCollectCards: the callback runs first, and m_exchangeSkill changes only
        // on success.
        GameServer.Instance.Request("collectCard.php?do=FindExchangeCard", null, (GameServer.Response _res) => {
            callback?.Invoke(_res);
            if (!_res.Success)
            {
                return;
            }
            m_exchangeSkill = _res.Body;
        });
    }
    //获取小偷活动信息（进入活动界面时调用）
    public void GetThief(System.Action<GameServer.Response> callback)
    {
        GameServer.Instance.Request("thieve.php?do=ActThive", null, (GameServer.Response _res) => {
            callback?.Invoke(_res);
            if (!_res.Success)
            {
                return;
            }
            // Unlike the other Get methods, only the "info" member of the body is cached.
            m_thief = _res.Body["info"];
        });
    }
    
    //获取兑换卡活动信息（进入活动界面时调用）
    public void GetCardExchange(System.Action<GameServer.Response> callback)
    {
        // The request has no do parameter, unlike the collectCard.php calls.
        GameServer.Instance.Request("cardExchange.php?", null, (GameServer.Response _res) => {
            callback?.Invoke(_res);
            if (!_res.Success)
            {
                return;
            }
            m_cardExchange = _res.Body;
        });
    }
     //获取兑换契约活动信息（进入活动界面时调用）
    public void GetExchangeContract(System.Action<GameServer.Response> callback)
    {
        // Same callback-then-store order; m_exchangeContract keeps its old value on failure.
        GameServer.Instance.Request("collectCard.php?do=FindExchangeContract", null, (GameServer.Response _res) => {
            callback?.Invoke(_res);
            if (!_res.Success)
            {
                return;
            }
            m_exchangeContract = _res.Body;
        });
    }


    #region//下方代码弃用

    /// <summary>
    /// Starts a chain of three requests. Each handler sends the next request even on failure or
    /// empty data, so the thief data is still requested.
    /// </summary>
    private void GetNoteData()
    {
        GameServer.Instance.Request("collectCard.php?do=CollectInfo", null, OnGetCollectCards);
    }
    private void OnGetCollectCards(GameServer.Response res)
    {
        // A failed response skips the scan but still moves on to the skill exchange step.
        if (!res.Success)
        {

            GameServer.Instance.Request("collectCard.php?do=FindExchangeCard", null, OnGetSkillExchange);
            return;
        }
        if (res.Data.Count == 0)
        {
            GameServer.Instance.Request("collectCard.php?do=FindExchangeCard", null, OnGetSkillExchange);
            return;
        }
        m_collectionCard = res.Data;

        //判断需要刷新的卡牌员
        for (int i = 0; i < m_collectionCard.Count; i++)
        {
            // GetCount is parsed from its text form; the first entry above 0 sets Notes and stops
            // the scan.
            if (int.Parse(m_collectionCard[i]["GetCount"].ToString()) > 0)
            {//发现配置的卡牌中拥有两拥有的卡牌就需要红点提示
                Notes = true;
                break;
            }
            else if (i == m_collectionCard.Count - 1 && Notes)
            {
                int checkCount = int.Parse(m_collectionCard[i]["GetCount"].ToString());
            }
        }

        GameServer.Instance.Request("collectCard.php?do=FindExchangeCard", null, OnGetSkillExchange);
    }
    private void OnGetSkillExchange(GameServer.Response res)
    {
        if (!res.Success)
        {

            GameServer.Instance.Request("thieve.php?do=ActThive", null, OnGetThief);
            return;
        }
        if (res.Data.Count == 0)
        {
            GameServer.Instance.Request("thieve.php?do=ActThive", null, OnGetThief);
            return;
        }

        m_exchangeSkill = res.Data;

        //判断需要提升的卡牌数量
        for (int i = 0; i < m_exchangeSkill.Count; i++)
        {
            // The first entry whose UserCardInfo list is non-empty sets Notes.
            if (m_exchangeSkill[i]["UserCardInfo"].Count > 0)
            {
                Notes = true;
                break;
            }
            else if (i == m_exchangeSkill.Count - 1 && Notes)
            {
                int checkCount = m_exchangeSkill[i]["UserCardInfo"].Count;
            }
        }



        //判断需要领取的奖励
        for (int i = 0; i < m_levelWelfare.Count; i++)
        {
            // An entry without a Get key counts only when its Level is at most the player's level;
            // for example Level 10 with the player at level 12 sets Notes, while Level 15 is
            // skipped.
            if (m_levelWelfare[i].Contains("Get") == false)
            {//是否达到领取的等级要求
                if (int.Parse(m_levelWelfare[i]["Level"].ToString()) > UserData.Instance.Info.Level)
                {
                    continue;
                }
                
                Notes = true;
                break;
            }
            else if (i == m_levelWelfare.Count - 1 && Notes)
            {
                bool isget = m_levelWelfare[i].Contains("Get");
            }

        }

        //判断需要领取的奖励
        for (int i = 0; i < m_payWelfare.Count - 1; i++)
        {
            // Pay welfare entries are looked up by the string keys "0" up to Count-2, and the
            // first whose Get is "1" sets payNote.
            if (m_payWelfare[i.ToString()]["Get"].ToString().Equals("1"))
            {
                payNote = true;
                break;
            }
            else if (i == m_payWelfare.Count - 2 && payNote && !m_payWelfare[i.ToString()]["Get"].ToString().Equals("1") && payNote)
            {//没有发现需要领取的奖励，前提是已经使用过
                payNote = false;
                break;
            }
        }
 

        GameServer.Instance.Request("thieve.php?do=ActThive", null, OnGetThief);
    }
    private void OnGetThief(GameServer.Response res)
    {
        // The window is opened before the response is checked, so it appears even when the thief
        // request fails.
        if (isCreate)
        {
            UISystem.Instance.CreateWindow("GUI/Activity/NewActive/ActiveInterface", layer => {
             //活动的通用入口
                layer.GetComponent<ActiveInterface>().Announcement.GetComponent<AnnouncementInterface>().Init(AnnouncementInterface.TabType.Activity);
                layer.transform.localPosition=new Vector3(0,0,-100);
            });
        }
        
        if (!res.Success)
        {
            return;
        }
        // A Status of 0 is treated as having no thief data, so m_thief keeps its previous value.
        if (res.Status == 0)
        {
            return;
        }
        m_thief = res.Body["info"];
    }
    //通过配置重置红点信息（活动界面刷新的时候调用）
    public void OnReflash(System.Action callback)
    {
        // Follows the same rule as init: Notes is cleared only when no window is being created.
        if (!isCreate)
        {
            Notes = false;
        }
        // Stored in a field, so a second OnReflash sent before the first response arrives replaces
        // it, and both responses then call the later callback.
        this.callback = callback;
        GameServer.Instance.Request("collectCard.php?do=GetActInfo", null, OnReflashData);
    }
    private void OnReflashData(GameServer.Response res)
    {
        // On failure the stored callback is not called, so a caller waiting on it gets no signal.
        if (!res.Success)
        {
            return;
        }
        m_accumulativePen = res.Data["AccumulativePen"];
        m_updateLog = res.Data["UpdateLog"];
        m_sinlePen = res.Data["SinlePen"];
        m_continuity = res.Data["Continuity"];
        m_levelWelfare = res.Data["Welfare"]["LevelWelfare"];
        m_quota = res.Data["Quota"];
        // The callback runs only after every section has been replaced, so it sees the new data.
        if (callback != null)
        {
            callback();
        }
    }

    #endregion
}
