/*
 * Scrolling card list for selection. Element objects are created up front, card data is collected
 * through AddCardElement, and Recenter copies the collected IDs onto the elements in order. Update
 * watches the screen width and, on change, defers ChangeLayout to the next tick, which resizes the
 * panel's clip to reach a right-edge marker.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 星船祭选卡片(选择卡片上阵)
/// </summary>
public class StarExpeditionSelectCardLoop : MonoBehaviour
{

    public GameObject m_objCardElement;
    public Transform m_parent;
    OnGUIClickEquip m_OnGUIClickEquip;
    public Transform m_tranPosLoopRight;

    public class CardElementStruct
    {
        public GameObject obj;//obj
        public int index;//星船祭没有多个相同值的index概念
        public string id;
        public int level;
        public bool isSelect;
        public bool isAlive;
    }
    Dictionary<int, CardElementStruct> cardElementList = new Dictionary<int, CardElementStruct>();

    public delegate bool OnGUIClickEquip(string id, bool isEquip);
    /// <summary>
    /// Clears any earlier card data and element IDs before storing the click callback.
    /// </summary>
    public void Init(OnGUIClickEquip ckCard)
    {
        Clear();
        m_OnGUIClickEquip = ckCard;
    }

    UIDraggablePanel m_UIDraggablePanel;

    void Awake()
    {
        m_UIDraggablePanel = this.transform.GetComponent<UIDraggablePanel>();
    }
    int m_n32WidthRecord = 0;
    void Update()
    {
        if (Screen.width != m_n32WidthRecord)
        {
            m_n32WidthRecord = Screen.width;
            GameClient.Instance.NextTick(ChangeLayout);
        }
    }
    void ChangeLayout()
    {
        var panel = m_UIDraggablePanel.panel;
        if (panel.clipping == UIDrawCall.Clipping.None)
        {
            return;
        }
        // Takes the marker's x in the panel's parent space, minus a 20-unit margin, so a marker at
        // 420 gives 400.
        int localSpaceX = (int)panel.transform.parent.InverseTransformPoint(m_tranPosLoopRight.position).x - 20;

        var localPos = m_UIDraggablePanel.transform.localPosition;
        localPos.x = 0;
        m_UIDraggablePanel.transform.localPosition = localPos;

        // The clip width is that value and its centre is half of it plus 10. So 400 gives a clip
        // spanning x 10 to 410, with the panel reset to x = 0.
        panel.clipRange = new Vector4((localSpaceX >> 1)+10,
            panel.clipRange.y,
            localSpaceX,
            panel.clipRange.w);
    }
    public void ViewIntilizeCardBG(int count)
    {
        for (int i = 0; i < count; i++)
        {
            GameObject obj;
            obj = GameObject.Instantiate(m_objCardElement, m_parent);
            obj.name = "CardElement_" + i;
            obj.GetComponent<UIDragPanelContents>().draggablePanel = transform.GetComponent<UIDraggablePanel>();
        }
    }

    void ViewIntilize()
    {
        for (int i = 0; i < 40; i++)
        {
            GameObject obj;
            obj = GameObject.Instantiate(m_objCardElement, m_parent);
            obj.name = "CardElement_" + i;
            obj.GetComponent<UIDragPanelContents>().draggablePanel = transform.GetComponent<UIDraggablePanel>();
        }
    }

    //重置结果状态方法
    public void Recenter()
    {
        StarExpeditionSelectCard[] arraySelect;
        arraySelect = m_parent.GetComponentsInChildren<StarExpeditionSelectCard>();
        for (int i = 0; i < arraySelect.Length; i++)
        {
            // Every element is unlocked first, then the first count elements receive IDs. There
            // must be at least as many elements as collected cards.
            arraySelect[i].setLock(false, true);//设置不可见提升性能，根据需要来显示
        }
        int count = cardElementList.Count;
        for (int i = 0; i < count; i++)
        {
            // Keys run from 0 to count - 1 because AddCardElement uses the current count as key,
            // so this lookup follows insertion order.
            arraySelect[i].setCardID(cardElementList[i].id);
        }
        m_parent.GetComponent<UIGrid>().repositionNow = true;
        this.GetComponent<UIPanel>().Refresh();

    }

    public void Clear()
    {
        // Clear works through UICardPlaceElement components and removes all collected data.
        UICardPlaceElement[] arraySelect;
        arraySelect = m_parent.GetComponentsInChildren<UICardPlaceElement>();
        cardElementList.Clear();
        for (int i = 0; i < arraySelect.Length; i++)
        {
            arraySelect[i].setCardID(string.Empty);
        }
    }

    public void AddCardElement(CardElementStruct card)
    {
        cardElementList.Add(cardElementList.Count, card);
    }

}
