/*
 * Renders the same reward-tier tile as ConsumePrefable, extended with a currency icon and a second
 * row of six skill-card slots. initConsume picks the icon from IsStone, hides all reward and skill
 * slots, then decodes the tier according to the activity type. In m_DeCode, a card reward carrying
 * SkillNew at Level 15 goes to the skill slot with the same index. Every other reward goes to the
 * award slot, so for one reward index the two rows are used as alternatives.
 */
using System;
using LitJson;
using UnityEngine;

public class ConsumePrefableNewSkill : MonoBehaviour
{
    /// <summary>
    /// 这是item下的组件列表
    /// </summary>
    #region

    public Transform m_parentTransform;
    public Transform m_skillTransform;
    public UILabel m_leftLabel;//item左边的字
    public UILabel m_rightLabel;//item右边的字
    public UISprite m_rightSpeite;
    public GameObject m_objDemon;
    public UILabel m_countLabel;
    public UISprite m_objMask;
    public UITexture m_texIcon;

    #endregion

    private string countColor = "[ffe371]";
    private string normalColor = "[65faff]";
    private string unuseColor = "[cdcdcd]";
    private string whiteColor = "[ffffff]";

    private GameObject cardPrefab;
    public JsonData data;
    private string m_rewardcount;
    private CardAwardPrefab[] m_awardPrefabs;
    /// <summary>
    /// Parallel to m_awardPrefabs: slot i of either array belongs to reward entry i.
    /// </summary>
    private SmallCardAwardSkillNew[] m_skillPrefabs;
    /// <summary>
    /// 消费数量
    /// </summary>
    /// <param name="count"></param>
    /// <param name="data"></param>
    /// <param name="IsStone"></param>
    /// <param name="type"></param>
    public void initConsume(int count, JsonData data,string IsStone, AwardContent.ActivityType type)
    {
        // The mask starts hidden; only a lock value of "2" turns it back on.
        m_objMask.gameObject.SetActive(false);
        this.data = data;
        m_awardPrefabs = new CardAwardPrefab[6];
        // "1" loads a prop image. Any other value, including the empty string passed when the
        // activity has no IsStone, loads a texture asynchronously, so the icon changes only once
        // the callback runs.
        if (IsStone == "1")
            Common.LoadPropImg("00", m_texIcon);
        else
            ResourceSystem.LoadAsync("UIAtlas/common/textures/icon_dimond", asset =>
            {
                m_texIcon.mainTexture = asset as Texture;
            });
        // Award slots are the children of m_parentTransform in order; more than six children would
        // overrun the array.
        for (int i = 0; i < m_parentTransform.childCount; i++)
        {
            m_awardPrefabs[i] = m_parentTransform.GetChild(i).GetComponent<CardAwardPrefab>();
            m_parentTransform.GetChild(i).gameObject.SetActive(false);
        }
        m_skillPrefabs = new SmallCardAwardSkillNew[6];
        // Skill slots are filled the same way from m_skillTransform and start hidden, so only
        // slots chosen by m_DeCode become visible.
        for (int i = 0; i < m_skillTransform.childCount; i++)
        {
            m_skillPrefabs[i] = m_skillTransform.GetChild(i).GetComponent<SmallCardAwardSkillNew>();
            m_skillTransform.GetChild(i).gameObject.SetActive(false);
        }
        cardPrefab = Resources.Load<GameObject>("GUI/Activity/NewActive/CardElement");

        m_objDemon.SetActive(true);
        if (type == AwardContent.ActivityType.Cosumptive_Consume)
        {
            // Consume and RandPay tiers differ only in the language key of the left label; both
            // show Num[0] and hide the right side.
            m_DeCode(data["Reward"]);
            m_leftLabel.text = normalColor + LanguageSystem.Instance.IDTable.GetUIString("Cumulative_consumption");
            m_countLabel.text = normalColor + data["Num"][0].ToString();
            m_rightSpeite.gameObject.SetActive(false);
            m_rightLabel.gameObject.SetActive(false);
            // Any lock value other than "1" or "2" keeps the mask hidden.
            if (data["lock"].ToString() == "1")
            {
                m_objMask.gameObject.SetActive(false);
            }
            else if (data["lock"].ToString() == "2")
            {
                m_objMask.gameObject.SetActive(true);
            }
        }
        if (type == AwardContent.ActivityType.RandPay)
        {
            m_DeCode(data["Reward"]);
            m_leftLabel.text = normalColor + LanguageSystem.Instance.IDTable.GetUIString("Cumulative_Recharge");
            m_countLabel.text = normalColor + data["Num"][0].ToString();
            m_rightSpeite.gameObject.SetActive(false);
            m_rightLabel.gameObject.SetActive(false);
            if (data["lock"].ToString() == "1")
            {
                m_objMask.gameObject.SetActive(false);
            }
            else if (data["lock"].ToString() == "2")
            {
                m_objMask.gameObject.SetActive(true);
            }
        }
        if (type == AwardContent.ActivityType.Cosumptive_Quota)
        {
            // Award is stored as a JSON string, so it is parsed before the quota decoder walks it.
            JsonData reward_data = JsonMapper.ToObject(data["Award"].ToString());
            m_DeCodeQuota(reward_data);
            m_leftLabel.text = normalColor + LanguageSystem.Instance.IDTable.GetUIString("Per_Consumption");
            // Quota tiles show the count passed in, not a value from the tier.
            m_countLabel.text = normalColor + count.ToString();
            m_rightSpeite.gameObject.SetActive(true);
            m_rightLabel.gameObject.SetActive(true);
            // A times of 0 or more is formatted into the ObtainTimes text; for example "2" fills
            // its placeholder with 2. A negative value shows the unlimited text.
            if (int.Parse(data["times"].ToString()) >= 0)
            {
                m_rightLabel.text = string.Format(LanguageSystem.Instance.IDTable.GetUIString("Activity_ObtainTimes"), data["times"].ToString());
            }
            else
            {
               m_rightLabel.text =  LanguageSystem.Instance.IDTable.GetUIString("Activity_UnlimitedTimes");
            }
        }
    }

