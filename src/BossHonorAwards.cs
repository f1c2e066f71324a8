/*
 * Builds the scrollable list of boss rewards from three JSON sets: rank rewards, win rewards and
 * honor-threshold rewards. Init stores the sets and shows the player's honor; AddAwards then
 * clears the grid and adds rows in that order: rank, then win, then honor. Each set entry gives
 * either an "Awards" array or a single award's fields inline, and each award becomes one row
 * through InstantiateElement. A running counter names the rows so their names follow creation
 * order.
 */
using System;
using LitJson;
using UnityEngine;

public class BossHonorAwards : UIWindow
{
    private JsonData m_pobjRankAwards;
    private JsonData m_pobjWinAward;
    private JsonData m_pobjHonorAwards;

    public GameObject m_objHonorAwardElement;
    public UIGrid m_Rankparent;
    public UILabel m_labelMyHonor;

    /// <summary>
    /// Sequence number for row names; reset to 0 by AddAwards before each rebuild.
    /// </summary>
    private int m_n32Num;

    protected override void OnLoad(UISystem.Navigation op)
    {
    }

    /// <summary>
    /// The three JSON sets are kept as fields, and AddAwards reads them immediately.
    /// </summary>
    public void Init(int honor, JsonData rankAwards, JsonData winAward, JsonData honorAwards)
    {
        m_pobjRankAwards = rankAwards;
        m_pobjWinAward = winAward;
        m_pobjHonorAwards = honorAwards;

        m_labelMyHonor.text = honor.ToString();

        AddAwards();

    }

    private void AddAwards()
    {
        // Scrolls the panel back to its start before the contents are replaced.
        m_Rankparent.transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();
        for (int i = 0; i < m_Rankparent.transform.childCount; ++i)
        {
            // Destroy only takes effect at the end of the frame, so the children are also detached
            // below; otherwise the old rows would still sit under the grid during the rebuild.
            Destroy(m_Rankparent.transform.GetChild(i).gameObject);
        }
        m_Rankparent.transform.DetachChildren();

        m_n32Num = 0;
        AddRandAwards();
        AddRandWinAward();
        AddRandHonorAwards();
    }




    //荣誉排名奖励
    private void AddRandAwards()
    {
        Debug.Log(m_pobjRankAwards.ToJson());
        // Each entry produces one row per award, and every row from an entry shows that entry's
        // StartRank; entries with neither "Awards" nor "AwardType" are skipped.
        for (int i = 0; i < m_pobjRankAwards.Count; i++)
        {
            if (m_pobjRankAwards[i].Contains("Awards"))
            {
                for (int j = 0; j < m_pobjRankAwards[i]["Awards"].Count; j++)
                {
                    int awardType = int.Parse(m_pobjRankAwards[i]["Awards"][j]["AwardType"].ToString());
                    string awardValue = m_pobjRankAwards[i]["Awards"][j]["AwardValue"].ToString();
                    string awardAmount = "";
                    if (m_pobjRankAwards[i]["Awards"][j].Contains("AwardAmount"))
                    {
                        awardAmount = m_pobjRankAwards[i]["Awards"][j]["AwardAmount"].ToString();
                    }
                    string awardRank = m_pobjRankAwards[i]["StartRank"].ToString();

                    InstantiateElement(awardType, awardValue, awardAmount, HonorAwardElement.RankType.RankAwards, awardRank);
                }
            }
            else if (m_pobjRankAwards[i].Contains("AwardType"))
            {
                //只有一个奖品
                int awardType = int.Parse(m_pobjRankAwards[i]["AwardType"].ToString());
                string awardValue = m_pobjRankAwards[i]["AwardValue"].ToString();
                string awardAmount = "";
                if (m_pobjRankAwards[i].Contains("AwardAmount"))
                {
                    awardAmount = m_pobjRankAwards[i]["AwardAmount"].ToString();
                }
                string awardRank = m_pobjRankAwards[i]["StartRank"].ToString();

                InstantiateElement(awardType, awardValue, awardAmount, HonorAwardElement.RankType.RankAwards, awardRank);

            }
        }
    }

