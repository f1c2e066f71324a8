using System;
using LitJson;
using UnityEngine;

/// <summary>
/// Map screen of the event mode: the current map's tiles, and the hub the section screens come
/// back to. A reachable tile opens its section's event screen; the event screens send their
/// choices (BlockActions) and hand the replies to DoActionOperation.
/// Map data (the map request's reply, or a reply that moves on to the next map) holds "MapId",
/// "blocks" (the tiles, as EvilWaveMapTile reads them) and optionally the counters "Tokens",
/// "Integral", "PropNum", "Day", "SumCardCount" and "EnableCardCount".
/// </summary>
public class EvilWaveMap : UIWindow
{
    public EvilWaveTileManager m_tileManager;
    public UILabel TokenLabel;
    public UILabel IntegralLabel;
    public UILabel PropNumLabel;

    /// <summary>
    /// The open map screen; set while the screen loads.
    /// </summary>
    public static EvilWaveMap Instance { get; private set; }

    private bool m_bNeedUpdate;
    private JsonData m_objNewMapData;

    protected override void OnLoad(UISystem.Navigation op)
    {
        Instance = this;
        m_tileManager.OnClickTile += ClickSection;
        op.startLoading = true;
        RequestMap();
    }

    protected override void OnAtop(UISystem.Navigation op)
    {
        if (!m_bNeedUpdate)
        {
            return;
        }
        m_bNeedUpdate = false;
        if (m_objNewMapData != null)
        {
            SetMap(m_objNewMapData);
            m_objNewMapData = null;
        }
        else
        {
            UISystem.Instance.StartLoading(gameObject);
            RequestMap();
        }
    }

    private void Update()
    {
        base.Update();
        Singleton<EvilWaveDataCenter>.Instance.CurrentMapData.Update();
    }

    /// <summary>
    /// Marks the map for redrawing when the screen is on top again: with the given map data when
    /// the player moved on to a new map, otherwise with the server's current map.
    /// </summary>
    public void SetUpdate(bool newMap, JsonData mapData = null)
    {
        m_bNeedUpdate = true;
        m_objNewMapData = newMap ? mapData : null;
    }

    private void RequestMap()
    {
        GameServer.Instance.Request("evilWave.php?do=GetMapInfo", null, OnAckMap);
    }

    private void OnAckMap(GameServer.Response res)
    {
        UISystem.Instance.OnLoadOK(gameObject);
        if (!res.Success)
        {
            UISystem.Instance.Backward(gameObject);
            return;
        }
        SetMap(res.Data);
    }

    private void SetMap(JsonData data)
    {
        EvilWaveDataCenter.EvilWaveMapData map = Singleton<EvilWaveDataCenter>.Instance.CurrentMapData;
        map.isRefresh = false;
        map.MapId = data["MapId"].ToString();
        if (data.Contains("Tokens"))
        {
            map.Tokens = int.Parse(data["Tokens"].ToString());
        }
        if (data.Contains("Integral"))
        {
            map.Integral = int.Parse(data["Integral"].ToString());
        }
        if (data.Contains("PropNum"))
        {
            map.PropNum = int.Parse(data["PropNum"].ToString());
        }
        if (data.Contains("Day"))
        {
            map.CurrentDay = int.Parse(data["Day"].ToString());
        }
        if (data.Contains("SumCardCount"))
        {
            map.SumCardCount = int.Parse(data["SumCardCount"].ToString());
        }
        if (data.Contains("EnableCardCount"))
        {
            map.EnableCardCount = int.Parse(data["EnableCardCount"].ToString());
        }
        m_tileManager.Init(data["blocks"]);
        OnMapDataChanged(map);
    }

    private void OnMapDataChanged(EvilWaveDataCenter.EvilWaveMapData map)
    {
        TokenLabel.text = map.Tokens.ToString();
        IntegralLabel.text = map.Integral.ToString();
        PropNumLabel.text = map.PropNum.ToString();
    }

    /// <summary>
    /// Enters the section at pos, as a click on its tile does: the server gives the section's
    /// current step, and that step's screen opens.
    /// </summary>
    public void ClickSection(Vector2Int pos)
    {
        EvilWaveMapTile tile = m_tileManager.GetTile(pos.x, pos.y);
        if (tile != null)
        {
            Singleton<EvilWaveDataCenter>.Instance.CurrentMapData.LastBuildingName = tile.BuildingName;
        }
        WWWForm form = new WWWForm();
        form.AddField("MapId", Singleton<EvilWaveDataCenter>.Instance.CurrentMapData.MapId);
        form.AddField("CoordinateX", pos.x);
        form.AddField("CoordinateY", pos.y);
        UISystem.Instance.StartLoading(gameObject);
        GameServer.Instance.Request("evilWave.php?do=EnterBlock", form, res =>
        {
            UISystem.Instance.OnLoadOK(gameObject);
            if (!res.Success)
            {
                return;
            }
            Singleton<EvilWaveDataCenter>.Instance.CurrentSectionData.InitFromJsonData(res.Data);
            OpenSection(res.Data);
        });
    }

