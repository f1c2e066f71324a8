/*
 * Lists the pending requests to join the player's legion and lets the player accept or reject one
 * of them. Init shows or hides the agree and reject buttons according to the player's Duty, stores
 * the tab control, and requests the list, and OnAckApplyLegion then rebuilds one row for each
 * entry. Rows report clicks through SetSelect, which keeps a single selected uid and row. Agree
 * and reject both post that uid to the Handle action, and on success the selected row is destroyed
 * and its array slot is set to null. Each request shows loading on the tab control, and each reply
 * hides it before checking the result.
 */
using UnityEngine;

public class LegionApplyInterface : MonoBehaviour {

    public GameObject m_objLegionApplyPanelPrefab;
    public GameObject m_objGrids;
    public GameObject m_objAgreeButton;
    public GameObject m_objRejectButton;
    private string m_strSelectUdid;
    private GameObject m_objSelectLegionApply;
    private GameObject[] m_objApplys;
    private GameObject m_objTabControl;

    public void Init(GameObject tabControl)
    {
        // Duties 1 to 3 enable both buttons and 4 and 5 hide them; any other value leaves the
        // buttons as they already were.
        switch (UserData.Instance.Legion.Duty)
        {
            case 1:
                // 军长
                {
                    m_objAgreeButton.SetActive(true);
                    m_objRejectButton.SetActive(true);
                }
                break;
            case 2:
            case 3:
                // 师长 旅长
                {
                    m_objAgreeButton.SetActive(true);
                    m_objRejectButton.SetActive(true);
                }
                break;
            case 4:
            case 5:
                // 团长 营长
                {
                    m_objAgreeButton.SetActive(false);
                    m_objRejectButton.SetActive(false);
                }
                break;
            default:
                break;
        }
        m_objTabControl = tabControl;

        GameServer.Instance.Request("legion.php?do=ApplyList", null, OnAckApplyLegion);
        UISystem.Instance.StartLoading(m_objTabControl);
    }

    void OnAckApplyLegion(GameServer.Response res)
    {
        UISystem.Instance.OnLoadOK(m_objTabControl);

        // When loading fails, the tab control falls back to My Legion or the list, depending on
        // LegionId, and this panel hides itself.
        if (res.NetError == true || res.Success == false)
        {
            m_objTabControl.GetComponent<LegionTabControl>().ChangeTab();
            gameObject.SetActive(false);
            return;
        }

        // The old selection is cleared before the rebuild, so the stored uid never refers to a row
        // that is about to be destroyed.
        if (m_objSelectLegionApply != null)
        {
            m_objSelectLegionApply.GetComponent<LegionApplyPanel>().Cancel();
            m_objSelectLegionApply = null;
            m_strSelectUdid = null;
        }

        if (m_objApplys != null)
        {
            for (int i = 0; i < m_objApplys.Length; ++i)
                Destroy(m_objApplys[i]);

            // Destroy only takes effect at the end of the frame, so the children are also detached
            // at once to take the old rows out of the grid before the new rows are added.
            m_objGrids.transform.DetachChildren();
            m_objApplys = null;
        }

        // create applys
        m_objApplys = new GameObject[res.Data["Applys"].Count];
        // Only "en" gets the English prefab; "chs" and any other language value load the chs
        // prefab.
        string strPath = "";
        if (GameClient.Instance.m_strLanguage == "chs")
            strPath = "GUI/Society/legion/Apply/LegionApplyPanel_chs";
        else if (GameClient.Instance.m_strLanguage == "en")
            strPath = "GUI/Society/legion/Apply/LegionApplyPanel_en";
        else
            strPath = "GUI/Society/legion/Apply/LegionApplyPanel_chs";
        for (int i = 0; i < res.Data["Applys"].Count; ++i)
        {
            // The callbacks run later, so each one needs its own copy of i; the for-loop variable
            // alone would be shared by all of them.
            int index = i;
            {
                ResourceSystem.LoadAsync(strPath, (Object prefab) =>
                {
                    // If the prefab fails to load, the slot stays null and that entry never gets a
                    // row.
                    if (prefab == null)
                    { DebugLog.LogWarning(strPath + " could not found!"); return; }

                    // Rows can arrive in any order; the slot, the name suffix and the data entry
                    // all follow index, not the order of arrival.
                    m_objApplys[index] = Instantiate(prefab) as GameObject;
                    m_objApplys[index].transform.parent = m_objGrids.transform;
                    m_objApplys[index].transform.localScale = Vector3.one;
                    m_objApplys[index].transform.localPosition = new Vector3(0, 0, -1);
                    m_objApplys[index].transform.localEulerAngles = Vector3.zero;
                    m_objApplys[index].name = "LegionApply" + index.ToString();
                    // The row gets this object so that its click can call SetSelect here.
                    m_objApplys[index].GetComponent<LegionApplyPanel>().Init(res.Data["Applys"][index], this.gameObject);
                    m_objGrids.GetComponent<UIGrid>().Reposition();
                });
            }
        }
        // This runs before the async rows have loaded; each row repositions the grid as it arrives.
        m_objGrids.GetComponent<UIGrid>().Reposition();
    }

