/*
 * Drives the client view of a cooperative maze on a 10 by 5 grid. Create must run first: it wires
 * existing scene children into Grid and Wall components, using the number in each child's name.
 * Init then applies a full snapshot: walls, monster data, cell types, heroes and their positions.
 * The OnUser methods apply incremental results: moves with pickup events, battles, revives,
 * departures and chat, each announced through Toast messages. Heroes are tracked by uid in
 * heroList, and most outcomes are reported to the parent CoopMazeMain.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using Spine.Unity;

public partial class CoopMazeMap : MonoBehaviour
{
    private const int WIDTH = 10;
    private const int HEIGHT = 5;
    /// <summary>
    /// Site 9 is cell (9, 0); OnUserRevive compares the new site with it to choose the revive
    /// message.
    /// </summary>
    private const int EntranceIndex = 9;

    /// <summary>
    /// These values double as indicator button indices, and CanMove treats every value up to Right
    /// as horizontal, so the order must not change.
    /// </summary>
    public enum Direction
    {
        Left = 0,
        Right = 1,
        Up = 2,
        Down = 3,
    }

    private Grid[,] grids = new Grid[WIDTH, HEIGHT];
    /// <summary>
    /// wallHors[x, y] separates cells (x, y) and (x + 1, y), hence one fewer column. wallVerts[x,
    /// y] separates (x, y) and (x, y + 1), hence one fewer row.
    /// </summary>
    private Wall[,] wallHors = new Wall[WIDTH - 1, HEIGHT];
    private Wall[,] wallVerts = new Wall[WIDTH, HEIGHT - 1];
    private Dictionary<string, Hero> heroList = new Dictionary<string, Hero>();

    public CoopMazeMain parent { get; protected set; }
    public GameObject itemPrefab { get; protected set; }
    public GameObject toastPrefab { get; protected set; }
    public Transform mapRoot { get; protected set; }
    public MoveIndicator indicator { get; protected set; }
    /// <summary>
    /// Throws KeyNotFoundException if the local uid is not in heroList, for example before Init has
    /// run.
    /// </summary>
    public Hero me { get { return heroList[UserData.Instance.Info.UID]; } }

    /// <summary>
    /// Counts cells whose type is Boss and that still hold an item; the Elite and Mob counts below
    /// work the same way.
    /// </summary>
    public int nBossCount
    {
        get
        {
            int n = 0;
            foreach (Grid g in grids)
            {
                if (g.type == Grid.Type.Boss && g.item != null) n++;
            }
            return n;
        }
    }

    public int nEliteCount
    {
        get
        {
            int n = 0;
            foreach (Grid g in grids)
            {
                if ((g.type == Grid.Type.EliteATK || g.type == Grid.Type.EliteHP) && g.item != null) n++;
            }
            return n;
        }
    }

    public int nMobCount
    {
        get
        {
            int n = 0;
            foreach (Grid g in grids)
            {
                if (g.type == Grid.Type.Mob && g.item != null) n++;
            }
            return n;
        }
    }

    public int nMemberCount
    {
        get { return heroList.Count; }
    }

    /// <summary>
    /// Reads the number inside the last parentheses and assumes the name ends with ')'. For "Grid
    /// (23)", '(' is at 5, so Substring(6, 2) gives 23. A name without '(' maps to 0.
    /// </summary>
    private int ParseIndex(string s)
    {
        int left = s.LastIndexOf('(');
        if (left == -1) return 0;
        return int.Parse(s.Substring(left + 1, s.Length - left - 2));
    }

    private void _T(string txt)
    {
        // Clones the inactive toast prefab beside the original; Toast.Init then decides whether it
        // shows now or waits in the queue.
        Toast toast = Instantiate(toastPrefab).AddComponent<Toast>();
        toast.transform.parent = toastPrefab.transform.parent;
        toast.transform.localPosition = Vector3.zero;
        toast.transform.localScale = Vector3.one;
        toast.Init(txt);
    }

    /// <summary>
    /// Must run before Init and the OnUser handlers, because they index the arrays filled here.
    /// </summary>
    public void Create()
    {
        parent = GetComponentInParent<CoopMazeMain>();
        itemPrefab = transform.Find("Item").gameObject;
        itemPrefab.SetActive(false);
        toastPrefab = transform.Find("ToastPanel/Toast").gameObject;
        toastPrefab.SetActive(false);

        indicator = transform.Find("MoveIndicator").gameObject.AddComponent<MoveIndicator>();
        indicator.Init();
        indicator.gameObject.SetActive(false);

        mapRoot = transform.Find("MapRoot");
        for (int i = 0; i < mapRoot.childCount; ++i)
        {
            int idx = ParseIndex(mapRoot.GetChild(i).name);
            // Cell numbering is row-major, so index 23 becomes x = 3, y = 2.
            int x = idx % grids.GetLength(0);
            int y = idx / grids.GetLength(0);
            grids[x, y] = mapRoot.GetChild(i).gameObject.AddComponent<Grid>();
            grids[x, y].Init(x, y);
        }

        var trans = transform.Find("Walls/Wall_horzs");
        for (int i = 0; i < trans.childCount; ++i)
        {
            int idx = ParseIndex(trans.GetChild(i).name);
            // Horizontal-wall children are numbered row-major over 9 columns, so index 12 becomes
            // x = 3, y = 1.
            int x = idx % wallHors.GetLength(0);
            int y = idx / wallHors.GetLength(0);
            wallHors[x, y] = trans.GetChild(i).gameObject.AddComponent<Wall>();
            wallHors[x, y].Init(x, y, false);
        }

        trans = transform.Find("Walls/Wall_verts");
        for (int i = 0; i < trans.childCount; ++i)
        {
            int idx = ParseIndex(trans.GetChild(i).name);
            // Vertical walls use 10 columns, so index 12 becomes x = 2, y = 1.
            int x = idx % wallVerts.GetLength(0);
            int y = idx / wallVerts.GetLength(0);
            wallVerts[x, y] = trans.GetChild(i).gameObject.AddComponent<Wall>();
            wallVerts[x, y].Init(x, y, true);
        }

        // Drops any toasts queued before this rebuild, so they are never shown.
        Toast.Clear();
    }

    /// <summary>
    /// Applies a full snapshot and can be called again. Walls are reset from the data, every listed
    /// cell is rebuilt, and all existing heroes are destroyed and recreated.
    /// </summary>
    public void Init(JsonData data)
    {
        for (int i = 0; i < data["WallRows"].Count; ++i)
        {
            int x = i % wallHors.GetLength(0);
            int y = i / wallHors.GetLength(0);
            // WallRows is row-major over 9 columns, matching wallHors; an entry equal to 1 makes
            // that wall block.
            wallHors[x, y].gameObject.SetActive(data["WallRows"][i].Equals(1));
        }

        for (int i = 0; i < data["WallCols"].Count; ++i)
        {
            // WallCols is column-major, unlike WallRows. With 4 rows per column, entry 5 becomes x
            // = 1, y = 1.
            int x = i / wallVerts.GetLength(1);
            int y = i % wallVerts.GetLength(1);
            wallVerts[x, y].gameObject.SetActive(data["WallCols"][i].Equals(1));
        }

        // Monster data must be attached before the cell loop below, because Create passes
        // mosterData to Item.Init.
        foreach (System.Collections.DictionaryEntry kvp in (System.Collections.IDictionary)data["Monster"])
        {
            int idx = int.Parse((string)kvp.Key);
            int x = idx % grids.GetLength(0);
            int y = idx / grids.GetLength(0);
            grids[x, y].mosterData = (JsonData)kvp.Value;
        }

        for (int i = 0; i < data["Grids"].Count; ++i)
        {
            int x = i % grids.GetLength(0);
            int y = i / grids.GetLength(0);
            // Clear comes first so that a Slain cell, which ignores Create, can be rebuilt.
            grids[x, y].Clear();
            grids[x, y].Create((Grid.Type)(int)data["Grids"][i]);
        }

        if (heroList.Count > 0)
        {
            foreach (KeyValuePair<string, Hero> kvp in heroList)
            {
                Destroy(kvp.Value.gameObject);
            }
            heroList.Clear();
        }
        for (int i = 0; i < data["UserData"].Count; ++i)
        {
            GameObject heroObject = Instantiate(itemPrefab);
            heroObject.transform.parent = mapRoot;
            heroObject.transform.localPosition = Vector3.zero;
            heroObject.transform.localScale = Vector3.one;
            heroObject.SetActive(true);

            Hero hero = heroObject.AddComponent<Hero>();
            hero.Init(data["UserData"][i]);
            heroList.Add(hero.uid, hero);
        }

        // Each Stance entry is 0 for an empty cell, or the uids standing there joined by '_'. For
        // example, "a_b" at index 12 enters heroes a and b into cell (2, 1).
        for (int i = 0; i < data["Stance"].Count; ++i)
        {
            if (!data["Stance"][i].Equals(0))
            {
                int x = i % grids.GetLength(0);
                int y = i / grids.GetLength(0);

                foreach (string s in data["Stance"][i].ToString().Split('_'))
                {
                    heroList[s].Enter(grids[x, y]);
                }
            }
        }
    }

    /// <summary>
    /// Only the hero's current cell is used, so hero.grid must already be set. Left and Up step
    /// back one so the index names the wall on the near side: from (3, 2), Left checks wallHors[2,
    /// 2] and Right checks wallHors[3, 2]. Moving Right from column 9, or Down from row 4, fails
    /// the bounds check.
    /// </summary>
    public bool CanMove(Hero hero, Direction direct)
    {
        int x = hero.grid.x;
        int y = hero.grid.y;
        if (x < 0 || x >= WIDTH || y < 0 || y >= HEIGHT)
        {
            return false;
        }

        switch (direct)
        {
            case Direction.Left: --x; break;
            case Direction.Up: --y; break;
        }
        if (direct <= Direction.Right)
        {
            if (x < 0 || x >= wallHors.GetLength(0))
            {
                return false;
            }
            return !wallHors[x, y].block;
        }
        else
        {
            if (y < 0 || y >= wallVerts.GetLength(1))
            {
                return false;
            }
            return !wallVerts[x, y].block;
        }
    }

    public void OnUserRemove(string uid)
    {
        Hero hero;
        // Unknown uids are ignored.
        if (!heroList.TryGetValue(uid, out hero)) return;

        heroList.Remove(hero.uid);
        Destroy(hero.gameObject);

        _T(hero.nick + LanguageSystem.Instance.IDTable.GetUIString("ui_coopmaze_quitMaze"));
    }

    public void OnUserMove(JsonData result)
    {
        for (int i = 0; i < result["Stance"].Count; ++i)
        {
            // Uses the same Stance format as Init. StepTo ignores a hero already on its cell, so
            // only changed positions animate.
            if (!string.IsNullOrEmpty(result["Stance"][i].ToString()) && !result["Stance"][i].Equals(0))
            {
                int x = i % grids.GetLength(0);
                int y = i / grids.GetLength(0);
                foreach (string s in result["Stance"][i].ToString().Split('_'))
                {
                    heroList[s].StepTo(grids[x, y]);
                }
            }
        }

        if (result["IsEvent"].Equals(true))
        {
            string uid = result["Events"]["uid"].ToString();
            Hero hero = heroList[uid];
            Grid.Type boxType = (Grid.Type)(int)result["Events"]["type"];
            int amount = 0;
            // num is either a single int or an array of per-user entries. In the array case only
            // the entry matching the event's uid counts, and amount stays 0 if none matches.
            if (result["Events"]["num"].IsInt)
            {
                amount = (int)result["Events"]["num"];
            }
            else if (result["Events"]["num"].IsArray)
            {
                for (int i = 0; i < result["Events"]["num"].Count; ++i)
                {
                    if (uid == result["Events"]["num"][i]["uid"].ToString())
                    {
                        amount = (int)result["Events"]["num"][i]["num"];
                    }
                }
            }
            // boxType chooses between the two treasure messages below; the event kind itself comes
            // from type.
            int monsterType = (int)result["Events"]["boxType"];
            int site = (int)result["Events"]["site"];
            int x = site % grids.GetLength(0);
            int y = site / grids.GetLength(0);
            // The event's cell is emptied whatever the outcome.
            grids[x, y].Clear();

            if (boxType == Grid.Type.Treasure)
            {
                if (uid == me.uid)
                {
                    if(monsterType == 1)
                    {
                        // [rrggbb]...[-] is NGUI colour markup around the amount.
                        _T(LanguageSystem.Instance.IDTable.GetUIString("恭喜你获得了晶钻") + " [eeeeee]x" + amount.ToString() + "[-]");
                    }
                    else
                    {
                        _T(LanguageSystem.Instance.IDTable.GetUIString("恭喜你获得了金币") + " [ffff00]x" + amount.ToString() + "[-]");

                    }
                    
                }
                else
                {
                    if (monsterType == 1)
                    {
                        _T(hero.labelName.text + LanguageSystem.Instance.IDTable.GetUIString("gain") + LanguageSystem.Instance.IDTable.GetUIString("晶钻") + " [eeeeee]x" + amount.ToString() + "[-]");
                    }
                    else
                    {
                        _T(hero.labelName.text + LanguageSystem.Instance.IDTable.GetUIString("gain") + LanguageSystem.Instance.IDTable.GetUIString("dungeonAward1") + " [ffff00]x" + amount.ToString() + "[-]");
                    }
                }
            }
            else if (boxType == Grid.Type.Gamble)
            {
                if (uid == me.uid)
                {
                    parent.OnGainStanima(amount);
                    _T(LanguageSystem.Instance.IDTable.GetUIString("恭喜你,获得:") + LanguageSystem.Instance.IDTable.GetUIString("Award_6") + " x" + amount.ToString());
                }
                else
                {
                    _T(hero.labelName.text + LanguageSystem.Instance.IDTable.GetUIString("gain") + LanguageSystem.Instance.IDTable.GetUIString("Award_6") + " x" + amount.ToString());
                }
            }
            else
            {
                // For any other event type, the local player gains amount through OnGainStanima
                // and sees the generic message, whoever triggered the event.
                parent.OnGainStanima(amount);
                _T(LanguageSystem.Instance.IDTable.GetUIString("gain") + LanguageSystem.Instance.IDTable.GetUIString("Award_6") + " x" + amount.ToString());
            }
        }
    }

    public void OnUserBattle(JsonData result)
    {
        string uid = result["ExtData"]["Uid"].ToString();
        Hero hero = heroList[uid];
        bool isDie = (bool)result["ExtData"]["IsDie"];
        int site = (int)result["ExtData"]["NpcSite"];
        Grid grid = grids[site % grids.GetLength(0), site / grids.GetLength(0)];
        int cd = (int)result["ExtData"]["NpcCd"];
        // Read before the battle, because the callback may recreate this cell's item through
        // Create, which destroys the old one.
        string monsterName = grid.item.labelName.text;
        // The callback runs from Hero.EndBattle, after cd seconds or earlier if the hero is
        // revived, not when this method returns.
        hero.BattleWith(grid, result["Win"].Equals(1), isDie, cd, () =>
        {
            hero.ClearBuff();
            if (result["ExtData"].Contains("Grids") && result["ExtData"]["Grids"].IsObject)
            {
                foreach (System.Collections.DictionaryEntry kvp in (System.Collections.IDictionary)result["ExtData"]["Grids"])
                {
                    int idx = int.Parse((string)kvp.Key);
                    int x = idx % grids.GetLength(0);
                    int y = idx / grids.GetLength(0);
                    // Only cells whose type changed are rebuilt, and Create still ignores cells
                    // that are already Slain.
                    Grid.Type type = (Grid.Type)(int)(JsonData)kvp.Value;
                    if (grids[x, y].type != type)
                    {
                        grids[x, y].Create(type);
                    }
                }
            }
            // A nonzero IsFinish is passed to the parent as the new maze status.
            if (!result["ExtData"]["IsFinish"].Equals(0))
            {
                parent.OnMazeStatusChanged((int)result["ExtData"]["IsFinish"]);
            }

            if (result["Win"].Equals(1))
            {
                parent.OnBattleWin();
                _T(Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("corpsFightInfo1"), hero.nick, monsterName));

                // A win can also carry a buff event with Type and Up; SetBuff ignores any type
                // other than the two elites.
                if (result["ExtData"]["Event"].IsObject && result["ExtData"]["Event"].Count > 0)
                {
                    Grid.Type buffType = (Grid.Type)(int)result["ExtData"]["Event"]["Type"];
                    double value = (double)result["ExtData"]["Event"]["Up"];
                    hero.SetBuff(buffType, value);
                    string buffName = buffType == Grid.Type.EliteATK ? LanguageSystem.Instance.IDTable.GetUIString("ui_coopmaze_buffATK") : LanguageSystem.Instance.IDTable.GetUIString("ui_coopmaze_buffHP");
                    _T(hero.nick + " " + LanguageSystem.Instance.IDTable.GetUIString("gain") + " " + buffName);
                }
            }
            else
            {
                if (isDie)
                {
                    _T(Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("corpsFightInfo2"), hero.nick, monsterName));
                }
            }
        });

        if (hero.isMyself)
        {
            // Runs immediately rather than in the callback, so the refresh button is disabled for
            // the same cd the battle lasts.
            parent.DisableRefreshButton(cd);
        }
    }

    public void OnUserRevive(JsonData result)
    {
        for (int i = 0; i < result["Stance"].Count; ++i)
        {
            if (!result["Stance"][i].Equals(0))
            {
                int x = i % grids.GetLength(0);
                int y = i / grids.GetLength(0);
                foreach (string s in result["Stance"][i].ToString().Split('_'))
                {
                    heroList[s].StepTo(grids[x, y]);
                }
            }
        }

        string uid = result["Uid"].ToString();
        Hero hero;
        if (!heroList.TryGetValue(uid, out hero)) return;

        // Revive must come first, because StepTo ignores dead heroes; after it, the hero springs
        // to NewSite.
        hero.Revive();
        int site = (int)result["NewSite"];
        Grid grid = grids[site % grids.GetLength(0), site / grids.GetLength(0)];
        hero.StepTo(grid);

        string locString = LanguageSystem.Instance.IDTable.GetUIString((site == EntranceIndex) ? "ui_coopmaze_reviveBack" : "ui_coopmaze_reviveNow");
        _T(Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("ui_coopmaze_reviveNotice"), hero.nick, locString));
    }

    public void OnUserSpeak(string uid, string text)
    {
        // Throws KeyNotFoundException for a uid not in heroList.
        heroList[uid].Speak(text);
    }
}
