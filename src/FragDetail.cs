/*
 * Window that lists one FragDetailItem per dictionary entry. Each row is created from a prefab
 * under a grid, then the grid is laid out and the panel scrolled back to its start.
 */
using UnityEngine;
using System.Collections.Generic;

public class FragDetail : UIWindow 
{
    public GameObject m_prefabItem;
	public UIGrid m_gridItem;
    public UIDraggablePanel m_drgpanelItems;
	protected override void OnLoad(UISystem.Navigation op)
	{
	}

    private FragDetailItem NewItem()
    {
        // Zero-padded names such as "009" and "010" sort in creation order. The count already
        // includes the new child, so the first row in an empty grid is named "001".
        var trans = Instantiate(m_prefabItem, m_gridItem.transform).transform;
        trans.name = m_gridItem.transform.childCount.ToString("000");
        trans.localScale = Vector3.one;
        trans.localPosition = Vector3.zero;
        trans.localRotation = Quaternion.identity;
        return trans.GetComponent<FragDetailItem>();
    }

    public void Init(Dictionary<string,LitJson.JsonData> ucid)
    {
        foreach (var curIndex in ucid)
        {
            var item = NewItem();
            item.Init(curIndex.Key.ToString(), curIndex.Value);
        }
        // Layout runs once after all rows exist. Existing children are not removed first.
        m_gridItem.Reposition();
        m_drgpanelItems.ResetPosition();
    }

    private void OnBackButton()
    {
        UISystem.Instance.Backward(gameObject);
    }
}
