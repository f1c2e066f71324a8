/*
 * Shows one maze floor. Init sends a floor request either for the mystic maze (empty stage id, map
 * id 100) or for a stage's map. OnGetMaze stores the response, derives the treasure and monster
 * counts already collected, fills the labels and builds the Maze. Stair moves call Init again for
 * the next floor and remember the direction for Maze. Battle runs a fight and applies experience,
 * coins and energy. It then queues the rewards and, on a clear, shows a message box that closes
 * this window.
 */
using System;
using LitJson;
using UnityEngine;
using System.Collections;


public class MazeShow : UIWindow
{
    public Maze m_pobjMaze;
    public UILabel m_pobjName;
	public UILabel m_pobjLabelLuck;
    public UILabel m_pobjLabelFloor;
    public UILabel m_pobjLabelTreasure;
    public UILabel m_pobjLabelMob;

    /// <summary>
    /// Holds the direction of the last floor change, which is passed to Maze.Init. It starts true
    /// and is set by DownStairs and UpStairs before they reload.
    /// </summary>
    bool m_bUpStairs = true;

    string m_strStageID;
    public string StageID { get { return m_strStageID; } }

    string m_strMapID;
    public string MapID { get { return m_strMapID; } }

    int m_n32Floor;
    public int Floor { get { return m_n32Floor; } }

    /// <summary>
    /// Parses TotalLayer from the stored response, so it throws until OnGetMaze has stored data.
    /// UpStairs relies on this value.
    /// </summary>
    public int FloorMax
    {
        get
        {
            return int.Parse(m_pobjMazeData["TotalLayer"].ToString());
        }
    }

    int m_n32TreasureCount;
    public int TreasureCount
    {
        get { return m_n32TreasureCount; }
        set { m_n32TreasureCount = value; }
    }

    int m_n32TreasureMax;
    public int TreasureMax { get { return m_n32TreasureMax; } }

    int m_n32MobCount;
    public int MobCount
    {
        get { return m_n32MobCount; }
        set { m_n32MobCount = value; }
    }

    int m_n32MobMax;
    public int MobMax { get { return m_n32MobMax; } }

    /// <summary>
    /// Both compare counters for equality, so they are true only when a count exactly matches the
    /// maximum set by OnGetMaze.
    /// </summary>
    public bool AllTreasureGot { get { return TreasureCount == TreasureMax; } }
    public bool AllMobSlain { get { return MobCount == MobMax; } }

    /// <summary>
    /// An empty or null stageID selects the mystic maze: floor info is requested by layer alone,
    /// and the map id is fixed to 100, which Battle later tests to pick its clear message.
    /// Otherwise the map id and name come from MapDataBase, and the request sends that map id
    /// together with the layer.
    /// </summary>
    public void Init(string stageID, int layer)
    {
        if (string.IsNullOrEmpty(stageID))
        {
            UISystem.Instance.StartLoading(this.gameObject);
            WWWForm form2 = new WWWForm();
            form2.AddField("Layer", layer.ToString());
            GameServer.Instance.Request("maze.php?do=MysticMazeInfo", form2, OnGetMaze);

            m_n32Floor = layer;

            m_strMapID = "100";
            m_strStageID = stageID;

            if (m_pobjName != null)
            {
                m_pobjName.text = LanguageSystem.Instance.IDTable.GetUIString("HD_shenmizhita");
            }
        }
        else
        {
            m_strStageID = stageID;
            MapDataBase.StageData data = MapDataBase.Instance.GetStageData(stageID);
            m_strMapID = data.MapID;

            m_n32Floor = layer;

            if (m_pobjName != null) { m_pobjName.text = data.Name; }

            UISystem.Instance.StartLoading(this.gameObject);
            WWWForm form = new WWWForm();
            form.AddField("MapStageId", MapID);
            form.AddField("Layer", layer);
            GameServer.Instance.Request("maze.php?do=Info", form, OnGetMaze);
        }
    }

    /// <summary>
    /// Only marks loading as started; nothing is requested here, and loading ends in OnGetMaze
    /// after Init sends its request.
    /// </summary>
    protected override void OnLoad(UISystem.Navigation op)
    {
        op.startLoading = true;
    }