    /// <summary>
    /// Opens the screen of a section's step: recruiting and combat have their own screens, every
    /// other step is a dialogue with choices.
    /// </summary>
    private static void OpenSection(JsonData sectionData)
    {
        switch (Singleton<EvilWaveDataCenter>.Instance.CurrentSectionData.StepInfo.StepType)
        {
            case EvilWaveDataCenter.EvilWaveStepInfo.StepTypes.Recruit:
                UISystem.Instance.CreateWindow("GUI/EvilWave/MapEvent/EvilWaveRecruitEvent", layer =>
                {
                    layer.GetComponent<EvilWaveRecruitEvent>().Init(sectionData);
                });
                break;
            case EvilWaveDataCenter.EvilWaveStepInfo.StepTypes.Combat:
                UISystem.Instance.CreateWindow("GUI/EvilWave/MapEvent/EvilWaveCombatEvents", layer =>
                {
                    layer.GetComponent<EvilWaveCombatEvents>().Init(sectionData);
                });
                break;
            default:
                UISystem.Instance.CreateWindow("GUI/EvilWave/MapEvent/EvilWaveSelectEvent", layer =>
                {
                    layer.GetComponent<EvilWaveSelectEvent>().Init(sectionData);
                });
                break;
        }
    }

    /// <summary>
    /// Handles a successful choice reply of a section screen: applies the counters and shows the
    /// award it holds, then goes on. When the section carries on with another dialogue step, cb
    /// gets the new section data for the next screen; when it carries on with recruiting or
    /// combat, that screen opens over the map; when the section is done, the map is shown again
    /// and redrawn.
    /// </summary>
    public static void DoActionOperation(GameServer.Response res, Action<JsonData> cb)
    {
        JsonData data = res.Data;
        EvilWaveDataCenter.EvilWaveMapData map = Singleton<EvilWaveDataCenter>.Instance.CurrentMapData;
        if (data.Contains("Tokens"))
        {
            map.Tokens = int.Parse(data["Tokens"].ToString());
        }
        if (data.Contains("Integral"))
        {
            map.Integral = int.Parse(data["Integral"].ToString());
        }
        if (data.Contains("PropNum"))
        {
            map.PropNum = int.Parse(data["PropNum"].ToString());
        }
        if (data.Contains("award") && data["award"] != null)
        {
            EvilWaveAward.ShowAward(data["award"], () => GoOn(data, cb));
            return;
        }
        GoOn(data, cb);
    }

    private static void GoOn(JsonData data, Action<JsonData> cb)
    {
        if (!data.Contains("stepInfo") || data["stepInfo"] == null)
        {
            if (Instance != null)
            {
                Instance.SetUpdate(false);
            }
            UISystem.Instance.BackwardTo("GUI/EvilWave/EvilWaveMap");
            return;
        }
        Singleton<EvilWaveDataCenter>.Instance.CurrentSectionData.InitFromJsonData(data);
        EvilWaveDataCenter.EvilWaveStepInfo.StepTypes type = Singleton<EvilWaveDataCenter>.Instance.CurrentSectionData.StepInfo.StepType;
        if (type == EvilWaveDataCenter.EvilWaveStepInfo.StepTypes.Recruit || type == EvilWaveDataCenter.EvilWaveStepInfo.StepTypes.Combat)
        {
            UISystem.Instance.BackwardTo("GUI/EvilWave/EvilWaveMap");
            OpenSection(data);
            return;
        }
        cb?.Invoke(data);
    }

    public void OnClickClose()
    {
        UISystem.Instance.BackwardTo("GUI/EvilWave/EvilWave");
    }

    public void OnClickMilitaryFunding()
    {
        UISystem.Instance.CreateWindow("GUI/EvilWave/MilitaryFunding");
    }

    void OnClickAdventureEffect()
    {
        UISystem.Instance.CreateMessageBox("GUI/EvilWave/EvilWaveAdventureEffect", box => { });
    }
}
