/*
 * Holds the client-side state of the evil wave mode in one singleton: schedule strings, ticket
 * counts and prices, revealed adventures, the current map, the current map section and the counts
 * of props used before entering. The map data tracks changes to its counters and broadcasts at
 * most one OnMapDataChanged message per frame when its Update is called. Section data is filled
 * from a server JSON object by InitFromJsonData.
 */
using System.Collections.Generic;
using LitJson;
using System;
using UnityEngine;

public class EvilWaveDataCenter : Singleton<EvilWaveDataCenter>
{
    /// <summary>
    /// 日常刷新时间
    /// </summary>
    public string StartTime { get; set; }
    /// <summary>
    /// 邪恶浪潮结束时间
    /// </summary>
    public string OverTime { get; set; }
    /// <summary>
    /// 挑战结束结束时间
    /// </summary>
    public string FightOverTime { get; set; }
    /// <summary>
    /// 通行证数目上限
    /// </summary>
    public int Ticket_Max { get; set; }
    /// <summary>
    /// 当前拥有的通行证数目
    /// </summary>
    public int Ticket_Now { get; set; }
    /// <summary>
    /// 可购买通行证数量
    /// </summary>
    public int Ticket_BuyNum { get; set; }
    /// <summary>
    /// 通行证的价格
    /// </summary>
    public int Ticket_Price { get; set; }
    /// <summary>
    /// 趋势的几个值
    /// </summary>
    public Dictionary<int, string> TrendValues { get; set; }
    /// <summary>
    /// 邪恶浪潮中被翻开的奇遇
    /// </summary>
    public List<AdventureInfo> AdventureInfos { get; set; }

    /// <summary>
    /// Get-only, so every caller shares the same map data object for the life of the singleton, and
    /// all changes feed the same dirty flag.
    /// </summary>
    public EvilWaveMapData CurrentMapData { get; } = new EvilWaveMapData();
    public EvilWaveSectionData CurrentSectionData { get; set; } = new EvilWaveSectionData();
    public ConsumePropInfo ConsumePropInfos { get; set; } = new ConsumePropInfo();

    public class EvilWaveMapData
    {
        const string OnMapDataChanged = "OnMapDataChanged";

        public bool isRefresh = false;
        /// <summary>
        /// Each counter setter marks the data dirty only when the value actually changes; assigning
        /// the same value triggers no broadcast.
        /// </summary>
        public int Tokens
        {
            get
            {
                return tokens;
            }
            set
            {
                if (tokens != value)
                {
                    tokens = value;
                    isDirty = true;
                }
            }
        }
        public int PropNum
        {
            get
            {
                return propnum;
            }
            set
            {
                if (propnum != value)
                {
                    propnum = value;
                    isDirty = true;
                }
            }
        }
        public int Integral
        {
            get
            {
                return integral;
            }
            set
            {
                if (integral != value)
                {
                    integral = value;
                    isDirty = true;
                }
            }
        }
        /// <summary>
        /// MapId and LastBuildingName are plain properties and do not mark the data dirty.
        /// </summary>
        public string MapId { get; set; }
        public int SumCardCount
        {
            get
            {
                return sumCardCount;
            }
            set
            {
                if (sumCardCount != value)
                {
                    sumCardCount = value;
                    isDirty = true;
                }
            }
        }
        public int EnableCardCount
        {
            get
            {
                return enableCardCount;
            }
            set
            {
                if (enableCardCount != value)
                {
                    enableCardCount = value;
                    isDirty = true;
                }
            }
        }
        public int CurrentDay
        {
            get
            {
                return currentDay;
            }
            set
            {
                if (currentDay != value)
                {
                    currentDay = value;
                    isDirty = true;
                }
            }
        }
        public string LastBuildingName { get; set; }

        private int tokens;
        private int integral;
        private int sumCardCount;
        private int enableCardCount;
        private int currentDay;
        private bool isDirty;
        private int lastFrameCount = 0;

        private int propnum;
        /// <summary>
        /// Nothing is sent until Update is called, and several changes made before that collapse
        /// into one broadcast: setting Tokens and Integral in the same frame gives a single
        /// message. Because of the frame check, a second Update in the same frame sends nothing,
        /// and a change made after that frame's broadcast waits for the next frame's Update.
        /// </summary>
        public void Update()
        {
            if (isDirty && Time.frameCount != lastFrameCount)
            {
                isDirty = false;
                lastFrameCount = Time.frameCount;
                BroadcastDataChanged();
            }
        }
        private void BroadcastDataChanged()
        {
            // Receivers get the map data object itself as the message argument.
            UISystem.Instance.BroadcastMessage(OnMapDataChanged, this);
        }
    }

