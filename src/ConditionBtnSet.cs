/*
 * Drives one condition toggle button through disabled, selected and unselected states. ChangeState
 * sets the label colour tag, the m_isHave and m_selectState flags and the visible selected,
 * disable or btnBG object together. Init picks the starting state, Change and OnBtnClick toggle
 * between selected and unselected, and isSelect lets a parent force the selection. Once disabled,
 * a button changes only through the three-argument Init with ifHave true.
 */
using LitJson;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ConditionBtnSet : MonoBehaviour
{
    public GameObject btnBG;
    public GameObject disable;
    public GameObject selected;

    public UILabel btnText;
    /// <summary>
    /// Filled by ConditionSet with every skill id of the condition as strings, whether or not it
    /// matched a user card.
    /// </summary>
    public string[] m_constract;

    bool m_selectState;
    public bool m_isSelect { get { return m_selectState; } set { m_selectState = value; } }
    public bool m_isHave { get; set; }

    private string Title = "";

    public string m_title { get; set; }

    public List<string> m_strs;
    public BtnStates m_states;
    public enum BtnStates
    {
        DISABLE, SELECTED, UNSELECTED
    }

    /// <summary>
    /// Reuses the stored m_title and m_isHave, so a disabled button stays disabled;
    /// ConstractConditionSet calls this with false to deselect available buttons.
    /// </summary>
    public void Init(bool ifSelect)
    {
        Init(ifSelect, m_title, m_isHave);
    }

    public void Init(bool ifSelect, string title, bool ifHave)
    {
        // Stored first so later title-less ChangeState calls from Change keep the same label text.
        Title = title;
        m_selectState = ifSelect;
        if (ifHave)
        {
            ChangeState(BtnStates.UNSELECTED, title);
        }
        else
        {
            ChangeState(BtnStates.DISABLE, title);
            return;
        }

        if (ifSelect)
        {
            ChangeState(BtnStates.SELECTED, title);
        }
        else
        {
            ChangeState(BtnStates.UNSELECTED, title);
        }
    }

    public void isSelect(bool o = true)
    {
        // Unavailable buttons ignore forced selection, so select-all and select-none leave them
        // disabled.
        if (!m_isHave)
        {
            return;
        }

        // Unlike ChangeState, this swaps only the selected and background objects and leaves the
        // label text and colour as they were.
        selected.SetActive(o);
        btnBG.SetActive(!o);
        m_selectState = o;
        if (o)
        {
            m_states = BtnStates.SELECTED;
        }
        else
        {
            m_states = BtnStates.UNSELECTED;
        }
    }

    public void Change()
    {
        switch (m_states)
        {
            case BtnStates.SELECTED:
                ChangeState(BtnStates.UNSELECTED);
                break;
            case BtnStates.UNSELECTED:
                ChangeState(BtnStates.SELECTED);
                break;
            default:
                break;
        }
    }

    private void ChangeState(BtnStates state,string title=null)
    {
        // Change passes no title, so the stored Title is used; with an empty Title the label shows
        // only the colour tag.
        if (Title.Length > 0&&title==null)
        {
            title = Title;
        }
       
        m_states = state;
        // Each prefix is an NGUI colour tag, one per state.
        string diaStr = "[a6a6a6]" + title;
        string selStr = "[6ddbff]" + title;
        string unselStr = "[79bcd2]" + title;
        switch (state)
        {
            case BtnStates.DISABLE:
                btnText.text = diaStr;
                m_isHave = false;
                selected.SetActive(false);
                disable.SetActive(true);
                btnBG.SetActive(false);
                break;
            case BtnStates.SELECTED:
                btnText.text = selStr;
                m_isHave = true;
                m_selectState = true;
                selected.SetActive(true);
                disable.SetActive(false);
                btnBG.SetActive(false);
                break;
            case BtnStates.UNSELECTED:
                btnText.text = unselStr;
                m_isHave = true;
                m_selectState = false;
                selected.SetActive(false);
                disable.SetActive(false);
                btnBG.SetActive(true);
                break;
            default:
                break;
        }
    }

    void OnBtnClick()
    {
        if (m_isHave)
        {
            Change();
        }

    }

}
