/*
 * Shows a prop's name and description from JSON in one of two button layouts. The one-argument
 * init shows the first set without an action; the other shows the second set, stores a callback
 * and optionally replaces the two button captions. The action button passes the stored JSON to the
 * callback before destroying the box, and the sure button only destroys it.
 */
using System;
using LitJson;
using UnityEngine;

public class PropDetailBox : UIMessageBox
{
    public UILabel m_labelTitle;
    public UILabel m_labelLabelRule;
    public JsonData item;
    private Action<JsonData> m_action;
    //展示状态1 不需要按钮
    public GameObject m_buttonState1;
    //展示状态2 需要按钮
    public GameObject m_buttonState2;
    public UILabel m_buttonLable1;
    public UILabel m_buttonLable2;
    
    protected override void OnLoad(UISystem.Navigation op)
    {

    }

    public void init(JsonData data)
    {
        item = data;
        m_labelTitle.text = item["Name"].ToString();
        m_labelLabelRule.text = item["Description"].ToString();
        m_buttonState1.SetActive(true);
        m_buttonState2.SetActive(false);
    }

    public void init(JsonData data, Action<JsonData> action,string buttonLable1="",string buttonLable2="")
    {
        item = data;
        m_labelTitle.text = item["Name"].ToString();
        m_labelLabelRule.text = item["Description"].ToString();
        m_buttonState1.SetActive(false);
        m_buttonState2.SetActive(true);
        m_action = action;
        // Empty captions keep whatever the labels already show.
        if (buttonLable1 != "")
        {
            m_buttonLable1.text = buttonLable1;
        }
        if (buttonLable2 != "")
        {
            m_buttonLable2.text = buttonLable2;
        }

    }

    void OnSureButton()
    {
        UISystem.Instance.DestroyMessageBox(gameObject);
    }

    void OnActionButton()
    {
        if (m_action != null)
            m_action(item);
        UISystem.Instance.DestroyMessageBox(gameObject);
    }

}
