/*
 * Shows the rewards of one mission: a title chosen by mission ID, a row of first-clear rewards and
 * a row of repeat rewards. Each reward is a CardAwardPrefab built from its JSON entry. The
 * first-clear entries also get a collected overlay based on the award's first status.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class ExplorersAwardItem : MonoBehaviour {
    public GameObject m_awardPrefab;

    public UILabel m_labelTitle;

    public Transform m_firstGrid;

    public Transform m_repeatGrid;

    public UIStretch m_stretch;

    /// <summary>
    /// The loops stop once the index exceeds these counts, so at most 4 first-clear and 5 repeat
    /// rewards are shown.
    /// </summary>
    private int leftCount = 3;
    private int rightCount = 4;
    private List<GameObject> m_listObjs = new List<GameObject>();
    /// <summary>
    /// Destroys the tracked objects and detaches everything under both grids so that a second Init
    /// starts from empty rows.
    /// </summary>
    private void Clear() {
        if (m_listObjs.Count == 0) {
            return;
        }
        for (int i = 0; i < m_listObjs.Count; i++) {
            Destroy(m_listObjs[i]);
        }
        m_firstGrid.DetachChildren();
        m_repeatGrid.DetachChildren();
    }
    /// <summary>
    /// A null award leaves the item unchanged. FirstAward and RepeatAward must be set JSON arrays,
    /// because their Count is read without a check.
    /// </summary>
    public void Init(int id, MissionAward award) {
        if (award == null) {
            return;
        }
        Clear();
        // The title key is "ExplorersAward_" followed by the mission ID, for example
        // "ExplorersAward_3".
        m_labelTitle.GetComponent<StringIDLabel>().stringID = "ExplorersAward_" + id.ToString();
        JsonData firstAward = award.FirstAward;
        JsonData repeatAward = award.RepeatAward;
        bool firstStatus = award.firstStatus;
        bool repeatStatus = award.repeatStatus;
        GameObject obj;
        for (int i = 0; i < firstAward.Count; i++) {
            if (i > leftCount) {
                break;
            }
            obj = Instantiate(m_awardPrefab, m_firstGrid);
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localScale = Vector3.one;
            obj.GetComponent<CardAwardPrefab>().Init(firstAward[i]);
            SetGry(obj, firstStatus);
        }
        m_firstGrid.GetComponent<UIGrid>().repositionNow = true;
        for (int i = 0; i < repeatAward.Count; i++) {
            if (i > rightCount) {
                break;
            }
            obj = Instantiate(m_awardPrefab, m_repeatGrid);
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localScale = Vector3.one;
            obj.GetComponent<CardAwardPrefab>().Init(repeatAward[i]);
        }
        m_repeatGrid.GetComponent<UIGrid>().repositionNow = true;
    }

    /// <summary>
    /// Shares the window's widget container so that this item stretches with the list.
    /// </summary>
    public void SetUiStretch(UIStretch stretch) {
        m_stretch.widgetContainer = stretch.widgetContainer;
    }

    /// <summary>
    /// "shoutong" is always shown. "Get" is shown only when the status is false, and the status is
    /// true when the server sent 0.
    /// </summary>
    private void SetGry(GameObject obj,bool firstSatus = false) {
        obj.transform.Find("shoutong").gameObject.SetActive(true);
        obj.transform.Find("Get").gameObject.SetActive(!firstSatus);
    }
}
