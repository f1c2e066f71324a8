/*
 * Renders one boss entry of the journey list from its JSON: a grade-colored name, the award or
 * flee state, level, HP, round count, discoverer, last attacker and avatar. The row reports clicks
 * to its ancestors with SendMessageUpwards("OnClickThieve"). It is grayed again when
 * JourneyInterface broadcasts OnCancelSelect with its id, which keeps one row looking selected.
 * The Get button opens the JourneykillPoint popup under the object passed to setThief.
 */
using UnityEngine;
using System;
using LitJson;
using DG.Tweening;

public class JourneyEle : MonoBehaviour
{
    public StringIDLabel m_strIDThieveType;
    public StringIDLabel m_strIDRunaway_1;
    public UITexture m_strIDRunaway_2;
    public StringIDLabel m_strIDRunaway_3;
    public StringIDLabel m_labelLevel;
    public UILabel m_labelAttack;
    public UILabel m_labelAttackNum;
    public StringIDLabel m_labelDiscoverer;
    public StringIDLabel m_labelLastAttack;
    public UITexture m_texHeaderPic;
    public TimeCountdown m_labelRunawayTime;
    public UISprite m_sprBackground;
    public UIButton m_btnGet;

    /// <summary>
    /// UserJourneyId of this row, used to match selection messages and to request the kill-point
    /// reward.
    /// </summary>
    string m_n32ID;
    JsonData m_JsData;
    GameObject m_parent;
    /// <summary>
    /// obj is the window that owns the row. The reward popup is parented to it and later looks for
    /// JourneyInterface on that parent, so obj must carry that component.
    /// </summary>
    public void setThief(JsonData thief, bool isSelect, GameObject obj)
    {
        m_parent = obj;
        m_n32ID = thief["UserJourneyId"].ToString();
        m_JsData = thief;
        //品级以及 魔王名字
        if (thief["JourneyName"] == null)
        {
            m_strIDThieveType.text = "";
        }
        else
        {
            // Grades 1 to 4 each get their own NGUI color tag and grades 5 to 11 share one. Any
            // other grade leaves the label's previous text in place.
            switch (int.Parse(thief["Grade"].ToString()))
            {
                case 1:
                    {
                        m_strIDThieveType.text = "[ffffd0]" + (thief["JourneyName"] == null ? "" : thief["JourneyName"].ToString());
                        break;
                    }
                case 2:
                    {
                        m_strIDThieveType.text = "[00ff00]" + thief["JourneyName"].ToString();
                        break;
                    }
                case 3:
                    {
                        m_strIDThieveType.text = "[0000ff]" + thief["JourneyName"].ToString();
                        break;
                    }
                case 4:
                    {
                        m_strIDThieveType.text = "[ff00ff]" + thief["JourneyName"].ToString();
                        break;
                    }
                case 5:
                    {
                        m_strIDThieveType.text = "[fff000]" + thief["JourneyName"].ToString();
                        break;
                    }
                case 6:
                    {
                        m_strIDThieveType.text = "[fff000]" + thief["JourneyName"].ToString();
                        break;
                    }
                case 7:
                    {
                        m_strIDThieveType.text = "[fff000]" + thief["JourneyName"].ToString();
                        break;
                    }
                case 8:
                    {
                        m_strIDThieveType.text = "[fff000]" + thief["JourneyName"].ToString();
                        break;
                    }
                case 9:
                    {
                        m_strIDThieveType.text = "[fff000]" + thief["JourneyName"].ToString();
                        break;
                    }
                case 10:
                    {
                        m_strIDThieveType.text = "[fff000]" + thief["JourneyName"].ToString();
                        break;
                    }
                case 11:
                    {
                        m_strIDThieveType.text = "[fff000]" + thief["JourneyName"].ToString();
                        break;
                    }
            }
        }
        
        //状态
        if (thief["enableAward"].ToString() == "1")
        {
            m_labelRunawayTime.gameObject.SetActive(false);
            m_strIDRunaway_1.gameObject.SetActive(false);
            m_strIDRunaway_2.gameObject.SetActive(false);
            m_strIDRunaway_3.gameObject.SetActive(false);
            m_btnGet.gameObject.SetActive(true);
        }
        else
        {
            m_btnGet.gameObject.SetActive(false);
            if (thief["Status"].ToString() == "2")//过
            {
                m_labelRunawayTime.gameObject.SetActive(false);
                m_strIDRunaway_1.gameObject.SetActive(false);
                m_strIDRunaway_2.gameObject.SetActive(true);
                m_strIDRunaway_3.gameObject.SetActive(false);
            }
            else if (int.Parse(thief["FleeTime"].ToString()) <= 0)//逃跑
            {
                m_labelRunawayTime.gameObject.SetActive(false);
                m_strIDRunaway_1.gameObject.SetActive(false);
                m_strIDRunaway_2.gameObject.SetActive(false);
                m_strIDRunaway_3.gameObject.SetActive(true);
            }
            else//剩余时间
            {
                m_labelRunawayTime.gameObject.SetActive(true);
                m_strIDRunaway_1.gameObject.SetActive(true);
                m_labelRunawayTime.setTime(int.Parse(thief["FleeTime"].ToString()));
                m_strIDRunaway_2.gameObject.SetActive(false);
                m_strIDRunaway_3.gameObject.SetActive(false);
            }
        }
        

        //等级
        m_labelLevel.text = thief["Level"].ToString();
        // HP turns yellow when current/total is above 0.2 and below 0.5, and red at 0.2 or lower,
        // so 30/100 is yellow and 20/100 is red. "[-]" ends the color so the total keeps the
        // default color. A zero HPCount fails both checks and shows plain text.
        if  (int.Parse(thief["HPCount"].ToString()) > 0 && (int.Parse(thief["HPCurrent"].ToString()) / (float)int.Parse(thief["HPCount"].ToString()) ) < 0.5f && (int.Parse(thief["HPCurrent"].ToString()) / (float)int.Parse(thief["HPCount"].ToString()) > 0.2f))
        {
            m_labelAttack.text = "[ffff00]" + thief["HPCurrent"].ToString() + "[-]/" + thief["HPCount"].ToString();
        }
        else if (int.Parse(thief["HPCount"].ToString()) > 0 && (int.Parse(thief["HPCurrent"].ToString()) / (float)int.Parse(thief["HPCount"].ToString()) ) <= 0.2f)
        {
            m_labelAttack.text = "[ff0000]" +thief["HPCurrent"].ToString() + "[-]/" + thief["HPCount"].ToString();
        }
        else
        {
            m_labelAttack.text = thief["HPCurrent"].ToString() + "/" + thief["HPCount"].ToString();
        }
        

        m_labelAttackNum.text = thief["Round"].ToString();

        //发现者 
        m_labelDiscoverer.text = thief["NickName"].ToString();

        //最后攻击者
        m_labelLastAttack.text = thief["LastAttackerName"].ToString();

        //头像
        ResourceSystem.LoadAsync(Common.GetCardHeadPath(thief["JourneyAvatar"].ToString()), delegate (UnityEngine.Object asset)
        {
            m_texHeaderPic.mainTexture = asset as Texture;
        });

        // The row created as selected shows normal colors and every other row starts gray.
        if (isSelect)
        {
            Common.setGrayColor(m_sprBackground.gameObject, false);
        }
        else
        {
            Common.setGrayColor(m_sprBackground.gameObject, true);
        }

    }

