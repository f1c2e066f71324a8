/*
 * Runs the blessing choice page for a crystal abyss layer: the player picks one of the offered
 * blessings or ticks the checkbox to choose none. On load it asks the server how many refresh
 * items the player holds, then shows either the item cost or the stone cost of the next refresh. A
 * refresh sends a request and copies the server's counts, costs and new options into UserAbyssData
 * before redrawing. Choosing sends the option index, or -1 when the box is ticked. It then passes
 * the reply to the callback set by SetCallBack, clears the cached options and closes.
 * CurSelectItem and Checkbox are kept mutually exclusive by the two selection handlers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 祝福选择页
/// </summary>
public class CrystalAbyssBlessing : UIWindow
{
    /// <summary>
    /// Receives the chosen item's m_id, or -1 when the checkbox was ticked, followed by the reply's
    /// layer instance, nob_limits and the full reply.
    /// </summary>
    public Action<int, UserAbyssData.AbyssLayerInstanceData, int, AbyssServiceController.ChossePlayerBuffResp> callBack;

    /// <summary>
    /// 当前选择的selectItem
    /// </summary>
    private BlessingItemSelect CurSelectItem;
    /// <summary>
    /// 所有可选祝福选项
    /// </summary>
    public BlessingItemSelect[] Items;

    /// <summary>
    /// 不擦除的check盒
    /// </summary>
    public UICheckbox Checkbox;

    public UITexture m_consum_prop_icon;
    public UILabel m_consum_prop_count;
    public UILabel m_Rate_ExtremeProbability;

    protected override void OnLoad(UISystem.Navigation op)
    {
        op.transparent = true;
        op.startTransferEffect = false;

        Checkbox.onStateChange += CheckboxStateChange;

        WWWForm form = new WWWForm();
        form.AddField("PropId", UserAbyssData.abyssData.itemid);
        // A failed reply leaves the cost display unset until a refresh succeeds.
        GameServer.Instance.Request("abyss.php?do=GetUserRefreshPropInfo", form, resp =>
        {
            if (resp.Success)
            {
                UserAbyssData.SetRefreshBuffPropIdCnt(int.Parse(resp.Data["Cnt"].ToString()));
                SetConnsumProp();
            }
        });
    }

    public void SetConnsumProp()
    {
        // This must match the test in RefreshBuff so the shown cost is the one that will be
        // charged. For example, holding 3 items with item_count 2 and refresh_item_count 4 of
        // item_limit 5 takes the item path, while 5 of 5 falls back to next_refresh_cost.
        if (UserAbyssData.refreshBuffPropIdCnt >= UserAbyssData.abyssData.item_count && UserAbyssData.abyssData.refresh_item_count < UserAbyssData.abyssData.item_limit)
        {
            Common.LoadPropImg(UserAbyssData.abyssData.itemid.ToString(), m_consum_prop_icon);
            m_consum_prop_count.text = UserAbyssData.abyssData.item_count.ToString();
        }
        else
        {
            Common.LoadPropImg("00", m_consum_prop_icon);
            m_consum_prop_count.text = UserAbyssData.abyssData.next_refresh_cost.ToString();
        }
        // The rate is shown in tenths of a percent: rate 25 becomes "2.5%". The parent row is
        // hidden when rate is 0 or lower.
        m_Rate_ExtremeProbability.text = (UserAbyssData.abyssLayerInstanceData.rate/10f).ToString("0.0") + "%";
        m_Rate_ExtremeProbability.transform.parent.gameObject.SetActive(UserAbyssData.abyssLayerInstanceData.rate > 0);//有出现特殊祝福概率才会显示
    }


    /// <summary>
    /// 刷新
    /// 重新拿一套祝福选项，会消耗道具
    /// </summary>
    public void RefreshBuff()
    {
        //当前道具大于等于刷选所需道具，并且当前刷新次数小于限定次数
        if (UserAbyssData.refreshBuffPropIdCnt >= UserAbyssData.abyssData.item_count && UserAbyssData.abyssData.refresh_item_count < UserAbyssData.abyssData.item_limit)
        {
            // There are three tiers. Enough items with refreshes left uses the item, else enough
            // stone uses stone, else a not-enough box is shown.
            UISystem.Instance.CreateMessageBox("GUI/CrystalAbyss/CrystalAbyssPropConsumMsgBox", (layer) =>
            {
                var tip = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("CrystalAbyss_RefreshBuffItemTip"), new string[] { UserAbyssData.abyssData.item_count.ToString(), UserAbyssData.refreshBuffPropIdCnt.ToString(), (UserAbyssData.abyssData.item_limit - UserAbyssData.abyssData.refresh_item_count).ToString() });

                layer.GetComponent<CrystalAbyssPropConsumMsgBox>().Init(tip, UserAbyssData.abyssData.itemid.ToString(), (result) =>
                {
                    // Only a result of 2 sends the refresh request. Any other result sends
                    // nothing.
                    if (result == 2)
                    {
                        RefreshPlayerInsBuff(1);
                    }
                });
            });
        }
        else //否则判断结晶是否足够本次刷新，不够则提示资源不足
        if (UserData.Instance.Info.InoriStone >= UserAbyssData.abyssData.next_refresh_cost)
        {
            UISystem.Instance.CreateMessageBox("GUI/CrystalAbyss/CrystalAbyssPropConsumMsgBox", (layer) =>
            {
                var tip = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("CrystalAbyss_RefreshBuffStonTip"), new string[] { UserAbyssData.abyssData.next_refresh_cost.ToString()});

                layer.GetComponent<CrystalAbyssPropConsumMsgBox>().Init(tip, "00", (result) =>
                {
                    if (result == 2)
                    {
                        RefreshPlayerInsBuff(2);
                    }
                });
            });
        }
        else
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", UILayer.ZOrder.Layer_MessageBox_Medium, (box) => {
                box.GetComponent<AlphaBox>().Init("CrystalAbyss_RefreshBuffResourcesNotEnough", "dialog_sclose");
            });
        }
    }

    /// <summary>
    /// 请求刷新祝福
    /// </summary>
    /// <param name="type">消耗的类型 1 2</param>
    public async void RefreshPlayerInsBuff(int type)
    {
        UISystem.Instance.StartLoading(gameObject);
        RestServiceClient.Response resp = await AbyssServiceController.RefreshPlayerInsBuff(type);
        // The loading indicator is cleared before the success check. A failed refresh leaves all
        // local data unchanged.
        UISystem.Instance.OnLoadOK(gameObject);
        if (resp.success)
        {
            var rsp = resp.body.ParseData<AbyssServiceController.RefreshPlayerInsBuffResp>();

            // Local balances are reduced by what the server reports it consumed. The item count
            // only drops when the consumed item id matches the cached itemid.
            if (rsp.consume.AwardType == (int)RefreshConsumeType.Stone)
            {
                UserData.Instance.Info.InoriStone -= rsp.consume.AwardValue;
            }
            else if (rsp.consume.AwardType == (int)RefreshConsumeType.Item && rsp.consume.AwardValue == UserAbyssData.abyssData.itemid)
            {
                //更新本地道具数量
                UserAbyssData.SetRefreshBuffPropIdCnt(UserAbyssData.refreshBuffPropIdCnt - rsp.consume.AwardNum);
            }

            // Every refresh field is copied from the reply, so the next SetConnsumProp and
            // RefreshBuff checks use the server's state.
            UserAbyssData.abyssData.refresh_item_count = rsp.refresh_item_count;
            UserAbyssData.abyssData.refresh_stone_count = rsp.refresh_stone_count;
            UserAbyssData.abyssData.next_refresh_cost = rsp.next_refresh_cost;
            UserAbyssData.abyssData.item_limit = rsp.item_limit;
            UserAbyssData.abyssData.itemid = rsp.itemid;
            UserAbyssData.abyssData.item_count = rsp.item_count;
            UserAbyssData.abyssLayerInstanceData.player_buff_options_with_state = rsp.player_buff_options_with_state;
            UserAbyssData.abyssLayerInstanceData.rate = rsp.rate;
            UserAbyssData.abyssLayerInstanceData.special_pool = rsp.special_pool;
            InitData(rsp.player_buff_options_with_state);
            SetConnsumProp();
        }
    }

    public void CheckboxStateChange(bool state)
    {
        // Ticking the box clears any chosen option. Unticking it does not restore that option.
        if (state)
        {//选中就取消已选择的
            if (CurSelectItem != null)
            {
                CurSelectItem.UnActive();
                CurSelectItem = null;
            }
        }
    }

    /// <summary>
    /// 初始化祝福页数据
    /// </summary>
    /// <param name="data"></param>
    public void InitData(List<UserAbyssData.playerBuffOptionsWithState> data)
    {
        // Options beyond Items.Length are ignored. If there are fewer options than items, the
        // remaining items keep their earlier content.
        for (int i = 0; i < data.Count; i++)
        {
            if (i < Items.Length)
            {
                Items[i].Init(i, data[i].id, data[i].New);
            }
        }
    }

    public void SetCallBack(Action<int, UserAbyssData.AbyssLayerInstanceData, int, AbyssServiceController.ChossePlayerBuffResp> _call)
    {
        callBack = _call;
    }

    /// <summary>
    /// item选择变更 记录当前点击的
    /// </summary>
    /// <param name="scripts"></param>
    public void OnBlessingSelectItem(BlessingItemSelect scripts)
    {
        if (CurSelectItem != null)
        {
            CurSelectItem.UnActive();
        }
        // Clicking the option that is already chosen deselects it, leaving nothing chosen.
        if (CurSelectItem == scripts)
        {
            CurSelectItem = null;
            return;
        }
        CurSelectItem = scripts;
        // Choosing an option unticks the box, which keeps the two choices exclusive.
        Checkbox.isChecked = false;
    }
    /// <summary>
    /// 关闭窗口
    /// </summary>
    public void OnClickClose()
    {
        UISystem.Instance.Backward(gameObject, null);
    }

    /// <summary>
    /// 点击选择祝福按钮
    /// </summary>
    public void OnClickSelectBlessing()
    {
        // Nothing is sent unless an option is chosen or the box is ticked.
        if (CurSelectItem == null && !Checkbox.isChecked)
        {
            return;
        }
        ChossePlayerBuffReq();
    }

    /// <summary>
    /// 选择祝福
    /// </summary>
    public async void ChossePlayerBuffReq()
    {
        int buffId = -1;
        if(!Checkbox.isChecked)
        {
            // The request sends the option's position (m_index), while the callback below receives
            // its m_id.
            buffId = CurSelectItem.m_index;
        }
        // There is no loading indicator here. A failed request leaves the window open with its
        // choice intact.
        RestServiceClient.Response resp = await AbyssServiceController.ChossePlayerBuff(buffId);
        if (resp.success)
        {
            var rsp = resp.body.ParseData<AbyssServiceController.ChossePlayerBuffResp>();
            if (Checkbox.isChecked)
                callBack?.Invoke(-1, rsp.layer_instance, rsp.nob_limits,rsp);
            else
                callBack?.Invoke(CurSelectItem.m_id, rsp.layer_instance, rsp.nob_limits, rsp);

            // The cached options are cleared once a choice is accepted, before the window closes.
            UserAbyssData.abyssLayerInstanceData.player_buff_options_with_state = null;
            OnClickClose();
        }
    }
}
