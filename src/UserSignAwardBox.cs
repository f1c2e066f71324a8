/*
 * Shows the monthly sign-in reward board. Show fetches the award list, clears the new-award flag
 * on any successful reply and opens the box. Init lays out a fixed grid of 20 items, five per row:
 * each award goes to slot LoginTimes-1, and every unfilled slot gets an empty item. Using the
 * user's login count, earlier slots are then flagged and the current slot plays the flag
 * animation. A click on the box destroys it.
 */
using UnityEngine;
using static GameServer;
using LitJson;


public class UserSignAwardBox : UIMessageBox
{
    public GameObject m_objGrid;
    public GameObject m_objCommonAwardPrefab;
    public StringIDLabel m_strlabMonth;

    private GameObject [] m_objAwards;

    private string m_strSource = "";

    public void Init(JsonData data, string source)
    {
        if (data == null)
        {
            // With null data no grid is built, so m_objAwards stays null.
            UnityEngine.Debug.Log("UserSignAward Data: null");
            return;
        }

        UnityEngine.Debug.Log("UserSignAward Data:" + data.ToJson());

        m_strSource = source;

        // The month number (1 to 12) selects a key such as ui_month_3.
        var tableKey = "ui_month_" + UserData.Instance.Now.Month;

        m_strlabMonth.Format(LanguageSystem.Instance.IDTable.GetUIString(tableKey));

        int i = 0;
        m_objAwards = new GameObject[20];
        for (; i < data.Count; ++i)
        {
            // An entry with LoginTimes 1 goes to slot 0. Values outside 1 to 20 index outside the
            // array, and a repeated LoginTimes replaces the stored reference with a new instance.
            var idx = int.Parse(data[i]["LoginTimes"].ToString()) - 1;

            m_objAwards[idx] = Instantiate(m_objCommonAwardPrefab);
            m_objAwards[idx].transform.parent = m_objGrid.transform;
            // The slot index gives the column and row; for example, slot 7 is column 2, row 1, at
            // (229, -114.5).
            m_objAwards[idx].transform.localPosition = new Vector3(idx % 5 * 114.5f, idx / 5 * -114.5f, -1f);
            m_objAwards[idx].transform.localScale = Vector3.one;
            m_objAwards[idx].GetComponent<UserSignAwardItem>().Init(data[i]["AwardType"].ToString(), data[i]["AwardValue"].ToString());
        }

        i = 0;
        for (; i < m_objAwards.Length; ++i)
        {
            if (m_objAwards[i] == null)
            {
                m_objAwards[i] = Instantiate(m_objCommonAwardPrefab);

                m_objAwards[i].transform.parent = m_objGrid.transform;
                m_objAwards[i].transform.localPosition = new Vector3(i % 5 * 114.5f, i / 5 * -114.5f, -1f);
                m_objAwards[i].transform.localScale = Vector3.one;
                m_objAwards[i].GetComponent<UserSignAwardItem>().Init(null, null);

            }
        }

        if(UserData.Instance.Info != null)
        {
            // More than 20 logins flags all 20 slots and plays no animation.
            if (UserData.Instance.Info.LoginTimes > 20)
            {
                for (i = 0; i < 20; ++i)
                {
                    m_objAwards[i].GetComponent<UserSignAwardItem>().ShowFlag();
                }
            }
            else
            {
                // For example, LoginTimes 5 flags slots 0 to 3 and animates slot 4. LoginTimes 0
                // flags and animates nothing.
                for (i = 0; i < UserData.Instance.Info.LoginTimes - 1; ++i)
                {
                    m_objAwards[i].GetComponent<UserSignAwardItem>().ShowFlag();
                }

                if (UserData.Instance.Info.LoginTimes >= 1)
                {
                    m_objAwards[UserData.Instance.Info.LoginTimes - 1].GetComponent<UserSignAwardItem>().SetAnimation();
                }

            }
        }
        

       
    }

   

    void OnClick()
    {
        UISystem.Instance.DestroyMessageBox(this.gameObject, null);
    }

    public static void Show()
    {
        WWWForm form = new WWWForm();
        GameServer.Instance.Request("activity.php?do=SigninAwardinfo", form, delegate (Response res) {
            if (!res.Success)
            {
                return;
            }
            UserData.Instance.hasNewSignAward = false;

            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/UserSignAwardBox/UserSignAwardBoxPrefab", delegate (UIMessageBox layer) {
                layer.GetComponent<UserSignAwardBox>().Init(res.Data, "Auto");
            });
        });
    }
}