    /// <summary>
    /// Runs after every Init, so each floor change rebuilds the counters, labels and maze from the
    /// new response.
    /// </summary>
    void OnGetMaze(GameServer.Response ret)
    {
        UISystem.Instance.OnLoadOK(gameObject);

        if (!ret.Success)
        {
            UISystem.Instance.Backward(this.gameObject);
            return;
        }

        m_pobjMazeData = ret.Data;

        // Collected counts are derived from the remaining ones: BoxNum 5 with RemainBoxNum 2 gives
        // 3 found and the label 3/5. Monsters are counted the same way.
        m_n32TreasureMax = int.Parse(m_pobjMazeData["BoxNum"].ToString());
        m_n32TreasureCount = m_n32TreasureMax - int.Parse(m_pobjMazeData["RemainBoxNum"].ToString());

        m_n32MobMax = int.Parse(m_pobjMazeData["MonsterNum"].ToString());
        m_n32MobCount = m_n32MobMax - int.Parse(m_pobjMazeData["RemainMonsterNum"].ToString());

        m_pobjLabelFloor.text = Floor.ToString() + "/" + FloorMax.ToString();
        m_pobjLabelTreasure.text = TreasureCount.ToString() + "/" + TreasureMax.ToString();
        m_pobjLabelMob.text = MobCount.ToString() + "/" + MobMax.ToString();
		// The luck label is optional. When present, it shows RandomNow5/RandomMax5, or is hidden
		// if either field is missing.
		if (m_pobjLabelLuck)
		{
			if (m_pobjMazeData.Contains ("RandomNow5") && m_pobjMazeData.Contains ("RandomMax5"))
			{
				m_pobjLabelLuck.text = m_pobjMazeData["RandomNow5"].ToString () + "/" + m_pobjMazeData["RandomMax5"].ToString ();
			}
			else
			{
				m_pobjLabelLuck.gameObject.SetActive (false);
			}
		}
        // Maze receives this window, the raw response and the stair direction; the guide event
        // fires only after the maze is built.
        m_pobjMaze.Init(this, ret.Data, m_bUpStairs);

        DebugLog.Log(ret.Data.ToJson());
        GuideSystem.Instance.OnEvent(GuideEvent.EnterMazeEntrance);
    }

    /// <summary>
    /// Floor 1 is the bottom, so nothing happens there; from floor 3 this reloads floor 2 in the
    /// down direction. The new floor number is set in Init, before the response arrives.
    /// </summary>
    public void DownStairs()
    {
        if (Floor <= 1)
        {
            return;
        }

        m_bUpStairs = false;
        Init(StageID, Floor - 1);
    }

    public void UpStairs()
    {
        // Stops at FloorMax, which is read from the current floor's response.
        if (Floor >= (FloorMax))
        {
            return;
        }

        m_bUpStairs = true;
        Init(StageID, Floor + 1);
    }

    /// <summary>
    /// Adds one to the in-memory count and redraws its label without contacting the server;
    /// RaiseMob follows the same pattern.
    /// </summary>
    public void RaiseTreasure()
    {
        TreasureCount += 1;
        m_pobjLabelTreasure.text = TreasureCount.ToString() + "/" + TreasureMax.ToString();
    }

    public void RaiseMob()
    {
        MobCount += 1;
        m_pobjLabelMob.text = MobCount.ToString() + "/" + MobMax.ToString();
    }

    public void BackWard()
    {
        UISystem.Instance.Backward(gameObject);
    }

    /// <summary>
    /// Holds the latest floor response. OnGetMaze sets it, and both FloorMax and Battle's luck
    /// label read from it.
    /// </summary>
    JsonData m_pobjMazeData;

