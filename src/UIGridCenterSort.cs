/*
 * NGUI grid variant that, when not sorted, centres horizontal rows on the grid origin. It also
 * runs in edit mode. A call to Reposition before Start only sets repositionNow; Start does the
 * first layout, and Update performs any pending request once per frame. After layout, the
 * scrollbars of a parent UIDraggablePanel are refreshed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("NGUI/Interaction/GridCenterSort")]
public class UIGridCenterSort : UIGrid
{
    bool mStarted = false;

    void Start ()
    {
        mStarted = true;
        Reposition();
    }

    void Update ()
    {
        if (repositionNow)
        {
            repositionNow = false;
            Reposition();
        }
    }

    public void Reposition ()
    {
        // Before Start the layout is deferred through the flag, which Update consumes.
        if (!mStarted)
        {
            repositionNow = true;
            return;
        }

        Transform myTrans = transform;
        int x = 0;
        int y = 0;

        // The sorted branch collects children that still exist (skipping hidden ones when
        // hideInactive is set), sorts them by name and lays them out from the origin without
        // centring.
        if (sorted)
        {
            List<Transform> list = new List<Transform>();
            for (int i = 0; i < myTrans.childCount; ++i)
            {
                Transform t = myTrans.GetChild(i);
                if(t)
                {
                    if(!hideInactive || NGUITools.GetActive(t.gameObject))
                    {
                        list.Add(t);
                    }
                }
            }
            list.Sort(SortByName);

            for (int i = 0, imax = list.Count; i < imax; ++i)
            {
                Transform t = list[i];

                if (NGUITools.GetActive(t.gameObject) || !hideInactive)
                {
                    // Only x and y are changed; each child keeps its own z.
                    float depth = t.localPosition.z;
                    t.localPosition = (arrangement == Arrangement.Horizontal) ?
                        new Vector3(cellWidth * x, -cellHeight * y, depth) :
                        new Vector3(cellWidth * y, -cellHeight * x, depth);

                    // Wraps to the next line after maxPerLine items; a maxPerLine of 0 never
                    // wraps.
                    if (++x >= maxPerLine && maxPerLine > 0)
                    {
                        x = 0;
                        ++y;
                    }
                }
            }
        }
        else
        {
            // Counts the children that will be placed, to find the total row width to centre.
            int count = 0;
            for (int i = 0; i < myTrans.childCount; ++i)
            {
                if (NGUITools.GetActive(myTrans.GetChild(i).gameObject) || !hideInactive)
                    ++count;
            }

            // The width covers all counted children in one row, whatever maxPerLine is.
            float width = count * cellWidth;

            for (int i = 0; i < myTrans.childCount; ++i)
            {
                Transform t = myTrans.GetChild(i);

                if (NGUITools.GetActive(t.gameObject) || !hideInactive)
                {
                    float depth = t.localPosition.z;
                    // Horizontal rows are shifted so the row is centred. For example, 3 children
                    // with cellWidth 100 give width 300 and x positions -100, 0 and 100. Vertical
                    // arrangement is not centred.
                    t.localPosition = (arrangement == Arrangement.Horizontal) ?
                        new Vector3(cellWidth * x - width / 2.0f + cellWidth / 2.0f, -cellHeight * y, depth) :
                        new Vector3(cellWidth * y, -cellHeight * x, depth);

                    if (++x >= maxPerLine && maxPerLine > 0)
                    {
                        x = 0;
                        ++y;
                    }
                }
            }
        }

        UIDraggablePanel drag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
        // Refreshes the scrollbars of the enclosing draggable panel after children move.
        if (drag != null) drag.UpdateScrollbars(true);
    }
}
