/*
 * Runs an automatic maze sweep as a state machine polled from Update. While running, it advances a
 * layer counter, asks the server for that layer's items, and queues the fightable ones as Enemy
 * entries. It then fights the head of the queue through one AutoMazeResult row at a time. The row
 * reports back through OnBattleResult, which drops the head entry and sets the flags that move
 * Update on to the next enemy or layer. The two flags are both false while a floor or battle
 * request is pending, so Update idles until a callback sets one of them.
 */
using LitJson;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static UISystem;


public class AutoMazeInterface : UIWindow
{
    public UILabel m_pobjName;
    public UITexture m_pobjIndicator;
    public RollingDots m_pobjDots;
    public UIButton m_pobjStartAttack;
    public UIButton m_pobjPause;
    public UIButton m_pobjContinue;
    public UIGrid m_pobjBattleList;
    public UIDraggablePanel m_pobjPanel;
    public UICheckbox m_pobjSkipGuard;


    /// <summary>
    /// One queued target: map, layer, the item's position in that layer's Items array, and the item
    /// type code (2, 3 or 5, which AutoMazeResult maps to labels).
    /// </summary>
    public struct Enemy
    {
        public string mapID;
        public int layer;
        public int index;
        public int type;
    }


    private string m_strStageID;
    private string m_strMapID;
    /// <summary>
    /// Large starting value so the first layer check passes before any floor response has replaced
    /// it with the server's TotalLayer.
    /// </summary>
    private int m_n32TotalLayer = 100000;
    private int m_n32Layer;
    private int m_n32Index;
    private List<Enemy> m_listEnemies = new List<Enemy>();
    /// <summary>
    /// Stays non-null only after a null (failed or lost) result, so the next CreateBattle retries
    /// on the same row instead of adding a new one.
    /// </summary>
    private AutoMazeResult m_pobjCurrentBattle;
    /// <summary>
    /// When checked, Update discards type 3 entries from the head of the queue without fighting
    /// them.
    /// </summary>
    public bool skipMonster { get { return m_pobjSkipGuard.isChecked; } }
    private bool m_bInBattle;
    private bool m_bNextFloor = true;
    private bool m_bNextEnemy = true;


    /// <summary>
    /// Sets the idle layout: only the start button is visible.
    /// </summary>
    protected override void OnLoad(Navigation op)
    {
        op.startLoading = false;
        m_pobjIndicator.gameObject.SetActive(false);
        m_pobjStartAttack.gameObject.SetActive(true);
        m_pobjPause.gameObject.SetActive(false);
        m_pobjContinue.gameObject.SetActive(false);
    }


    public void Init(string stageID)
    {
        m_strStageID = stageID;
        var stageData = Singleton<MapDataBase>.Instance.GetStageData(stageID);
        m_strMapID = stageData.MapID;
        m_pobjName.text = stageData.Name;
    }
    /// <summary>
    /// Also serves as "continue", since it leaves the layer, queue and flags as they are, so a
    /// resumed run picks up where it paused.
    /// </summary>
    public void StartBattle()
    {
        m_bInBattle = true;
        m_pobjIndicator.gameObject.SetActive(true);
        m_pobjStartAttack.gameObject.SetActive(false);
        m_pobjPause.gameObject.SetActive(true);
        m_pobjContinue.gameObject.SetActive(false);
        m_pobjDots.StartRoll();
    }
    /// <summary>
    /// Callers that fail a request set their flags before or after this, so a later StartBattle
    /// retries the same layer or enemy.
    /// </summary>
    public void PauseBattle()
    {
        m_pobjIndicator.gameObject.SetActive(false);
        m_pobjStartAttack.gameObject.SetActive(false);
        m_pobjPause.gameObject.SetActive(false);
        m_pobjContinue.gameObject.SetActive(true);
        m_pobjDots.StopRoll();
        m_bInBattle = false;
    }

    void Update()
    {
        if (!m_bInBattle)
        {
            return;
        }
        // Example: TotalLayer 5 from the server; after layer 5 is emptied, the increment gives 6 >
        // 5 and the run finishes.
        if (m_bNextFloor)
        {
            m_n32Layer++;
            if (m_n32Layer > m_n32TotalLayer)
            {
                OnFinish();
                return;
            }
            // Both flags are cleared so Update does nothing until the GetFloorInfo callback sets
            // one again.
            m_bNextFloor = false;
            m_bNextEnemy = false;
            GetFloorInfo();
            return;
        }
        if (m_bNextEnemy)
        {
            // Cleared before CreateBattle so only one battle request is in flight; OnBattleResult
            // sets it again.
            m_bNextEnemy = false;
            if (m_listEnemies.Count == 0)
            {
                m_bNextFloor = true;
                return;
            }
            // Only head entries are checked, and the loop repeats while the new head is also type
            // 3.
            while (skipMonster && m_listEnemies[0].type == 3)
            {
                m_listEnemies.RemoveAt(0);
                if (m_listEnemies.Count == 0)
                {
                    m_bNextFloor = true;
                    return;
                }
            }
            CreateBattle();
        }
    }

