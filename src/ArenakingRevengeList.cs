/*
 * Window listing revenge battles: it requests the list from the server, builds one row per entry
 * through the DynamisObj creation callback, and starts a revenge battle when a row reports an
 * opponent id. The battle result updates the local user data (coins, experience, reward popup) and
 * the list is then requested again. OnLoad puts the window into a loading state that the first
 * list response either completes or abandons by going back. NetSRevenge is reached by name through
 * SendMessageUpwards from the rows.
 */
using Newtonsoft.Json;
using UnityEngine;
using System;
using LitJson;
using DG.Tweening;

public class ArenakingRevengeList : UIWindow
{
    public DynamisObj m_DynamisObj;

    //功能函数
    protected override void OnLoad(UISystem.Navigation op)
    {
        // Loading stays on until NetRRevengeList calls OnLoadOK or the failure handler.
        op.startLoading = true;

        // The callback must be set before the request, so every row DynamisObj creates from the
        // response is initialised.
        m_DynamisObj.m_CreateObjCallback = AddObjCallBack;

        NetSRevengeList();
    }

    private void NetSRevengeList()
    {
        // Clearing before each request keeps a reload after a battle from stacking new rows on old
        // ones.
        m_DynamisObj.Clear();
        WWWForm form = new WWWForm();
        GameServer.Instance.Request("arenaking.php?do=RevengeList", form, NetRRevengeList);
    }
    private void NetRRevengeList(GameServer.Response ret)
    {
        if (ret.Success)
        {
            UISystem.Instance.OnLoadOK(gameObject);
            m_DynamisObj.Init(ret.Data);
        }
        else
        {
            // This also runs when the reload after a battle fails, sending the user back.
            UISystem.Instance.OnWindowLoadFailedAndBackward(this);
        }
    }

    private void AddObjCallBack(GameObject obj, JsonData data)
    {
        //初始化数据
        obj.GetComponent<ArenakingRevengeListItem>().Init(data);
    }
    //控件回调
    void OnClickBack()
    {
        UISystem.Instance.Backward(gameObject, null);
    }

    /// <summary>
    /// Its name matches the message that ArenakingRevengeListItem.OnClickRecord sends; empty ids do
    /// nothing.
    /// </summary>
    void NetSRevenge(string id)
    {
        if(!string.IsNullOrEmpty(id))
        {
            // 进入战斗场景了...
            UISystem.Instance.StartLoading(gameObject);
            // The loading started just above is ended by OnLoadOK in OnBattleResult.
            UISystem.Instance.CreateWindow("GUI/Battle/BattleGround", delegate (UIWindow layer)
            {
                layer.GetComponent<BattleGroundBase>().StartFightRevengeBattle(id, OnBattleResult);
            });
        }
    }

    private void OnBattleResult(bool bWin, LitJson.JsonData result)
    {
        // Loading ends before the null check, so a battle that returns no result still releases
        // it.
        UISystem.Instance.OnLoadOK(gameObject);

        if (result == null)
        {
            return;
        }

        if (result.Contains("Award") && result["Award"].Contains("Coins"))
        {
            // Coins are added to the local total rather than replacing it; int.Parse throws on a
            // non-integer value.
            UserData.Instance.Info.Coins += int.Parse(result["Award"]["Coins"].ToString());
        }

        //更新当前的经验
        if (result.Contains("User"))
        {
            UserData.Instance.Info.Exp = long.Parse(result["User"]["Exp"].ToString());
            UserData.Instance.Info.PrevExp = long.Parse(result["User"]["PrevExp"].ToString());

            long next = 0;
            // TryParse stores 0 for a non-numeric NextExp, while Exp and PrevExp use strict
            // parsing and throw.
            long.TryParse(result["User"]["NextExp"].ToString(), out next);
            UserData.Instance.Info.NextExp = next;

            // A level change fetches the whole profile again instead of setting the level locally.
            if (UserData.Instance.Info.Level != int.Parse(result["User"]["Level"].ToString()))
            {
                // 拉取最新的用户信息...
                UserData.Instance.RequestUserInfo();
            }
        }


        // Rewards are shown only on a win; each card id found in the card database queues a
        // "Card_<id>" bonus, and unknown ids are skipped.
        if (bWin && result.Contains("AwardCards"))
        {
            bool bHasBonus = false;
            string[] param = new string[3] { "", "", "" };
            for (int i = 0; i < result["AwardCards"].Count; ++i)
            {
                CardData cd = Singleton<CardDataBase>.Instance.GetCardForID(result["AwardCards"][i].ToString());
                if (cd != null)
                {
                    if (cd.Star >= Common.Elite_Star_For_Share)//最高卡片
                    {
                        param[0] = cd.Star.ToString();
                        param[1] = cd.CardName;
                        param[2] = UserData.Instance.Info.InviteCode;
                    }
                    bHasBonus = true;
                    BonusShow.AddBonus("Card_" + result["AwardCards"][i].ToString());
                }
            }
            if (result.Contains("AwardChips"))
            {
                for (int i = 0; i < result["AwardChips"].Count; ++i)
                {
                    if (Singleton<CardDataBase>.Instance.GetCardForID(result["AwardChips"][i]["ChipId"].ToString()) != null)
                    {
                        bHasBonus = true;
                        // Chip entries queue "CardChip_<id>_<num>" and count only when the chip id
                        // resolves to a card.
                        BonusShow.AddBonus("CardChip_" + result["AwardChips"][i]["ChipId"].ToString() + "_" + result["AwardChips"][i]["Num"].ToString());
                    }
                }
            }
            if (bHasBonus)
            {
                // Closing the popup refreshes the thieves data and leaves the window; the list
                // reload below runs at once regardless.
                BonusShow.Show(delegate (int res)
                {

                    UserData.Instance.RequestThieves();
                    UISystem.Instance.Backward(gameObject, null);
                });
            }
        }

        // Runs for every non-null result, whether the battle was won or lost.
        NetSRevengeList();
    }
}
