/*
 * Builds the achievements window from two chained server requests. The first response creates one
 * AchieveRecord row per definition under the grid and indexes the rows by id. The second response
 * marks finished rows, sets their reward state and shows a finished/total count. Claiming all
 * rewards adds the returned currencies to the user's totals and queues them for the bonus popup.
 * It then requests user progress again so the rows redraw. The loading state that OnLoad starts is
 * closed by whichever callback ends the chain.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class AchieveIterface : UIWindow {

    /// <summary>
    /// Maps each AchievementId from the definition response to its row. OnAckGetAchievement fills
    /// it and OnAckGetUserAchievement reads it, which is why the progress request is only sent once
    /// the rows exist.
    /// </summary>
    Dictionary<string, AchieveRecord> m_dicAchievement;

    // prefab
    public GameObject m_objAchievementPrefab;

    public UIGrid m_objListGrids;
    public UILabel m_labelCnt;

    public GameObject m_claimReward;

    /// <summary>
    /// Only marks loading as started and sends the definition request. Loading stays open until a
    /// failed definition response or OnAckGetUserAchievement calls OnLoadOK.
    /// </summary>
    protected override void OnLoad(UISystem.Navigation op)
    {
        op.startLoading = true;

        GameServer.Instance.Request("achievement.php?do=GetAchievement", null, OnAckGetAchievement);
    }

    void OnAckGetAchievement(GameServer.Response res)
    {
        // On failure the loading state is closed before going back, because the progress request
        // that would close it is never sent.
        if (!res.Success)
        {
            UISystem.Instance.OnLoadOK(gameObject);
            UISystem.Instance.Backward(gameObject);
            return;
        }

        if (GameClient.Instance.m_strLanguage == "en")
        {
            m_claimReward.gameObject.SetActive(false);
        }

        // Each entry gets a fresh prefab instance parented under the grid and named by its id. A
        // duplicate id replaces the earlier dictionary entry, while both objects stay in the grid.
        m_dicAchievement = new Dictionary<string,AchieveRecord>();
        int count = res.Data["Achievement"].Count;
        for (int i = 0; i < count; ++i)
        {
            Transform invite = MonoBehaviour.Instantiate(m_objAchievementPrefab).transform;
            invite.parent = m_objListGrids.transform;
            invite.localScale = Vector3.one;
            invite.localPosition = Vector3.zero;

            string n = res.Data["Achievement"][i]["AchievementId"].ToString();

            invite.name = n;
            AchieveRecord record = invite.GetComponent<AchieveRecord>();
            m_dicAchievement[n] = record;
            record.Init(res.Data["Achievement"][i]);
        }

        m_objListGrids.Reposition();
        GameServer.Instance.Request("achievement.php?do=GetUserAchievement", null, OnAckGetUserAchievement);
    }

    void OnAckGetUserAchievement(GameServer.Response res)
    {
        UISystem.Instance.OnLoadOK(gameObject);
        if (!res.Success)
        {
            UISystem.Instance.Backward(gameObject);
            return;
        }

        int finishCnt = 0;
        int count = res.Data["Achievement"].Count;
        for (int i = 0; i < count; ++i)
        {
            JsonData data = res.Data["Achievement"][i];
            string n = data["AchievementId"].ToString();

            // Progress for an id that has no definition row is logged and skipped, so it adds
            // nothing to the finished count.
            if (!m_dicAchievement.ContainsKey(n))
            {
                DebugLog.LogError("Cannot Find Achievement: " + n);
                continue;
            }

            AchieveRecord record = m_dicAchievement[n];
            // Select returns true once the reported Num reaches the target. Only then is the row
            // counted, given the 0000 name prefix and assigned a reward state, with a missing
            // IsReward treated as unclaimed. Each run of this method prefixes the name again, so
            // the refresh after GetAllReward adds another 0000.
            if (record.Select(data["Num"].ToString()))
            {
                ++finishCnt;
                record.name = "0000" + record.name;
                if (data.Contains("IsReward"))
                {
                    record.IsReward(data["IsReward"].ToString());
                }
                else
                {
                    record.IsReward("0");
                }
            }
        }

        m_objListGrids.Reposition();
        // Shows finished rows over all definition rows; for example, 3 finished out of 10 rows
        // gives 3/10.
        m_labelCnt.text = finishCnt.ToString() + "/" + m_dicAchievement.Count.ToString();
    }

    void OnClickReceive()
    {
        UISystem.Instance.StartLoading(gameObject);
        GameServer.Instance.Request("achievement.php?do=GetAllReward", null, OnAckGetPoint);
    }

    /// <summary>
    /// Adds positive Coins, Cash and Ticket to the user's totals and queues them for display. Cards
    /// are queued only when the card database knows the id; runes and chips are queued as given.
    /// The popup opens only if something was queued, and user progress is requested again
    /// afterwards.
    /// </summary>
    void OnAckGetPoint(GameServer.Response res)
    {
        UISystem.Instance.OnLoadOK(gameObject);

        if (res.NetError || !res.Success)
        {
            return;
        }

        if (res.Data.Contains("reward"))
        {
            JsonData actBonus = res.Data["reward"];
            if (actBonus.Contains("Coins") && int.Parse(actBonus["Coins"].ToString()) > 0)
            {
                UserData.Instance.Info.Coins += int.Parse(actBonus["Coins"].ToString());
                BonusShow.AddBonus("Coins_" + actBonus["Coins"]);
            }
            if (actBonus.Contains("Cash") && int.Parse(actBonus["Cash"].ToString()) > 0)
            {
                UserData.Instance.Info.Cash += int.Parse(actBonus["Cash"].ToString());
                BonusShow.AddBonus("Cash_" + actBonus["Cash"]);
            }
            if (actBonus.Contains("Ticket") && int.Parse(actBonus["Ticket"].ToString()) > 0)
            {
                UserData.Instance.Info.Ticket += int.Parse(actBonus["Ticket"].ToString());
                BonusShow.AddBonus("Ticket_" + actBonus["Ticket"]);
            }
            if (actBonus.Contains("Card") && actBonus["Card"].Count > 0)
            {
                for (int i = 0; i < actBonus["Card"].Count; i++)
                {
                    CardData card = CardDataBase.Instance.GetCardForID(actBonus["Card"][i].ToString());
                    if (card != null)
                    {
                        BonusShow.AddBonus("Card_" + actBonus["Card"][i]);
                    }
                }
            }
            if (actBonus.Contains("Rune") && actBonus["Rune"].Count > 0)
            {
                for (int i = 0; i < actBonus["Rune"].Count; i++)
                {
                    BonusShow.AddBonus("Rune_" + actBonus["Rune"][i]);
                }
            }
            if (actBonus.Contains("CardChips") && actBonus["CardChips"].Count > 0)
            {
                for (int i = 0; i < actBonus["CardChips"].Count; i++)
                {
                    BonusShow.AddBonus("CardChip_" + actBonus["CardChips"][i]["ChipId"].ToString() + "_" + actBonus["CardChips"][i]["Num"].ToString());
                }
            }
        }

        if (BonusShow.GetCount() != 0)
        {
            BonusShow.Show(
            (t) =>
            {}
            );
        }

        GameServer.Instance.Request("achievement.php?do=GetUserAchievement", null, OnAckGetUserAchievement);
    }

    void OnClickBack()
    {
        UISystem.Instance.Backward(gameObject);
    }
}
