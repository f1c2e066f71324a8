/*
 * Drives the abyss map window for one layer instance. RefreshMapUIData redraws the title, crystal
 * count, remaining attempts and enemy modifiers, and marks the first unpassed stage as the one to
 * fight. Battle buttons first check for a pending blessing choice through OnClickAddition, and
 * that check blocks the fight. OnBattleResult merges the server result into the shared
 * UserAbyssData, then ends the layer or refreshes the map and shows modifier changes.
 * CreatAdditionProp is also the blessing window's callback: it adds the chosen buff icon and can
 * replace the instance data. Giving up goes through a message box and CloseInstanceReq.
 */
using UnityEngine;
using LitJson;
using System;
using System.Collections.Generic;

//水晶深渊 地图面板 类
public class CrystalAbyssMapUI : UIWindow
{
    public UILabel m_AbyssName;//深渊等级名字
    public UILabel m_UseBattleCount;//挑战次数
    public UILabel m_CollectCrystalNum;//采集的水晶数量
    public GameObject m_objAdditionBtn;         //"+"按钮
    public GameObject m_objAdditionObjPrefab;   //加成道具预制体
    public UIGrid m_objAdditionGird;            //grid
    public GameObject m_objEntryPrefab;         //词缀预制体
    public UIGrid m_objEntryGrid;  //词缀grid
    public UIPanel m_objEntryPanel; //词缀Panel
    public CrystalAbyssEntryDetails m_Tianxuan;//天选卡图标
    public CrystalAbyssMapBtn[] stages;//地图按钮组件
    /// <summary>
    /// Id of the first unpassed stage, or -1 when every stage is passed. Reset on each refresh.
    /// </summary>
    private int m_CurrentStagesId = -1;
    /// <summary>
    /// Data of that current stage. OnClickBattle reads its nickname, and OnBattleResult keeps a
    /// reference to it before refreshing.
    /// </summary>
    private UserAbyssData.AbyssLayerInstanceStagesData m_CurrentStagesData;

    protected override void OnLoad(UISystem.Navigation op)
    {
        //先清除恢复初始状态的
        for (int i = 0; i < m_objAdditionGird.transform.childCount; i++)
        {
            if (m_objAdditionGird.transform.GetChild(i).gameObject.name != m_objAdditionBtn.name)
            {
                Destroy(m_objAdditionGird.transform.GetChild(i).gameObject);
            }
        }
        //初始化已经获得的选项
        for (int i = 0; i < UserAbyssData.abyssLayerInstanceData.ins_buff_player.Count; i++)
        {
            // Zero entries are empty buff slots and get no icon. Null data means no map refresh
            // and no modifier diff.
            if (UserAbyssData.abyssLayerInstanceData.ins_buff_player[i] != 0)
            {
                CreatAdditionProp(UserAbyssData.abyssLayerInstanceData.ins_buff_player[i], null, UserAbyssData.abyssData.nob_limits,null);
            }
        }
    }

