/*
 * Fetches the contract screen filter data from the server on Start and builds one ConditionSet per
 * JSON entry under m_grid, collecting every condition button in objList. After building, all
 * available buttons are selected, then those missing from the parent's pick list are deselected,
 * so saved choices are restored. The all/none and ascending/descending buttons are paired toggles
 * whose state is kept in isSelectAll and ascOrDesc; Reorder exposes the sort direction.
 */
using LitJson;
using System.Collections.Generic;
using UnityEngine;

public class ConstractConditionSet : MonoBehaviour
{
    List<GameObject> objList;
    public Transform m_grid;
    public GameObject m_conditionInterface;
    public GameObject m_ascBtn;
    public GameObject m_descBtn;
    public GameObject m_allBtn;
    public GameObject m_noneBtn;

    bool isStart;
    bool isSelectAll = true;
    bool ascOrDesc = true;

    public bool Reorder { get { return ascOrDesc; } protected set { ascOrDesc = value; } }

    void Start()
    {
        GameServer.Instance.Request("contractScreen.php?", new WWWForm(), new System.Action<GameServer.Response>(ShowData));
    }

    void ShowData(GameServer.Response res)
    {
        // A failed response leaves the panel unbuilt, so GetAllBtn keeps returning null.
        if (!res.Success)
        {
            return;
        }

        JsonData data = res.Data;
        Init(data);
    }

    public List<GameObject> GetAllBtn()
    {
        return objList;
    }

    public void Init(JsonData data)
    {
        objList = new List<GameObject>();
        for (int i = 0; i < data.Count; i++)
        {
            string title = data[i]["title"].ToString();
            GameObject temp = Instantiate(m_conditionInterface);
            temp.GetComponent<ConditionSet>().Title = title;
            temp.transform.SetParent(m_grid);
            temp.transform.localPosition = Vector3.zero;
            temp.transform.localScale = Vector3.one;
            // Lets dragging on a group's background scroll the draggable panel that is the grid's
            // parent.
            temp.GetComponent<ConditionSet>().m_bg.GetComponent<UIDragPanelContents>().draggablePanel = m_grid.parent.GetComponent<UIDraggablePanel>();
            JsonData skills = data[i]["skills"];
            temp.GetComponent<ConditionSet>().Init(skills);
            objList.AddRange(temp.GetComponent<ConditionSet>().GetObjs());
        }
        m_grid.GetComponent<ContractGrid>().m_resequence = true;

        if (!isStart)
        {
            isStart = true;
        }
        SelectAllBtn(true);
        // isStart is always true at this point, so saved picks are restored after every Init.
        if (isStart)
        {
            PickSaved();
        }
    }

    void PickSaved()
    {
        List<GameObject> pickList = null;
        // If the parent has both components, the SelectConstract list wins because it is read
        // second.
        if (transform.parent.GetComponent<ContractSet>() != null)
        {
            pickList = transform.parent.GetComponent<ContractSet>().GetPickBtn();
        }
        if (transform.parent.GetComponent<SelectConstract>() != null)
        {
            pickList = transform.parent.GetComponent<SelectConstract>().GetPickBtn();
        }
        if (pickList == null)
        {
            return;
        }

        for (int i = 0; i < objList.Count; i++)
        {
            bool isPicked = false;
            for (int k = 0; k < pickList.Count; k++)
            {
                // Compares GameObject instances, so the pick list must hold the same button
                // objects.
                if (objList[i].Equals(pickList[k]))
                {
                    isPicked = true;
                }
            }
            if (!isPicked && objList[i].GetComponent<ConditionBtnSet>().m_isHave)
            {
                // isPicked is false here, so this switches the button to unselected.
                objList[i].GetComponent<ConditionBtnSet>().Init(isPicked);
            }
        }
    }

    void SelectAllBtn(bool selectAll)
    {
        isSelectAll = selectAll;
        if (isSelectAll)
        {
            // Only the opposite action is offered: with everything selected, the none button
            // appears.
            m_allBtn.SetActive(false);
            m_noneBtn.SetActive(true);
        }
        else
        {
            m_allBtn.SetActive(true);
            m_noneBtn.SetActive(false);
        }

        for (int i = 0; i < objList.Count; i++)
        {
            objList[i].GetComponent<ConditionBtnSet>().isSelect(isSelectAll);
        }
    }

    void OnClickSortRule()
    {
        ascOrDesc = !ascOrDesc;
        m_ascBtn.SetActive(ascOrDesc);
        m_descBtn.SetActive(!ascOrDesc);
    }

    void OnClickSelect()
    {
        SelectAllBtn(!isSelectAll);
    }
}
