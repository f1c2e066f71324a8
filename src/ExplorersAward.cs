/*
 * Opens the reward list window. On load it takes the reward dictionary decoded by
 * ExplorersController and creates one ExplorersAwardItem per entry. Each item is hooked to the
 * shared stretch and to the scrollable panel of the grid, and the grid is repositioned at the end.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class ExplorersAward : UIWindow {
    public UIStretch m_stretchObj;

    public Transform m_grid;

    public GameObject m_objExplorersAwardItem;

    private Dictionary<int, MissionAward> awardDic;
    protected override void OnLoad(UISystem.Navigation op) {
        Init();
    }

    private void Init() {
        // The dictionary is the controller's own instance, so it reflects the last PassAward that
        // was decoded.
        awardDic = ExplorersController.Instance.GetAwardDic();
        if (awardDic.Count == 0 || awardDic == null) {
            return;
        }
        // The mission IDs are assumed to run from 1 to Count; a missing key makes the dictionary
        // indexer throw KeyNotFoundException.
        for (int i = 0; i < awardDic.Count; i++) {
            GameObject obj = Instantiate(m_objExplorersAwardItem, m_grid);
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localScale = Vector3.one;
            obj.GetComponent<ExplorersAwardItem>().Init(i + 1, awardDic[i + 1]);
            obj.GetComponent<ExplorersAwardItem>().SetUiStretch(m_stretchObj);
            // Each item is linked to the grid's UIDraggablePanel so that dragging an item scrolls
            // the list.
            obj.GetComponent<UIDragPanelContents>().draggablePanel = m_grid.transform.GetComponent<UIDraggablePanel>();
        }
        m_grid.GetComponent<UIGrid>().repositionNow = true;
    }

    #region UI事件
    private void OnAwards() {

    }


    private void Backward() {
        UISystem.Instance.Backward(gameObject);
    }
    #endregion
}
