/*
 * Builds the lobby cover-card list from menu data and drives the selection panel. Start asks
 * NewMenuData for the data, and Update polls until it has arrived. Enter then spawns one
 * BlockPrefab per card entry and wires its callbacks. Those callbacks update the check boxes, the
 * save and unlock buttons, the message and prop labels, and the harmonious setting. currentSelect,
 * set by card clicks, is what save stores as the default and what the role preview loads.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using LitJson;

public class MenuBlockSetting : MonoBehaviour
{
    public GameObject m_objBlockPrefab;
    public Transform m_objUIGrid;
    public UIDraggablePanel m_objUIList;
    // 大厅卡片里一块一块的
    private List<BlockPrefab> blocks = new List<BlockPrefab>();

    public GameObject m_objKanbanrole;
    public UITexture m_objRoleImg;
    public LitJson.JsonData kanbanGirl;
    public UILabel m_objTalkLabel;
    public UILabel m_objTalkGirl;
    public UILabel m_objPropId;
    public UILabel m_objRoleTip;
    public GameObject m_btnSave;
    public GameObject m_btnUnlock;
    public GameObject m_FailedLabel;
    void Awake()
    {
        // Each Awake overwrites this static handle, so it refers to the newest instance.
        Instace = this;
    }
    private bool ifInit = false;
    void Start()
    {
        ifInit = false;
        NewMenuData.Instance.GetData(transform.parent.gameObject);
    }

    void Update()
    {
        // Enter runs on the first frame after the city data is set. OnGetData sets the card and
        // unlock data in the same call, and ifInit keeps Enter to a single run.
        if (!ifInit && NewMenuData.Instance.m_cityJsonData != null)
        {
            ifInit = true;
            Enter(NewMenuData.Instance.m_blockJsonData, NewMenuData.Instance.m_kanbanUnlock);
        }

    }
    private void Enter(JsonData data, JsonData undata)
    {
        // If "List" is absent, kanbanGirl keeps its earlier value.
        if (NewMenuData.Instance.m_kanbanData.Contains("List"))
        {
            kanbanGirl = NewMenuData.Instance.m_kanbanData["List"];
        }

        var blockData = data;
        IDictionary UnData = undata;
        IDictionary kanbanData = kanbanGirl;
        var blockDataList = new List<DictionaryEntry>();
        var UnlockDataList = new List<DictionaryEntry>();
        var KanbanDataList = new List<DictionaryEntry>();
        foreach (DictionaryEntry item in (IDictionary)blockData)
        {
            blockDataList.Add(item);
        }
        foreach (DictionaryEntry item in UnData)
        {
            UnlockDataList.Add(item);
        }

        foreach (DictionaryEntry item in kanbanData)
        {
            KanbanDataList.Add(item);
        }
        // All three lists are reversed the same way and then paired by index, so entry i of the
        // card, unlock and name data must describe the same card. The unlock and name lists need
        // at least as many entries as the card list.
        blockDataList.Reverse();
        UnlockDataList.Reverse();
        KanbanDataList.Reverse();

        for (int i = 0; i < blockDataList.Count; i++)
        {
            DictionaryEntry blockEntry = blockDataList[i];
            DictionaryEntry unlockEntry = UnlockDataList[i];
            DictionaryEntry kanbanEntry = KanbanDataList[i];


            var go = GameObject.Instantiate(m_objBlockPrefab);
            go.transform.SetParent(m_objUIGrid);
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;
            go.GetComponent<UIDragPanelContents>().draggablePanel = m_objUIList;
            BlockPrefab block = go.GetComponent<BlockPrefab>();
            blocks.Add(block);

            Debug.LogWarning("DefaultID" + PosterGirlController.DefaultID);
            Debug.LogWarning("Key" + PosterGirlController.DefaultID);

            // A card starts selected when its key equals the saved default id; the unlock entry is
            // compared using its own key.
            block.Init(blockEntry, PosterGirlController.DefaultID == blockEntry.Key.ToString(), CompareId);
            block.UnInit(unlockEntry, PosterGirlController.DefaultID == unlockEntry.Key.ToString(), Onunlock, Mainunlock, OnHarmonious);
            block.GirlInit(kanbanEntry, PosterGirlController.DefaultID == blockEntry.Key.ToString(), OnKanbanName);
        }
        // Lays out the new children on the grid once all of them have been added.
        m_objUIGrid.GetComponent<UIGrid>().Reposition();
    }
    public static MenuBlockSetting Instace;

    string currentSelect;
    /// <summary>
    /// The card whose id matches gets a checked box and all others are cleared. currentSelect moves
    /// to the match, and keeps its old value when nothing matches.
    /// </summary>
    void CompareId(string id)
    {
        if (blocks.Count == 0) return;
        for (int i = 0; i < blocks.Count; i++)
        {
            currentSelect = (id.Equals(blocks[i].id)) ? blocks[i].id : currentSelect;
            blocks[i].ChangeState(id.Equals(blocks[i].id));
        }
    }
    /// <summary>
    /// Appends rather than replaces, after a colour tag, so the name follows whatever text the role
    /// tip already holds.
    /// </summary>
    void OnKanbanName(string kanbanname)
    {
        m_objRoleTip.text = m_objRoleTip.text + " [52CCFF]" + kanbanname;
    }
    void OnkanbanMassages(string massages)
    {
        m_objTalkLabel.text = massages;

    }

    /// <summary>
    /// Status "1" shows save and hides unlock; anything else does the reverse.
    /// </summary>
    public void Mainunlock(string isunlock)//解锁在这里
    {
        if (isunlock == "1")
        {
            m_btnUnlock.gameObject.SetActive(false);
            m_btnSave.gameObject.SetActive(true);
        }
        else
        {
            m_btnSave.gameObject.SetActive(false);
            m_btnUnlock.gameObject.SetActive(true);
        }
    }
    public bool harmonious;
    public void OnHarmonious(GetValueStruct harmomious)
    {
        Debug.LogWarning("harmomious" + harmomious.harmonious);
        // The value is also written to PlayerPrefs under "HarmoniousProp", so it persists.
        UserData.Instance.HarmoniousProp = harmomious.harmonious;
        PlayerPrefs.SetString("HarmoniousProp", UserData.Instance.HarmoniousProp);
    }
    /// <summary>
    /// Does the same button switch as Mainunlock, plus showing the card's message. Prop details are
    /// filled only for status exactly "0"; other locked values leave the prop label and role tip
    /// unchanged.
    /// </summary>
    void Onunlock(GetValueStruct getValue)
    {
        if (getValue.isunlock == "1")
        {
            m_btnUnlock.gameObject.SetActive(false);
            m_btnSave.gameObject.SetActive(true);
        }
        else
        {
            m_btnSave.gameObject.SetActive(false);
            m_btnUnlock.gameObject.SetActive(true);
        }
        m_objTalkLabel.text = getValue.message;
        // The prop is looked up for every status, but used only in the "0" branch.
        var propData = Singleton<PropDataBase>.Instance.GetPropDataForID(getValue.deBlockTool);
        if (getValue.isunlock == "0")
        {
            var texture = m_FailedLabel.GetComponentInChildren<UITexture>();
            Common.LoadPropImg(getValue.deBlockTool, texture);
            m_objPropId.text = propData.Name;
            // The role tip is a localised template filled with the prop name; OnKanbanName appends
            // the card name after it on the same click.
            m_objRoleTip.text = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("ui_MenuBlockSetting_1"), propData.Name);
        }
    }
    void OnClickSave()
    {
        // The selected card id, not a list position, becomes the default.
        PosterGirlController.DefaultID = currentSelect;

        //id值  不是 序列
        string _blockID = PosterGirlController.DefaultID;
        MainInterface.Instace.KanbanAmi(_blockID);
        // For an active child, num receives i + 1, and the same assignment also advances i.
        for (int i = 0; i < MainInterface.Instace.childGoArr.Length; i++)
        {
            if (MainInterface.Instace.childGoArr[i].activeInHierarchy)
            {
                MainInterface.Instace.num = i = i + 1;
            }
        }
        // Only users flagged harmonious who hold the prop see the security prompt, and only once
        // per device: its callback logs out, reloads the UI and sets "FirstAcitve", which the
        // HasKey check then skips. Everyone else gets the success box.
        if (UserData.Instance.isHarmoniousUser && !PlayerPrefs.HasKey("FirstAcitve")
            && UserData.Instance.isHaveHarmoniousProp())
        {

            GeneralMessageBoxController.Pop("local_con_imgsecurity", "", (ret) =>
            {
                GameClient.Instance.Logout();
                UISystem.Instance.OnLoadOK(null);
                PlayerPrefs.SetString("FirstAcitve", "1");
            });
        }
        else
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (layer) =>
            {
                layer.GetComponent<AlphaBox>().Init("ui_MenuSaveSuccess", "dialog_sclose");
            });
        }
    }


    private void OnKanbanUnlock()
    {
        m_objKanbanrole.gameObject.SetActive(true);
        // The path is built from currentSelect, so the preview shows the last clicked card, which
        // may not be the saved one.
        ResourceSystem.LoadAsync("UIAtlas/Kanban/" + currentSelect,
                    (tex) => { m_objRoleImg.mainTexture = tex as Texture; });
    }

    private void OnClose()
    {
        m_objKanbanrole.gameObject.SetActive(false);
    }
}
