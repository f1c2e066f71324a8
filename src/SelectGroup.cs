/*
 * A message box that lists card groups as scrollable elements in a grid and returns the chosen id,
 * with optional renaming and creation of groups. Callers add elements, may call setSelectElement
 * to scroll to one, then call ShowGroup with a callback. ShowChangeName decides whether the rename
 * controls and the group count appear, and its flag gates renaming and creation everywhere.
 * Picking an element, cancelling, or confirming a new group's name reports an id through
 * m_onClickCallBack and the inherited m_pfunCallback and destroys the box. Renaming an existing
 * group sends its cards, runes and new name to the server and updates the element label when the
 * reply carries a GroupId.
 */
using System.Collections.Generic;
using UnityEngine;

public class SelectGroup : UIMessageBox
{
    const string m_cstrPrefabSelf = "GUI/CardGroup/SelectGroup";
    public GameObject m_objElement;
    public UIGrid m_ParentGrid;
    public UIDraggablePanel m_Draggablepanel;
    public delegate void OnClickElement(int id);
    public OnClickElement m_onClickCallBack;
    public MonoBehaviour target;

    public UIInput m_inputChangeName;

    /// <summary>
    /// The id of the element last located by setSelectElement; Cancel reports it.
    /// </summary>
    int m_n32SelectID = 0;
    /// <summary>
    /// The group id the name input is aimed at. OnChangeNameOK creates a group or renames one
    /// depending on whether a group exists for this id.
    /// </summary>
    int m_tmpID = 0;

    /// <summary>
    /// Element ids in insertion order. OnChangeName maps a scroll position to an index into this
    /// list, so it assumes the grid shows elements in that same order.
    /// </summary>
    List<int> m_listID = new List<int>();

    public GameObject m_ChangeBtn;

    bool m_bCanChangeName;

    public UILabel m_CardGroupNum;

    int m_listIndex = -1;

    public Transform m_transCenter;
    public Transform m_transEdge;

    public Transform m_transPrepare;

    protected override void OnLoad(UISystem.Navigation op)
    {
        // Resets the rename input and the id list, and hooks the centering callback so that the
        // rename button follows whichever element is centered after a drag.
        m_inputChangeName.transform.parent.gameObject.SetActive(false);
        m_listID.Clear();
        m_Draggablepanel.GetComponentInChildren<UICenterOnChild>().onFinished = onPanelDragFinished;
        ShowChangeName(false);
    }

    //panel拖拽结束
    public void onPanelDragFinished()
    {
        GameObject temp = m_Draggablepanel.GetComponentInChildren<UICenterOnChild>().centeredObject;
        if (temp != null)
        {
            SelectGroupElement item = temp.GetComponent<SelectGroupElement>();
            UserCardGroup _tmpCardGroupData = UserData.Instance.CardGroup.GetUserCardGroup(item.ID.ToString());
            // The rename button is shown only when renaming is enabled and the centered element's
            // id matches an existing group of Type 0.
            if (m_bCanChangeName && _tmpCardGroupData != null && _tmpCardGroupData.Type == 0)
            {
                m_ChangeBtn.SetActive(true);
            }
            else
            {
                m_ChangeBtn.SetActive(false);
            }
        }
    }

    ////添加元素
    /// <summary>
    /// 添加元素
    /// </summary>
    /// <param name="txt">txt.</param>
    /// <param name="id">item 的ID.</param>
    /// <param name="isStrID">True 是字符串ID,False 显示txt的名字.</param>
    /// <param name="color">Color.</param>
    public void AddElement(string txt, int id, bool isStrID, Color color)
    {
        // The new element is parented to the grid, but the grid is not repositioned here;
        // setSelectElement repositions it before searching.
        m_listID.Add(id);
        GameObject element = Instantiate(m_objElement);
        element.transform.parent = m_ParentGrid.transform;
        element.transform.localPosition = new Vector3(0f, 0f, -1f);
        element.transform.localScale = Vector3.one;
        SelectGroupElement item = element.GetComponent<SelectGroupElement>();
        item.m_SelectGroup = this;
        item.Init(m_transCenter.position.y, m_transEdge.position.y, m_transPrepare.position.y);
        if (isStrID)
        {
            item.SetTxt(id, txt, color);

        }
        else
        {
            item.SetNameTxt(id, txt, color);
        }
    }
    //添加元素
    public void AddElement(string txt, int id)
    {
        AddElement(txt, id, true);
    }

    public void AddElement(string txt, int id, bool isStrID)
    {
        AddElement(txt, id, isStrID, Color.white);
    }


