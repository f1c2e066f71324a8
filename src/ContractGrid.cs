/*
 * Lays out its active children in lines of m_maxPerLine, placing each one relative to its previous
 * sibling using the sizes from each child's WidthOrHeight component. Other code requests a layout
 * by setting m_resequence, which Update consumes once per request; calls made before Start are
 * deferred the same way. After placing the children, it refreshes the scrollbars of any
 * UIDraggablePanel above it.
 */
using UnityEngine;

/// <summary>
/// Extension for UITable that will arrange items in a horizontal row.
/// </summary>

[AddComponentMenu("NGUI/CustomLayout/ContractGrid")]
public class ContractGrid : MonoBehaviour
{
    public enum Arrangement
    {
        Horizontal,
        Vertical,
    }

	public Arrangement arrangement;
	public int m_maxPerLine;

    public bool m_resequence;

    bool mStarted = false;

    void Start()
    {
        mStarted = true;
        Resequence();
    }
    void Update()
    {
        if (m_resequence)
        {
            m_resequence = false;
            Resequence();
        }
    }
    /// <summary>
    /// Reposition the contents, bricks style.
    /// </summary>

    public void Resequence()
    {
        // Before Start, the flag makes Update run the layout once the component is live.
        if (!mStarted)
        {
            m_resequence = true;
            return;
        }
        // Get the list of objects to work with
        Transform myTrans = transform;
        if (myTrans.childCount == 0) return;

        int x = 0, y = 0;

        // Run through all the children
        for (int i = 0; i < myTrans.childCount; ++i)
        {
            Vector3 preChildPos;
            Transform preChild;
            // The previous sibling is used even when it is inactive, so spacing after a hidden
            // child uses that child's position and size.
            if (i == 0)
            {
                preChildPos = Vector3.zero;
                preChild = null;
            }
            else
            {
                preChildPos = myTrans.GetChild(i - 1).localPosition;
                preChild = myTrans.GetChild(i - 1);
            }

            Transform t = myTrans.GetChild(i);

            float childWidth = t.GetComponent<WidthOrHeight>().Width;
            float childHeight = t.GetComponent<WidthOrHeight>().Height;

            float preChildHeight = 0;
            float preChildWidth = 0;
            if(preChild != null)
            {
                preChildHeight = preChild.GetComponent<WidthOrHeight>().Height;
                preChildWidth = preChild.GetComponent<WidthOrHeight>().Width;
            }
            if (NGUITools.GetActive(t.gameObject))
            {
                // Save the current Z so we preserve it

                float depth = t.localPosition.z;
                if (i == 0)
                {
                    // The first child goes to the origin, including z = 0.
                    t.localPosition = (arrangement == Arrangement.Horizontal) ? preChildPos : preChildPos;

                }
                else
                {
                    // Adding half of each size difference spaces the centres by (previous +
                    // current) / 2: widths 100 then 60 after a child at x 0 give 0 + 100 - 20 =
                    // 80.
                    float offsetY = preChildPos.y - preChildHeight - (childHeight - preChildHeight) / 2;
                    float offsetX = preChildPos.x + preChildWidth + (childWidth - preChildWidth) / 2;

                    // The first item of each line gets 0 on the main axis; the cross axis is the
                    // line index times this child's size.
                    t.localPosition = (arrangement == Arrangement.Horizontal) ?
                        new Vector3(offsetX * (x == 0 ? 0 : 1), -childHeight * y, depth) :
                        new Vector3(childWidth * y, offsetY * (x == 0 ? 0 : 1), depth);
                }

                // Move to the next position
                if (++x >= m_maxPerLine && m_maxPerLine > 0)
                {
                    x = 0;
                    ++y;
                }

            }
        }

        // If we need to reposition the panel automatically, do so
        UIDraggablePanel drag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);

        if (drag != null)
        {
            drag.UpdateScrollbars(true);
        }
    }
}
