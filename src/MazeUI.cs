/*
 * Shows the progress of one maze for a stage and lets the player enter it, reset it or start an
 * automatic clear. Init records the stage and its map ID and requests "maze.php?do=Show".
 * OnGetMazeData stores the reply in m_pobjMazeInfo, and the button handlers read their fields
 * (Clear, Layer, FreeReset, ResetCash, ClearStatus, ClearCash) from it. A successful Show reply
 * must therefore arrive before any button is used. Reset and BuyClear go through confirmation
 * boxes, and a successful reset sends Show again so the screen redraws.
 */
using UnityEngine;
using System;
using LitJson;

/// <summary>
/// 破阵系统主界面
/// </summary>
public class MazeUI : UIWindow
{
	public UILabel m_pobjName;
	public GameObject m_pobjHint;
	public UIButton m_pobjMazeButton;
    public UIButton m_pobjAutoMazeButton;
	public StringIDLabel m_pobjLabelFloor;
	public StringIDLabel m_pobjLabelBrief;
	
	/// <summary>
	/// Set by Init and used again in OnRefresh and OnGetMazeData to look up the stage's map data.
	/// </summary>
	private string m_strStageID;//StageID
	/// <summary>
	/// Map ID of the stage, sent as MapStageId by the Show, Reset and BuyClear requests.
	/// </summary>
	private string m_strMazeMapID;
	/// <summary>
	/// Body of the last successful Show reply; it stays null until the first reply arrives.
	/// </summary>
	private JsonData m_pobjMazeInfo;
	
	protected override void OnLoad(UISystem.Navigation op)
	{
        // The auto-clear button stays hidden until OnGetMazeData finds the maze unfinished.
        m_pobjAutoMazeButton.gameObject.SetActive(false);
		op.startLoading = true;
	}
	
	protected override void OnRefresh(UISystem.Navigation op)
	{
		// Reloads with m_strStageID, so Init must have run before the window is refreshed.
		op.startLoading = true;
        m_pobjAutoMazeButton.gameObject.SetActive(false);
		WWWForm post = new WWWForm();
        MapDataBase.StageData stageData = Singleton<MapDataBase>.Instance.GetStageData(m_strStageID);
        post.AddField("MapStageId", stageData.MapID);
        GameServer.Instance.Request("maze.php?do=Show", post, OnGetMazeData);
	}
	
	//进入破阵系统
	public void Init(string stageID)
	{
		//重置说明文字
		m_pobjLabelBrief.stringID = "mazeInfo";

        //主副本的传过来的是关卡ID，活动副本传过来的是副本ID
		m_strStageID = stageID;
        MapDataBase.StageData stageData = Singleton<MapDataBase>.Instance.GetStageData(stageID);
        m_strMazeMapID = stageData.MapID;
		//设置名字
		m_pobjName.text = stageData.Name;
		// The loading state ends in OnGetMazeData through OnLoadOK, on success and on failure
		// alike.
		UISystem.Instance.StartLoading(gameObject);
		WWWForm post = new WWWForm();
		post.AddField("MapStageId", m_strMazeMapID);
		GameServer.Instance.Request("maze.php?do=Show", post, OnGetMazeData);
	}
	
	void OnGetMazeData(GameServer.Response ret)
	{
        UISystem.Instance.OnLoadOK(gameObject);
        // A failed Show request closes the window, because every handler needs m_pobjMazeInfo.
        if (!ret.Success) 
		{
            UISystem.Instance.Backward(gameObject);
			return;
		}
	
	    m_pobjMazeInfo = ret.Data;
        MapDataBase.StageData stageData = Singleton<MapDataBase>.Instance.GetStageData(m_strStageID);
        MapDataBase.MapData mapData = Singleton<MapDataBase>.Instance.GetMapData(stageData.MapID);
        // Layer is parsed from its text form, so a number and a numeric string both work.
        int nCurLayer = int.Parse(m_pobjMazeInfo["Layer"].ToString());
        // The maze counts as passed only when Clear equals 1; any other value leaves it in
        // progress.
        bool bPassed = m_pobjMazeInfo["Clear"].Equals(1);

        if (bPassed)
        {
            m_pobjLabelFloor.stringID = "ui_maze_passed";
            // The reset hint appears only when free resets remain. For example, FreeReset "2"
            // shows it and "0" hides it.
            m_pobjHint.SetActive(int.Parse(m_pobjMazeInfo["FreeReset"].ToString()) > 0);
            m_pobjAutoMazeButton.gameObject.SetActive(false);
        }
        else
        {
            m_pobjHint.SetActive(false);
            m_pobjLabelFloor.gameObject.SetActive(true);
            m_pobjLabelFloor.stringID = "ui_maze_curFloor";
            // Fills the floor label with the current layer. Layer 3 gives the text "3".
            m_pobjLabelFloor.Format(new string[] {nCurLayer.ToString()});
            m_pobjAutoMazeButton.gameObject.SetActive(true);
        }
		
        // When the maze is passed, the button is disabled, grayed out and loses its scale effect,
        // so it looks and acts inactive.
        m_pobjMazeButton.enabled = !bPassed;
        Common.setGrayColor(m_pobjMazeButton.gameObject, bPassed);
        m_pobjMazeButton.GetComponent<UIButtonScale>().enabled = !bPassed;

        GuideSystem.Instance.OnEvent(GuideEvent.EnterMaze);
	}
	
