/*
 * Fills one reward-tier tile: a label pair, a count, a lock mask and up to six reward slots taken
 * from existing child objects. initConsume hides every slot first. Then, depending on the activity
 * type, it hands the tier's reward data to m_DeCode or m_DeCodeQuota, which re-enable and
 * initialise only the slots they fill. Consume and RandPay tiers read Reward and Num[0]. Quota
 * tiers parse Award from a string and show the given count plus a claim-times text.
 */
using LitJson;
using UnityEngine;

public class ConsumePrefable : MonoBehaviour 
{
    /// <summary>
    /// 这是item下的组件列表
    /// </summary>
    #region

    public Transform m_parentTransform;
    public UILabel m_leftLabel;//item左边的字
    public UILabel m_rightLabel;//item右边的字
    public UISprite m_rightSpeite;
    public GameObject m_objDemon;
    public UILabel m_countLabel;
    public UISprite m_objMask;

    #endregion

    /// <summary>
    /// NGUI colour tags placed in front of the label text.
    /// </summary>
    private string countColor = "[ffe371]";
    private string normalColor = "[65faff]";
    private string unuseColor = "[cdcdcd]";
    private string whiteColor = "[ffffff]";

    private GameObject cardPrefab;
    public JsonData data;
    private string m_rewardcount;
    private CardAwardPrefab[] m_awardPrefabs;
    /// <summary>
    /// 消费数量
    /// </summary>
    /// <param name="count"></param>
    /// <param name="data"></param>
    /// <param name="type"></param>
    public void initConsume(int count, JsonData data, AwardContent.ActivityType type)
    {
        // The mask starts hidden; only a lock value of "2" shows it again.
        m_objMask.gameObject.SetActive(false);
        this.data = data;
        // Slot i is the i-th child, so more than six children would overrun this array.
        m_awardPrefabs = new CardAwardPrefab[6];
        for (int i = 0; i < m_parentTransform.childCount; i++)
        {
            m_awardPrefabs[i] = m_parentTransform.GetChild(i).GetComponent<CardAwardPrefab>();
            m_parentTransform.GetChild(i).gameObject.SetActive(false);
        }
        cardPrefab = Resources.Load<GameObject>("GUI/Activity/NewActive/CardElement");

        m_objDemon.SetActive(true);

        // The Consume and RandPay branches differ only in the language key used for the left
        // label.
        if (type == AwardContent.ActivityType.Cosumptive_Consume)
        {
            m_DeCode(data["Reward"]);
            m_leftLabel.text = normalColor + LanguageSystem.Instance.IDTable.GetUIString("Cumulative_consumption");
            // The tier threshold shown is the first element of Num.
            m_countLabel.text = normalColor + data["Num"][0].ToString();
            m_rightSpeite.gameObject.SetActive(false);
            m_rightLabel.gameObject.SetActive(false);
            // Any lock value other than "1" or "2" leaves the mask hidden as set above.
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
            // Award arrives as a JSON string rather than an object, so it is parsed before
            // decoding.
            JsonData reward_data = JsonMapper.ToObject(data["Award"].ToString());
            m_DeCodeQuota(reward_data);

            Debug.LogWarning("zz" + LanguageSystem.Instance.IDTable.GetUIString("Per_Consumption"));

            m_leftLabel.text = normalColor + LanguageSystem.Instance.IDTable.GetUIString("Per_Consumption");
            // Quota tiles show the caller's count instead of a value taken from the tier.
            m_countLabel.text = normalColor + count.ToString();
            m_rightSpeite.gameObject.SetActive(true);
            m_rightLabel.gameObject.SetActive(true);
            // A times of 0 or more is formatted into the ObtainTimes text; for example "3" fills
            // its placeholder with 3. A negative value shows the unlimited text instead.
            if (int.Parse(data["times"].ToString()) >= 0)
            {
                string message = string.Format(LanguageSystem.Instance.IDTable.GetUIString("Activity_ObtainTimes"), data["times"].ToString());
                m_rightLabel.text = message;
            }
            else
            {
                m_rightLabel.text = LanguageSystem.Instance.IDTable.GetUIString("Activity_UnlimitedTimes");
            }
        }
    }

    /// <summary>
    /// 这是type为AwardContent.ActivityType.Cosumptive_Quota时的解析
    /// </summary>
    /// <param name="award_info"></param>
    public void m_DeCodeQuota(JsonData award_info)
    {
        // Entries past the sixth slot are dropped; each used entry goes to its slot unchanged.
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

        // Each Reward entry is an object whose keys are award types. For every key, a flat record
        // with AwardType and AwardValue is built. AwardValue comes from the nested id field for
        // types 4, 5, 7 and 10, with AwardNum added for 7 and 10, and from the whole value
        // otherwise.
        for (int i = 0; i < award_info.Count; i++)
        {

            foreach (string key in award_info[i].Keys)
            {
                Debug.Log("第" + i + "个====" + key);
                var decodeData = new JsonData();
                decodeData["AwardType"] = key;
                if (key == (4).ToString())
                {
                    decodeData["AwardValue"] = award_info[i][key]["CardId"].ToString();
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
                else
                {
                    decodeData["AwardValue"] = award_info[i][key].ToString();
                }
                // The slot index is the entry index, not the key. When one entry holds several
                // keys, each key re-inits the same slot and the last one wins; entries past the
                // sixth are skipped.
                if (i < m_awardPrefabs.Length)
                {
                    m_awardPrefabs[i].gameObject.SetActive(true);
                    m_awardPrefabs[i].Init(decodeData);
                }
            }
        }
    }
}
