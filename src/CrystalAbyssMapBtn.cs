/*
 * Renders one stage button on the abyss map and switches its look between three states. Init
 * stores the stage data and the enemy modifiers, shows one reward icon per event number in the
 * data, and then picks the state from the isBattle flag and the passed flag. Only a button
 * initialised with isBattle true reacts to clicks. Its click opens the battle detail window and
 * passes along the callback that was set earlier through SetOnbattleCall.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;

//水晶深渊 右侧地图按钮 类
public class CrystalAbyssMapBtn : MonoBehaviour
{
    public UILabel m_labelBtnTitle;
    public GameObject m_objBattleBtn;//战斗状态下，按钮旁显示的组件
    public GameObject m_objFishBtn;//通关状态下，按钮旁显示的组件
    public GameObject m_light;
    public GameObject m_bg;//刚进入的地图
    public UIGrid m_gainChange;//领取的4个奖励
    /// <summary>
    /// Battle callback handed on to the detail window. It stays null unless SetOnbattleCall runs
    /// before the click.
    /// </summary>
    protected Action m_pfuncCallback = null;
    private string m_levelTitle;//深渊层级 标题
    private string m_stageTitle;//深渊节点 标题
    private bool m_isBattle = false;
    private List<int> modifiers;
    private UserAbyssData.AbyssLayerInstanceStagesData m_data;
    
    /// <summary>
    /// Unknown enum values fall to the default branch and leave the current look unchanged.
    /// </summary>
    public void ChangeState(AbyssMapState state)
    {
        switch (state)
        {
            case AbyssMapState.Battle:
                BattleUI();
                break;
            case AbyssMapState.UnBattle:
                UnBattleUI();
                break;
            case AbyssMapState.FINISHED:
                FinishedUI();
                break;
            default:
                break;
        }
    }

    public void SetOnbattleCall(Action call)
    {
        m_pfuncCallback = call;
    }
    /// <summary>
    /// Call SetOnbattleCall first if the button should start a battle. Init stores the data that
    /// OnClickSelf later reads.
    /// </summary>
    public void Init(string levelTitle, UserAbyssData.AbyssLayerInstanceStagesData data, List<int> _modifiers, bool isBattle = false)
    {
        m_levelTitle = levelTitle;
        m_stageTitle = data.nickname;
        if (m_labelBtnTitle)
        {
            m_labelBtnTitle.text = m_stageTitle;
        }
        m_isBattle = isBattle;
        m_data = data;
        modifiers = _modifiers;
        //根据显示词条选择切换
        for (int i = 0; i < m_gainChange.transform.childCount; i++)
        {
            if (data.Event.Contains(i + 1))
            {
                m_gainChange.transform.GetChild(i).gameObject.SetActive(true);

                if (data.passed)
                {
                    Common.setGrayColor(m_gainChange.transform.GetChild(i).gameObject, true);
                }
            }
            else
            {
                m_gainChange.transform.GetChild(i).gameObject.SetActive(false);
            }
        }
        // Reposition runs after the visibility changes so that the grid closes the gaps left by
        // hidden children.
        m_gainChange.Reposition();

        // isBattle takes priority over passed. A passed stage also greys the background.
        if (isBattle)
        {
            ChangeState(AbyssMapState.Battle);
        }
        else
        {
            if (data.passed)
            {
                //结算
                ChangeState(AbyssMapState.FINISHED);
                Common.setGrayColor(m_bg, true);
            }
            else
            {
                //空闲
                ChangeState(AbyssMapState.UnBattle);
            }
        }
    }

    public void OnClickSelf()
    {
        // Only the stage currently open for battle opens the detail window. Idle and finished
        // buttons ignore clicks.
        if (!m_isBattle)
        {
            return;
        }
        UISystem.Instance.CreateWindow("GUI/CrystalAbyss/CrystalAbyssBattleDetail",
             delegate (UIWindow layer) 
            {
                var panel = layer.GetComponent<CrystalAbyssBattleDetail>();
                // The detail window title joins the layer and stage titles with a dash, for
                // example "L3" and "S2" give "L3-S2".
                var fullName = m_levelTitle + "-" + m_stageTitle;
                panel.InIt(fullName,m_data, modifiers, m_pfuncCallback);
            });

    }

    private void BattleUI()
    {
        if (m_labelBtnTitle)
        {
            // Battle and idle share this title colour. Only the battle widget and the light tell
            // them apart.
            m_labelBtnTitle.color = new Color(247f / 255, 211f / 255, 126f / 255, 1);
        }
        m_objBattleBtn.SetActive(true);
        m_objFishBtn.SetActive(false);
        m_light.SetActive(true);
    }

    private void UnBattleUI()
    {
        if (m_labelBtnTitle)
        {
            m_labelBtnTitle.color = new Color(247f / 255, 211f / 255, 126f / 255, 1);
        }
        m_objBattleBtn.SetActive(false);
        m_objFishBtn.SetActive(false);
        m_light.SetActive(false);
    }

    private void FinishedUI()
    {
        // 已挑战状态，按钮显示为 
        //名称：灰
        if (m_labelBtnTitle)
        {
            // Finished uses a grey title colour and shows the completion widget instead of the
            // battle widget.
            m_labelBtnTitle.color = new Color(179f / 255, 184f / 255, 189f / 255, 1);
        }
        m_objBattleBtn.SetActive(false);
        m_objFishBtn.SetActive(true);
        m_light.SetActive(false);
    }
}
