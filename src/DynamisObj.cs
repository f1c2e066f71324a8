/*
 * Shows a scrolling list of JSON entries on a fixed pool of ten row objects and recycles the rows
 * as the draggable panel moves. Init builds the pool from m_objTarget under m_objGrids, fills the
 * first rows through m_CreateObjCallback and records the panel's starting y. Each Update compares
 * the panel's y with the previous frame. It then moves rows that have scrolled out of range from
 * one end of m_objRecords to the other and gives each one a new data index. m_objRecords stays
 * ordered by index, so its first and last entries are the top and bottom rows.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class DynamisObj : MonoBehaviour
{
    /// <summary>
    /// Fills one row object from one JSON element. In Init a row is shown only when this callback
    /// is set.
    /// </summary>
    public delegate void CreateObjCallback(GameObject obj, JsonData data);

    /// <summary>
    /// Pairs a pooled row with the data index it currently shows. The index can drop below zero or
    /// pass the data count, and the row is then hidden.
    /// </summary>
    private class Item
    {
        public int m_n32Index;
        public GameObject m_pobjGameObject;
    }

    public CreateObjCallback m_CreateObjCallback;

    List<Item> m_objRecords = new List<Item>();

    /// <summary>
    /// Panel y right after Init. Update measures scrolled rows from this baseline.
    /// </summary>
    float m_fOrignalY;
    float m_fLastY;

    UIPanel m_objPanel;
    UIDraggablePanel m_objDraggablePanel;

    public GameObject m_objTarget;
    public UIGrid m_objGrids;

    JsonData m_JsData;

    public void Init(JsonData data)
    {
      m_JsData = data;
        // The grid's parent must carry UIDraggablePanel, and that same object must carry the
        // UIPanel whose local y is tracked.
        m_objDraggablePanel = m_objGrids.gameObject.transform.parent.GetComponent<UIDraggablePanel>();
       m_objPanel = m_objDraggablePanel.gameObject.GetComponent<UIPanel>();

       Clear();

      // Moves the panel by minus its local y, which undoes any earlier scroll before the rows are
      // rebuilt.
      m_objDraggablePanel.MoveRelative(new Vector3(0, -m_objDraggablePanel.transform.localPosition.y, 0));

        // Ten rows are created whatever the data size. Rows past the end of the array are created
        // inactive. So are all rows when the data is not an array or no callback is set.
        for (int i = 0; i < 10; i++)
        {
            GameObject row = UnityEngine.Object.Instantiate(m_objTarget);
            row.name = i.ToString("000");

            row.transform.parent = m_objGrids.transform;
            row.transform.localScale = Vector3.one;
            row.transform.localPosition = Vector3.zero;

            if (m_JsData != null && m_JsData.IsArray && i < m_JsData.Count && m_CreateObjCallback != null)
            {
                m_CreateObjCallback(row, m_JsData[i]);
            }
            else
            {
                row.SetActive(false);
            }

            Item item = new Item();
            item.m_n32Index = i;
            item.m_pobjGameObject = row;

            m_objRecords.Add(item);
        }

        // The rows are laid out before the panel y is sampled as the baseline.
        m_objGrids.Reposition();
        m_fOrignalY = m_objPanel.transform.localPosition.y;
        m_fLastY = m_objPanel.transform.localPosition.y;
    }

    public void Clear()
    {
        // Destroys every pooled row and then detaches whatever children the grid still has,
        // because Destroy only takes effect at the end of the frame.
        for (int i = m_objRecords.Count - 1; i >= 0; --i)
        {
            if (m_objRecords[i].m_pobjGameObject)
            {
                Destroy(m_objRecords[i].m_pobjGameObject);
            }
        }

        m_objRecords.Clear();

        m_objGrids.transform.DetachChildren();
    }

    void Update()
    {
        // With fewer than two rows there is nothing to recycle. This check also covers Update
        // running before Init.
        if (m_objRecords.Count < 2)
            return;

        int nowIndex;
        // When the panel's y has grown since the last frame, rows at the top of the list are
        // recycled to the bottom.
        if (m_fLastY < m_objPanel.transform.localPosition.y)
        {

            // nowIndex is the number of whole rows scrolled past, minus a margin of two. For
            // example, with cellHeight 100 and y 550 above the start, 5 - 2 = 3, so rows with
            // index 0 to 2 are moved.
            nowIndex = (int)((m_objPanel.transform.localPosition.y - m_fOrignalY) / m_objGrids.cellHeight);
            m_fLastY = m_objPanel.transform.localPosition.y;
            nowIndex -= 2;
            while (m_objRecords[0].m_n32Index < (nowIndex))     // 如果最上面一行已经消失
            {
                Item item = m_objRecords[0];        // 获得最上面一行

                m_objRecords.RemoveAt(0);

                // The recycled row takes the index after the current last row and is placed at y =
                // -index * cellHeight. For example, index 10 with cellHeight 100 goes to y -1000.
                item.m_n32Index = m_objRecords[m_objRecords.Count - 1].m_n32Index + 1;
                m_objRecords.Add(item);                            // 将上面的行放到list尾部

                // 将消失的行移动到最下面的一行
                item.m_pobjGameObject.transform.localPosition = new Vector3(0, -item.m_n32Index * m_objGrids.cellHeight, 0);

                // A row whose index falls outside 0 to Count - 1 is hidden. Any other row is shown
                // and refilled from the element at its index.
                if ((item.m_n32Index >= m_JsData.Count || item.m_n32Index < 0))
                {
                    item.m_pobjGameObject.SetActive(false);
                }
                else
                {
                    item.m_pobjGameObject.SetActive(true);
                   
                    if (m_CreateObjCallback != null)
                    {
                        m_CreateObjCallback(item.m_pobjGameObject, m_JsData[item.m_n32Index]);
                    }
                }
            }
        }
        else if (m_fLastY > m_objPanel.transform.localPosition.y)
        {
            // In this direction the lower edge of the window is nowIndex plus ten, the pool size.
            // For example, y 250 above the start with cellHeight 100 gives 2 - 2 + 10 = 10, so
            // rows with index above 10 move to the top, each one index before the current first
            // row.
            nowIndex = (int)((m_objPanel.transform.localPosition.y - m_fOrignalY) / m_objGrids.cellHeight);
            m_fLastY = m_objPanel.transform.localPosition.y;
            nowIndex -= 2;
            nowIndex = nowIndex + 10;
            while (m_objRecords[m_objRecords.Count - 1].m_n32Index  > (nowIndex))     // 如果最下面一行已经消失
            {
                Item item = m_objRecords[m_objRecords.Count - 1];        // 获得最下面一行

                m_objRecords.RemoveAt((m_objRecords.Count) - 1);

                item.m_n32Index = m_objRecords[0].m_n32Index - 1;
                m_objRecords.Insert(0, item);                            // 将下面的行放到list首部

                // 将消失的行移动到最上面的一行

                item.m_pobjGameObject.transform.localPosition = new Vector3(0, -item.m_n32Index * m_objGrids.cellHeight, 0);

                if ((item.m_n32Index >= m_JsData.Count || item.m_n32Index < 0))
                {
                    item.m_pobjGameObject.SetActive(false);
                }
                else
                {
                    item.m_pobjGameObject.SetActive(true);
                  
                    if (m_CreateObjCallback != null)
                    {
                        m_CreateObjCallback(item.m_pobjGameObject, m_JsData[item.m_n32Index]);
                    }
                }
            }
        }
        // Stores y on every path, so an unchanged position does nothing next frame.
        m_fLastY = m_objPanel.transform.localPosition.y;
    }
}
