/*
 * Popup showing the points earned from one defeated boss entry, opened by a row's Get button. Init
 * requests the reward for a userJourneyId. The reply fills five categories, the total and the
 * grade-colored boss title, and saves any achieved point targets in m_strAchievePointsTarget.
 * Closing turns those targets into bonuses, shows them, and then refreshes the parent
 * JourneyInterface and destroys the popup. When there are no targets it does both at once.
 */
using UnityEngine;
using LitJson;

public class JourneykillPoint : MonoBehaviour
{
    /// <summary>
    /// Starts empty and is appended to only in the reply handler. It stays empty when the reply has
    /// no targets or the request failed, which sends OnClickClose down the plain path.
    /// </summary>
    string m_strAchievePointsTarget = "";
    public UILabel m_labelTitle;
    public StringIDLabel m_strlabel0;
    public StringIDLabel m_strlabel1;
    public StringIDLabel m_strlabel2;
    public StringIDLabel m_strlabel3;
    public StringIDLabel m_strlabel4;
    public UILabel m_label0;
    public UILabel m_label1;
    public UILabel m_label2;
    public UILabel m_label3;
    public UILabel m_label4;
    public UILabel m_labelTotal;

    public void Init(string userJourneyId)
    {
        WWWForm data = new WWWForm();
        data.AddField("userJourneyId", userJourneyId);
        GameServer.Instance.Request("Journey.php?do=GetJourneyPointReward", data, OnAckGetJourneyPoint);
        UISystem.Instance.StartLoading(null);
    }

    void OnAckGetJourneyPoint(GameServer.Response res)
    {
        UISystem.Instance.OnLoadOK(null);

        if (res.NetError || !res.Success)
        {
            Destroy(gameObject);
            return;
        }

        JsonData JsData = res.Data;
        // Each of kill, finder, mvp, lastAttack and card is highlighted with its value when it is
        // not "0". When it is "0", its label is grayed and the value left blank.
        if (JsData["pointAward"]["kill"].ToString() != "0")
        {
            m_strlabel0.color = new Color(0.1f, 0.9f, 0.83f);
            m_label0.text = JsData["pointAward"]["kill"].ToString();
        }
        else
        {
            m_strlabel0.color = new Color(0.5f, 0.5f, 0.5f);
            m_label0.text = "";
        }
        if (JsData["pointAward"]["finder"].ToString() != "0")
        {
            m_strlabel1.color = new Color(0.1f, 0.9f, 0.83f);
            m_label1.text = JsData["pointAward"]["finder"].ToString();
        }
        else
        {
            m_strlabel1.color = new Color(0.5f, 0.5f, 0.5f);
            m_label1.text = "";
        }
        if (JsData["pointAward"]["mvp"].ToString() != "0")
        {
            m_strlabel2.color = new Color(0.1f, 0.9f, 0.83f);
            m_label2.text = JsData["pointAward"]["mvp"].ToString();
        }
        else
        {
            m_strlabel2.color = new Color(0.5f, 0.5f, 0.5f);
            m_label2.text = "";
        }
        if (JsData["pointAward"]["lastAttack"].ToString() != "0")
        {
            m_strlabel3.color = new Color(0.1f, 0.9f, 0.83f);
            m_label3.text = JsData["pointAward"]["lastAttack"].ToString();
        }
        else
        {
            m_strlabel3.color = new Color(0.5f, 0.5f, 0.5f);
            m_label3.text = "";
        }
        if (JsData["pointAward"]["card"].ToString() != "0")
        {
            m_strlabel4.color = new Color(0.1f, 0.9f, 0.83f);
            m_label4.text = JsData["pointAward"]["card"].ToString();
        }
        else
        {
            m_strlabel4.color = new Color(0.5f, 0.5f, 0.5f);
            m_label4.text = "";
        }
        m_labelTotal.text = JsData["pointAward"]["totalPoint"].ToString();

        //品级以及 魔王名字
        switch (int.Parse(JsData["bossInfo"]["Grade"].ToString()))
        {
            case 1:
                {
                    m_labelTitle.text = "[ffffd0]" + JsData["bossInfo"]["NickName"].ToString();
                    break;
                }
            case 2:
                {
                    m_labelTitle.text = "[00ff00]" + JsData["bossInfo"]["NickName"].ToString();
                    break;
                }
            case 3:
                {
                    m_labelTitle.text = "[0000ff]" + JsData["bossInfo"]["NickName"].ToString();
                    break;
                }
            case 4:
                {
                    m_labelTitle.text = "[ff00ff]" + JsData["bossInfo"]["NickName"].ToString();
                    break;
                }
            case 5:
                {
                    m_labelTitle.text = "[fff000]" + JsData["bossInfo"]["NickName"].ToString();
                    break;
                }
        }


        if (JsData.Contains("achievedPointsTarget"))
        {
            // Builds "a_b_c" from the list, so [100, 300] gives "100_300". OnClickClose splits it
            // back into one JourneyPointLevel bonus per target, and an empty list leaves the
            // string empty.
            for (int i = 0; i < JsData["achievedPointsTarget"].Count - 1; i++)
            {
                m_strAchievePointsTarget = m_strAchievePointsTarget + JsData["achievedPointsTarget"][i].ToString() + "_";
            }
            if (JsData["achievedPointsTarget"].Count != 0)
            {
                m_strAchievePointsTarget = m_strAchievePointsTarget + JsData["achievedPointsTarget"][JsData["achievedPointsTarget"].Count - 1].ToString();
            }
        }
    }

    void OnClickClose()
    {
        if (!string.IsNullOrEmpty(m_strAchievePointsTarget))
        {
            string[] temp = m_strAchievePointsTarget.Split('_');
            for (int i = 0; i < temp.Length; i++)
            {
                BonusShow.AddBonus("JourneyPointLevel_" + temp[i]);
            }
            // The refresh and destroy wait for the bonus display to call back. The return keeps
            // them from also running immediately below.
            BonusShow.Show(delegate (int ret)
            {
                gameObject.transform.parent.GetComponent<JourneyInterface>().Refresh();
                Destroy(gameObject);
            });
            return;
        }
        gameObject.transform.parent.GetComponent<JourneyInterface>().Refresh();
        Destroy(gameObject);
    }
}
