/*
 * Shows a long vertical list with a fixed pool of prefab instances under an NGUI grid, with
 * optional looping. Init builds the pool and hands each instance, with its data index, to the
 * caller's UpdateCallback. After that, Update compares the panel's local y with the previous frame
 * and moves instances that left one end over to the other end, renumbering and refilling them. The
 * scroll bar and the ScrolBottom, ScrolUp and ScrollTo paths move the panel, shift the clip range
 * the opposite way, and then call Update directly.
 */
using System.Collections.Generic;
using UnityEngine;

public class ListCycle : MonoBehaviour
{
   public UIGrid m_objGrids;
   /// <summary>
   /// The unscrolled clip range that Init captures. Clear and ScrolUp restore it, and the other
   /// scroll paths offset from it.
   /// </summary>
   private Vector4 clipRange;
   private float m_fOrignalY;
   /// <summary>
   /// The panel y seen on the previous Update. Comparing it with the current y tells Update which
   /// way the list moved.
   /// </summary>
   private float m_fLastY;
   /// <summary>
   /// Kept sorted by slot, first entry topmost. Update takes instances from one end and appends
   /// them at the other.
   /// </summary>
   public List<Item> m_objRecords = new List<Item>();
   private int m_n32Count;
   private bool m_bIsLoop;
   /// <summary>
   /// Set while AdjustScrollBar writes the bar, so OnScrollBarChanged ignores the change and does
   /// not move the panel back.
   /// </summary>
   private bool m_bIgnoreScrollCB;
   /// <summary>
   /// Rows that fit in the clip height, possibly fractional. It is set only for a non-looping list
   /// that has a scroll bar.
   /// </summary>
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
   /// Clear runs first so the origin and clip read below come from the unscrolled state. With 20
   /// rows and prefabCount 10, the pool holds slots 0 to 9.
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

         // When looping, data wraps back to the start if there are fewer rows than instances.
         // Without looping, the spare instances are hidden.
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

      if (m_objDraggablePanel.scale.x != 0) clip.x = 0;
      m_objPanel.clipRange = clipRange = clip;
      m_fLastY = m_fOrignalY = m_objPanel.transform.localPosition.y;

