/*
 * Window that asks the server for the default map data, shows a season tab and one tab per DLC
 * map, then auto-selects one tab. SelectChapter switches the banner and detail panel between the
 * season group (type "2") and the chapter group (type "1"). It also records the chosen map id and
 * type in static fields that other windows read when they make their own requests. OnRefresh
 * repeats the request with those stored values, so the same map is picked again.
 */
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DreamWarDLC : UIWindow
{
    public GameObject m_tabsprefab;

    public GameObject m_SeansonTab;

    public GameObject m_SeansonTabClose;

    public UIGrid m_objGrids;

    public DLCSeasonGroup m_SeansonGroup;
    public DLCChapterGroup m_ChapterGroup;
    public UITexture m_DLC_Bannerr_BG;

    /// <summary>
    /// Static so other windows can read the current selection. Init and SelectChapter write these
    /// fields.
    /// </summary>
    public static string m_DLC_Map_Id;
    public static string m_DLC_Type;

    DLChapterTarget m_objSelectChapter = null;

    public UIDraggablePanel m_objDraggablePanel;

    private bool isActiveFirst = false;

    protected override void OnLoad(UISystem.Navigation op)
    {
        op.startLoading = true;
    }

    public void Init(string map_Id, string Type)
    {
        m_DLC_Map_Id = map_Id;
        m_DLC_Type = Type;

        GameServer.Instance.Request("seasonmapstagedlc.php?do=GetMapDefault", null, new Action<GameServer.Response>(InitMainData));
    }

    public void InitMainData(GameServer.Response res)
    {
        // Loading ends before the success check, so a failed response also clears the loading
        // state.
        UISystem.Instance.OnLoadOK(gameObject);
        if (res.Success)
        {
            isActiveFirst = false;
            if (res.Data["Old"] != null)
            {
                // Only an open season gets its remaining time and tab data. Its tab is typed "2",
                // and of the three unclaimed flags only PointNoReceive comes from the server; the
                // other two are fixed to "False".
                m_SeansonTab.SetActive(res.Data["Old"]["OpenStatus"].ToString() == "1");
                m_SeansonTabClose.SetActive(res.Data["Old"]["OpenStatus"].ToString() != "1");

                if (res.Data["Old"]["OpenStatus"].ToString() == "1")
                {
                    m_SeansonGroup.SetRemainingTime(res.Data["Old"]["LeftTime"].ToString());

                    JsonData noReceive = new JsonData();
                    noReceive["PointNoReceive"] = res.Data["Old"]["PointNoReceive"].ToString();
                    noReceive["AchieveNoReceive"] = "False";
                    noReceive["RankNoReceive"] = "False";

                    m_SeansonTab.GetComponent<DLChapterTarget>().Init(res.Data["Old"], res.Data["Old"]["MapId"].ToString(), "2", noReceive);
                }
            }

            if (res.Data["Dlc"] != null)
            {
                // The keys of mapDate are the map ids. They are copied into a list so the key at
                // position i can be paired with mapDates[i].
                JsonData mapDates = res.Data["Dlc"]["mapStatus"]["mapDate"];
                IDictionary maps = mapDates;
                List<DictionaryEntry> mapEntries = new List<DictionaryEntry>();
                foreach (DictionaryEntry kv in maps)
                {
                    mapEntries.Add(kv);
                }

                if (m_objGrids.transform.childCount != 0)
                {
                    // Destroy takes effect later, so childCount and the child indices stay the
                    // same for the whole loop.
                    for (int i = 0; i < m_objGrids.transform.childCount; i++)
                    {
                        Destroy(m_objGrids.transform.GetChild(i).gameObject);
                    }
                }

                m_objGrids.Reposition();
                m_objDraggablePanel.ResetPosition();
                m_objGrids.transform.localPosition = new Vector3(0f, 0f, 0f);

                for (int i = 0; i < mapEntries.Count; i++)
                {
                    DictionaryEntry mapEntry = mapEntries[i];
                    GameObject tab = GameObject.Instantiate(m_tabsprefab);
                    tab.transform.parent = m_objGrids.transform;
                    tab.transform.localPosition = new Vector3(0, 0, 0);
                    tab.transform.localScale = Vector3.one;
                    tab.name = "tabs_" + i;

                    if (i < mapDates.Count)
                    {
                        DLChapterTarget chapter = tab.GetComponent<DLChapterTarget>();

                        // Each DLC tab gets its map data by position, its key as the map id, type
                        // "1", and that map's entry from NoReceive looked up by the same key.
                        chapter.Init(mapDates[i], mapEntry.Key.ToString(), "1", res.Data["Dlc"]["NoReceive"][mapEntry.Key.ToString()]);
                        
                        // With no map requested ("0"), the first map is auto-selected only when
                        // AllOver is not "0" and the season tab is closed. A missing "Old" block
                        // counts as a closed season tab.
                        if (!isActiveFirst && res.Data["Dlc"]["mapStatus"]["AllOver"].ToString() != "0" && (res.Data["Old"] == null || res.Data["Old"]["OpenStatus"].ToString() != "1") && m_DLC_Map_Id == "0")
                        {
                            isActiveFirst = true;
                            chapter.Active();
                        }
                        else if (m_DLC_Map_Id == chapter.m_DLC_Map_Id)
                        {
                            isActiveFirst = true;
                            chapter.Active();
                        }
                    }
                    else
                    {
                        tab.SetActive(false);
                    }
                }

                m_objGrids.Reposition();
                m_objDraggablePanel.ResetPosition();
            }

            // If no DLC tab was activated, including when there is no "Dlc" block at all, the
            // season tab is selected.
            if (!isActiveFirst)
            {
                isActiveFirst = true;
                m_SeansonTab.GetComponent<DLChapterTarget>().Active();
            }
        }
    }

    public void ShowMainBanner(string map_id, string DLC_Type)
    {
        // Any type other than "1" or "2" leaves both groups' visibility unchanged.
        if (DLC_Type == "2")
        {
            m_SeansonGroup.gameObject.SetActive(true);
            m_ChapterGroup.gameObject.SetActive(false);
            m_SeansonGroup.ShowBanner(map_id);
        }
        else if (DLC_Type == "1")
        {
            m_ChapterGroup.gameObject.SetActive(true);
            m_SeansonGroup.gameObject.SetActive(false);
            m_ChapterGroup.ShowBanner(map_id);
        }
    }

    public void SelectChapter(DLChapterTarget obj)
    {
        // Clicking the tab that is already selected does nothing. Otherwise the previous tab is
        // cancelled before the new one takes over the static id and type.
        if (obj == m_objSelectChapter)
            return;

        if (m_objSelectChapter != null)
            m_objSelectChapter.Cancel();

        m_objSelectChapter = obj;
        m_DLC_Type = obj.m_DLC_Type;
        m_DLC_Map_Id = obj.m_DLC_Map_Id;
        ShowMainBanner(obj.m_DLC_Map_Id, obj.m_DLC_Type);

        if(m_DLC_Type == "1")
        {
            // Chapter tabs also pass their status and remaining time. Season tabs pass only the
            // map id and the unclaimed data.
            m_ChapterGroup.Init(obj.m_DLC_Map_Id, obj.m_Status, obj.m_NoReceiveData, obj.m_LeftTime);
        }
        else
        {
            m_SeansonGroup.Init(obj.m_DLC_Map_Id, obj.m_NoReceiveData);
        }
    }

    protected override void OnRefresh(UISystem.Navigation op)
    {
        Init(m_DLC_Map_Id, m_DLC_Type);
    }

    public void DLCRule()
    {
        UISystem.Instance.CreateMessageBox("GUI/CompettionSeason/CommonRole", (UIMessageBox layer) =>
        {
            layer.GetComponent<CommonRole>().init(11);
        });
    }

    public void OnClickClose()
    {
        // User info is requested again before going back.
        UserData.Instance.RequestUserInfo();
        UISystem.Instance.Backward(gameObject);
    }
}
public class DLCMapData
{
    public string MapStageId;
    public JsonData mapStatus;
    public JsonData NoReceive;
}
