/*
 * Lists battle records for one stage. Init sends the stage ID and star count to the nightmare or
 * normal strategy endpoint. OnGetStageRecord then loads the record button prefab and adds one
 * entry per item in the reply to the grid.
 */
using UnityEngine;
using System;
using LitJson;

/// <summary>
/// 副本登场形象，每个关卡战斗统计
/// </summary>
public class StageRecordUI : UIWindow 
{
	public UIGrid m_pobjGrid;
	private GameObject m_pobjButtonPrefab;
    private int m_n32StarCount;
	
	protected override void OnLoad (UISystem.Navigation op)
	{
		op.startLoading = true;
	}
	
	public void Init(bool CurrentIsNightmare ,string stageID, int starCount)
	{
        m_n32StarCount = starCount;
		WWWForm post = new WWWForm();
		post.AddField("MapStageDetailId", stageID);
        post.AddField("Star", starCount);
        if (CurrentIsNightmare)
            GameServer.Instance.Request("mapstagehard.php?do=GetStrategy", post, OnGetStageRecord);
        else
            GameServer.Instance.Request("mapstage.php?do=GetStrategy", post, OnGetStageRecord);
	}
	
	void OnGetStageRecord(GameServer.Response ret)
	{
		UISystem.Instance.OnLoadOK(gameObject);
		// A failed request closes the window.
		if (!ret.Success)
        {
            UISystem.Instance.Backward(gameObject);
			return;
        }

        ResourceSystem.LoadAsync("GUI/MapStage/Prefabs/ButtonStageRecord", (UnityEngine.Object prefab) =>
        {
            for (int i = 0; i < ret.Data.Count; i++)
            {
                GameObject go = GameObject.Instantiate(prefab) as GameObject;
                go.transform.parent = m_pobjGrid.transform;
                go.transform.localPosition = Vector3.zero;
                go.transform.localScale = Vector3.one;
                ButtonStageRecord b = go.GetComponent<ButtonStageRecord>();
                // Each entry gets the star count plus one, so 0 becomes 1.
                b.Init(ret.Data[i], (m_n32StarCount + 1));
            }
            // Repositioned once, after every entry has been added to the grid.
            m_pobjGrid.Reposition();
        });
	}

	//返回战斗阵容界面
	private void OnReturn()
	{
        UISystem.Instance.Backward(gameObject);
	}
}