    /// <summary>
    /// 刷新挑战界面信息
    /// </summary>
    /// <param name="data"></param>
    public void RefreshMapUIData(UserAbyssData.AbyssLayerInstanceData data,string title)
    {
        m_AbyssName.text = title;
        // Cleared here so the stage loop below picks the first unpassed stage again.
        m_CurrentStagesId = -1;
        m_CollectCrystalNum.text = (data.base_abcrystal + data.enhance_abcrystal).ToString();
        // Remaining attempts are shown as left/limit. For example, nob_limits 5 and number 2 give
        // "3/5".
        m_UseBattleCount.text = (UserAbyssData.abyssData.nob_limits - data.number).ToString() + "/" + UserAbyssData.abyssData.nob_limits.ToString();
        //显示天选
        m_Tianxuan.Create(UserAbyssData.abyssData.destiny_card_config.enhance_spell.ToString(),true);
        m_Tianxuan.gameObject.transform.Find("title").gameObject.GetComponent<UILabel>().text = UserAbyssData.GetBuffNameById(32);
        //显示各个词条
        //清理
        for (int i = 0; i < m_objEntryGrid.transform.childCount; i++)
        {
            // Destroy only takes effect at frame end. DetachChildren removes the old items from
            // the grid now, so new entries are not laid out among them.
            Destroy(m_objEntryGrid.transform.GetChild(i).gameObject);
        }
        m_objEntryGrid.transform.DetachChildren();

        for (int i = 0; i < data.modifiers_enemy.Count; i++)
        {
            CreateEntryItem(data.modifiers_enemy[i].ToString());
        }
        //单纯挑战还是挑战子关卡
        for (int i = 0; i < data.stages.Count; i ++)
        {
            // Stages beyond the number of map buttons are ignored.
            if (i < stages.Length)
            {
                bool bIsBattle = false;
                // Only the first unpassed stage becomes the battle stage and receives OnBattle.
                // Later unpassed stages stay idle.
                if (m_CurrentStagesId == -1 && !data.stages[i].passed)
                {
                    m_CurrentStagesId = data.stages[i].stage_id;
                    m_CurrentStagesData = data.stages[i];
                    bIsBattle = true;
                    stages[i].SetOnbattleCall(OnBattle);
                }
                stages[i].Init(title,data.stages[i], data.modifiers_enemy, bIsBattle);
            }
        }
        //+号显示
        bool showAdd = false;
        // The "+" button shows only when buff options exist and none of them has id 0. A null list
        // hides it.
        if (data.player_buff_options_with_state != null)
        {
            showAdd = true;
            for (int i = 0; i < data.player_buff_options_with_state.Count; i++)
            {
                if (data.player_buff_options_with_state[i].id == 0)
                {
                    showAdd = false;
                }
            }
        }
        m_objAdditionBtn.SetActive(showAdd);
        m_objAdditionGird.Reposition();
    }
    /// <summary>
    /// 改变词条
    /// </summary>
    /// <param name="new_modifiers_enemy">新词条</param>
    public void EnvironmentalChanges(List<int>old_modifiers_enemy, List<int> new_modifiers_enemy, Action additionCall)
    {
        // Each modifier is split into a key (all digits but the last) and a level (the last
        // digit). For example, 1023 gives key "102" and level "3". Two modifiers with the same key
        // in one list make Add throw.
        Dictionary<string, string> new_Temp = new Dictionary<string, string>();
        Dictionary<string, string> old_Temp = new Dictionary<string, string>();
        for ( int i = 0; i < new_modifiers_enemy.Count; i++)
        {
            string tempStr = new_modifiers_enemy[i].ToString();
            new_Temp.Add(tempStr.Substring(0,tempStr.Length-1), tempStr.Substring(tempStr.Length -1, 1));
        }
        for (int i = 0; i < old_modifiers_enemy.Count; i++)
        {
            string tempStr = old_modifiers_enemy[i].ToString();
            old_Temp.Add(tempStr.Substring(0, tempStr.Length - 1), tempStr.Substring(tempStr.Length - 1, 1));
        }
        List<int> new_dic = new List<int>();
        List<int> old_dic = new List<int>();
        // Holds only the value set for the last changed key in the loop, and it is passed as the
        // single status for the whole popup.
        int status = -1; // 给玩家状态（0表示提升/1下降/2新出现）
        foreach (string key in new_Temp.Keys)
        {
            int index = int.Parse(key + new_Temp[key]);

            // A key present in both lists with an equal level adds nothing. A higher level gives
            // 0, a lower one gives 1, and a new key gives 2. Keys that exist only in the old list
            // are never looked at.
            if (old_Temp.ContainsKey(key))
            {
                //值变化 判断是提升还是下降
                if (int.Parse(new_Temp[key]) > int.Parse(old_Temp[key]))
                {
                    status = 0;
                    new_dic.Add(index);
                    int oldindex = int.Parse(key + old_Temp[key]);
                    old_dic.Add(oldindex);
                }
                else if (int.Parse(new_Temp[key]) < int.Parse(old_Temp[key]))
                {
                    status = 1;
                    new_dic.Add(index);
                    int oldindex = int.Parse(key + old_Temp[key]);
                    old_dic.Add(oldindex);
                }
            }
            else
            {
                status = 2;
                new_dic.Add(index);
            }
        }

        // The popup only opens when at least one modifier changed. In that case additionCall runs
        // only through the popup, and otherwise it is never called.
        if (new_dic.Count > 0)
        {
            UISystem.Instance.CreateMessageBox("GUI/CrystalAbyss/CrystalAbyssEnvironmentalChanges",
                delegate (UIMessageBox layer) 
                {
                    layer.gameObject.GetComponent<CrystalAbyssEnvironmentalChanges>().OnRefresh(old_dic, new_dic, status, additionCall);
                });
        }
        else
        {
            Debug.Log("====>当前词条没有变化");
        }
    }
    /// <summary>
    /// Uses the same check as the "+" button. Returns true when it opened the blessing window, and
    /// callers then stop their own action.
    /// </summary>
    public bool OnClickAddition()
    {
        bool bIsAddition = false;
        var options = UserAbyssData.abyssLayerInstanceData.player_buff_options_with_state;
        if (options != null)
        {
            bIsAddition = true;
            for (int i = 0; i < options.Count; i++)
            {
                if (options[i].id == 0)
                {
                    bIsAddition = false;
                }
            }
        }
        if (bIsAddition)
        {
            //打开祝福窗口
            UISystem.Instance.CreateWindow("GUI/CrystalAbyss/CrystalAbyssBlessing",
                 delegate(UIWindow layer) 
                 {
                     var panel = layer.GetComponent<CrystalAbyssBlessing>();
                     panel.InitData(UserAbyssData.abyssLayerInstanceData.player_buff_options_with_state);
                     // The blessing window calls back into CreatAdditionProp to add the chosen
                     // buff.
                     panel.SetCallBack(CreatAdditionProp);
                 });
        }
        return bIsAddition;
    }
    /// <summary>
    /// The id -1, or an id with no skill data, shows the give-up marker instead of a buff. Data and
    /// data2 are optional server results. When null, only the icon and the attempt counter change.
    /// </summary>
    public void CreatAdditionProp(int id, UserAbyssData.AbyssLayerInstanceData data, int nob_limits, AbyssServiceController.ChossePlayerBuffResp data2)
    {
        //增加Prop
        GameObject item = Instantiate(m_objAdditionObjPrefab);
        item.gameObject.SetActive(true);
        item.transform.parent = m_objAdditionGird.transform;
        item.transform.localPosition = Vector3.zero;
        item.transform.localScale = Vector3.one;
        item.transform.localEulerAngles = Vector3.zero;
        SkillData skill = Singleton<SkillDataBase>.Instance.GetSkillData(id.ToString());
        //显示道具还是显示放弃状态
        if (id == -1 || skill == null)
        {
            item.transform.Find("gievup").gameObject.SetActive(true);
        }
        else
        {
            item.transform.Find("gievup").gameObject.SetActive(false);
            item.transform.Find("title").gameObject.GetComponent<UILabel>().text = UserAbyssData.GetBuffNameById(skill.SkillCategory);
            item.GetComponent<CrystalAbyssEntryDetails>().Create(id.ToString(), true);
        }
        //处理+号按钮
        m_objAdditionBtn.transform.SetAsLastSibling();
        m_objAdditionGird.repositionNow = true;
        m_objAdditionBtn.SetActive(false);

        //处理进度条
        UserAbyssData.abyssData.nob_limits = nob_limits;
        m_UseBattleCount.text = (UserAbyssData.abyssData.nob_limits - UserAbyssData.abyssLayerInstanceData.number).ToString() + "/" + UserAbyssData.abyssData.nob_limits.ToString();
        if (data != null)
        {
            // The old modifiers are captured before the reset so that EnvironmentalChanges
            // compares the previous layer state with the new one.
            var oldmodifiers_enemy = UserAbyssData.abyssLayerInstanceData.modifiers_enemy;
            UserAbyssData.RestAbyssLayerInstanceData(data);
            RefreshMapUIData(data, m_AbyssName.text);
            //显示新词条
            EnvironmentalChanges(oldmodifiers_enemy, data.modifiers_enemy, () =>
            {
            });
        }
        //看看能不能改变某些消耗
        if (data2 != null)
        {
            UserAbyssData.abyssData.refresh_item_count = data2.refresh_item_count;
            UserAbyssData.abyssData.refresh_stone_count = data2.refresh_stone_count;
            UserAbyssData.abyssData.next_refresh_cost = data2.next_refresh_cost;
            UserAbyssData.abyssData.item_limit = data2.item_limit;
            UserAbyssData.abyssData.itemid = data2.itemid;
            UserAbyssData.abyssData.item_count = data2.item_count;
        }
    }
    /// <summary>
    /// 创建词条Item
    /// </summary>
    /// <param name="Id"></param>
    public void CreateEntryItem(string id)
    {
        var entry = Instantiate(m_objEntryPrefab);
        entry.transform.parent = m_objEntryGrid.transform;
        entry.transform.localPosition = Vector3.zero;
        entry.transform.localScale = Vector3.one;
        entry.transform.localEulerAngles = Vector3.zero;
        entry.GetComponent<CrystalAbyssEntryDetails>().Create(id, true);
        m_objEntryGrid.repositionNow = true;
    }

