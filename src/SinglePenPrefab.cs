/*
 * Sets up one row of a single-pen list: its currency icon, up to six award slots filled from JSON,
 * a right label for the claim count and, for the SinglPen type, a left label. init must gather the
 * slots before it calls m_DeCode, which fills them and sets m_rewardcount, and init then formats
 * the right label from that value.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using System.Collections;
public class SinglePenPrefab : MonoBehaviour
{
    /// <summary>
    /// award_info的transform
    /// </summary>
    public Transform m_parentTransform;
    public UILabel m_leftLabel;
    public UILabel m_rightLabel;
    public GameObject m_objDemon;
    public UILabel m_countLabel;
    private GameObject cardPrefab;
    public JsonData data;
    private string m_rewardcount;
    private CardAwardPrefab[] m_awardPrefabs;
    public UITexture m_texIcon;

    string countColor = "[ffe371]";
    string normalColor = "[65faff]";
    string unuseColor = "[cdcdcd]";
    string whiteColor = "[ffffff]";
    public void init(string count, JsonData data, int m_amount, string IsStone)
    {
        if (IsStone == "1")
        {
            Common.LoadPropImg("00", m_texIcon);
        }
        else
        {
            ResourceSystem.LoadAsync("UIAtlas/common/textures/icon_dimond", (Object asset) =>
            {
                m_texIcon.mainTexture = asset as Texture;
            });
        }
        this.data = data;
        // Always six slots. Only as many are filled as m_parentTransform has children, the rest
        // stay null, and the loop below needs no more than six children.
        m_awardPrefabs = new CardAwardPrefab[6];
        for (int i = 0; i < m_parentTransform.childCount; i++)
        {
            m_awardPrefabs[i] = m_parentTransform.GetChild(i).GetComponent<CardAwardPrefab>();
            m_parentTransform.GetChild(i).gameObject.SetActive(false);
        }
        cardPrefab = Resources.Load<GameObject>("GUI/Activity/NewActive/CardElement");
        m_DeCode(data);

        // A positive amount shows the claim count produced by m_DeCode, and zero shows unlimited.
        // A negative amount leaves the right label unchanged.
        if (m_amount > 0)
        {
            m_rightLabel.text = string.Format(normalColor + LanguageSystem.Instance.IDTable.GetUIString("Activity_ObtainTimes"), m_rewardcount + normalColor);
        }
        else if (m_amount == 0)
        {
            m_rightLabel.text = normalColor + LanguageSystem.Instance.IDTable.GetUIString("Activity_UnlimitedTimes");
        }
        if (count.Length > 0)
        {
            m_objDemon.SetActive(true);
            // The left label and count are written only when RechargeRebate last selected a
            // SinglPen tab.
            if (RechargeRebate.currentBtnType == AwardContent.ActivityType.SinglPen)
            {
                m_leftLabel.text = normalColor + LanguageSystem.Instance.IDTable.GetUIString("Single_Recharge");
                m_countLabel.text = count;
            }
        }
    }


    public void m_DeCode(JsonData award_info)
    {
        int count = 0;
        IDictionary dic = award_info;
        foreach (string key in dic.Keys)
        {
            // For "send", a value of 0 gives a count of 1 and any other value gives 0. A "times"
            // key shows its raw value instead. For example, {"send":0,"x":{...}} yields
            // "[ffe371]1" and fills one slot.
            if (key.Equals("send"))
            {
                if (int.Parse(dic[key].ToString()) == 0)
                {
                    m_rewardcount = countColor + 1.ToString();
                }
                else
                {
                    m_rewardcount = countColor + 0.ToString();
                }
            }
            else if (key.Equals("times"))
            {
                m_rewardcount = countColor + dic[key].ToString();
            }
            else
            {
                // Award keys beyond the sixth are skipped, but count still advances.
                if (count < m_awardPrefabs.Length)
                {
                    m_awardPrefabs[count].gameObject.SetActive(true);
                    m_awardPrefabs[count].Init(dic[key] as JsonData);
                }
                count++;
            }
        }
    }
}