    void OnClick()
    {
        // The owning JourneyInterface receives the id in OnClickThieve and broadcasts
        // OnCancelSelect for the previous pick before recording this one. The row ungrays itself
        // here.
        SendMessageUpwards("OnClickThieve", m_n32ID);
        Common.setGrayColor(m_sprBackground.gameObject, false);
    }

    /// <summary>
    /// This message is broadcast to every row, so the id check makes only the previously selected
    /// row turn gray.
    /// </summary>
    void OnCancelSelect(string id)
    {
        if (id.Equals(m_n32ID))
        {
            Common.setGrayColor(m_sprBackground.gameObject, true);
        }
    }

    /// <summary>
    /// 领取按钮
    /// </summary>
    void OnClickGet()
    {
        // The popup prefab loads asynchronously and is placed at local z -100 under the owning
        // window. Its Init then requests the reward for this row's id.
        ResourceSystem.LoadAsync("GUI/Journey/JourneykillPoint", delegate (UnityEngine.Object prefab) 
        {
            var MessageUiGo = Instantiate(prefab) as GameObject;
            MessageUiGo.transform.parent = m_parent.transform;
            MessageUiGo.transform.localScale = Vector3.one;
            MessageUiGo.transform.localPosition = new Vector3(0, 0, -100);
            MessageUiGo.GetComponent<JourneykillPoint>().Init(m_n32ID);
        });
    }
}
