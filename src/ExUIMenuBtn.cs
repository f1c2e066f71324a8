/*
 * Payment-channel menu button. It loads the goods-element prefab in Awake and builds goods
 * elements from it. It swaps sprite and height when the selection changes, and reports clicks
 * upward with its menu index.
 */
using System;
using UnityEngine;

public class ExUIMenuBtn : MonoBehaviour
{
    public UISprite m_btnSprite;
    public string m_strID;
    public string m_strChannel;

    bool m_bIsSelect;

    public GameObject m_ElementObj;

    int m_n32Index = -1;

    void Awake()
    {
        ResourceSystem.LoadAsync("GUI/Store/RechargeGoods", (prefab) =>
        {
            m_ElementObj = prefab as GameObject;
        });
    }

    public void Init(int index, string id)
    {
        m_n32Index = index;
        m_strID = id;

        // The index is prepended to the existing name, so each Init call adds another prefix.
        name = m_n32Index.ToString() + name;
    }

    public GameObject CreateElement(GoodsData parameter)
    {
        // Needs the prefab from the asynchronous load in Awake to have arrived. Each element gets
        // its data through an InitGoods message, which may go unhandled.
        GameObject element = GameObject.Instantiate(m_ElementObj);
        element.SendMessage("InitGoods", parameter, SendMessageOptions.DontRequireReceiver);
        return element;
    }

    public void SetMenuSelect(int index)
    {
        Vector3 temp = transform.localPosition;
        // The selected button sits at y = 0 and all others at y = 2.
        if (index == m_n32Index)
        {
            temp.y = 0;
            m_btnSprite.spriteName = "button_huodong1";
        }
        else
        {
            m_btnSprite.spriteName = "button_huodong2";
            temp.y = 2;
        }
        transform.localPosition = temp;
    }

    void OnClick()
    {
        SendMessageUpwards("OnClickMenu", m_n32Index);
    }


    public bool IsSelect
    {
        get
        {
            return m_bIsSelect;
        }
    }
    public string PayChannel
    {
        get
        {
            return m_strChannel;
        }
    }

    public string PayID
    {
        get
        {
            return m_strID;
        }
    }
    public int Index
    {
        get
        {
            return m_n32Index;
        }
    }
}