    //荣誉WINAWAER
        private void AddRandWinAward()
        {
            Debug.Log(m_pobjWinAward.ToJson());
            // Win rewards may be an array of entries or a single object; both shapes are handled,
            // and StartRank is optional in each.
            if (m_pobjWinAward.IsArray)
            {
                for (int i = 0; i < m_pobjWinAward.Count; i++)
                {
                    if (m_pobjWinAward[i].Contains("Awards"))
                    {
                        for (int j = 0; j < m_pobjWinAward[i]["Awards"].Count; j++)
                        {
                            int awardType = int.Parse(m_pobjWinAward[i]["Awards"][j]["AwardType"].ToString());
                            string awardValue = m_pobjWinAward[i]["Awards"][j]["AwardValue"].ToString();
                            string awardAmount = "";
                            if (m_pobjWinAward[i]["Awards"][j].Contains("AwardAmount"))
                            {
                                awardAmount = m_pobjWinAward[i]["Awards"][j]["AwardAmount"].ToString();
                            }
                            string awardRank = "";
                            if (m_pobjWinAward[i].Contains("StartRank"))
                            {
                                awardRank = m_pobjWinAward[i]["StartRank"].ToString();
                            }

                            InstantiateElement(awardType, awardValue, awardAmount, HonorAwardElement.RankType.WinAward, awardRank);
                        }
                    }
                    else if (m_pobjWinAward[i].Contains("AwardType"))
                    {
                        //只有一个奖品
                        int awardType = int.Parse(m_pobjWinAward[i]["AwardType"].ToString());
                        string awardValue = m_pobjWinAward[i]["AwardValue"].ToString();
                        string awardAmount = "";
                        if (m_pobjWinAward[i].Contains("AwardAmount"))
                        {
                            awardAmount = m_pobjWinAward[i]["AwardAmount"].ToString();
                        }
                        string awardRank = "";
                        if (m_pobjWinAward[i].Contains("StartRank"))
                        {
                            awardRank = m_pobjWinAward[i]["StartRank"].ToString();
                        }
                        // Single inline awards are tagged as rank-award rows, unlike the "Awards"
                        // branches above, which use WinAward.
                        InstantiateElement(awardType, awardValue, awardAmount, HonorAwardElement.RankType.RankAwards, awardRank);
                    }
                }
                return;
            }
            if (m_pobjWinAward.Contains("Awards"))
            {
                for (int i = 0; i < m_pobjWinAward["Awards"].Count; i++)
                {
                    int awardType = int.Parse(m_pobjWinAward["Awards"][i]["AwardType"].ToString());
                    string awardValue = m_pobjWinAward["Awards"][i]["AwardValue"].ToString();
                    string awardAmount = "";
                    if (m_pobjWinAward["Awards"][i].Contains("AwardAmount"))
                    {
                        awardAmount = m_pobjWinAward["Awards"][i]["AwardAmount"].ToString();
                    }
                    string awardRank = "";
                    if (m_pobjWinAward.Contains("StartRank"))
                    {
                        awardRank = m_pobjWinAward["StartRank"].ToString();
                    }
                    InstantiateElement(awardType, awardValue, awardAmount, HonorAwardElement.RankType.WinAward, awardRank);
                }
            }
            else if (m_pobjWinAward.Contains("AwardType"))
            {
                //只有一个奖品
                int awardType = int.Parse(m_pobjWinAward["AwardType"].ToString());
                string awardValue = m_pobjWinAward["AwardValue"].ToString();
                string awardAmount = "";
                if (m_pobjWinAward.Contains("AwardAmount"))
                {
                    awardAmount = m_pobjWinAward["AwardAmount"].ToString();
                }
                string awardRank = "";
                if (m_pobjWinAward.Contains("StartRank"))
                {
                    awardRank = m_pobjWinAward["StartRank"].ToString();
                }
                InstantiateElement(awardType, awardValue, awardAmount, HonorAwardElement.RankType.RankAwards, awardRank);
            }
        }


