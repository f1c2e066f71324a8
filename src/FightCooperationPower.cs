/*
 * Popup for cooperation skills: Init fills its own name and description, SecInit lists several
 * skills as Cooperationskill rows in a grid, and OnLinkClicked opens a card or keyword detail box
 * for links in the text.
 */
using System;
using UnityEngine;
using System.Security.Cryptography;
using DG.Tweening;

public class FightCooperationPower : UIMessageBox
{
    public UILabel m_labSkillName;
    public SkillDiscrptionHtml m_labSkillContext;
    public UIGrid m_grid;

    public GameObject m_objCooperationskill;
    public GameObject m_objChildskill;
    public void Init(SkillData skill)
    {
        // Same description build as Cooperationskill.Init: a lone extra note is left-aligned, one
        // that follows the main text is right-aligned with a dash.
        string desc = "";
        desc += skill.GetFullDesc(Singleton<SeasonDataBase>.Instance.SeasonGlobal);
        if (!string.IsNullOrEmpty(skill.DescExtra))
        {
            if (string.IsNullOrEmpty(desc))
            {
                desc += "<p/>" + "<p align=" + "\"left\"" + ">" + "<font size=\"18\" color=\"#aaaaaa\">" + skill.DescExtra + "</font></p>";
            }
            else
            {
                desc += "<p/>" + "<p align=" + "\"right\"" + ">" + "<font size=\"18\" color=\"#aaaaaa\">" + "— —" +" "+ skill.DescExtra + "</font></p>";
            }
        }
        m_labSkillContext.CooperationPowerInit(desc);
        m_labSkillName.text = skill.Name;
    }

    public void SecInit(string skill)
    {
        m_objChildskill.SetActive(false);
        // Input is skill ids joined by '_', e.g. 'a_b' yields two rows; each id goes straight to
        // SkillDataBase.GetSkillData.
        string[] skillstr = skill.Split('_');
        Transform content = m_grid.transform;
        // Children are detached first because Destroy is deferred, so childCount drops and the
        // loop ends.
        while (content.transform.childCount > 0)
        {
            Transform child = content.transform.GetChild(0);
            child.parent = null;
            GameObject.Destroy(child.gameObject);
        }
        for (int i = 0; i < skillstr.Length; i++)
        {
            GameObject tempcCoper = GameObject.Instantiate(m_objCooperationskill);
            tempcCoper.transform.parent = m_grid.transform;
            tempcCoper.transform.localScale = Vector3.one;
            tempcCoper.transform.localPosition = new Vector3(0, 0, 0);
            tempcCoper.name = i.ToString();

            tempcCoper.GetComponent<Cooperationskill>().Init(Singleton<SkillDataBase>.Instance.GetSkillData(skillstr[i]));
        }
    }

    void OnGUIClickBtnCancel()
    {
        Cancel();
    }

    //打开其他弹框
    public void OnLinkClicked(string linkText)
    {
        // Only one detail box is kept open: any existing one is cancelled before the new one is
        // created.
        CardRuneDetailsBox popup = UISystem.Instance.FindMessageBox<CardRuneDetailsBox>();
        if (popup != null)
            popup.Cancel();

        string path = "GUI/CommonWindows/CardRuneInfo/CardRuneDetailsKeywordBoxPrefab";
        // Links starting with 'card' use the card prefab; every other link uses the keyword
        // prefab.
        if (linkText.StartsWith("card"))
            path = "GUI/CommonWindows/CardRuneInfo/CardRuneDetailsCardBoxPrefab";
        UISystem.Instance.CreateMessageBox(path, UILayer.ZOrder.Layer_Dialogue, delegate (UIMessageBox layer)
        {
            popup = layer as CardRuneDetailsBox;
            popup.Init(linkText);
        });
    }
}
