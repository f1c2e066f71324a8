/*
 * A selectable camp button. Init stores the type, ID and callback, takes the name from user data,
 * and loads the camp image from "Imgs/Camp/Activated/" plus the ID without blocking; the texture
 * is set when loading ends. When isfirst is set, the click handler runs at once, so the callback
 * receives this item before Init returns.
 */
using UnityEngine;
using System;
using LitJson;

public class GraceFromGodItem : MonoBehaviour
{
    public UITexture m_uitexCampTex;

    public GameObject m_uitexUnlock;

    public UILabel CampNameTxt;

    public UITexture m_uitexSelecteTex;

    public GraceFromGodInfo Gracedate;

    public string Type;

    public string id;

	public string Campname;

    Action<GraceFromGodItem> m_Action;

    public void Init(string campid, Action<GraceFromGodItem> action, string type, bool isfirst)
    {
        Type = type;
        m_Action = action;
        id = campid;
        string ResPath = "Imgs/Camp/Activated/" + campid;
		Campname = UserData.Instance.FindForID (campid).Name;
        CampNameTxt.text = Campname;
        ResourceSystem.LoadAsync(ResPath, delegate (UnityEngine.Object asset)
        {
            m_uitexCampTex.mainTexture = asset as Texture;
        });

        if (isfirst)
        {
            OnBtnCampClick();
        }
    }

    void OnBtnCampClick()
    {
        if (m_Action != null)
        {
            m_Action(this);
        }
    }

    /// <summary>
    /// 按钮是否是选中状态；
    /// </summary>
    /// <param name="select"></param>
    public void OnSelectTab(bool select)
    {
        string log = "未选中";
        if (select)
        {
            log = "选中";
        }
        Debug.Log("按钮" + Type + "收到OnSelect====" + log);
        // Selection shows the highlight texture and hides the unlock object; deselection does the
        // opposite.
        m_uitexSelecteTex.gameObject.SetActive(select);

        if (select)
        {
            m_uitexUnlock.gameObject.SetActive(false);
        }
        else
        {//按钮非选中状态显示请选择时的状态；

            m_uitexUnlock.gameObject.SetActive(true);
        }


    }
}