    /// <summary>
    /// 这是type为AwardContent.ActivityType.Cosumptive_Quota时的解析
    /// </summary>
    /// <param name="award_info"></param>
    public void m_DeCodeQuota(JsonData award_info)
    {
        // Each quota award goes unchanged to the slot with its index; entries beyond six are
        // dropped.
        for (int i = 0; i < award_info.Count; i++)
        {
            if (i < m_awardPrefabs.Length)
            {
                m_awardPrefabs[i].gameObject.SetActive(true);
                m_awardPrefabs[i].Init(award_info[i]);
            }
        }
    }
    /// <summary>
    /// 解析Reward
    /// </summary>
    /// <param name="award_info"></param>
    public void m_DeCode(JsonData award_info)
    {

        // Each Reward entry is an object keyed by award type, and every key becomes one flat
        // record with AwardType and AwardValue. Types 7 and 10 also carry AwardNum. Type 12 and
        // unknown types store the whole value as AwardValue.
        for (int i = 0; i < award_info.Count; i++)
        {

            foreach (string key in award_info[i].Keys)
            {
                Debug.Log("第" + i + "个====" + key);
                var decodeData = new JsonData();
                decodeData["AwardType"] = key;
                // For type 4, the optional SkillNew, ContractCondition, Level and WashTime fields
                // are copied as strings only when present, so later checks can test for them with
                // Contains.
                if (key == (4).ToString())
                {
                    decodeData["AwardValue"] = award_info[i][key]["CardId"].ToString();

                    if (award_info[i][key].Contains("SkillNew"))
                    {
                        decodeData["SkillNew"] = award_info[i][key]["SkillNew"].ToString();
                    }
                    if (award_info[i][key].Contains("ContractCondition"))
                    {
                        decodeData["ContractCondition"] = award_info[i][key]["ContractCondition"].ToString();
                    }

                    if (award_info[i][key].Contains("Level"))
                    {
                        decodeData["Level"] = award_info[i][key]["Level"].ToString();
                    }
                    if (award_info[i][key].Contains("WashTime"))
                    {
                        decodeData["WashTime"] = award_info[i][key]["WashTime"].ToString();
                    }

                }
                else if (key == (5).ToString())
                {
                    decodeData["AwardValue"] = award_info[i][key]["RuneId"].ToString();
                }
                else if (key == (7).ToString())
                {
                    decodeData["AwardValue"] = award_info[i][key]["ChipId"].ToString();
                    decodeData["AwardNum"] = award_info[i][key]["Num"].ToString();
                }
                else if (key == (10).ToString())
                {
                    decodeData["AwardValue"] = award_info[i][key]["PropId"].ToString();
                    decodeData["AwardNum"] = award_info[i][key]["Num"].ToString();
                }
                else if(key == (12).ToString())
                {
                    decodeData["AwardValue"] = award_info[i][key].ToString();
                }
                else
                {
                    decodeData["AwardValue"] = award_info[i][key].ToString();
                }
                // The slot index is the entry index, not the key. Several keys in one entry reuse
                // one slot, and entries past the sixth are skipped.
                if (i < m_awardPrefabs.Length)
                {
                    // Both branches pick the skill slot when SkillNew is present and Level is
                    // exactly 15. They differ only in whether ContractCondition or an empty string
                    // is passed to Init.
                    if (decodeData.Contains("ContractCondition"))
                    {
                        // Because Level and WashTime are read here, a reward with SkillNew is
                        // expected to carry both. For example, SkillNew with Level "15" and
                        // WashTime "2" sets m_superWashtime to 2 and shows the skill slot instead
                        // of the award slot.
                        if (decodeData.Contains("SkillNew") && int.Parse(decodeData["Level"].ToString()) == 15)//等级为15级
                        {
                            m_skillPrefabs[i].gameObject.SetActive(true);
                            m_skillPrefabs[i].GetComponent<SmallCardAwardSkillNew>().skillId = decodeData["SkillNew"].ToString();
                            m_skillPrefabs[i].GetComponent<SmallCardAwardSkillNew>().m_superWashtime = int.Parse(decodeData["WashTime"].ToString());
                            m_skillPrefabs[i].GetComponent<SmallCardAwardSkillNew>().Init(decodeData["AwardValue"].ToString(), decodeData["ContractCondition"].ToString());
                        }
                        else
                        {
                            m_awardPrefabs[i].gameObject.SetActive(true);
                            m_awardPrefabs[i].Init(decodeData);
                        }
                    }
                    else
                    {
                        // Same choice as above for rewards without a ContractCondition; any Level
                        // other than 15 falls back to the ordinary award slot.
                        if (decodeData.Contains("SkillNew") && int.Parse(decodeData["Level"].ToString()) == 15)
                        {
                            m_skillPrefabs[i].gameObject.SetActive(true);
                            m_skillPrefabs[i].GetComponent<SmallCardAwardSkillNew>().skillId = decodeData["SkillNew"].ToString();
                            m_skillPrefabs[i].GetComponent<SmallCardAwardSkillNew>().m_superWashtime = int.Parse(decodeData["WashTime"].ToString());
                            m_skillPrefabs[i].GetComponent<SmallCardAwardSkillNew>().Init(decodeData["AwardValue"].ToString(),"");
                        }
                        else
                        {
                            m_awardPrefabs[i].gameObject.SetActive(true);
                            m_awardPrefabs[i].Init(decodeData);
                        }
                    }

                }
            }
        }
    }
}