    private void GetFloorInfo()
    {
        WWWForm form = new WWWForm();
        form.AddField("MapStageId", m_strMapID);
        form.AddField("Layer", m_n32Layer);
        GameServer.Instance.Request("maze.php?do=Info", form,
        (GameServer.Response ret) =>
        {
            if (!ret.Success)
            {
                PauseBattle();
                // Undoes the increment from Update so that resuming requests the same layer again.
                m_n32Layer--;
                m_bNextFloor = true;
                return;
            }
            m_n32TotalLayer = int.Parse(ret.Data["TotalLayer"].ToString());

            // Keeps types 2 and 3, and type 5 only while the map's IsFinish is false. Example:
            // Items [5,2] gives queue (type 5, index 0), (type 2, index 1), which the rotation
            // below turns into the type 2 entry first.
            for (int i = 0; i < ret.Data["Map"]["Items"].Count; ++i)
            {
                int type = int.Parse(ret.Data["Map"]["Items"][i].ToString());
                if (type != 2 && type != 3 && (type != 5 || !ret.Data["Map"]["IsFinish"].Equals(false)))
                {
                    continue;
                }
                m_listEnemies.Add(new Enemy() { mapID = m_strMapID, layer = m_n32Layer, index = i, type = type });
            }
            if (m_listEnemies.Count == 0)
            {
                m_bNextFloor = true;
                return;
            }
            // Only a boss at the head is rotated to the end, and only once.
            if (m_listEnemies[0].type == 5)//pk boss
            {
                m_listEnemies.Add(m_listEnemies[0]);
                m_listEnemies.RemoveAt(0);
            }
            m_bNextEnemy = true;
        });

    }

    private void CreateBattle()
    {
        if (m_pobjCurrentBattle != null)
        {
            m_pobjCurrentBattle.Init(m_n32Index, m_listEnemies[0], OnBattleResult);
            return;
        }
        // Counts only newly created rows; the "0000" format names row 7 "0007", which gives the
        // grid a stable order.
        m_n32Index++;
        ResourceSystem.LoadAsync("GUI/Maze/AutoMazeResult", delegate (Object prefab)
        {
            if (prefab == null)
            {
                return;
            }
            GameObject obj = Instantiate(prefab) as GameObject;
            obj.transform.parent = m_pobjBattleList.transform;
            obj.name = m_n32Index.ToString("0000");
            obj.transform.localScale = Vector3.one;
            obj.transform.localPosition = Vector3.zero;
            m_pobjBattleList.Reposition();
            // From the fourth row onward the panel scroll position is reset.
            if (m_pobjBattleList.transform.childCount >= 4)
            {
                m_pobjPanel.ResetPosition();
            }
            m_pobjCurrentBattle = obj.GetComponent<AutoMazeResult>();
            m_pobjCurrentBattle.Init(m_n32Index, m_listEnemies[0], OnBattleResult);
        });
    }
    /// <summary>
    /// A null result comes both from a failed request and from a lost battle. In either case the
    /// run pauses with the head entry and row kept, and resuming retries that enemy.
    /// </summary>
    private void OnBattleResult(JsonData result)
    {
        m_bNextEnemy = true;
        if (result == null)
        {
            PauseBattle();
            return;
        }
        m_pobjCurrentBattle = null;
        // Only a cleared battle adds bonuses, shows the reward sequence and adds coins to the
        // local user data.
        if (result["Clear"]["IsClear"].Equals(1))
        {
            int coins = 0;
            if (!result["Clear"]["Coins"].Equals(0))
            {
                coins += int.Parse(result["Clear"]["Coins"].ToString());

                BonusShow.AddBonus("MazeCoinsExp_" + result["Clear"]["Coins"] + "_" + 0);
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
                foreach (DictionaryEntry item in (IDictionary)result["Clear"]["SecondDropProp"])
                {
                    JsonData t = item.Value as JsonData;

                    BonusShow.AddBonus("Prop_" + t["PropId"] + "&" + t["Num"]);
                }
            }

            BonusShow.Show(delegate (int ret2)
            {
                UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", delegate (UIMessageBox layer)
                {
                    // Map "100" uses a different clear tip from every other map.
                    layer.GetComponent<AlphaBox>().Init(m_strMapID == "100" ? "mystic_cleartips" : "mazeChallengeSuccess", "dialog_sclose");
                });
            });

            UserData.Instance.Info.Coins += coins;
        }
        // m_bNextEnemy is already true here, so a non-empty queue leads straight to the next
        // battle on the next Update.
        m_listEnemies.RemoveAt(0);
        if (m_listEnemies.Count == 0)
        {
            m_bNextFloor = true;
            return;
        }
    }

    private void Backward()
    {
        UISystem.Instance.Backward(this.gameObject);
    }

    private void OnFinish()
    {

        m_pobjIndicator.gameObject.SetActive(false);
        m_pobjStartAttack.gameObject.SetActive(false);
        m_pobjPause.gameObject.SetActive(false);
        m_pobjContinue.gameObject.SetActive(false);
        m_pobjDots.StopRoll();
        m_bInBattle = false;
    }

    private void OnStartBattle()
    {
        StartBattle();
    }
    private void OnPauseBattle()
    {
        PauseBattle();
    }
}
