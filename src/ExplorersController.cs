/*
 * Holds the explorer mode data from the server as a lazily created singleton. DecodeJson stores
 * the raw JSON that the string properties read from, splits the addition list into score and
 * strength bonuses, and rebuilds the per-mission enemy configs and reward tables keyed by mission
 * ID. The UI classes read these lists and dictionaries. SetMission posts a mission choice and
 * calls back only when the request succeeds.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>
/// 探险主界面控制器
/// </summary>
public class ExplorersController {
    static ExplorersController _instance;
    /// <summary>
    /// The instance is created on first access and then reused.
    /// </summary>
    public static ExplorersController Instance {
        get {
            if (_instance == null) {
                _instance = new ExplorersController();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Holds the last JSON passed to DecodeJson; the properties that read from it throw
    /// NullReferenceException before the first decode.
    /// </summary>
    private LitJson.JsonData m_tempJsondata;
    /// <summary>
    /// 体力
    /// </summary>
    public string Energy {
        get {
            return m_tempJsondata["Energy"].ToString();
        }
        protected set { m_tempJsondata["Energy"] = value; }
    }
    public int EnergyTimes {
        get {
            return int.Parse(m_tempJsondata["EnergyTimes"].ToString());
        }
        // The count is stored back as a string and parsed again on each read.
        protected set { m_tempJsondata["EnergyTimes"] = value.ToString(); }
    }
    /// <summary>
    /// 多久后开启战斗
    /// </summary>
    public string FightOverDate {
        get {
            return m_tempJsondata["FightOverDate"].ToString();
        }
    }
    /// <summary>
    /// 探险时间结束时间
    /// </summary>
    public string OverDate {
        get {
            return m_tempJsondata["OverDate"].ToString();
        }
    }
    /// <summary>
    /// 探险开始日期
    /// </summary>
    public string StartDate {
        get {
            return m_tempJsondata["StartDate"].ToString();
        }
    }
    /// <summary>
    /// 当前关卡ID
    /// </summary>
    public string PresentMission {
        get {
            return m_tempJsondata["PresentMission"].ToString();
        }
    }
    /// <summary>
    /// 当前通关数
    /// </summary>
    public string ThroughNum {
        get {
            return m_tempJsondata["ThroughNum"].ToString();
        }
    }
    /// <summary>
    /// 积分
    /// </summary>
    public string RankPoint {
        get {
            return m_tempJsondata["RankPoint"].ToString();
        }
        set {
            m_tempJsondata["RankPoint"] = value;
        }
    }
    public string ValidPoint {
        get {
            return m_tempJsondata["ValidPoint"].ToString();
        }
        set {
            m_tempJsondata["ValidPoint"] = value;
        }
    }
    /// <summary>
    /// 买体力需要的钱
    /// </summary>
    public string Price {
        get {
            return m_tempJsondata["Price"].ToString();
        }
        protected set {
            m_tempJsondata["Price"] = value;
        }
    }
    /// <summary>
    /// 当前积分排名
    /// </summary>
    public string CurrentRank {
        // Unlike the other properties, this one is a plain stored value and is not read from the
        // JSON.
        get;
        set;
    }
    /// <summary>
    /// 龙晶图标
    /// </summary>
    public string DragonIconURL {
        get {
            return "UIAtlas/strengthen/Hero/longjin_icon";
        }
    }

    public MissionAddition[] MissionArray;

    public MissionTheme[] MissionTheme;

    public List<MissionAddition> StrengthAdditions;

    public List<MissionAddition> ScoreAddtions;

    /// <summary>
    /// Null data returns without running the callback. Each section is rebuilt only if its key is
    /// present, so sections that are absent keep their earlier contents. The callback runs after
    /// every section present in the data has been decoded.
    /// </summary>
    public void DecodeJson(JsonData data, Action callback) {
        if (data == null) {
            return;
        }

        m_tempJsondata = data;
        if (data.Contains("Addition")) {
            StrengthAdditions = new List<MissionAddition>();
            ScoreAddtions = new List<MissionAddition>();
            // MissionArray keeps every entry in order, while the two lists each hold separate
            // wrappers over the same JSON entries.
            MissionArray = new MissionAddition[data["Addition"].Count];
            for (int i = 0; i < data["Addition"].Count; i++) {
                MissionArray[i] = new MissionAddition(data["Addition"][i]);
                // Entries of type "1" are score bonuses, and all others are strength bonuses.
                if (data["Addition"][i]["type"].ToString().Equals("1")) {
                    ScoreAddtions.Add(new MissionAddition(data["Addition"][i]));
                }
                else {
                    StrengthAdditions.Add(new MissionAddition(data["Addition"][i]));
                }
            }
        }
        if (data.Contains("GateConfig")) {
            // The config dictionary is cleared before filling, so only the missions in this
            // payload remain.
            ConfigDic.Clear();
            foreach (System.Collections.DictionaryEntry gateConfig in (System.Collections.IDictionary)data["GateConfig"]) {
                MissionConfig config = new MissionConfig(gateConfig.Key.ToString());
                int id = int.Parse(gateConfig.Key.ToString());
                LitJson.JsonData missionConfig = gateConfig.Value as LitJson.JsonData;
                config.cards = new UserCardInfo[missionConfig["Card"].Count];
                config.runes = new UserRuneInfo[missionConfig["Rune"].Count];
                config.contracts = new UserCardInfo[missionConfig["ContractCard"].Count];
                config.Hp = missionConfig["HP"].ToString();
                config.Level = int.Parse(missionConfig["Level"].ToString());
                config.Name = missionConfig["Name"].ToString();
                config.Point = missionConfig["Point"].ToString();
                for (int i = 0; i < missionConfig["Card"].Count; i++) {
                    string uuid = missionConfig["Card"][i]["UserCardId"].ToString();
                    string cardId = missionConfig["Card"][i]["CardId"].ToString();
                    int level = int.Parse(missionConfig["Card"][i]["Level"].ToString());
                    // A card counts as evolved when Evolution is non-zero or its level is above
                    // 10.
                    bool evo = int.Parse(missionConfig["Card"][i]["Evolution"].ToString()) != 0 || level > 10;
                    string newSkill = missionConfig["Card"][i]["SkillNew"].ToString();
                    int strengthLevel = int.Parse(missionConfig["Card"][i]["WashTime"].ToString());
                    int supperStrengthLevel = int.Parse(missionConfig["Card"][i]["SuperWashTime"].ToString());
                    int atkAdd = int.Parse(missionConfig["Card"][i]["AddAtk"].ToString());
                    int hpAdd = int.Parse(missionConfig["Card"][i]["AddHp"].ToString());
                    UserCardInfo info = new UserCardInfo(uuid, cardId, level, evo, newSkill, strengthLevel, supperStrengthLevel, 0, 0, 0);
                    config.cards[i] = info;
                }
                for (int i = 0; i < missionConfig["ContractCard"].Count; i++) {
                    string uuid = missionConfig["ContractCard"][i]["UserCardId"].ToString();
                    string cardId = missionConfig["ContractCard"][i]["CardId"].ToString();
                    int level = int.Parse(missionConfig["ContractCard"][i]["Level"].ToString());
                    string newSkill = missionConfig["ContractCard"][i]["SkillNew"].ToString();
                    string contractCondition = missionConfig["ContractCard"][i]["ContractCondition"].ToString();
                    // Contract cards are built unevolved and with zero strengthening, carrying
                    // their contract condition instead.
                    UserCardInfo info = new UserCardInfo(uuid, cardId, level, false, newSkill, 0, 0, 0, 0, 0, contractCondition, 0, 0);
                    config.contracts[i] = info;
                }
                for (int i = 0; i < missionConfig["Rune"].Count; i++) {
                    string uuid = "";
                    string runeId = missionConfig["Rune"][i]["RuneId"].ToString();
                    int level = int.Parse(missionConfig["Rune"][i]["Level"].ToString());
                    UserRuneInfo info = new UserRuneInfo(uuid, runeId, level);
                    config.runes[i] = info;
                }
                AddMission(id, config);
            }
        }
        if (data.Contains("PassAward")) {
            // The reward dictionary is also cleared first, and its keys come from the PassAward
            // object keys parsed as integers.
            AwardDic.Clear();
            foreach (System.Collections.DictionaryEntry missionAwards in (System.Collections.IDictionary)data["PassAward"]) {
                MissionAward award = new MissionAward(missionAwards.Key.ToString());
                int id = int.Parse(missionAwards.Key.ToString());
                LitJson.JsonData awardDatas = missionAwards.Value as LitJson.JsonData;
                if (awardDatas.Contains("FirstAward")) {
                    award.FirstAward = awardDatas["FirstAward"];
                }
                // The repeat reward is read from the key "RepeatAwared" as it stands.
                if (awardDatas.Contains("RepeatAwared")) {
                    award.RepeatAward = awardDatas["RepeatAwared"];
                }
                if (awardDatas.Contains("firstStatus")) {
                    // A status of 0 from the server becomes true; any other number becomes false.
                    award.firstStatus = int.Parse(awardDatas["firstStatus"].ToString()) == 0;
                }
                if (awardDatas.Contains("repeatStatus")) {
                    award.repeatStatus = int.Parse(awardDatas["repeatStatus"].ToString()) == 0;
                }
                AddAward(id, award);
            }
        }
        if (data.Contains("Theme")) {
            MissionTheme = new MissionTheme[data["Theme"].Count];
            for (int i = 0; i < data["Theme"].Count; i++) {
                MissionTheme theme = new MissionTheme(data["Theme"][i]);
                MissionTheme[i] = theme;
            }
        }
        callback();
    }
    /// <summary>
    /// A failed request returns silently and the callback never runs.
    /// </summary>
    public void SetMission(int id,Action callback) {
        WWWForm form = new WWWForm();
        form.AddField("MissionId", id);
        GameServer.Instance.Request("SecretLand.php?do=SetMission", form, (ret) => {
            if (!ret.Success) {
                return;
            }
            callback();
        });
    }

    private Dictionary<int, MissionConfig> ConfigDic = new Dictionary<int, MissionConfig>();
    /// <summary>
    /// Inserts or replaces the entry, so the last config for an ID wins.
    /// </summary>
    private void AddMission(int id, MissionConfig config) {
        if (!ConfigDic.ContainsKey(id)) {
            ConfigDic.Add(id, config);
        }
        else {
            ConfigDic[id] = config;
        }
    }
    private Dictionary<int, MissionAward> AwardDic = new Dictionary<int, MissionAward>();
    private void AddAward(int id, MissionAward award) {
        if (!AwardDic.ContainsKey(id)) {
            AwardDic.Add(id, award);
        }
        else {
            AwardDic[id] = award;
        }
    }

    /// <summary>
    /// Writes the new energy values into the stored JSON so that the matching properties return
    /// them.
    /// </summary>
    public void SetEnergy(int times,string price,string energy) {
        EnergyTimes = times;
        Price = price;
        Energy = energy;
    }

    public Dictionary<int, MissionAward> GetAwardDic() {
        return AwardDic;
    }
    /// <summary>
    /// Returns null for unknown IDs, and so does GetMissionAwardByID.
    /// </summary>
    public MissionConfig GetMissionConfigByID(int id) {
        if (!ConfigDic.ContainsKey(id)) {
            return null;
        }
        return ConfigDic[id];
    }
    public MissionAward GetMissionAwardByID(int id) {
        if (!AwardDic.ContainsKey(id)) {
            return null;
        }
        return AwardDic[id];
    }
}
