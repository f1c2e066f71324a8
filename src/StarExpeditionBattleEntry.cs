/*
 * Transparent window that lists battle entry skills. OnLoad sets the title, takes the grid's
 * collider and measures the item prefab. A caller then passes a JSON array of skill ids to
 * SetEntryTheme, which rebuilds a vertical stack of skill items and sizes the collider to it.
 * SetEntryTheme needs OnLoad to have run first, since it uses the collider and the base height set
 * there.
 */
using UnityEngine;

public class StarExpeditionBattleEntry : UIWindow
{
    public UILabel m_labTitle;
    public GameObject m_objGrids;
    public GameObject itemPrefab;
    public UIDraggablePanel m_objDraggablePanel;
    BoxCollider boxCollider;
    float itemInitialHight;
    protected override void OnLoad(UISystem.Navigation op)
    {
        op.transparent = true;
        op.startLoading = true;
        op.startTransferEffect = false;
        m_labTitle.text = LanguageSystem.Instance.IDTable.GetUIString("StarExpedition_Battle_Entry");

        boxCollider = m_objGrids.GetComponent<BoxCollider>();
        // The base item height is the frame's Y scale plus 20 of spacing. Each item's description
        // height is added later.
        itemInitialHight = itemPrefab.transform.Find("frame").transform.localScale.y + 20f;
    }

    public void SetEntryTheme(LitJson.JsonData data)
    {
        UISystem.Instance.OnLoadOK(gameObject);
        if (m_objGrids.transform.childCount != 0)
        {
            for (int i = 0; i < m_objGrids.transform.childCount; i++)
            {
                Object.Destroy(m_objGrids.transform.GetChild(i).gameObject);
            }
        }
        m_objGrids.transform.localPosition = new Vector3(0f, 0f, 0f);
        boxCollider.size = new Vector3(boxCollider.size.x, 0f, 0f);
        for (int _i = 0; _i < data.Count; _i++)
        {
            // Only ids from 20001 to 30000 inclusive get an item, and each element must parse as
            // an int. Item names keep the original array index, so a skipped id leaves a gap in
            // the names.
            if (int.Parse(data[_i].ToString()) >= 20001 && int.Parse(data[_i].ToString()) <= 30000)
            {
                GameObject item = Instantiate(itemPrefab);
                item.transform.parent = m_objGrids.transform;
                item.GetComponent<DetailSkillItem>().SetThemeSkill(data[_i].ToString(), "0");
                float height = item.transform.Find("skill_discription").gameObject.GetComponent<NGUIHTML>().Height + itemInitialHight;
                // Same stacking as the theme list: the item is placed at the running height, then
                // the collider grows by the item height and is recentred at minus half the total.
                item.transform.localPosition = new Vector3(0f, -boxCollider.size.y, 0f);
                item.transform.localScale = Vector3.one;
                item.name = _i.ToString();
                boxCollider.size += new Vector3(0f, height, 0f);
                boxCollider.center = new Vector3(0f, -boxCollider.size.y * 0.5f, 0f);
            }
        }
    }

    public void CloseBtnClick()
    {
        UISystem.Instance.Backward(gameObject, null);
    }
}