    ////根据ID定位Element
    public void setSelectElement(int id)
    {
        DebugLog.Log("========"+id);
        // Repositions first so child order and positions include every added element, then scrolls
        // by one cellHeight per index: a cellHeight of 80 at index 3 moves the panel 240 units. If
        // no element has the id, nothing changes.
        m_ParentGrid.Reposition();
        for (int i = 0; i < m_ParentGrid.transform.childCount; i++)
        {
            SelectGroupElement item = m_ParentGrid.transform.GetChild(i).GetComponent<SelectGroupElement>();
            if (item != null && item.ID == id)
            {
                UserCardGroup _tmpCardGroupData = UserData.Instance.CardGroup.GetUserCardGroup(item.ID.ToString());
                if (m_bCanChangeName && _tmpCardGroupData != null && _tmpCardGroupData.Type == 0)
                {
                    m_ChangeBtn.SetActive(true);
                }
                else
                {
                    m_ChangeBtn.SetActive(false);
                }
                m_n32SelectID = id;
                m_Draggablepanel.MoveRelative(new Vector3(0f, m_ParentGrid.cellHeight * i, 0f));
                return;
            }

        }
    }

    public void EnableSelfReset()
    {
        if (target != null)
        {
            target.enabled = true;
        }
    }

    public void ShowGroup(OnClickElement callback)
    {
        m_onClickCallBack = callback;
        base.gameObject.SetActive(true);
        // The count label reads the current number of groups over the limit for the player's
        // level, such as "3/5", and is updated only when renaming is enabled.
        int cgNum = UserInfo.CardGroupNumThatLevel(UserData.Instance.Info.Level);
        if (m_bCanChangeName)
        {
            m_CardGroupNum.text = UserData.Instance.CardGroup.TotalGroupNums + "/" + cgNum.ToString();
        }

    }

    public void OnSelectGroupClickElement(int id)
    {
        Debug.LogWarning("id" + id);
        // While renaming is enabled, an id with no existing group starts creation. The id is
        // remembered, the input is prefilled with the next free name, and no callback fires until
        // OnChangeNameOK. An id of -1 always skips this.
        if (id != -1 && m_bCanChangeName && UserData.Instance.CardGroup.GetUserCardGroup(id.ToString()) == null)
        {
            Debug.LogWarning("id1" + id);
            m_tmpID = id;
            m_inputChangeName.text = UserData.Instance.CardGroup.NextAvailableName;
            m_inputChangeName.transform.parent.gameObject.SetActive(true);
            return;
        }
        if (m_onClickCallBack != null)
        {
            m_onClickCallBack(id);
        }
        if (m_pfunCallback != null)
        {
            // m_pfunCallback receives the id offset by 2, so id 5 becomes 7, while Cancel passes
            // 0.
            m_pfunCallback(id + 2);
        }
        UISystem.Instance.DestroyMessageBox(this.gameObject);
    }


    void OnClick()
    {
        Cancel();
    }


    public override void Cancel()
    {
        // The box is destroyed before anything is reported. Then m_onClickCallBack gets the last
        // id from setSelectElement, m_pfunCallback gets 0 and is cleared.
        UISystem.Instance.DestroyMessageBox(this.gameObject);
        if (m_onClickCallBack != null)
        {
            m_onClickCallBack(m_n32SelectID);
        }
        if (m_pfunCallback != null)
        {
            m_pfunCallback(0);
        }
        m_pfunCallback = null;
    }


    public void ShowChangeName(bool show)
    {
        // Always hides the name input. The flag stored below gates the rename button, the count
        // label and the creation of new groups.
        m_inputChangeName.transform.parent.gameObject.SetActive(false);
        if (show)
        {
            m_ChangeBtn.SetActive(true);
            m_CardGroupNum.transform.parent.gameObject.SetActive(true);
        }
        else
        {
            m_ChangeBtn.SetActive(false);
            m_CardGroupNum.transform.parent.gameObject.SetActive(false);
        }
        m_bCanChangeName = show;
    }

    public void OnChangeName()
    {
        // The element index is the panel's vertical offset divided by cellHeight and rounded: an
        // offset of -260 with a cellHeight of 100 gives 2.6 and index 3.
        float fRelative = Mathf.Abs(m_Draggablepanel.transform.localPosition.y) / m_ParentGrid.cellHeight;
        int nIndex = Mathf.RoundToInt(fRelative);
        DebugLog.Log("=========: " + fRelative + "  " + nIndex);
        if (nIndex >= 0 && nIndex < m_listID.Count)
        {
            UserCardGroup group = UserData.Instance.CardGroup.GetUserCardGroup(m_listID[nIndex].ToString());
            if (group != null)
            {
                if (group.Type == 1)//自动组不能改名
                {
                    return;
                }
                m_listIndex = nIndex;
                m_inputChangeName.text = group.Name;
                m_inputChangeName.transform.parent.gameObject.SetActive(true);
                // If GroupId is not numeric, TryParse leaves m_tmpID at 0.
                int.TryParse(group.GroupId, out m_tmpID);
            }
            else
            {
                m_tmpID = 0;
            }
        }
        else
        {
            // An out-of-range index clears m_listIndex but keeps the previous m_tmpID.
            m_listIndex = -1;
        }
    }

