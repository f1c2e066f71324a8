/*
 * Thin wrappers over server JSON: MissionAddition exposes one bonus entry, MissionAward holds one
 * mission's reward arrays and statuses, and MissionTheme exposes a theme's times list and skill
 * ID. The wrappers keep the JsonData reference and parse a field each time it is read.
 */
using UnityEngine;
using LitJson;
using System;

/// <summary>
/// 关卡的元素加成
/// </summary>
public class MissionAddition {
    private JsonData data;
    public MissionAddition(JsonData d) {
        data = d;
    }
    public string CardId {
        get {
            return data["CardId"].ToString();
        }
    }
    /// <summary>
    /// Parsed on every access; 1 means a score bonus and 2 a strength bonus.
    /// </summary>
    public int Type {
        get {
            return int.Parse(data["type"].ToString());
        }
    }
    public string Value {
        get {
            return data["value"].ToString();
        }
    }
    /// <summary>
    /// Returns null when the entry has no "times" key, so callers may receive null.
    /// </summary>
    public string Times {
        get {
            if (!data.Contains("times")) {
                return null;
            }
            return data["times"].ToString();
        }
    }
}
/// <summary>
/// 关卡评分对应的奖励
/// </summary>
public class MissionAward {
    public MissionAward(string id) {
        ID = id;
    }
    public string ID;
    public JsonData FirstAward;
    public JsonData RepeatAward;
    /// <summary>
    /// True when the server's status value was 0, as decoded in ExplorersController.
    /// </summary>
    public bool firstStatus;
    public bool repeatStatus;
}
/// <summary>
/// 关卡主题
/// </summary>
public class MissionTheme {
    private JsonData m_objJson;
    public MissionTheme(JsonData data) {
        m_objJson = data;
    }
    /// <summary>
    /// Out-of-range indexes return 0 instead of throwing. Example: with times [5, 8], index 2 gives
    /// 0.
    /// </summary>
    public int this[int index] {
        get {
            if(index < 0 || index >= times.Count) {
                return 0;
            }
            return int.Parse(times[index].ToString());
        }
    }
    public JsonData times {
        get {
            return m_objJson["times"];
        }
    }
    public string SkillId {
        get {
            return m_objJson["SkillId"].ToString();
        }
    }
}