    /// <summary>
    /// When a different row is chosen, the previous row's highlight is removed; clicking the same
    /// row again keeps it selected. The stored uid is what agree and reject send.
    /// </summary>
    public void SetSelect(string Uid,GameObject obj)
    {
        if (m_objSelectLegionApply && m_objSelectLegionApply != obj)
        {
            m_objSelectLegionApply.GetComponent<LegionApplyPanel>().Cancel();
        }

        m_strSelectUdid = Uid;
        m_objSelectLegionApply = obj;
    }

    void OnClickBack()
    {
        UISystem.Instance.Backward(m_objTabControl);
    }

    void OnClickAgree()
    {
        // With nothing selected, the click is ignored and no request is sent.
        if (m_strSelectUdid == null || m_strSelectUdid == "")
            return;

        WWWForm form = new WWWForm();
        form.AddField("ApplyUid", m_strSelectUdid);
        // Type "1" is sent here for agree, and OnClickReject sends "2" to the same Handle action.
        form.AddField("Type", "1");
        GameServer.Instance.Request("legion.php?do=Handle", form, OnAckAgree);
        UISystem.Instance.StartLoading(m_objTabControl);
    }

    void OnAckAgree(GameServer.Response res)
    {
        UISystem.Instance.OnLoadOK(m_objTabControl);


        if (res.NetError == true || res.Success == false)
        {
            // On failure the selection and the rows stay as they are, so the player can try again.
            DebugLog.Log("agree friend apply failure");
            return;
        }

        if (m_objApplys != null)
        {
            // delete apply
            for (int i = 0; i < m_objApplys.Length; ++i)
            {
                // The array keeps its length; only the slot holding the handled row becomes null.
                if (m_objApplys[i] == m_objSelectLegionApply)
                {
                    Destroy(m_objSelectLegionApply);
                    m_objSelectLegionApply = null;
                    m_objApplys[i] = null;
                    m_strSelectUdid = null;
                    break;
                }
            }
            m_objGrids.GetComponent<UIGrid>().Reposition();
        }
    }

    void OnClickReject()
    {
        if (m_strSelectUdid == null || m_strSelectUdid == "")
            return;

        WWWForm form = new WWWForm();
        form.AddField("Type", "2");
        form.AddField("ApplyUid", m_strSelectUdid);
        GameServer.Instance.Request("legion.php?do=Handle", form, OnAckDelete);
        UISystem.Instance.StartLoading(m_objTabControl);
    }

    void OnAckDelete(GameServer.Response res)
    {
        UISystem.Instance.OnLoadOK(m_objTabControl);

        if (res.NetError == true || res.Success == false)
        {
            DebugLog.Log("delete friend apply failure");
            return;
        }

        // This is the same removal as in OnAckAgree: the selected row is destroyed, its slot and
        // the selection are cleared, and the grid is laid out again.
        if (m_objApplys != null)
        {
            // delete apply
            for (int i = 0; i < m_objApplys.Length; ++i)
            {
                if (m_objApplys[i] == m_objSelectLegionApply)
                {
                    Destroy(m_objSelectLegionApply);
                    m_objSelectLegionApply = null;
                    m_objApplys[i] = null;
                    m_strSelectUdid = null;
                    break;
                }
            }
            m_objGrids.GetComponent<UIGrid>().Reposition();
        }
    }
}