    /// <summary>
    /// Opens the battle window and starts the maze fight for this map, floor and index. The
    /// callback receives false when the result is null or the fight is lost, and true from inside
    /// the reward popup's callback.
    /// </summary>
    public void Battle(int index, Action<bool> callback)
    {
        UISystem.Instance.CreateWindow("GUI/Battle/BattleGround", (box) => 
            {
                box.GetComponent<BattleGroundBase>().StartMazeBattle(MapID, Floor, index, (bWin, result) => 
                    {
                        if (result == null)
                        {
                            callback(false);
                            return;
                        }
                        // Experience and level apply even on a loss. NextExp falls back to 0 when
                        // it does not parse, and a level above the cached one triggers a full user
                        // info refresh.
                        UserData.Instance.Info.Exp = long.Parse(result["User"]["Exp"].ToString());
                        UserData.Instance.Info.PrevExp = long.Parse(result["User"]["PrevExp"].ToString());
                        int nexp = 0;
                        int.TryParse(result["User"]["NextExp"].ToString(), out nexp);
                        UserData.Instance.Info.NextExp = nexp;

                        if (int.Parse(result["User"]["Level"].ToString()) > UserData.Instance.Info.Level)
                        {
                            UserData.Instance.RequestUserInfo();
                        }

                        //闯关费用
                        int n32Coins = int.Parse(result["Award"]["Coins"].ToString());
                        // Award coins are added and a fixed 2 energy is deducted before the win
                        // check, so both also happen on a loss.
                        int n32Energy = 2;

                        UserData.Instance.Info.Coins += n32Coins;
                        UserData.Instance.Info.Energy = (UserData.Instance.Info.Energy - n32Energy);

                        // Redraws the luck label from the stored floor response, not from the
                        // battle result.
                        if (m_pobjLabelLuck && m_pobjMazeData.Contains ("RandomNow5") && m_pobjMazeData.Contains ("RandomMax5"))
                        {
                            m_pobjLabelLuck.text = m_pobjMazeData["RandomNow5"].ToString () + "/" + m_pobjMazeData["RandomMax5"].ToString ();
                        }

                        if (!bWin)  //闯关失败
                        {
                            callback(false);
                            return;
                        }

                        #region Get Award

                        // Set only when Clear.IsClear is 1; it decides whether the clear message
                        // box follows the reward popup. The Award card is queued unless its CardId
                        // equals 0.
                        bool bClear = false;

                        //通关奖励
                        if (!result["Award"]["CardId"].Equals(0))
                        {
                            BonusShow.AddBonus("Card_" + result["Award"]["CardId"]);
                        }

                        if (result["Award"].Contains("Chip"))
                        {
                            BonusShow.AddBonus("Chip_" + result["Award"]["Chip"]);
                        }

                        // Card chips are queued as CardChip_<id>_<num>, and only for ids the card
                        // database knows; second-drop cards are queued as Card_<id>.
                        if (result.Contains("CardChip"))
                        {
                            for (int i = 0; i < result["CardChip"].Count; ++i)
                            {
                                if (CardDataBase.Instance.GetCardForID(result["CardChip"][i]["ChipId"].ToString())!=null)
                                {
                                    BonusShow.AddBonus("CardChip_" + result["CardChip"][i]["ChipId"].ToString() + "_" + result["CardChip"][i]["Num"].ToString());
                                }   
                            }
                        }
                        //闯关通关奖励
                        if (result["Award"].Contains("SecondDropCard"))
                        {
                            for (int i = 0; i < result["Award"]["SecondDropCard"].Count; ++i)
                            {
                                BonusShow.AddBonus("Card_" + result["Award"]["SecondDropCard"][i]["CardId"]);
                            }
                        }
                        if (result["Award"].Contains("SecondDropProp"))
                        {
                            // SecondDropProp is walked as an object of entries rather than an
                            // array, and each entry is queued as Prop_<PropId>&<Num>.
                            foreach (DictionaryEntry kvp in (IDictionary)result["Award"]["SecondDropProp"])
                            {
                                JsonData Prop = (kvp.Value as JsonData);
                                BonusShow.AddBonus("Prop_" + Prop["PropId"] + "&" + Prop["Num"]);
                            }
                        }
                        // Clear rewards are queued only when the floor was cleared; coins, trial
                        // stones and the card are skipped when they equal 0.
                        if (result["Clear"]["IsClear"].Equals(1))
                        {
                            bClear = true;

                            if (!result["Clear"]["Coins"].Equals(0))
                            {
                                n32Coins += int.Parse(result["Clear"]["Coins"].ToString());
                                BonusShow.AddBonus("MazeCoinsExp_" + result["Clear"]["Coins"] + "_0");
                            }

                            if (result["Clear"].Contains("TrialStone"))
                            {
                                if (!result["Clear"]["TrialStone"].Equals(0))
                                {
                                    BonusShow.AddBonus("TrialStone_" + result["Clear"]["TrialStone"]);
                                }
                            }
                            if (!result["Clear"]["CardId"].Equals(0))
                            {
                                BonusShow.AddBonus("MazeCard_" + result["Clear"]["CardId"]);
                            }
                            if (result["Clear"].Contains("SecondDropCard"))
                            {
                                for (int i = 0; i < result["Clear"]["SecondDropCard"].Count; ++i)
                                {
                                    BonusShow.AddBonus("Card_" + result["Clear"]["SecondDropCard"][i]["CardId"]);
                                }
                            }
                            if (result["Clear"].Contains("SecondDropProp"))
                            {
                                foreach (DictionaryEntry kvp in (IDictionary)result["Clear"]["SecondDropProp"])
                                {
                                    JsonData Prop = (kvp.Value as JsonData);
                                    BonusShow.AddBonus("Prop_" + Prop["PropId"] + "&" + Prop["Num"]);
                                }
                            }
                        }

                        // Show is called without checking the queue count. On a clear, the message
                        // text is mystic_cleartips for map 100 and mazeChallengeSuccess otherwise,
                        // and closing the box leaves this window. callback(true) runs right after
                        // the box is requested, not after it closes.
                        BonusShow.Show(
                        (res) =>
                                {
                                    if (bClear)
                                    {
                                        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (layer) =>
                                            {
                                                AlphaBox box2 = layer.GetComponent<AlphaBox>();
                                                box2.Init(m_strMapID == "100" ? "mystic_cleartips" : "mazeChallengeSuccess", "dialog_sclose");
                                                box2.SetCallback((ret2) => 
                                                    {
                                                        UISystem.Instance.Backward(gameObject);
                                                    });
                                            });
                                    }
                                    callback(true);
                                }
                            );
                        #endregion
                       
                    });
            });
    }
}
