/*
 * Shows the details of a crystal abyss stage before a battle: the title, the crystal dust reward
 * with its bonus, the active modifiers, and the enemy runes, equipspells, cards and contracts. The
 * caller opens the window and then calls InIt with the stage data, the modifier ids and a battle
 * callback. InIt creates one prefab instance per entry under each grid, then repositions the outer
 * table. OnAtop recomputes the reward bonus and the blessing toggle from the current UserAbyssData
 * each time the window returns to the top. The battle button closes the window and then runs the
 * stored callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 水晶深渊战前详情
/// </summary>
public class CrystalAbyssBattleDetail : UIWindow
{
    /// <summary> 标题 </summary>
    public UILabel m_title;
    /// <summary> 推荐水晶粉尘 </summary>
    public UILabel m_obtainLabel;
    /// <summary> 点击进入天选页面按钮：高亮表示开启 </summary>
    public GameObject m_tianXuanAdditionActive;
    /// <summary> 点击进入天选页面按钮：黑色表示关闭 </summary>
    public GameObject m_tianXuanAdditionUnActive;

    public GameObject cardOrContractsPrefab;
    /// <summary>
    /// 邪恶英雄卡牌列表
    /// </summary>
    public UIGrid CardGrid;
    /// <summary>
    /// 契约卡牌列表
    /// </summary>
    public UIGrid ContractsGrid;
    /// <summary>
    /// 进行中的扰动
    /// </summary>
    public GameObject EntryPrefab;
    public UIGrid EntryGrid;

    public GameObject RunesPrefab;
    public UIGrid RunesGrid;


    /// <summary>
    /// 神器
    /// </summary>
    public GameObject EquipspellsPrefab;
    public UIGrid EquipspellsGrid;

    public UITable m_table;

    /// <summary>
    /// Kept so OnAtop can recompute the reward. It is null until InIt runs, and OnAtop skips the
    /// recompute in that case.
    /// </summary>
    public UserAbyssData.AbyssLayerInstanceStagesData m_StagesData;
    protected Action m_BattleCallback;

    protected override void OnLoad(UISystem.Navigation op)
    {
        op.transparent = true;
        op.startTransferEffect = false;


    }

    /// <summary>
    /// Each Set call below appends new children to its grid without clearing it, so the grids
    /// reflect every InIt call made on this window.
    /// </summary>
    public void InIt(string title, UserAbyssData.AbyssLayerInstanceStagesData data ,List<int> modifiers, Action battleCall)
    {
        m_BattleCallback = battleCall;
        m_StagesData = data;
        m_title.text = title;
        IsHasTianxuanAddition(UserAbyssData.isOpenTianxuan());
        // The bonus is base_abcrystal times the addition rate divided by 100, with the multiply
        // done first. For example, a base of 200 at rate 15 gives 30, and the label shows
        // 200(+30).
        SetObtainCount(data.base_abcrystal.ToString(), (m_StagesData.base_abcrystal * UserAbyssData.AbyssAdditonRate() / 100).ToString());
        SetEntry(modifiers);
        SetRunes(data.enemy_runes);
        SetEquipspells(data.enemy_equipspells);
        SetCards(data.enemy_cards);
        SetContracts(data.enemy_contracts);
        // The table is repositioned last because it stacks the grids, and their sizes are only
        // final once every grid has been filled.
        m_table.Reposition();
    }

    /// <summary>
    /// Runs when the window is on top again, for example after the Tianxuan page opened by
    /// JumpTianxuan is closed. The bonus and the toggle are then read again from UserAbyssData.
    /// </summary>
    protected override void OnAtop(UISystem.Navigation op)
    {
        base.OnAtop(op);
        if (m_StagesData != null)
        {
            SetObtainCount(m_StagesData.base_abcrystal.ToString(), (m_StagesData.base_abcrystal * UserAbyssData.AbyssAdditonRate() / 100).ToString());
        }
        IsHasTianxuanAddition(UserAbyssData.isOpenTianxuan());
    }

    public void SetObtainCount(string base_num, string add_num)
    {
        // The label may be unassigned on the prefab. In that case nothing is written.
        if (m_obtainLabel)
        {
            // These are NGUI colour tags, and [-] ends the current colour. The base and brackets
            // use one colour and the "+bonus" part uses green.
            m_obtainLabel.text = "[FFF7DE]" + base_num + "([-][63E488]+" + add_num + "[-][FFF7DE])[-]";
        }
    }

    public void SetEntry(List<int> modifiers)
    {
        for (int i = 0; i < modifiers.Count; i++)
        {
            CreateEntryItem(modifiers[i].ToString());
        }
        EntryGrid.Reposition();
    }

    public void SetRunes(List<UserAbyssData.AbyssRunesData> data)
    {
        for (int i = 0; i < data.Count; i++)
        {
            CreateRunes(data[i]);
        }
        RunesGrid.Reposition();
    }

    public void SetEquipspells(List<string> equipspells)
    {
        for (int i = 0; i < equipspells.Count; i++)
        {
            CreateEquipspells(equipspells[i]);
        }
        EquipspellsGrid.Reposition();
    }

    public void SetCards(List<UserAbyssData.AbyssCardsData> data)
    {
        for (int i = 0; i < data.Count; i++)
         {
            CreateCardOrContracts(CardGrid).GetComponent<CommonReward>().SetCardOrContracts(data[i].CardId, data[i].Attack, data[i].HP, data[i].SkillNew, -1);
        }
        CardGrid.Reposition();
    }

    public void SetContracts(List<UserAbyssData.AbyssContractsData> data)
    {
        for (int i = 0; i < data.Count; i++)
        {
          CreateCardOrContracts(ContractsGrid).GetComponent<CommonReward>().SetCardOrContracts(data[i].CardId, data[i].Attack,data[i].HP,data[i].SkillNew, data[i].ContractCondition);
        }
        ContractsGrid.Reposition();
    }

    private void CreateRunes(UserAbyssData.AbyssRunesData data)
    {
        GameObject go = GameObject.Instantiate(RunesPrefab);
        go.transform.parent = RunesGrid.transform;
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;
        go.transform.localEulerAngles = Vector3.zero;
        go.GetComponent<RunesItemDetail>().Create(data.RuneId.ToString());
    }

    public void OnOpenRunesDetail(string runeId)
    {
        // Public handler that opens the base rune details for a rune id given as a string.
        CardRuneDetailsWindow.ShowBaseRune(runeId);
    }

    private void CreateEquipspells(string id)
    {
        GameObject go = GameObject.Instantiate(EquipspellsPrefab);
        go.transform.parent = EquipspellsGrid.transform;
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;
        go.transform.localEulerAngles = Vector3.zero;
        go.GetComponent<CrystalAbyssEntryDetails>().Create(id, true, true);
    }

    /// <summary>
    /// Returns the new object so the caller can get its CommonReward and fill it.
    /// </summary>
    private GameObject CreateCardOrContracts(UIGrid grid)
    {
        GameObject go = GameObject.Instantiate(cardOrContractsPrefab);
        go.transform.parent = grid.transform;
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;
        go.transform.localEulerAngles = Vector3.zero;
        return go;
    }

    private void CreateEntryItem(string id)
    {
        GameObject go = GameObject.Instantiate(EntryPrefab);
        go.transform.parent = EntryGrid.transform;
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;
        go.transform.localEulerAngles = Vector3.zero;
        go.GetComponent<CrystalAbyssEntryDetails>().Create(id, true, false);
    }


    /// <summary>
    /// 是否拥有天选祝福
    /// </summary>
    /// <param name="isHas"></param>
    public void IsHasTianxuanAddition(bool isHas)
    {
        m_tianXuanAdditionActive.gameObject.SetActive(isHas);
        m_tianXuanAdditionUnActive.gameObject.SetActive(!isHas);
    }


    public void OnClickClose()
    {
        UISystem.Instance.Backward(gameObject, null);
    }
    /// 点击规则
    public void OnClickRule()
    {
        UISystem.Instance.CreateMessageBox("GUI/CompettionSeason/CommonRole", (layer) =>
        {
            layer.GetComponent<CommonRole>().init(16);
        });
    }
    /// <summary>
    /// 查看装备
    /// </summary>
    public void OnClickEquip()
    {
        OnGetUserEquips();
    }
    /// 装备信息请求
    public void OnGetUserEquips()
    {
        UISystem.Instance.StartLoading(gameObject);
        // The reply is handled in OnAckUserEquip, which also clears the loading indicator.
        GameServer.Instance.Request("equip.php?do=UserEquip", null, this.OnAckUserEquip);
    }

    /// 装备信息请求返回
    private void OnAckUserEquip(GameServer.Response ret)
    {
        UISystem.Instance.OnLoadOK(gameObject);
        if (ret.Success)
        {
            // The cached equipment is replaced before the equipment window opens, so that window
            // reads the fresh data. On failure the cache is left as it was and no window opens.
            UserData.Instance.Equips = new UserEquips(ret.Body["info"]);

            UISystem.Instance.CreateWindow("GUI/StrengthenRoom/HeroEquip");
        }
    }

    public void OnClickCardGroup()
    {
        UISystem.Instance.CreateWindow("GUI/CardGroup/CardGroup");
    }

    public void OnClickBattle()
    {
        // This window closes first, then the callback runs. If no callback was given, the button
        // only closes the window.
        this.OnClickClose();
        m_BattleCallback?.Invoke();
    }
    /// <summary>
    /// 跳转天选页面
    /// </summary>
    public void JumpTianxuan()
    {
        UISystem.Instance.CreateWindow("GUI/CrystalAbyss/CrystalAbyssTianxuanBlessings", (layer) =>
        {

        });
    }
}