    public void OnChangeNameOK()
    {
        DebugLog.Log("m_tmpID-----: " + m_tmpID);
        DebugLog.Log("m_n32SelectID-----: " + m_n32SelectID);
        // No group for m_tmpID means the input was opened for a new group. The name is then handed
        // over in UserCardGroups.m_strTmpName and the box closes with the usual callbacks instead
        // of sending a server request. An empty name does nothing in either case.
        bool isNew = false;
        UserCardGroup group = UserData.Instance.CardGroup.GetUserCardGroup(m_tmpID.ToString());
        if (group == null)
        {
            isNew = true;
        }
        string name = m_inputChangeName.text;
        if (string.IsNullOrEmpty(name))
            return;
        if (isNew)
        {
            UISystem.Instance.DestroyMessageBox(this.gameObject);
            UserCardGroups.m_strTmpName = name;
            if (m_onClickCallBack != null)
            {
                m_onClickCallBack(m_tmpID);
            }
            if (m_pfunCallback != null)
            {
                m_pfunCallback(m_tmpID + 2);
            }
            return;
        }
        // Card ids are joined with underscores, ids from GetUserCardIDs(false) first and those
        // from GetUserCardIDs(true) after, with empty slots skipped: ["12", "", "7"] then ["9"]
        // gives "12_7_9". Rune ids are joined the same way.
        string[] cardIDs = group.GetUserCardIDs(false);
        string cardID = "";
        if (cardIDs != null)
        {
            for (int i = 0; i < cardIDs.Length; i++)
            {
                if (!string.IsNullOrEmpty(cardIDs[i]))
                {
                    if (cardID != "")
                        cardID += "_";
                    cardID += cardIDs[i];
                }
            }
        }
        string[] missCardids = group.GetUserCardIDs(true);
        for (int i = 0; i < missCardids.Length; i++)
        {
            if (!string.IsNullOrEmpty(missCardids[i]))
            {
                if (cardID != "")
                    cardID += "_";
                cardID += missCardids[i].ToString();
            }
        }
        string[] runeids = group.GetUserRuneIDs();
        string runeID = "";
        if (runeids != null)
        {
            for (int i = 0; i < runeids.Length; i++)
            {
                if (!string.IsNullOrEmpty(runeids[i]))
                {
                    if (runeID != "")
                        runeID += "_";
                    runeID += runeids[i].ToString();
                }
            }
        }

        // Loading starts here and ends in NetRSetCardGroup, which receives the server reply.
        UISystem.Instance.StartLoading(this.gameObject);
        WWWForm wf = new WWWForm();
        wf.AddField("Type", group.Type);
        wf.AddField("Cards", cardID);
        wf.AddField("GroupId", group.GroupId);
        wf.AddField("Runes", runeID);
        wf.AddField("Name", name);
        GameServer.Instance.Request("card.php?do=SetCardGroup", wf, NetRSetCardGroup);
    }

    void NetRSetCardGroup(GameServer.Response ret)
    {
        // Loading ends whatever the result. On failure the name input stays open.
        UISystem.Instance.OnLoadOK(this.gameObject);
        if (ret.Success)
        {
            m_inputChangeName.transform.parent.gameObject.SetActive(false);
            // The local name and the element label are updated only when the reply holds data with
            // a GroupId that matches a known group, using the text still in the input.
            if (ret.Body.Contains("data") && ret.Data.Contains("GroupId"))
            {

                UserCardGroup cardGroup = UserData.Instance.CardGroup.GetUserCardGroup(ret.Data["GroupId"].ToString());
                string groupname = m_inputChangeName.text;
                if (cardGroup != null && !string.IsNullOrEmpty(groupname))
                {
                    cardGroup.Name = groupname;
                    setSelectName(cardGroup.GroupId, groupname);
                }
            }
            DebugLog.Log("--------: " + ret.Data.ToJson());
        }
    }
    /////根据组iD修改item的组名,主要是在修改组名时调用
    private void setSelectName(string groupid, string groupName)
    {
        DebugLog.Log("========" + groupid);
        // Empty arguments change nothing. Only the first element whose ID string equals groupid is
        // renamed.
        if (string.IsNullOrEmpty(groupid) || string.IsNullOrEmpty(groupName))
        {
            return;
        }
        m_ParentGrid.Reposition();
        for (int i = 0; i < m_ParentGrid.transform.childCount; i++)
        {
            SelectGroupElement item = m_ParentGrid.transform.GetChild(i).GetComponent<SelectGroupElement>();
            if (item != null)
            {
                if (groupid.Equals(item.ID.ToString()))
                {
                    item.SetNameTxt(item.ID, groupName);
                    return;
                }
            }

        }
    }



    public void OnChangeNameCancel()
    {
        // Only hides the input; m_tmpID keeps its value until the input is opened again.
        m_inputChangeName.transform.parent.gameObject.SetActive(false);
    }
}