    public void OnClickMoveLook()
    {
        // Scrolls the modifier panel left by 165 per click, down to a floor that depends on the
        // entry count. For example, with 9 entries the floor is 456-2*165 = 126, so x moves
        // 456→291→126 and then stays at 126. With 7 or fewer entries the floor is 456.
        float xtemp = 456 - (((m_objEntryGrid.transform.childCount - 7) * 165)) > 456 ? 456 : 456 - ((m_objEntryGrid.transform.childCount - 7) * 165);
        float tmep = ((m_objEntryPanel.transform.localPosition.x - 165) < xtemp ? xtemp : ((m_objEntryPanel.transform.localPosition.x - 165)));
        m_objEntryPanel.transform.localPosition = new Vector3(tmep, m_objEntryPanel.transform.localPosition.y, 0);
        // The clip centre moves right by as much as the panel moved left. For example, x 291 gives
        // a clip x of 165.
        float clipTemp = 456 - tmep;
        m_objEntryPanel.clipRange = new Vector4(clipTemp, 0, m_objEntryPanel.clipRange.z, m_objEntryPanel.clipRange.w);
    }

    public void OnClickBattle()
    {
        //点击挑战的时候，这里先弹窗选择祝福
        if (OnClickAddition())
        {
            return;
        }
        UISystem.Instance.CreateWindow("GUI/CrystalAbyss/CrystalAbyssBattleDetail",
             delegate (UIWindow layer)
            {
                var panel = layer.GetComponent<CrystalAbyssBattleDetail>();
                // Needs a current stage. It is set only when RefreshMapUIData found an unpassed
                // stage.
                var fullName = m_AbyssName.text + "-" + m_CurrentStagesData.nickname;
                panel.InIt(fullName,m_CurrentStagesData, UserAbyssData.abyssLayerInstanceData.modifiers_enemy, OnBattle);
            });
    }