    public class EvilWaveStepInfo
    {
        public enum StepTypes
        {
            /// <summary>
            /// The numbers match the integer StepType sent in the section's stepInfo.
            /// </summary>
            Dialogue = 1,
            Recruit = 2,
            Revert = 3,
            Meditate = 4,
            Combat = 5,
            Award = 6,
        }
        public string StepId { get; set; }
        public StepTypes StepType { get; set; }
        public string StepValue { get; set; }
        public int NeedCoins { get; set; }
        /// <summary>
        /// 战斗类型静态表的名字。
        /// </summary>
        public string StepName { get; set; }
    }
    public class EvilWaveSectionData
    {
        public JsonData Data { get; private set; }
        public int X { get; set; }
        public int Y { get; set; }
        public SectionType Type { get; set; }
        public SectionStatus Status { get; set; }
        /// <summary>
        /// One StepInfo object is kept and overwritten by each InitFromJsonData call, so values
        /// from an earlier section stay when a later one lacks stepInfo or NeedCoins.
        /// </summary>
        public EvilWaveStepInfo StepInfo { get; set; } = new EvilWaveStepInfo();

        public enum SectionStatus
        {
            Invisible = 0,
            VisibleUnable = 1,
            VisibleEnable = 2,
            Completed = 3,
        }
        public enum SectionType
        {
            Main = 1,
            Branch = 2,
            Award = 3,
        }

        public void InitFromJsonData(JsonData Data)
        {
            try
            {
                // A null or non-object input returns without changing anything, leaving Data and
                // all fields as the previous call set them.
                if (Data == null || !Data.IsObject)
                    return;
                this.Data = Data;
                // Fields are read as text and parsed; a non-integer value throws, and any fields
                // already assigned before the failure keep their new values.
                X = int.Parse(Data["x"].ToString());
                Y = int.Parse(Data["y"].ToString());
                Type = (SectionType)int.Parse(Data["type"].ToString());
                Status = (SectionStatus)int.Parse(Data["status"].ToString());
                if (Data.Contains("stepInfo"))
                {
                    StepInfo.StepId = Data["stepInfo"]["StepId"].ToString();
                    StepInfo.StepType = (EvilWaveStepInfo.StepTypes)int.Parse(Data["stepInfo"]["StepType"].ToString());
                    StepInfo.StepValue = Data["stepInfo"]["StepValue"].ToString();
                    StepInfo.StepName = Data["stepInfo"]["StepName"].ToString();
                    // NeedCoins is optional; when it is absent or null, the previous NeedCoins
                    // value is kept.
                    if (Data["stepInfo"].Contains("NeedCoins")&& Data["stepInfo"]["NeedCoins"] != null)
                    {
                        StepInfo.NeedCoins = int.Parse(Data["stepInfo"]["NeedCoins"].ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                // Parse errors are logged and swallowed, so callers are not told that the section
                // was only partly read.
                DebugLog.LogError("获取邪恶浪潮地图区域信息时错误：" + ex.Message);
            }
        }
    }
    /// <summary>
    /// 奇遇数据的定义
    /// </summary>
    public class AdventureInfo
    {
        public int AventureId
        {
            get;
            set;
        }
        public string GroupID
        {
            get;
            set;
        }
        public string ImgId
        {
            get;
            set;
        }
        public string Name
        {
            get;
            set;
        }
        public string Type
        {
            get;
            set;
        }
    }
    /// <summary>
    /// 在进入邪恶浪潮界面之前需要购买阵营之类所需要的三种道具数量
    /// </summary>
    public class ConsumePropInfo
    {
        public int ResetCardPropNum { get; set; } //扩展堆叠数量的道具数量
        public int WashSkillPropNum { get; set; } //更新全部牌的道具数量
        public  int ResetSelectCardNum { get; set; } //可替换的数量
    }

    /// <summary>
    /// Which extra option a card recruitment was bought with.
    /// </summary>
    public enum eCardSelect
    {
        None,
        AddCard,
    }
}
