/*
 * Drives the mission selection strip. Init reads the clear count and the current mission from
 * ExplorersController, sets each button's ID, callbacks and state, draws the progress bar and then
 * selects a mission. A selection is first sent to the server through SetMission, and the highlight
 * only moves to the chosen button after success. The progress bar places one check mark per
 * mission along the background and scales the foreground to the clear count.
 */
using System.Linq;
using UnityEngine;

public class ExplorersContent : MonoBehaviour {
    public GameObject[] m_btns;

    public GameObject m_objCurrentSelect;

    public GameObject m_objEnemyDescription;

    public Transform m_transBackground;

    public Transform m_transForeground;

    public GameObject m_objCheck;
    private GameObject[] checks;
    /// <summary>
    /// Total and the check array size are both 6; the scroll bar and the selection caps assume six
    /// missions.
    /// </summary>
    private int Total = 6;
    private int currentSelectMission = 99999;
    private int CurrentIndex = 99999;
    private int startIndex = -1;
    public void Init() {
        if (m_btns == null) {
            return;
        }
        CurrentIndex = int.Parse(ExplorersController.Instance.ThroughNum);
        // With no stored mission (0 or less) it selects the next uncleared one, capped at Total.
        // Example: ThroughNum 2 and PresentMission 0 give mission 3, and ThroughNum 6 gives 6.
        currentSelectMission = int.Parse(ExplorersController.Instance.PresentMission) <= 0 ? CurrentIndex + 1 > Total ? Total : CurrentIndex + 1 : int.Parse(ExplorersController.Instance.PresentMission);
        for (int i = 0; i < m_btns.Length; i++) {
            ExplorersBtn script = m_btns[i].GetComponent<ExplorersBtn>();
            script.MissionCallBack = OnMissonClick;
            script.MissionInfoClick = OnClickMissionInfo;
            script.ID = i + 1;
            // Buttons before the clear count are finished, the one at the clear count is unlocked,
            // and later ones are locked.
            if (i < CurrentIndex) {
                script.ChangeState(ExplorersState.FINISHED);
            }
            else {
                script.ChangeState(ExplorersState.LOCK);
                if (i == CurrentIndex) {
                    script.ChangeState(ExplorersState.UNLOCK);
                }
                // When all six are cleared, buttons at or after the clear count take their state
                // from mission 6's first-clear status instead.
                if (CurrentIndex == 6) {
                    if (ExplorersController.Instance.GetMissionAwardByID(CurrentIndex).firstStatus) {
                        script.ChangeState(ExplorersState.FINISHED);
                    }
                    else {
                        script.ChangeState(ExplorersState.UNLOCK);
                    }
                }
            }
        }

        RefalshScrollBar(CurrentIndex, Total);
        OnMissonClick(currentSelectMission);
    }

    /// <summary>
    /// The ID must exist in the award dictionary, since firstStatus is read without a null check. A
    /// mission with first status true and an ID above the next playable one is ignored. Example:
    /// clear count 2 allows up to mission 3, so clicking 5 returns.
    /// </summary>
    private void OnMissonClick(int index) {
        if (ExplorersController.Instance.GetMissionAwardByID(index).firstStatus) {
            if (index > (CurrentIndex == 0 ? 1 : CurrentIndex + 1 > 6 ? 6 : CurrentIndex + 1)) {
                return;
            }
        }
        // Matches the button by ID; SingleOrDefault throws if two buttons share an ID.
        GameObject Btn = m_btns.SingleOrDefault((a) => {
            return index == a.GetComponent<ExplorersBtn>().ID;
        });
        // The highlight is reparented only in the success callback, so a failed request leaves the
        // previous selection shown.
        ExplorersController.Instance.SetMission(Btn.GetComponent<ExplorersBtn>().ID, () => {
            currentSelectMission = index;
            m_objCurrentSelect.SetActive(true);
            m_objCurrentSelect.transform.SetParent(Btn.transform);
            m_objCurrentSelect.transform.localPosition = Vector3.zero;
            m_objCurrentSelect.transform.localScale = Vector3.one;
        });
    }
    private void OnClickMissionInfo(int index) {
        m_objEnemyDescription.SetActive(true);
        m_objEnemyDescription.GetComponent<ExplorersEnemyInfo>().Enter(index);
    }
    /// <summary>
    /// Returns the mission that was last confirmed by the server, or the initial guess from Init.
    /// </summary>
    public string GetCurrentID() {
        return currentSelectMission.ToString();
    }

    /// <summary>
    /// Example: a background x scale of 500 with total 6 gives an offset of 100, so the checks sit
    /// at 0 to 500. A current of 3 scales the foreground to 300, and a current of 6 scales it to
    /// 500, clamped to the last check.
    /// </summary>
    public void RefalshScrollBar(int current, int total) {
        if(m_objCheck == null) {
            return;
        }        
        if(current > total) {
            return;
        }
        // A total of 1 divides by zero here, giving an infinite offset.
        float offset = m_transBackground.localScale.x / (total - 1);
        // The checks are created on the first call only; later calls only update their state.
        if (checks == null) {
            checks = new GameObject[6];
            for (int i = 0; i < total; i++) {
                GameObject check = Instantiate(m_objCheck);
                check.transform.SetParent(m_transBackground.parent);
                check.transform.localPosition = new Vector3(i * offset, 0, 0);
                check.transform.localScale = Vector3.one;
                check.SetActive(true);
                checks[i] = check;
                ChangeSate(check, i < current);
            }
        }
        else {
            for (int i = 0; i < total; i++) {
                ChangeSate(checks[i], i < current);
            }
        }
        if(current == total) {
            m_transForeground.localScale = new Vector3((current - 1) * offset, m_transForeground.localScale.y, m_transForeground.localScale.z);
        }
        else {
            m_transForeground.localScale = new Vector3(current * offset, m_transForeground.localScale.y, m_transForeground.localScale.z);
        }
        startIndex = current;
    }

    /// <summary>
    /// Shows "confirm" and hides "cansle" when the state is true, and the reverse when it is false.
    /// </summary>
    public void ChangeSate(GameObject obj,bool state) {
        obj.transform.Find("confirm").gameObject.SetActive(state);
        obj.transform.Find("cansle").gameObject.SetActive(!state);
    }
}
