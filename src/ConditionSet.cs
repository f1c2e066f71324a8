/*
 * Builds one titled group of condition buttons from a JSON array of skill entries. The button
 * prefab is loaded once from Resources, and the background is stretched by the number of grid
 * rows. Each entry gets a ConditionBtnSet that is available when any of its skill ids equals the
 * ContractSkill of one of the user's contract cards. Created buttons accumulate in m_list for
 * GetObjs, and the ContractGrid is flagged so its next Update lays them out.
 */
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ConditionSet : MonoBehaviour
{
    public Transform m_grid;
    GameObject m_conditionBtn;
    List<GameObject> m_list;
    public string Title { get; set; }

    public UILabel m_title;
    public Transform m_bg;
    public void Init(JsonData data)
    {
        if (m_list == null)
        {
            m_list = new List<GameObject>();
        }
        if (m_conditionBtn == null)
        {
            m_conditionBtn = Resources.Load("GUI/CardGroup/condition_btn") as GameObject;
        }

        m_title.text = Title;

        // Both operands are int, so this counts whole rows: with m_maxPerLine 4, 6 entries give 1
        // and 10 entries give 2, which becomes 2.5 below.
        float line = data.Count / m_grid.GetComponent<ContractGrid>().m_maxPerLine;

        if (data.Count > 8)
        {
            line = line + 0.5f;
            m_grid.GetComponent<UIAnchor>().relativeOffset.y = 0.15f;
        }
        // Stretches only when there is at least one full row and the count is not exactly one row:
        // with 4 per line, 6 entries double the background height and set the pixel offset to half
        // the old height, while 4 entries change nothing.
        if (line > 0 && data.Count != m_grid.GetComponent<ContractGrid>().m_maxPerLine)
        {
            Vector3 bgScale = m_bg.localScale;
            float scaleOld = m_bg.localScale.y;

            m_bg.localScale = new Vector3(bgScale.x, scaleOld * (line + 1), bgScale.z);

            m_grid.GetComponent<UIAnchor>().pixelOffset.y = scaleOld / (1 + line);

        }
        for (int i = 0; i < data.Count; i++)
        {
            JsonData cardData = data[i];
            string title = cardData["skillName"].ToString();
            GameObject temp = Instantiate(m_conditionBtn);
            if (temp == null)
            {
                // On a null instance the loop stops early and the grid is not flagged for
                // re-layout.
                return;
            }

            m_list.Add(temp);
            temp.transform.SetParent(m_grid);
            temp.transform.localPosition = Vector3.zero;
            temp.transform.localScale = Vector3.one;
            ConditionBtnSet btnS = temp.GetComponent<ConditionBtnSet>();
            btnS.m_title = title;
            btnS.m_isHave = false;
            JsonData CardIdsData = cardData["skillIds"];
            string[] usercardIds = UserData.Instance.Cards.GetUserContractCardIDs(true);
            string[] newId = new string[CardIdsData.Count];
            for (int c = 0; c < CardIdsData.Count; c++)
            {
                newId[c] = CardIdsData[c].ToString();
                for (int k = 0; k < usercardIds.Length; k++)
                {
                    UserCardInfo tempInfo = UserData.Instance.Cards.GetUserCardInfo(usercardIds[k]);
                    string temp2 = tempInfo.ContractSkill;
                    if (CardIdsData[c].ToString().Equals(temp2))
                    {
                        btnS.m_isHave = true;
                        // Pushes k past the end to leave the inner loop after the first match; the
                        // outer loop keeps filling newId.
                        k = usercardIds.Length + 1;
                    }
                }
            }

            btnS.m_constract = newId;
            // Available buttons start selected, unavailable ones disabled.
            btnS.Init(true);

        }
        m_grid.GetComponent<ContractGrid>().m_resequence = true;
    }

    public List<GameObject> GetObjs()
    {
        return m_list;
    }

}
