/*
 * Shows a long horizontal list with a fixed pool of prefab instances under an NGUI grid, with
 * optional looping. Init creates the pool and fills each instance through the caller's
 * UpdateCallback. Update then compares the panel's local x with the last frame and recycles
 * instances from the end that left the view to the end that is coming into view. Content advances
 * as the panel x decreases, so the offsets subtract from the x origin and add to the clip x. The
 * scroll bar and the scroll helpers set both values, then call Update.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ListCycleHorizontal : MonoBehaviour
{
   public UIGrid m_objGrids;
   /// <summary>
   /// The clip range from Init, taken at zero scroll. It is restored on Clear and ScrolUp and used
   /// as the base for the other offsets.
   /// </summary>
   private Vector4 clipRange;
   private float m_fOrignalX;
   /// <summary>
   /// The panel x from the previous Update. It is used only to detect the direction of movement.
   /// </summary>
   private float m_fLastX;
   /// <summary>
   /// Ordered left to right by slot. Update takes instances from the front and adds them at the
   /// back, or the reverse.
   /// </summary>
   public List<Item> m_objRecords = new List<Item>();
   private int m_n32Count;
   private bool m_bIsLoop;
   /// <summary>
   /// Suppresses OnScrollBarChanged while AdjustScrollBar writes the bar.
   /// </summary>
   private bool m_bIgnoreScrollCB;
   private float m_fMaxObjNumInScreen;
   private UIPanel m_objPanel;
   private UIDraggablePanel m_objDraggablePanel;
   public UIScrollBar m_scrollBar;
   private UpdateCallback m_UpdateCallback;
   public GameObject m_objPrefab;
   private int prefabCount = 10;

   public bool IsLoopMode
   {
      get { return m_bIsLoop; }
   }

   public void ResetPosition()
   {
      if (m_objDraggablePanel) m_objDraggablePanel.ResetPosition();
   }

   public void Init(int totalCount, UpdateCallback callback)
   {
      Init(totalCount, 10, false, callback);
   }

   public void Init(int totalCount, bool loop, UpdateCallback callback)
   {
      Init(totalCount, 10, loop, callback);
   }

   public void Init(int totalCount, int prefabCount, UpdateCallback callback)
   {
      Init(totalCount, prefabCount, false, callback);
   }

   /// <summary>
   /// Clear undoes any scroll before the origin and clip are read again. With prefabCount 10 the
   /// pool covers slots 0 to 9.
   /// </summary>
   public void Init(int totalCount, int prefabCount, bool loop, UpdateCallback callback)
   {
      Clear();

      this.prefabCount = prefabCount;
      this.m_UpdateCallback = callback;
      this.m_n32Count = totalCount;
      this.m_bIsLoop = loop;

      m_objDraggablePanel = NGUITools.FindInParents<UIDraggablePanel>(m_objGrids.gameObject);
      m_objPanel = m_objDraggablePanel.GetComponent<UIPanel>();

      for (int i = 0; i < prefabCount; i++)
      {
         GameObject temp = Instantiate(m_objPrefab);
         temp.transform.parent = m_objGrids.transform;
         temp.transform.localPosition = Vector3.zero;
         temp.transform.localScale = Vector3.one;
         temp.name = i.ToString("000");

         // A looping list repeats its data across spare instances. A non-looping list deactivates
         // instances past the data count.
         int index = m_bIsLoop ? i % m_n32Count : i;
         if (index < m_n32Count)
         {
            this.m_UpdateCallback(index, temp);
         }
         else
         {
            temp.SetActive(false);
         }

         Item item = new Item();
         item.m_n32Index = i;
         item.m_pobjGameObject = temp;
         m_objRecords.Add(item);
      }

      m_objGrids.Reposition();

      m_objDraggablePanel.transform.localPosition = Vector3.zero;
      Vector4 clip = m_objPanel.clipRange;

      if (m_objDraggablePanel.scale.y != 0) clip.y = 0;
      m_objPanel.clipRange = clipRange = clip;
      // Origin and last x start equal, so the first Update finds no movement.
      m_fLastX = m_fOrignalX = m_objPanel.transform.localPosition.x;

      if (m_scrollBar)
      {
         m_scrollBar.gameObject.SetActive(!m_bIsLoop);

         if (!m_bIsLoop)
         {
            m_scrollBar.onChange = OnScrollBarChanged;
            // Visible columns = clip.z (the clip width) / cell width.
            m_fMaxObjNumInScreen = clip.z / m_objGrids.cellWidth;
            // Hidden columns: with a clip width of 400, a cell width of 100 and 20 columns, 4 are
            // visible and 16 are hidden, so the bar size is 0.25.
            float fMinusNum = totalCount - m_fMaxObjNumInScreen;

            // A list with less than one hidden column gets no bar, and the divisor stays at 1.
            if (fMinusNum < 1.0f)
            {
               m_scrollBar.gameObject.SetActive(false);
               fMinusNum = 1;
            }

            m_scrollBar.barSize = Mathf.Clamp01(m_fMaxObjNumInScreen / fMinusNum);
            m_scrollBar.scrollValue = 0;
         }
      }
   }

   public void Clear()
   {
      // Nothing to undo before the first Init, and m_objPanel is not yet set then.
      if (m_objRecords.Count == 0) return;
      m_bIsLoop = false;

      var trans = m_objPanel.transform.localPosition;
      trans.x = m_fLastX = m_fOrignalX;
      m_objPanel.transform.localPosition = trans;
      m_objPanel.clipRange = clipRange;

      for (int i = 0, imax = m_objRecords.Count; i < imax; i++)
      {
         GameObject.Destroy(m_objRecords[i].m_pobjGameObject);
      }
      m_objRecords.Clear();

      // Destroy is deferred, so the instances are detached from the grid right away.
      m_objGrids.transform.DetachChildren();

      if (m_scrollBar)
      {
         m_scrollBar.gameObject.SetActive(false);
      }

      m_bIgnoreScrollCB = false;
   }

   void Update()
   {
      if (m_objRecords.Count < 2) return;
      // The lowest slot that may stay at the left, with a fixed margin of three columns. With a
      // cell width of 100 and the panel 500 left of its origin, this is round(5 - 3) = 2.
      int nMostRightIndex = Mathf.RoundToInt((m_fOrignalX - m_objPanel.transform.localPosition.x) / m_objGrids.cellWidth - 3f);

      // The panel moved left, revealing later columns. The threshold becomes the slot the right
      // end must reach.
      if (m_fLastX > m_objPanel.transform.localPosition.x)
      {
         nMostRightIndex += prefabCount;

         // Continuing the example with prefabCount 10, the threshold is 12. Slots 0, 1 and 2 move
         // to 10, 11 and 12, which leaves 3 to 12.
         while (m_objRecords[m_objRecords.Count - 1].m_n32Index < nMostRightIndex)
         {
            var item = m_objRecords[0];
            m_objRecords.RemoveAt(0);

            int newindex = item.m_n32Index = m_objRecords[m_objRecords.Count - 1].m_n32Index + 1;

            if (m_bIsLoop)
            {
               // This wraps the slot into the data range. The added count corrects the negative
               // result that % gives for negative slots.
               newindex = newindex % m_n32Count;
               if (newindex < 0)
               {
                  newindex += m_n32Count;
               }
            }

            m_objRecords.Add(item);

            // Instances sit at slot times cell width, so looping columns keep extending to the
            // right.
            item.m_pobjGameObject.transform.localPosition = Vector3.right * item.m_n32Index * m_objGrids.cellWidth;
            if (newindex >= m_n32Count || newindex < 0)
            {
               item.m_pobjGameObject.SetActive(false);
            }
            else
            {
               item.m_pobjGameObject.SetActive(true);
               m_UpdateCallback(newindex, item.m_pobjGameObject);
            }
         }

         AdjustScrollBar();
      }
      else if (m_fLastX < m_objPanel.transform.localPosition.x)
      {
         // The panel moved right. Back at the origin the threshold is round(0 - 3) = -3, so slots
         // 12 down to 7 move to the front as 2 down to -3, which leaves -3 to 6.
         while (m_objRecords[0].m_n32Index > nMostRightIndex)
         {
            var item = m_objRecords[m_objRecords.Count - 1];
            m_objRecords.RemoveAt(m_objRecords.Count - 1);
            int newindex = item.m_n32Index = m_objRecords[0].m_n32Index - 1;

            if (m_bIsLoop)
            {
               newindex = newindex % m_n32Count;
               if (newindex < 0)
               {
                  newindex += m_n32Count;
               }
            }

            m_objRecords.Insert(0, item);

            item.m_pobjGameObject.transform.localPosition = Vector3.right * item.m_n32Index * m_objGrids.cellWidth;

            if (newindex >= m_n32Count || newindex < 0)
            {
               item.m_pobjGameObject.SetActive(false);
            }
            else
            {
               item.m_pobjGameObject.SetActive(true);
               m_UpdateCallback(newindex, item.m_pobjGameObject);
            }
         }

         AdjustScrollBar();
      }

      m_fLastX = m_objPanel.transform.localPosition.x;
   }

   void AdjustScrollBar()
   {
      if (!m_scrollBar || !m_scrollBar.gameObject.activeSelf) return;
      if (!m_objPanel) return;

      m_bIgnoreScrollCB = true;
      // Columns scrolled past the left edge. The panel x falls as content advances, hence the
      // origin minus the position.
      float fValue = (m_fOrignalX - m_objPanel.transform.localPosition.x) / m_objGrids.cellWidth;
      float fMinusNum = m_n32Count - m_fMaxObjNumInScreen;
      m_scrollBar.scrollValue = Mathf.Clamp01(fValue / fMinusNum);

      // The bar shrinks by the overscroll past either end. With 4 visible, 16 hidden and fValue
      // 18, ff is 2 and the size is 0.25 * 0.5 = 0.125.
      var ff = m_fMaxObjNumInScreen - (fValue < 0 ? - fValue : (fValue > fMinusNum ? fValue - fMinusNum : 0));
      m_scrollBar.barSize = Mathf.Clamp01(m_fMaxObjNumInScreen / fMinusNum) * Mathf.Clamp(ff / m_fMaxObjNumInScreen, 0.1f, 1);
      m_bIgnoreScrollCB = false;
   }

   public void ScrolBottom()
   {
      if (m_n32Count > m_objPanel.clipRange.z / m_objGrids.cellWidth)
      {
         var localTransform = m_objPanel.transform.localPosition;
         // Shifts left by the width of all hidden columns. For 20 columns, 4 visible and a width
         // of 100, the panel ends 1600 left of its origin.
         localTransform.x = m_fOrignalX - m_objGrids.cellWidth * (m_n32Count - m_objPanel.clipRange.z / m_objGrids.cellWidth);
         m_objPanel.transform.localPosition = localTransform;

         Vector4 clip = m_objPanel.clipRange;
         // The clip x moves right by the same amount, so the window stays in place on screen while
         // the content slides under it.
         clip.x = clipRange.x + m_objGrids.cellWidth * (m_n32Count - m_objPanel.clipRange.z / m_objGrids.cellWidth);
         m_objPanel.clipRange = clip;
         Update();
      }
   }

   public void ScrolUp()
   {
      if (m_n32Count > m_objPanel.clipRange.z / m_objGrids.cellWidth)
      {
         var localTransform = m_objPanel.transform.localPosition;
         localTransform.x = m_fOrignalX;
         m_objPanel.transform.localPosition = localTransform;
         m_objPanel.clipRange = clipRange;
         Update();
      }
   }

   public void Show(bool flag)
   {
      if (m_objPanel)
         TweenAlpha.Begin(m_objPanel.gameObject, 0.2f, flag ? 1 : 0);
   }

   public void ScrollTo(int index)
   {
      // Ignored when the pool has fewer than five instances or the index is past the data.
      if (m_objRecords.Count < 5 || index >= m_n32Count) return;
      var clip = m_objPanel.clipRange;

      if (m_n32Count > clip.z / m_objGrids.cellWidth)
      {
         var localTransform = m_objPanel.transform.localPosition;
         // Brings the given column to the left edge of the view.
         localTransform.x = m_fOrignalX - m_objGrids.cellWidth * index;
         m_objPanel.transform.localPosition = localTransform;

         clip.x = clipRange.x + m_objGrids.cellWidth * index;
         m_objPanel.clipRange = clip;
         Update();
      }
   }

   private void OnScrollBarChanged(UIScrollBar sb)
   {
      if (!m_objPanel || m_bIgnoreScrollCB) return;
      SpringPanel springPanel = m_objPanel.GetComponent<SpringPanel>();

      // A running spring would keep pulling the panel against the bar's position, so it is
      // disabled.
      if (springPanel && springPanel.enabled) springPanel.enabled = false;

      // A bar value of 0 is the left end, and 1 puts the last column at the right edge. A value of
      // 0.25 over 16 hidden columns of width 100 gives 400.
      float fX = (m_n32Count - m_fMaxObjNumInScreen) * m_objGrids.cellWidth * sb.scrollValue;
      var localTransform = m_objPanel.transform.localPosition;

      localTransform.x = m_fOrignalX - fX;
      m_objPanel.transform.localPosition = localTransform;

      Vector4 clip = m_objPanel.clipRange;
      clip.x = clipRange.x + fX;
      m_objPanel.clipRange = clip;
      Update();
   }

   public void UpdateItems()
   {
      if (m_objRecords.Count == 0) return;

      for (int i = 0; i < m_objRecords.Count; i++)
      {
         var plrItem = m_objRecords[i];
         // In loop mode, slot 23 with 20 columns maps to 3 and slot -1 maps to 19.
         int index = m_bIsLoop ? ((plrItem.m_n32Index % m_n32Count) + m_n32Count) % m_n32Count : plrItem.m_n32Index;
         if (index >= 0 && index < m_n32Count)
         {
            m_UpdateCallback(index, plrItem.m_pobjGameObject);
         }
      }
   }

   public delegate void UpdateCallback(int index, GameObject change);

   public class Item
   {
      /// <summary>
      /// The slot in the left-to-right order of the pool, which may fall outside 0 to count-1.
      /// </summary>
      public int m_n32Index { get; set; }
      public GameObject m_pobjGameObject;
   }

}