    /// <summary>
    /// Also used as the stage button's callback. It fights m_CurrentStagesId and routes the result
    /// to OnBattleResult.
    /// </summary>
    public void OnBattle()
    {
        //点击挑战的时候，这里先弹窗选择祝福
        if (OnClickAddition())
        {
            return;
        }
        UISystem.Instance.CreateWindow("GUI/Battle/BattleGround", (layer) =>
        {
            layer.GetComponent<BattleGroundBase>().StartCrystalAbyssBattle(m_CurrentStagesId, OnBattleResult);
        });
    }

    void OnBattleResult(bool bWin, JsonData result)
    {
        // Converts the LitJson result to text so that Newtonsoft can deserialize it into the typed
        // result.
        var jsonStr = JsonMapper.ToJson(result);
        AbyssServiceController.BattleResult resultData = Newtonsoft.Json.JsonConvert.DeserializeObject<AbyssServiceController.BattleResult>(jsonStr);
        bool isbreakThrough = false;
        // Kept before the reset so that a later diff can show how the modifiers changed in this
        // battle.
        List<int> oldModifiers_enemy = UserAbyssData.abyssLayerInstanceData.modifiers_enemy;
        UserAbyssData.RestAbyssLayerInstanceData(resultData.layer_instance);
        if (resultData.cur_layer != null)
        {
            UserAbyssData.abyssData.layer_records.records[resultData.cur_layer.level.ToString()] = resultData.cur_layer;
        }
        if (resultData.layer_complete.records != null)
        {
            // Adds or overwrites every completed-layer record. isbreakThrough becomes true if any
            // record has state 1.
            foreach (KeyValuePair<string, UserAbyssData.AbyssRecordsData> itRecords in resultData.layer_complete.records)
            {
                if (UserAbyssData.abyssData.layer_records.records.ContainsKey(itRecords.Key))
                {
                    UserAbyssData.abyssData.layer_records.records[itRecords.Key] = itRecords.Value;
                    if (itRecords.Value.state == 1)
                    {
                        //突破成功
                        isbreakThrough = true;
                    }
                }
                else
                {
                    UserAbyssData.abyssData.layer_records.records.Add(itRecords.Key, itRecords.Value);
                    if (itRecords.Value.state == 1)
                    {
                        //突破成功
                        isbreakThrough = true;
                    }
                }
            }
        }

        // State 1 and state 2 end the layer and open the result window, which leaves this map when
        // it closes. State 3 continues the layer on the map.
        if (resultData.layer_complete.state == 1)
        {
            //战斗完副本完成了
            m_UseBattleCount.text = (UserAbyssData.abyssData.nob_limits - resultData.layer_complete.fight_num).ToString() + "/" + UserAbyssData.abyssData.nob_limits.ToString();
            stages[5].ChangeState(AbyssMapState.FINISHED);
            UISystem.Instance.CreateWindow("GUI/CrystalAbyss/CrystalAbyssResult",
                delegate (UIWindow layer)
                {
                    layer.GetComponent<CrystalAbyssResult>().Enter(true, resultData.layer_complete, isbreakThrough, (() =>
                    {
                        UISystem.Instance.Backward(gameObject);
                    }));
                });
        }
        else if (resultData.layer_complete.state == 2)
        {
            //战斗输了副本完成（放弃）
            m_UseBattleCount.text = (UserAbyssData.abyssData.nob_limits - resultData.layer_complete.fight_num).ToString() + "/" + UserAbyssData.abyssData.nob_limits.ToString();
            UISystem.Instance.CreateWindow("GUI/CrystalAbyss/CrystalAbyssResult",
                delegate (UIWindow layer)
                {
                    layer.GetComponent<CrystalAbyssResult>().Enter(false, resultData.layer_complete, isbreakThrough, (() =>
                    {
                        UISystem.Instance.Backward(gameObject);
                    }));
                });
        }
        else if (resultData.layer_complete.state == 3)
        {
            //刷新地图数据显示
            var olaAbyssStage = m_CurrentStagesData;
            RefreshMapUIData(resultData.layer_instance, m_AbyssName.text);
            // After a win on a stage with event 2, the modifier diff is shown first and the
            // blessing is offered from its callback if the stage also had event 1. With event 1
            // alone, the blessing opens directly.
            if (olaAbyssStage.Event.Contains(2) & bWin)
            {
                EnvironmentalChanges(oldModifiers_enemy, UserAbyssData.abyssLayerInstanceData.modifiers_enemy,()=> {
                    if (olaAbyssStage.Event.Contains(1) & bWin)
                    {
                        OnClickAddition();
                    }
                });
            }
            else
            {
                if (olaAbyssStage.Event.Contains(1)  & bWin)
                {
                    OnClickAddition();
                }
            }
        }
    }
    /// <summary>
    /// 确认放弃
    /// </summary>
    public void OnClickGiveUp()
    {
        UISystem.Instance.CreateMessageBox("GUI/CrystalAbyss/CrystalAbyssGiveUp_MsgBox",
            delegate (UIMessageBox layer) 
            {
                layer.GetComponent<CrystalAbyssGiveUp_MsgBox>().SetCallback(GiveUpResult);
            });
    }

