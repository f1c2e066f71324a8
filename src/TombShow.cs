/*
 * Fills and shows a draggable grid of graveyard cards. SetCards clears the grid, loads the card
 * prefab asynchronously, creates one FightCard per entry set to the Cemetery status, and
 * repositions the grid. Show toggles the anchor. Hiding also moves the panel to y 90 and clears
 * the cards, and on the next tick the scroll panel's x is clamped to at least -90.
 */
using UnityEngine;
using System.Collections.Generic;

public class TombShow : MonoBehaviour 
{
    public UIDraggablePanel m_pobjShowPanel;
    public UIGrid m_pobjGrid;

    public bool show
    {
        get { return GetComponent<UIAnchor>().enabled; }
    }

	/// <summary>
	/// Cards are added newest first; the name holds the position from 1, zero-padded to one width
	/// so that the grid's name sort keeps 10 after 9.
	/// </summary>
	public void SetCards(List<FighterBase.CardData> list)
    {
        Clear();

        ResourceSystem.LoadAsync("GUI/Battle/Prefabs/TombCard", (prefab) =>
        {
            for (int i = list.Count - 1; i >= 0; i--)
            {
                var go = Instantiate(prefab) as GameObject;
                go.transform.parent = m_pobjGrid.transform;
                go.transform.localPosition = Vector3.zero;
                go.transform.localScale = Vector3.one;
                // For a list of 12 the width is 2, so list[11] becomes "01" and list[0] becomes
                // "12".
                go.name = (list.Count - i).ToString().PadLeft(list.Count.ToString().Length, '0');

                var card = go.GetComponent<FightCard>();
                card.Init(list[i]);
                card.SetStatus(FighterBase.CardData.Status.Cemetery);
            } 

            m_pobjGrid.Reposition();
        });
    }

    public void Show(bool flag)
    {
        GetComponent<UIAnchor>().enabled = flag;

        if (!flag)
        {
            Vector3 pos = this.transform.localPosition;
            pos.y = 90;
            this.transform.localPosition = pos;
            Clear();
        }

        // Runs on the next tick, so that any repositioning in between has already happened when
        // the scroll is clamped to x = -90.
        GameClient.Instance.NextTick(() => {
            if (m_pobjShowPanel.transform.localPosition.x < -90)
            {
                m_pobjShowPanel.transform.localPosition = new Vector3(-90, m_pobjShowPanel.transform.localPosition.y, m_pobjShowPanel.transform.localPosition.z);
            }
        });
    }

    /// <summary>
    /// Destroy only takes effect at the end of the frame, so childCount stays stable during the
    /// loop. DetachChildren then empties the grid at once, before a new SetCards adds cards.
    /// </summary>
    void Clear()
    {
        for (int i = 0; i < m_pobjGrid.transform.childCount; i++)
        {
            Destroy(m_pobjGrid.transform.GetChild(i).gameObject);
        }

        m_pobjGrid.transform.DetachChildren();
    }

    void OnClickClose()
    {
        Show(false);
    }
}
