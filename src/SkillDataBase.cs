/*
 * Holds every skill as a SkillData, keyed by SkillId, loaded from a cached JSON array at
 * construction and replaced by Refresh. The reply handler also passes a "season" value to
 * SeasonDataBase, caches non-empty arrays and runs all queued callbacks once.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

// 技能数据库
public class SkillDataBase : Singleton<SkillDataBase>
    {
        private const string m_cstrSkillDatasKey = @"\AllSkills";
        private bool m_bLoaded = false;

        public bool IsLoaded
        {
            get { return m_bLoaded; }
        }

        private JsonData m_szSkillDatas = null;
        private System.Action<GameServer.Response> m_pfunOnUpdated;
        public void Refresh(System.Action<GameServer.Response> callback)
        {
            // Callbacks accumulate until the next reply, which runs them all with the same
            // response.
            m_pfunOnUpdated += callback;
            NetSGetAllSkill();
        }

        public SkillDataBase()
        {
            // m_dictSkillDatas is declared below but still initialized before this body runs,
            // since field initializers run first.
            if (DataBaseStorage.HasKey(m_cstrSkillDatasKey))
            {
                string strData = DataBaseStorage.GetString(m_cstrSkillDatasKey);
                m_szSkillDatas = JsonMapper.ToObject(strData);

                if (m_szSkillDatas.IsArray && m_szSkillDatas.Count > 0)
                {
                    m_bLoaded = true;
                    InitSkillDatas();
                }
            }
        }
        private Dictionary<string, SkillData> m_dictSkillDatas = new Dictionary<string, SkillData>();

        // 获取所有技能信息
        void NetSGetAllSkill()
        {
            // The dictionary is left as it is, so GetSkillData keeps returning the old skills
            // until a successful reply rebuilds it.
            m_bLoaded = false;
            m_szSkillDatas = null;
            // DO NOT FILTER PLZ!
            GameServer.Instance.RequestNoFilter("card.php?do=GetAllSkill", null, NetRGetAllSkill);
        }

        void NetRGetAllSkill(GameServer.Response ret)
        {
            if (ret.Success)
            {
                m_bLoaded = true;
                m_szSkillDatas = ret.Data[@"Skills"];
                if (ret.Data.Contains("season"))
                {
                    // Season is updated before the skills are rebuilt.
                    SeasonDataBase.Instance.Reset(ret.Data["season"]);
                }

                InitSkillDatas();

                DebugLog.Log("Skills:" + m_szSkillDatas.Count.ToString());

                if (m_szSkillDatas.IsArray && m_szSkillDatas.Count > 0)
                {
                    DataBaseStorage.SetString(m_cstrSkillDatasKey, m_szSkillDatas.ToJson());
                }
            }
            if (m_pfunOnUpdated!=null)
            {
                System.Action<GameServer.Response> pfunOnUpdated = m_pfunOnUpdated;
                m_pfunOnUpdated = null;
                pfunOnUpdated(ret);
            }
        }

        void InitSkillDatas()
        {
            m_dictSkillDatas.Clear();
            for (int i = 0; i < m_szSkillDatas.Count; ++i)
            {
                SkillData skill = new SkillData(m_szSkillDatas[i]);
                // A repeated SkillId makes Add throw, and the rebuild stops partway.
                m_dictSkillDatas.Add(skill.SkillId, skill);
            }
        }

        public SkillData GetSkillData(string id)
        {
            // Null, empty and unknown ids all give null.
            if (this.m_dictSkillDatas != null && !string.IsNullOrEmpty(id) && this.m_dictSkillDatas.ContainsKey(id))
            {
                return this.m_dictSkillDatas[id];
            }
            return null;
        }
    }