    /// <summary>
    /// 1 confirms giving up. 0 does nothing.
    /// </summary>
    public void GiveUpResult(int i)
    {
        if (i == 0)
        {

        }
        else if (i == 1)
        {
            //放弃
            CloseInstanceReq();
        }
    }

    /// <summary>
    /// Nothing happens when the request fails. On success the local instance is cleared with null,
    /// and the result window returns from this map.
    /// </summary>
    async public void CloseInstanceReq()
    {
        var rsp = await AbyssServiceController.CloseInstance();
        if (rsp.success == true)
        {
            AbyssServiceController.CloseInstanceResp resultData = rsp.body.ParseData<AbyssServiceController.CloseInstanceResp>();
            UserAbyssData.RestAbyssLayerInstanceData(null);
            m_UseBattleCount.text = (UserAbyssData.abyssData.nob_limits - resultData.layer_complete.fight_num).ToString() + "/" + UserAbyssData.abyssData.nob_limits.ToString();
            UISystem.Instance.CreateWindow("GUI/CrystalAbyss/CrystalAbyssResult",
                delegate (UIWindow layer)
                {
                    layer.GetComponent<CrystalAbyssResult>().Enter(false, resultData.layer_complete, false,()=> {
                        UISystem.Instance.Backward(gameObject);
                    });
                });
        }
    }

    public void OnClickRule()
    {
        UISystem.Instance.CreateMessageBox("GUI/CompettionSeason/CommonRole",
               delegate (UIMessageBox layer)
               {
                   layer.GetComponent<CommonRole>().init(15);
               });
    }

    public void OnClickClose()
    {
        UISystem.Instance.Backward(gameObject);
    }
}

/// <summary>
/// The stage button states that ChangeState switches between.
/// </summary>
public enum AbyssMapState
{
    Battle,//对应 我现在挑战
    UnBattle,
    FINISHED//已挑战
}
