/*
 * Runs the battle-record window. OnLoad requests records with loading shown. In the reply, the
 * first FightRecords entry fills the player summary and the remaining entries become FightRecord
 * rows in the grid. SelectRecord keeps one selected row and cancels the previous one. The battle
 * and friend-request buttons act on that row. After a battle, the rows are destroyed and the
 * records are requested again. The class button opens a picker whose choice filters the rows by
 * record type.
 */
using UnityEngine;
using System;

using GameDefine;

/// <summary>
/// 战报界面脚本!
/// </summary>
public class Menu_FightRecord : UIWindow {
    // 玩家的头像，名字，等级，胜率，场宽。
    public UITexture m_objHeaderTex;
    public UILabel m_objName;
    public UILabel m_objLevel;
    public UILabel m_objRate;
    public UILabel m_objCnt;

    // 战报列表的可拖动窗口。
    public UIDraggablePanel m_objDraagablePanel;
    // 战报实例列表预设/。
    public GameObject m_objFightRecord;
    // 列表网格。
    public UIGrid m_objGrids;

    // 记录下当前选中的战报实例。
    FightRecord m_objSelectRecord;

    /// <summary>
    /// These are label keys for the class picker. The index chosen comes back as the filter id, and
    /// 0 means all.
    /// </summary>
    string[] m_strRecordClass;
    // 记录下的所有战报实例。
    FightRecord[] m_objRecords;

    #region 所有UI响应函数【类代码块必备的函数。】
    /// <summary>
    /// UIwindow会自动调用。当一个窗口被第一次载入的时候调用一次。
    /// 当窗口再次被载入的时候是不会调用的。很重要。
    /// </summary>
    protected override void OnLoad(UISystem.Navigation op) {
        // The order matters. OnClickRecordClass compares the chosen index, as a string, with each
        // row's GetRecordType, so entries 1 to 4 must sit at positions matching their type codes.
        m_strRecordClass=new string[5];
        m_strRecordClass[0]="Label_all";
        m_strRecordClass[1]="Label_ziqc";
        m_strRecordClass[2]="Label_pwz";
        m_strRecordClass[3]="xiuxianmoshi";
        m_strRecordClass[4]="jingjimoshi";
            
        // Loading stays shown until OnAckGetFightRecords calls OnLoadOK.
        op.startLoading = true;
        GameServer.Instance.Request("record.php?do=GetFightRecord", null, OnAckGetFightRecords);
    }

    /// <summary>
    /// 从服务器获取战报。
    /// </summary>
    void OnAckGetFightRecords(GameServer.Response res) {
        // 告诉管理器。
        UISystem.Instance.OnLoadOK(gameObject);

        // On failure the window navigates back instead of showing an empty list.
        if (res.NetError || !res.Success) {
            UISystem.Instance.Backward(gameObject, null);
            return;
        }
       


        // 选中ui对象为空。
        SelectRecord(null);

        // 填充头部数据。

        m_objName.text = res.Data["FightRecords"][0]["NickName"].ToString();
        m_objLevel.text = res.Data["FightRecords"][0]["Level"].ToString();
        
        // A total of zero shows "--", which also avoids dividing by zero.
        if (int.Parse(res.Data["FightRecords"][0]["Total"].ToString())==0)
        {
            m_objRate.text = "--";
        }
        else
        {
            // The rate uses integer division, so the result rounds down. For example, 7 wins out
            // of 9 gives 700 / 9 = 77, shown as "77%".
            m_objRate.text = (int.Parse(res.Data["FightRecords"][0]["Win"].ToString()) * 100 / int.Parse(res.Data["FightRecords"][0]["Total"].ToString())).ToString() + "%";
        }
       
        m_objCnt.text = res.Data["FightRecords"][0]["Total"].ToString();

        // The avatar path is built from the Avatar and Sex fields.
        ResourceSystem.LoadAsync(
            Common.GetCardHeadPath(res.Data["FightRecords"][0]["Avatar"].ToString(), res.Data["FightRecords"][0]["Sex"].ToString()),
            delegate(UnityEngine.Object asset) {
                m_objHeaderTex.mainTexture = asset as Texture;
            });
        #region 战报实例创建
        // 战报实例创建。
        if (m_objRecords != null) {
            for (int i = 0; i < m_objRecords.Length; i++) {
                Destroy(m_objRecords[i].gameObject);
            }
            m_objRecords = null;
            // Destroy takes effect later, so DetachChildren takes the old rows out of the grid
            // now. The following Reposition then lays out only the new rows.
            m_objGrids.gameObject.transform.DetachChildren();
        }
        // The array is one shorter than the list because entry 0 is the summary. A reply holding
        // only the summary gives an empty array.
        m_objRecords = new FightRecord[res.Data["FightRecords"].Count-1];
        for (int i = 1; i < res.Data["FightRecords"].Count; i++) {
            m_objRecords[i-1] = Instantiate(m_objFightRecord).GetComponent<FightRecord>();
            m_objRecords[i-1].gameObject.transform.parent = m_objGrids.transform;
            m_objRecords[i-1].gameObject.transform.localPosition = new Vector3(0, 0, 0);
            m_objRecords[i-1].gameObject.transform.localScale = Vector3.one;
            // Names are padded to six digits, so name order matches list order. For example, index
            // 12 becomes "000012".
            m_objRecords[i-1].gameObject.name = (i-1).ToString("000000");
            m_objRecords[i-1].Init(res.Data["FightRecords"][i], this);
        }
        m_objGrids.Reposition();
        RefreshList();
        #endregion
    }