      if (m_scrollBar)
      {
         m_scrollBar.gameObject.SetActive(!m_bIsLoop);

         if (!m_bIsLoop)
         {
            m_scrollBar.onChange = OnScrollBarChanged;
            m_fMaxObjNumInScreen = clip.w / m_objGrids.cellHeight;
            // Example: a clip height of 400 and a cell height of 100 give 4 visible rows. With 20
            // rows, 16 are hidden, so the bar size is 0.25.
            float fMinusNum = totalCount - m_fMaxObjNumInScreen;

            // With less than one hidden row there is nothing to scroll, so the bar is hidden and
            // the divisor is held at 1.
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
      // Returns early before the first Init, when there is no pool and m_objPanel is still
      // unassigned.
      if (m_objRecords.Count == 0) return;
      m_bIsLoop = false;

      var trans = m_objPanel.transform.localPosition;
      trans.y = m_fLastY = m_fOrignalY;
      m_objPanel.transform.localPosition = trans;
      m_objPanel.clipRange = clipRange;

      for (int i = 0, imax = m_objRecords.Count; i < imax; i++)
      {
         GameObject.Destroy(m_objRecords[i].m_pobjGameObject);
      }
      m_objRecords.Clear();

      // Destroy takes effect later in the frame, so the children are detached now to leave the
      // grid empty for the next Init.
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
      // The lowest slot that may stay at the top, with a margin of prefabCount/2.5 rows above the
      // view. With prefabCount 10, a cell height of 100 and the panel 500 above its origin, this
      // is round(5 - 4) = 1.
      int nMostRightIndex = Mathf.RoundToInt((m_objPanel.transform.localPosition.y - m_fOrignalY) / m_objGrids.cellHeight -
        prefabCount / 2.5f);

      if (m_fLastY < m_objPanel.transform.localPosition.y)
      {
         // Continuing the example with slots 0 to 9, slot 0 is below 1, so its instance takes slot
         // 10 and the pool becomes 1 to 10.
         while (m_objRecords[0].m_n32Index < nMostRightIndex)
         {
            var item = m_objRecords[0];
            m_objRecords.RemoveAt(0);

            int newindex = item.m_n32Index = m_objRecords[m_objRecords.Count - 1].m_n32Index + 1;

            // C# % keeps the sign of the dividend, so a negative slot is corrected up into 0 to
            // count-1.
            if (m_bIsLoop)
            {
               newindex = newindex % m_n32Count;
               if (newindex < 0)
               {
                  newindex += m_n32Count;
               }
            }

            m_objRecords.Add(item);

            item.m_pobjGameObject.transform.localPosition = Vector3.down * item.m_n32Index * m_objGrids.cellHeight;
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
      else if (m_fLastY > m_objPanel.transform.localPosition.y)
      {
         // The threshold now marks the highest slot allowed at the bottom. Back at offset 0 with
         // slots 1 to 10, it is round(0 - 4) + 10 = 6. Slots 10 down to 7 move to the front as 0
         // down to -3, which gives -3 to 6.
         nMostRightIndex += prefabCount;

         while (m_objRecords[m_objRecords.Count - 1].m_n32Index > nMostRightIndex)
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

            item.m_pobjGameObject.transform.localPosition = Vector3.down * item.m_n32Index * m_objGrids.cellHeight;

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

      m_fLastY = m_objPanel.transform.localPosition.y;
   }

   void AdjustScrollBar()
   {
      if (!m_scrollBar || !m_scrollBar.gameObject.activeSelf) return;
      if (!m_objPanel) return;

      m_bIgnoreScrollCB = true;
      float fValue = (m_objPanel.transform.localPosition.y - m_fOrignalY) / m_objGrids.cellHeight;
      float fMinusNum = m_n32Count - m_fMaxObjNumInScreen;
      m_scrollBar.scrollValue = Mathf.Clamp01(fValue / fMinusNum);

      // Overscroll shrinks the bar. With 4 visible rows, 16 hidden and fValue -1, ff is 3 and the
      // size is 0.25 * 0.75 = 0.1875, never below a tenth of its normal size.
      var ff = m_fMaxObjNumInScreen - (fValue < 0 ? -fValue : (fValue > fMinusNum ? fValue - fMinusNum : 0));
      m_scrollBar.barSize = Mathf.Clamp01(m_fMaxObjNumInScreen / fMinusNum) * Mathf.Clamp(ff / m_fMaxObjNumInScreen, 0.1f, 1);
      m_bIgnoreScrollCB = false;
   }

   public void ScrolBottom()
   {
      if (m_n32Count > m_objPanel.clipRange.w / m_objGrids.cellHeight)
      {
         var localTransform = m_objPanel.transform.localPosition;
         // This puts the last row at the bottom edge. For 20 rows, 4 visible and a cell height of
         // 100, the panel sits 1600 above its origin.
         localTransform.y = m_fOrignalY + m_objGrids.cellHeight * (m_n32Count - m_objPanel.clipRange.w / m_objGrids.cellHeight);
         m_objPanel.transform.localPosition = localTransform;

         Vector4 clip = m_objPanel.clipRange;
         // The clip centre moves down by the same amount, which keeps the visible window fixed on
         // screen while the content moves.
         clip.y = clipRange.y - m_objGrids.cellHeight * (m_n32Count - m_objPanel.clipRange.w / m_objGrids.cellHeight);
         m_objPanel.clipRange = clip;
         Update();
      }
   }

   public void ScrolUp()
   {
      if (m_n32Count > m_objPanel.clipRange.w / m_objGrids.cellHeight)
      {
         var localTransform = m_objPanel.transform.localPosition;
         localTransform.y = m_fOrignalY;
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
      if (m_objRecords.Count < 5 || index >= m_n32Count) return;
      var clip = m_objPanel.clipRange;

      if (m_n32Count > clip.w / m_objGrids.cellHeight)
      {
         var localTransform = m_objPanel.transform.localPosition;
         // Brings the given row to the top edge. The offset is not limited to the bottom position.
         localTransform.y = m_fOrignalY + m_objGrids.cellHeight * index;
         m_objPanel.transform.localPosition = localTransform;

         clip.y = clipRange.y - m_objGrids.cellHeight * index;
         m_objPanel.clipRange = clip;
         Update();
      }
   }

   private void OnScrollBarChanged(UIScrollBar sb)
   {
      if (!m_objPanel || m_bIgnoreScrollCB) return;
      SpringPanel springPanel = m_objPanel.GetComponent<SpringPanel>();

      // A running spring animation would keep moving the panel against the bar, so it is switched
      // off.
      if (springPanel && springPanel.enabled) springPanel.enabled = false;

      // Maps the bar value across the hidden rows. A value of 0.5 with 20 rows, 4 visible and a
      // cell height of 100 gives 800.
      float fY = (m_n32Count - m_fMaxObjNumInScreen) * m_objGrids.cellHeight * sb.scrollValue;
      var localTransform = m_objPanel.transform.localPosition;

      localTransform.y = m_fOrignalY + fY;
      m_objPanel.transform.localPosition = localTransform;

      Vector4 clip = m_objPanel.clipRange;
      clip.y = clipRange.y - fY;
      m_objPanel.clipRange = clip;
      Update();
   }

   public void UpdateItems()
   {
      if (m_objRecords.Count == 0) return;

      for (int i = 0; i < m_objRecords.Count; i++)
      {
         var plrItem = m_objRecords[i];
         // The double modulo wraps negative slots: slot -3 with 20 rows gives (-3 + 20) % 20 = 17.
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
      /// The slot in the pool, which can be negative or at least the data count. The data index is
      /// derived from it.
      /// </summary>
      public int m_n32Index;
      public GameObject m_pobjGameObject;
   }

}