	//点击破阵图标进入具体子界面
	void OnStartMaze()
	{
        // A passed maze only shows a notice box; otherwise MazeShow opens at the layer the server
        // reported.
        if (m_pobjMazeInfo["Clear"].Equals(1))
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", delegate(UIMessageBox layer)
            {
                AlphaBox a = layer.GetComponent<AlphaBox>();
                a.Init("mazePass", "dialog_sclose");
            });
        }
        else
        {
            UISystem.Instance.CreateWindow("GUI/Maze/MazeShow", delegate(UIWindow layer)
            {
                MazeShow a = layer.GetComponent<MazeShow>();
                a.Init(m_strStageID, int.Parse(m_pobjMazeInfo["Layer"].ToString()));
            });
        }
	}
	
	void OnResetMaze()
	{
        // With free resets left, Reset is sent at once. Otherwise a box shows the ResetCash cost,
        // and OnConfirmReset sends the request only if the player agrees.
        if (int.Parse(m_pobjMazeInfo["FreeReset"].ToString()) > 0)
        {
			UISystem.Instance.StartLoading(gameObject);
			WWWForm post = new WWWForm();
			post.AddField("MapStageId", m_strMazeMapID);
			GameServer.Instance.Request("maze.php?do=Reset", post, OnResetResponse);
        }
        else
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelRechargeBoxPrefab", delegate (UIMessageBox layer) {
                AgreeCancelRechargeBox box = layer.GetComponent<AgreeCancelRechargeBox>();
                box.SetCallback(OnConfirmReset);
                box.Init("mazeResetCost", new string[] { m_pobjMazeInfo["ResetCash"].ToString() });
            });
	}

    void OnAutoMaze()
    {
        // Payment applies only when ClearStatus is "0" and ClearCash is not "0". With ClearCash
        // 50, a player with 30 cash sees the not-enough box, while one with 80 gets a
        // confirmation. Any other status opens the auto-clear window directly.
        if (m_pobjMazeInfo["ClearStatus"].ToString() == "0" && m_pobjMazeInfo["ClearCash"].ToString() != "0")
        {
            if (UserData.Instance.Info.Cash < int.Parse(m_pobjMazeInfo["ClearCash"].ToString()))
            {
                UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/CancelRechargeBoxPrefab", delegate(UIMessageBox layer)
                {
                    CancelRechargeBox tmp = layer.GetComponent<CancelRechargeBox>();
                    tmp.Init("没有足够的游戏币");
                });
                return;
            }
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelBoxPrefab", delegate(UIMessageBox layer)
            {
                var box = layer.GetComponent<AgreeCancelBox>();
                box.Init("UI_MazeUI_Cost_Tips");
                box.Format(new string[] { m_pobjMazeInfo["ClearCash"].ToString() });
                box.SetCallback(OnClickSureStartReset);
            });
        }
        else
        {
            UISystem.Instance.CreateWindow("GUI/Maze/AutoMazeInterface", delegate (UIWindow obj) {
                obj.GetComponent<AutoMazeInterface>().Init(m_strStageID);
            });
        }
    }

    void OnClickSureStartReset(int ret)
    {
        // Only the "sure" result sends BuyClear; any other choice does nothing.
        if (ret == (int)AgreeCancelBox.BoxStatus.sure)
        {
            UISystem.Instance.StartLoading(gameObject);
            WWWForm post = new WWWForm();
            post.AddField("MapStageId", m_strMazeMapID);
            GameServer.Instance.Request("maze.php?do=BuyClear", post, OnBuyClear);
        }
    }

    void OnBuyClear(GameServer.Response ret)
    {
        UISystem.Instance.OnLoadOK(gameObject);
        // On failure only the loading state ends, and the auto-clear window is not opened.
        if (ret.Success)
            UISystem.Instance.CreateWindow("GUI/Maze/AutoMazeInterface", delegate (UIWindow obj) {
                obj.GetComponent<AutoMazeInterface>().Init(m_strStageID);
            });
    }
	
	void OnConfirmReset(int ret)
	{
        if (ret == (int)AgreeCancelRechargeBox.BoxStatus.sure)
		{
			UISystem.Instance.StartLoading(gameObject);
			WWWForm post = new WWWForm();
			post.AddField("MapStageId", m_strMazeMapID);
			GameServer.Instance.Request("maze.php?do=Reset", post, OnResetResponse);
		}
	}
	
	void OnResetResponse(GameServer.Response ret)
	{
        UISystem.Instance.OnLoadOK(gameObject);
        if (ret.Success)
		{
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", delegate (UIMessageBox layer) {
                AlphaBox box = layer.GetComponent<AlphaBox>();
                box.Init("mazeReset", "dialog_sclose");
                box.setFormatInfo(new string[] { m_pobjMazeInfo["Name"].ToString() });
            });
			// m_pobjMazeInfo still holds the values from before the reset, so FreeReset <= 0 means
			// this reset was paid. Cash is reduced locally by ResetCash, for example 100 - 20 =
			// 80.
			if (int.Parse(m_pobjMazeInfo["FreeReset"].ToString()) <= 0)
            {
                int need = int.Parse(m_pobjMazeInfo["ResetCash"].ToString());
                UserData.Instance.Info.Cash -= need;
            }
            
            //重置后直接请求刷新界面
            UISystem.Instance.StartLoading(gameObject);
            WWWForm post = new WWWForm();
            MapDataBase.StageData stageData = Singleton<MapDataBase>.Instance.GetStageData(m_strStageID);
            post.AddField("MapStageId", stageData.MapID);
            GameServer.Instance.Request("maze.php?do=Show", post, OnGetMazeData);
		}
	}

	void Backward()
	{
        UISystem.Instance.Backward(gameObject);
	}
}