    //选择一个战报实例。
    public void SelectRecord(FightRecord obj) {
        // Selecting the current record again does nothing. Otherwise the previous record's Cancel
        // runs first, and null simply clears the selection.
        if (obj == m_objSelectRecord) return;

        if (m_objSelectRecord != null) m_objSelectRecord.Cancel();
        m_objSelectRecord = obj;
    }

    // 递交列表重新排序行为的方法。
    // 其实有历史局限性问题。更好的方法可能需要再议。
    private void RefreshList() {
        // The position is reset both before and after the grid layout, so the panel ends at its
        // reset position over the new layout.
        m_objDraagablePanel.ResetPosition();
        m_objGrids.Reposition();
        m_objDraagablePanel.ResetPosition();
    }
    #endregion

    #region 界面底部按钮相应函数。
    /// <summary>
    /// UI Event
    /// 点击左下角返回按钮。
    /// </summary>
    void OnClickBack() {
        UISystem.Instance.Backward(gameObject);
    }
    /// <summary>
    /// 点击挑战按钮。
    /// </summary>
    void OnClickBattle() {
        // The battle button does nothing without a selected record.
        if (m_objSelectRecord == null)
        {
            return;
        }
        UISystem.Instance.CreateWindow("GUI/Battle/BattleGround", delegate(UIWindow layer) {
            // The battle is started against the selected record's uid, and OnBattleResult is
            // called when it finishes.
            layer.GetComponent<BattleGroundBase>().StartFreeBattle(OnBattleResult, m_objSelectRecord.GetUid(), false);
        });
    }

    /// <summary>
    /// 战斗结果返回处理。
    /// 返回的时候关闭UI。刷新界面。
    /// </summary>
    void OnBattleResult(bool bWin, LitJson.JsonData result) {
        // The selection is dropped without Cancel because the rows are about to be destroyed.
        m_objSelectRecord = null;

        #region 战报实例创建
        // 战报实例创建。
        if (m_objRecords != null)
        {
            for (int i = 0; i < m_objRecords.Length; i++)
            {
                Destroy(m_objRecords[i].gameObject);
            }
            m_objRecords = null;
            m_objGrids.gameObject.transform.DetachChildren();
        }
        // 获取战报。
        GameServer.Instance.Request("record.php?do=GetFightRecord", null, OnAckGetFightRecords);
        // OnAckGetFightRecords clears this loading with OnLoadOK. On failure it also navigates
        // back.
        UISystem.Instance.StartLoading(gameObject);
        #endregion
    }

    /// <summary>
    /// UI Event
    /// 点击留言按钮
    /// </summary>
    void OnClickFriendApply() {
        // This uses Unity's object truth test, so a destroyed record also counts as no selection.
        if (!m_objSelectRecord)
        {
            return;
        }
        WWWForm form = new WWWForm();
        form.AddField("FUid", m_objSelectRecord.GetUid());
        // The request carries the selected record's uid as FUid.
        GameServer.Instance.Request("friend.php?do=Apply", form, OnAckFriendApply);
        UISystem.Instance.StartLoading(gameObject);
    }

    /// <summary>
    /// 好友申请。。
    /// </summary>
    void OnAckFriendApply(GameServer.Response res) {
        // 告诉管理器。
        UISystem.Instance.OnLoadOK(gameObject);

        // On failure only loading is cleared, and no message is shown.
        if (!res.Success||res.NetError)
        {
            return;
        }
        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab",
            delegate(UIMessageBox layer)
            {
                layer.GetComponent<AlphaBox>().Init("已发送好友申请", "dialog_sclose");
            }
        );
    }

    /// <summary>
    /// 类型选择按钮。
    /// </summary>
    void OnClickClass() {
        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/SelectGroupBox/SelectGroupBoxPrefab",
            delegate(UIMessageBox layer)
            {
                SelectGroup ui = layer.GetComponent<SelectGroup>();
                // All five options are added and option 0 is preselected, whatever filter is
                // currently applied.
                for (int i = 0; i < m_strRecordClass.Length; ++i) ui.AddElement(m_strRecordClass[i], i);// 添加一系列选项。
                ui.setSelectElement(0);// 设定当前选中选项。
                ui.ShowGroup(OnClickRecordClass);// 设置回调函数。
            }
        );
    }

    void OnClickRecordClass(int id)
    {
        for (int i = 0; i < m_objRecords.Length; i++)
        {
            // Id 0 shows every row. Any other id shows only matching rows. For example, id 2 shows
            // rows whose GetRecordType returns "2" and hides the rest.
            if (id == 0 || m_objRecords[i].GetRecordType() == id.ToString())
            {
                m_objRecords[i].gameObject.SetActive(true);
            }
            else if (m_objRecords[i].GetRecordType() != id.ToString())
            {
                m_objRecords[i].gameObject.SetActive(false);
            }
        }

        // RefreshList is deferred with NextTick after the visibility changes.
        GameClient.Instance.NextTick(RefreshList);
    }
    #endregion
}
