/*
 * Displays one offered skill: Init looks up its data and shows the name, short description and a
 * category icon. SetSelect turns on the highlight only when the given index equals this element's
 * own. showBtn greys the element and gates clicks, and a click reports the index upward to
 * OnSelect.
 */
using Newtonsoft.Json;
using UnityEngine;
using System;
using LitJson;
using DG.Tweening;

public class ArenakingSkillElement : MonoBehaviour
{
    /// <summary>
    /// Stays -2 until an Init succeeds, so it never matches the -1 that means no selection.
    /// </summary>
    private int m_nIndex = -2;
    private string m_strID;

    public StringIDLabel m_strName;
    public UILabel m_strDis;
    public UITexture m_icon;
    public GameObject m_objSelect;

    private bool isShow;
    //功能函数
    public void Init(string id,int index)
    {
        
        SkillData skl = Singleton<SkillDataBase>.Instance.GetSkillData(id);
        if(skl == null)
        {
            // An unknown id returns before storing anything, so the previous id, index and text
            // remain.
            return;
        }
        m_strID = id;
        m_nIndex = index;

        m_strName.text = skl.Name;
        m_strDis.text = skl.SimpleDesc;

        ResourceSystem.LoadAsync("UIAtlas/CardRuneObject/icon_skill_"+skl.SkillCategory.ToString(), delegate (UnityEngine.Object tex)
        {
            m_icon.mainTexture = tex as Texture;
        });

        // Every successful Init clears the highlight and re-enables clicks.
        SetSelect(-1);
        showBtn(true);
    }

    public void SetSelect(int index)
    {
        m_objSelect.SetActive(m_nIndex == index);
    }

    public void showBtn(bool show)
    {
        isShow = show;
        Common.setGrayColor(gameObject, !show);
    }

    void OnClickSelect()
    {
        // Greyed elements ignore clicks; RequireReceiver makes Unity report an error if no
        // ancestor has OnSelect.
        if (isShow)
        {
            SendMessageUpwards("OnSelect", m_nIndex, SendMessageOptions.RequireReceiver);
        }
    }

    public string ID
    {
        get { return m_strID; }
    }
}
