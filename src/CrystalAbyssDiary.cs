/*
 * Shows the crystal abyss diary: two tabs listing every disturbance and every blessing, plus a
 * discovered-count label for the tab being shown. On load one request fetches both lists, and a
 * failure closes the window. Each list is split into pages of six entries, and each page becomes
 * one cell of its ListCycle, which fills a cell by calling back with the page index. The tab
 * buttons switch which content and selection markers are active and rewrite the label from the
 * matching counters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
///水晶深渊日记 总界面
/// </summary>
public class CrystalAbyssDiary : UIWindow
{
    #region 数据
    /// <summary>
    /// 当前选中按钮
    /// </summary>
    public GameObject m_CrystalDisturbanceBtn_select, m_BlessingBonusBtn_select;
    /// <summary>
    /// 祝福加成&水晶扰动内容
    /// </summary>
    public GameObject m_BlessingBonusContent, m_CrystalDisturbanceContent;
    /// <summary>
    /// 水晶扰动&祝福加成循环滚动组件
    /// </summary>
    public ListCycle m_CycleDisturbance, m_CycleBlessing;
    /// <summary>
    /// 已发现文本
    /// </summary>
    public UILabel m_Discovered_Text;
    /// <summary>
    /// 已发现的扰动数量
    /// </summary>
    private int showCountDisturbance = 0;
    /// <summary>
    /// 总数量
    /// </summary>
    private int totalCountDisturbance = 0;

    /// <summary>
    /// 已发现的祝福数量
    /// </summary>
    private int showCountBlessing = 0;
    /// <summary>
    /// 总数量
    /// </summary>
    private int totalCountBlessing = 0;

    #endregion

    protected override void OnLoad(UISystem.Navigation op)
    {
        GetExperience();
    }

    /// 请求
    public async void GetExperience()
    {
        UISystem.Instance.StartLoading(gameObject);
        RestServiceClient.Response resp = await AbyssServiceController.GetExperience();
        UISystem.Instance.OnLoadOK(gameObject);

        RefreshData(resp);
    }

    /// <summary>
    /// 更新数据
    /// </summary>
    /// <param name="resp"></param>
    public void RefreshData(RestServiceClient.Response resp)
    {
        if (!resp.success)
        {
            OnClickClose();
            return;
        }
        var rsp = resp.body.ParseData<AbyssServiceController.ExperienceResp>();
        //填充水晶扰动数据  6个一组，每次scroll滚动显示一组。
       List <AbyssServiceController.ExperienceModifiersAndBuff> dataDistur = new List<AbyssServiceController.ExperienceModifiersAndBuff>();

        for (int i = 0; i < rsp.modifiers.Count; i++)
        {
            //统计已经显示的扰动数量
            if (rsp.modifiers[i].exist)
            {
                showCountDisturbance++;
            }
            // A page is pushed before entry i is added whenever i is a non-zero multiple of 6, and
            // the last page is pushed at the final index. For example, 14 entries give pages of 6,
            // 6 and 2, and 12 entries give 6 and 6.
            if (i != 0 && i % 6 == 0)
            {
                m_CycleDisturbanceData.Add(dataDistur);
                dataDistur = new List<AbyssServiceController.ExperienceModifiersAndBuff>();
            }
            dataDistur.Add(rsp.modifiers[i]);
            if (i == (rsp.modifiers.Count - 1) && dataDistur.Count > 0)
            {
                m_CycleDisturbanceData.Add(dataDistur);
                dataDistur = new List< AbyssServiceController.ExperienceModifiersAndBuff >();
            }
        }
        // The total counts every entry, while the discovered count only counts entries with exist
        // set.
        totalCountDisturbance = rsp.modifiers.Count;

        // The cycle gets the number of pages, not entries. CallbackDisturbance fills a cell from
        // the page at the given index.
        m_CycleDisturbance.Init(m_CycleDisturbanceData.Count, preLoadCount, CallbackDisturbance);

        //填充祝福加成数据 6个一组，每次scroll显示一组
        for (int i = 0; i < rsp.ins_buffs.Count; i++)
        {
            //统计已经显示的祝福数量
            if (rsp.ins_buffs[i].exist)
            {
                showCountBlessing++;
            }
            if (i != 0 && i % 6 == 0)
            {
                m_CycleBlessingData.Add(dataDistur);
                dataDistur = new List<AbyssServiceController.ExperienceModifiersAndBuff>();
            }
            dataDistur.Add(rsp.ins_buffs[i]);
            if (i == (rsp.ins_buffs.Count - 1) && dataDistur.Count > 0)
            {
                m_CycleBlessingData.Add(dataDistur);
                dataDistur = new List<AbyssServiceController.ExperienceModifiersAndBuff>();
            }
        }
        totalCountBlessing = rsp.ins_buffs.Count;
        m_CycleBlessing.Init(m_CycleBlessingData.Count, preLoadCount, CallbackBlessing);
        // Shows the disturbance tab by default.
        OnCilckCrystalDisturbance();//初始打开默认选择
        // The label is set again because the tab switch returns early when the disturbance tab is
        // already active, which would skip its label update.
        SetDiscoveredNum(showCountDisturbance.ToString(), totalCountDisturbance.ToString());

    }

    private void CallbackDisturbance(int index, GameObject obj)
    {
        obj.GetComponent<DisurbaneElement>().Create(m_CycleDisturbanceData[index]);
    }

    private void CallbackBlessing(int index, GameObject obj)
    {
        obj.GetComponent<BlessingElement>().Create(m_CycleBlessingData[index]);
    }

    /// <summary>
    /// 已发现
    /// </summary>
    public void SetDiscoveredNum(string discovered_count,string total)
    {
        m_Discovered_Text.text = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("CrystalAbyss_Discovered"), new string[] { discovered_count + "/" + total });
    }


    /// <summary>
    /// 点击水晶扰动&详情按钮
    /// </summary>
    public void OnCilckCrystalDisturbance()
    {
        // Returns early when this tab is already the only one shown.
        if (m_CrystalDisturbanceContent.activeSelf && !m_BlessingBonusContent.activeSelf)
            return;
        m_CrystalDisturbanceBtn_select.SetActive(true);
        m_BlessingBonusBtn_select.SetActive(false);

        m_CrystalDisturbanceContent.SetActive(true);
        m_BlessingBonusContent.SetActive(false);

        SetDiscoveredNum(showCountDisturbance.ToString(), totalCountDisturbance.ToString());
    }

    /// <summary>
    /// 点击祝福加成按钮
    /// </summary>
    public void OnCilckBlessingBonus()
    {
        if (m_BlessingBonusContent.activeSelf && !m_CrystalDisturbanceContent.activeSelf)
            return;
        m_CrystalDisturbanceBtn_select.SetActive(false);
        m_BlessingBonusBtn_select.SetActive(true);

        m_BlessingBonusContent.SetActive(true);
        m_CrystalDisturbanceContent.SetActive(false);

        SetDiscoveredNum(showCountBlessing.ToString(), totalCountBlessing.ToString());
    }


    /// <summary>
    /// 点击关闭按钮
    /// </summary>
    public void OnClickClose()
    {
        UISystem.Instance.Backward(gameObject, null);
    }


    /// <summary>
    /// Each inner list is one page of up to six entries, indexed by the page index that ListCycle
    /// passes to the callback.
    /// </summary>
    public List<List<AbyssServiceController.ExperienceModifiersAndBuff>> m_CycleDisturbanceData = new List<List<AbyssServiceController.ExperienceModifiersAndBuff>>();
    public List<List<AbyssServiceController.ExperienceModifiersAndBuff>> m_CycleBlessingData = new List<List<AbyssServiceController.ExperienceModifiersAndBuff>>();

    /// <summary>
    /// Passed as the second argument of both ListCycle.Init calls. It is public, so it can be set
    /// per instance.
    /// </summary>
    public int preLoadCount = 60;
}
