/*
 * One mission button. It keeps its mission ID and forwards selection and info clicks to the
 * callbacks set by ExplorersContent, and it tints its title and shows or hides the title object
 * for the lock, unlock or finished state.
 */
using System;
using UnityEngine;

public class ExplorersBtn: MonoBehaviour {
    /// <summary>
    /// Both callbacks must be assigned before the button is clicked, because they are invoked
    /// without a null check.
    /// </summary>
    public Action<int> MissionCallBack;

    public Action<int> MissionInfoClick;

    public int ID { get; set; }

    public UITexture m_spriteBtnTitle;

    public UILabel m_labelBtnTitle;

    public GameObject m_objBtnTitle;

    private void OnMissionSelect() {
        MissionCallBack(ID);
    }
    private void OnMissionInfoClick() {
        MissionInfoClick(ID);
    }

    /// <summary>
    /// States outside the three handled ones change nothing.
    /// </summary>
    public void ChangeState(ExplorersState state) {
        switch (state) {
            case ExplorersState.LOCK:
                LockUI();
                break;
            case ExplorersState.UNLOCK:
                UNLockUI();
                break;
            case ExplorersState.FINISHED:
                FinishedUI();
                break;
            default:
                break;
        }
    }
    private void LockUI() {
        // Locked buttons get a light grey title and a hidden title object.
        m_labelBtnTitle.color = new Color(176 / 255f, 176 / 255f, 176 / 255f);
        m_objBtnTitle.SetActive(false);
    }
    private void UNLockUI() {
        m_labelBtnTitle.color = Color.white;
        m_objBtnTitle.SetActive(true);
    }
    private void FinishedUI() {
        // Finished buttons keep the title object visible and use their own title tint.
        m_labelBtnTitle.color = new Color(255 / 255f, 273 / 255f, 136 / 255f);
        m_objBtnTitle.SetActive(true);
    }
}