    private void AddRandHonorAwards()
    {
        Debug.Log(m_pobjHonorAwards.ToJson());
        int honorNum = 0;

        // Only an array is read here; if the honor set is a single object, no honor rows are
        // added.
        if (m_pobjHonorAwards.IsArray)
        {
            for (int i = 0; i < m_pobjHonorAwards.Count; i++)
            {
               
                if (m_pobjHonorAwards[i].Contains("Awards"))
                {

                    for (int j = 0; j < m_pobjHonorAwards[i]["Awards"].Count; j++)
                    {
                        int awardType = int.Parse(m_pobjHonorAwards[i]["Awards"][j]["AwardType"].ToString());
                        string awardValue = m_pobjHonorAwards[i]["Awards"][j]["AwardValue"].ToString();
                        string awardAmount = "";
                        if (m_pobjHonorAwards[i]["Awards"][j].Contains("AwardAmount"))
                        {
                            awardAmount = m_pobjHonorAwards[i]["Awards"][j]["AwardAmount"].ToString();
                        }
                        // InstantiateElement sets this StartRank as the row's number, but
                        // SetRankNum below replaces it with the honor range.
                        string awardHornor = m_pobjHonorAwards[i]["StartRank"].ToString();

                        HonorAwardElement hornorElement = InstantiateElement(awardType, awardValue, awardAmount, HonorAwardElement.RankType.HonorAwards, awardHornor);

                        // EndHonor is required for every honor entry; 0 means the range has no
                        // upper bound.
                        int endHornor = int.Parse(m_pobjHonorAwards[i]["EndHonor"].ToString());

                        // Ranges run from the running lower bound to EndHonor. Example: EndHonor
                        // values 100, 500 and 0 give "0-100", "101-500" and "501-" followed by the
                        // localized "moreValue" text.
                        string hornorTemp = honorNum.ToString() + "-";
                        if (endHornor != 0)
                        {
                            hornorTemp += endHornor.ToString();
                        }
                        else
                        {
                            hornorTemp += LanguageSystem.Instance.IDTable.GetUIString("moreValue");
                        }

                        // For an entry with several awards, all rows share the same range; the
                        // next entry starts at EndHonor+1 after the last row of this one.
                        if (j == m_pobjHonorAwards[i]["Awards"].Count - 1)
                        {
                            honorNum = endHornor + 1;
                        }
                        hornorElement.SetRankNum(hornorTemp);

                    }
                }

                else if (m_pobjHonorAwards[i].Contains("AwardType"))
                {
                    //只有一个奖品
                    int awardType = int.Parse(m_pobjHonorAwards[i]["AwardType"].ToString());
                    string awardValue = m_pobjHonorAwards[i]["AwardValue"].ToString();
                    string awardAmount = "";
                    if (m_pobjHonorAwards[i].Contains("AwardAmount"))
                    {
                        awardAmount = m_pobjHonorAwards[i]["AwardAmount"].ToString();
                    }
                    string awardHornor = "";
                    if (m_pobjHonorAwards[i].Contains("StartRank"))
                    {
                        awardHornor = m_pobjHonorAwards[i]["StartRank"].ToString();
                    }

                    HonorAwardElement hornorElement = InstantiateElement(awardType, awardValue, awardAmount, HonorAwardElement.RankType.HonorAwards, awardHornor);

                    int endHornor = int.Parse(m_pobjHonorAwards[i]["EndHonor"].ToString());

                    string hornorTemp = honorNum.ToString() + "-";
                    if (endHornor != 0)
                    {
                        hornorTemp += endHornor.ToString();
                    }
                    else
                    {
                        hornorTemp += LanguageSystem.Instance.IDTable.GetUIString("moreValue");
                    }

                    // A single-award entry always moves the lower bound to EndHonor + 1 for the
                    // next entry.
                    honorNum = endHornor + 1;
                    hornorElement.SetRankNum(hornorTemp);
                }
            }
        }
       
        
    }

    private HonorAwardElement InstantiateElement(int awardType, string awardValue, string awardAmount, HonorAwardElement.RankType rankType, string startRank)
    {
        // Each row is a copy of the element template, parented under the grid at z = -1 with unit
        // scale.
        GameObject go = GameObject.Instantiate(m_objHonorAwardElement);
        go.transform.parent = m_Rankparent.transform;
        go.transform.localPosition = new Vector3(0.0f, 0.0f, -1.0f);
        go.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

        // Zero-padded so alphabetical order matches creation order: row 7 becomes "0000000007",
        // which sorts before "0000000010".
        go.name = ("" + m_n32Num.ToString("0000000000"));
        m_n32Num++;

        HonorAwardElement hornorElement = go.GetComponent<HonorAwardElement>();
        // Type 1 shows the value as a coin amount. Because the check below starts a new if chain,
        // a type 1 award is not matched again.
        if (awardType == 1)
        {
            hornorElement.SetAwardType(HonorAwardElement.AwardType.Coins);
            hornorElement.SetAwardNum(awardValue); 
        }
        // Types 4 and 7 look up the card by id to get its head texture and name; type 7 adds a tab
        // and "x " followed by the amount, for example "Name\tx 3". Other types get no award
        // display.
        if (awardType == 4)
        {
            string cardId = awardValue;
            CardData cardData = CardDataBase.Instance.GetCardForID(cardId);
            hornorElement.SetTexHead(cardId, "0");
            hornorElement.SetAwardType(HonorAwardElement.AwardType.Card);
            hornorElement.SetAwardNum(cardData.CardName); 
        }
        else if (awardType == 3)
        {
            hornorElement.SetAwardType(HonorAwardElement.AwardType.Magic);
            hornorElement.SetAwardNum(awardValue); 
        }
        else if (awardType == 7)
        {
            string cardId = awardValue;
            CardData cardData = CardDataBase.Instance.GetCardForID(cardId);
            hornorElement.SetTexHead(cardId, "0");
            hornorElement.SetAwardType(HonorAwardElement.AwardType.Chip);
            string num = awardAmount;

            hornorElement.SetAwardNum(cardData.CardName + "\tx " + num);
        }
        
        // The start rank is set for every row; honor rows overwrite it afterwards with their
        // range.
        hornorElement.SetRankType(rankType);
        hornorElement.SetRankNum(startRank);

        return hornorElement;
    }

    void OnReturn()
    {
        UISystem.Instance.Backward(this.gameObject);
    }
}
