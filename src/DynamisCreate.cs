/*
 * Recycles a fixed pool of ten row objects to show a JSON array of any length in a scrolling grid.
 * Init builds the pool, feeds each row its element through an "Init" message, hides rows past the
 * data, and records the panel's starting y. Each frame, Update compares the panel's y with the
 * last one. Rows that scrolled out of range move from one end of the pool to the other and are
 * re-initialised with the element at their new index. The list m_objRecords stays ordered by
 * index, first to last.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
 
public class DynamisCreate : MonoBehaviour 
{
    class Item
    {
        /// <summary>
        /// Data index the row shows; once Update moves a row, its y position is -index *
        /// cellHeight.
        /// </summary>
        public int      m_n32Index;
        public GameObject m_pobjGameObject;
    }

    List<Item>  m_objRecords = new List<Item>();
    
    /// <summary>
    /// Panel y right after Init, the zero point for the index maths in Update.
    /// </summary>
    float         m_fOrignalY;
    float         m_fLastY;
    UIPanel     m_objPanel;
    UIDraggablePanel m_objDraggablePanel;

    public GameObject m_objTarget;
    public UIGrid   m_objGrids;

    JsonData m_JsData;

    public void Init(JsonData data)
    {
        m_JsData = data;
        // Expects the grid's parent to carry a UIDraggablePanel, with a UIPanel on the same
        // object.
        m_objDraggablePanel = m_objGrids.gameObject.transform.parent.GetComponent<UIDraggablePanel>();
        m_objPanel = m_objDraggablePanel.gameObject.GetComponent<UIPanel>();

        if (m_objRecords.Count != 0)
        {
            // Scroll back to the earlier origin so the new rows at indexes 0 to 9 match the baseline.
            m_objDraggablePanel.MoveRelative(new Vector3(0, m_fOrignalY - m_objPanel.transform.localPosition.y, 0));
            for (int i = 0; i < m_objRecords.Count; i++)
            {
                Destroy(m_objRecords[i].m_pobjGameObject);
            }
            m_objRecords.Clear();
            m_objGrids.gameObject.transform.DetachChildren();
        }

        for (int i = 0; i < 10; i++)
        {
            GameObject obj = Instantiate(m_objTarget);
            obj.name = i.ToString("000");
            obj.transform.parent = m_objGrids.gameObject.transform;
            obj.transform.localScale = Vector3.one;
            obj.transform.localPosition = new Vector3(0, 0, 0);

            // With fewer than ten elements the extra rows are made inactive but stay in the pool.
            if (i < data.Count)
            {
                obj.SendMessage("Init", data[i] );
            }
            else
            {
                obj.SetActive(false);
            }

            Item card = new Item();
            card.m_n32Index = i;
            card.m_pobjGameObject = obj;
            m_objRecords.Add(card);
        }

        m_objGrids.Reposition();
        m_fOrignalY = m_objPanel.transform.localPosition.y;
        m_fLastY = m_objPanel.transform.localPosition.y;
    }

    void Update()
    {
        // Before Init the pool is empty and the panel unset, so this guard also keeps Update from
        // touching a null panel.
        if (m_objRecords.Count < 2)
        {
            return;
        }

        int n32Index;
        if (m_fLastY < m_objPanel.transform.localPosition.y)
        {
            // Scrolling up: the cast truncates, and subtracting 2 keeps two rows of margin above
            // the view. With cellHeight 100, origin 0 and y 550 the target is 5 - 2 = 3, so rows
            // at indexes 0, 1 and 2 move to 10, 11 and 12.
            n32Index = (int)((m_objPanel.transform.localPosition.y - m_fOrignalY) / m_objGrids.cellHeight);
            m_fLastY = m_objPanel.transform.localPosition.y;

            n32Index -= 2;

            while (m_objRecords[0].m_n32Index < n32Index)
            {
                Item item = m_objRecords[0];
                m_objRecords.RemoveAt(0);
                item.m_n32Index = m_objRecords[m_objRecords.Count-1].m_n32Index + 1;
                m_objRecords.Add(item);
                item.m_pobjGameObject.transform.localPosition = new Vector3(0, -item.m_n32Index * m_objGrids.cellHeight, 0);

                // Indexes outside the data, including negatives, hide the row instead of sending
                // it data.
                if (item.m_n32Index >= m_JsData.Count || item.m_n32Index < 0)
                {
                    item.m_pobjGameObject.SetActive(false);
                }
                else
                {
                    item.m_pobjGameObject.SetActive(true);
                    item.m_pobjGameObject.SendMessage("Init", m_JsData[item.m_n32Index]);
                    RuneInfoPanel rune = item.m_pobjGameObject.GetComponent<RuneInfoPanel>();
                }
            }
        }
        else if (m_fLastY > m_objPanel.transform.localPosition.y)
        {
            // Scrolling down: the target is the highest index allowed, which is the first visible
            // index minus 2 plus the pool size of 10. From rows 3 to 12 at y 250 the target is 2 -
            // 2 + 10 = 10, so rows 12 and 11 move to the front as 2 and 1.
            n32Index = (int)((m_objPanel.transform.localPosition.y - m_fOrignalY) / m_objGrids.cellHeight);
            m_fLastY = m_objPanel.transform.localPosition.y;

            n32Index -= 2;
            n32Index += 10;
            while (m_objRecords[m_objRecords.Count-1].m_n32Index > n32Index)
            {
                Item item = m_objRecords[m_objRecords.Count - 1];
                m_objRecords.RemoveAt(m_objRecords.Count - 1);
                item.m_n32Index = m_objRecords[0].m_n32Index - 1;
                m_objRecords.Insert(0, item);
                item.m_pobjGameObject.transform.localPosition = new Vector3(0, -item.m_n32Index * m_objGrids.cellHeight, 0);
                if (item.m_n32Index >= m_JsData.Count || item.m_n32Index < 0)
                {
                    item.m_pobjGameObject.SetActive(false);
                }
                else
                {
                    item.m_pobjGameObject.SetActive(true);
                    item.m_pobjGameObject.SendMessage("Init", m_JsData[item.m_n32Index]);
                    RuneInfoPanel rune = item.m_pobjGameObject.GetComponent<RuneInfoPanel>();
                }
            }
        }

        // Saved every frame so the next frame compares against this position.
        m_fLastY = m_objPanel.transform.localPosition.y;
    }
}
