/*
 * Shows the legion-attack map as a zoomable, draggable texture whose regions are
 * LegionBattleInterface_MapData areas, filled from the server's info, uinfo and next data. Loading
 * and Refresh request the same info endpoint. The response initializes one map-data entry per info
 * item in order, marks the remaining entries closed, and builds the schedule label from a
 * map-id-to-name dictionary. A press samples m_tex2D under the pointer and matches the pixel color
 * to each MapArea's key color. A release without a drag then forwards the click. setScale and
 * OnDrag go through correctPos, which clamps scale and offset so the map keeps covering the
 * screen.
 */
using UnityEngine;
using static UISystem;
using System;
using System.Collections.Generic;
using LitJson;
using static MapDataBase;
using System.Security;
using System.Security.Cryptography;

public class LegionsBattle : UIWindow
{
    public Texture2D m_tex2D;               // 贴图引用

    /// <summary>
    /// Indexed in step with the server's info array: entry i receives info[i], so it must hold at
    /// least as many entries as info.
    /// </summary>
    public LegionBattleInterface_MapData[] m_objMapData;

    public Transform m_targetTran;

    public float m_f32MaxSizeScale = 2f;     // 最大缩放倍率
    public float m_f32DragValue = 1f;        // 拖动速度
    public UISprite m_ScalebtnSpr;
    public GameObject m_MaxScale;
    public GameObject m_MinScale;
    private bool m_isMagnify = false;//判断现在是不是放大

    public GameObject m_btnRecords;
    private bool m_bRecord = false;

    /// <summary>
    /// Current uniform scale of m_targetTran; correctPos divides measured bounds by it to recover
    /// the unscaled map size.
    /// </summary>
    private float m_sizeScale = 1f;
    private UICamera m_Camera;
    private Vector2 m_BaseTexSize = Vector2.zero;

    /// <summary>
    /// Rewritten by every correctPos call: true when the map at the requested scale is shorter than
    /// the UI root height, which stops OnDrag from panning.
    /// </summary>
    public bool m_lockDrag = true;           // 锁定拖动
    public Color m_OutLineColor = Color.blue;
    public UILabel legionBattleTimeInfo;

    /// <summary>
    /// Map id to display name, filled from info and read when building the next-battle schedule
    /// text.
    /// </summary>
    Dictionary<string, string> m_dicMapInfo = new Dictionary<string, string>();

    /// <summary>
    /// Set by any drag and cleared on release, so a press that became a drag is not treated as a
    /// click on an area.
    /// </summary>
    bool m_bDrag = false;

    /// <summary>
    /// Area hit on press, used and cleared on release.
    /// </summary>
    MapArea m_objSelectMap = null;
    JsonData m_JsData;

    protected override void OnLoad(Navigation op)
    {
        // The UICamera rendering this window's layer is found once and reused for pixel picking
        // and for the screen-width math in correctPos.
        if (m_Camera == null)
        {
            Camera c = NGUITools.FindCameraForLayer(gameObject.layer);
            m_Camera = c.GetComponent<UICamera>();
        }

        for (int i = 0; i < m_objMapData.Length; i++)
        {
            // Each area gets the window's outline color, which MapArea reads when it builds its
            // outline material.
            m_objMapData[i].gameObject.GetComponent<MapArea>().m_OutLineColor = m_OutLineColor;
        }
        op.startLoading = true;
        GameServer.Instance.Request(
            "legionattack.php?do=info", null, OnAckLegionAttackInfo);
    }

    protected override void OnRefresh(Navigation op)
    {
        Refresh();
    }

    /// <summary>
    /// Re-requests info and shows loading. Without record mode it also turns record display off on
    /// every area, using the previous response still in m_JsData. It therefore needs a first
    /// response to have arrived.
    /// </summary>
    public void Refresh()
    {
        GameServer.Instance.Request("legionattack.php?do=info", null, OnAckLegionAttackInfo);
        UISystem.Instance.StartLoading(gameObject);
        m_btnRecords.SetActive(true);
        if (!m_bRecord)
        {
            if (m_JsData.Contains("info") && m_JsData["info"].IsArray)
            {
                for (int i = 0; i < m_JsData["info"].Count; i++)
                {

                    m_objMapData[i].SetRecordActive(false);
                }
            }
            // Entries past the info count are turned off too, so together the two loops cover
            // every area.
            for (int i = m_JsData["info"].Count; i < m_objMapData.Length; i++)
            {
                m_objMapData[i].SetRecordActive(false);
            }
        }
    }

    public string FindMapName(string id)
    {
        MapData map = Singleton<MapDataBase>.Instance.GetMapData(id);

        return map.Name;
    }

    void OnAckLegionAttackInfo(GameServer.Response res)
    {
        UISystem.Instance.OnLoadOK(gameObject);
        if (!res.Success || res.NetError)
        {
            UISystem.Instance.Backward(gameObject);
            return;
        }
        // The dictionary is cleared only when it holds exactly ten entries; otherwise entries are
        // overwritten by id.
        if (m_dicMapInfo.Count == 10)
        {
            m_dicMapInfo.Clear();
        }
        m_JsData = res.Data;
        if (res.Data.Contains("info") && res.Data["info"].IsArray)
        {
            for (int i = 0; i < res.Data["info"].Count; i++)
            {
                // Entry i of m_objMapData is paired with info[i], so areas follow server order,
                // and every area receives the same uinfo object.
                m_dicMapInfo[res.Data["info"][i]["Id"].ToString()] = Singleton<MapDataBase>.Instance.GetMapData(res.Data["info"][i]["Id"].ToString()).Name;
                m_objMapData[i].Init(res.Data["info"][i], res.Data["uinfo"]);
            }
        }
        // Areas past the info count are marked closed; OnPress checks GetOpenFlag before calling
        // OnClickArea on the area.
        for (int i = res.Data["info"].Count; i < m_objMapData.Length; i++)
        {
            m_objMapData[i].SetOpenFlag(false);
        }

        legionBattleTimeInfo.text = "";
        if (res.Data.Contains("next") && res.Data["next"].IsArray)
        {
            int sum = res.Data["next"].Count;
            for (int i = 0; i < sum; i++)
            {
                // Each schedule line is the map name, two spaces and the time, joined by newlines
                // with none after the last; two next items give "A  t1\nB  t2". A next id absent
                // from the dictionary throws KeyNotFoundException.
                legionBattleTimeInfo.text = legionBattleTimeInfo.text + m_dicMapInfo[res.Data["next"][i]["Id"].ToString()] + "  " + res.Data["next"][i]["Time"].ToString();
                if (i < sum - 1)
                {
                    legionBattleTimeInfo.text += "\n";
                }
            }
        }
        // The schedule panel is hidden when no line was written.
        legionBattleTimeInfo.transform.parent.gameObject.SetActive(legionBattleTimeInfo.text != "");

        // Record mode is reapplied after new data so the refreshed areas keep showing records.
        if (m_bRecord)
        {
            OnClickRecords();
        }
    }

    /// <summary>
    /// Ignored while the records button is hidden, that is, in record mode. On press the pointer is
    /// converted to normalized texture coordinates and the pixel there picks an area. On release,
    /// the selected area's map data receives a click unless the press turned into a drag.
    /// </summary>
    private void OnPress(bool isPressed)
    {
        if (!m_btnRecords.activeSelf)
        {
            return;
        }
        if (isPressed)
        {
            if (Input.GetMouseButtonDown(0) && m_tex2D != null)
            {
                Camera camera = m_Camera.cachedCamera; //获取相机
                Vector3 screenPos = camera.ScreenToViewportPoint(Input.mousePosition); //鼠标点击位置

                Vector3 targetPos = m_targetTran.localPosition; //贴图位置
                float targetScale = m_targetTran.localScale.x;

                // The depth equals the camera-to-map distance so ScreenToWorldPoint lands on the
                // map plane; InverseTransformPoint then gives the point in the map's local,
                // unscaled units.
                Vector3 mouse = new Vector3(Input.mousePosition.x, Input.mousePosition.y, Vector3.Distance(m_targetTran.position, camera.transform.position));
                Vector3 lineout = camera.ScreenToWorldPoint(mouse); ;
                Vector3 pointTex = m_targetTran.InverseTransformPoint(lineout);
                Bounds b = NGUIMath.CalculateRelativeWidgetBounds(base.transform, m_targetTran);
                Vector2 center2TextureXY = Vector2.zero;
                // Half the bounds size is the offset from the lower-left corner to the center. The
                // local point times the scale is in bounds units measured from the center, so the
                // sum measured from the corner divided by the size gives 0..1. Example: bounds
                // 1000x500, local (100,-50) at scale 2 gives (700,150)/(1000,500) = (0.7,0.3).
                center2TextureXY.x = b.center.x - b.min.x;
                center2TextureXY.y = b.center.y - b.min.y;
                Vector2 clickBoundsOff = Vector2.zero;
                clickBoundsOff.x = pointTex.x * targetScale; //点击位置相对边界点的偏移，实际大小=（世界坐标到的位置值/图片缩放）*图片变大率
                clickBoundsOff.y = pointTex.y * targetScale; //点击位置相对边界点的偏移，实际大小=（世界坐标到的位置值/图片缩放）*图片变大率

                Vector2 clickPixeYy = Vector2.zero;
                clickPixeYy.x = (center2TextureXY + clickBoundsOff).x / b.size.x;
                clickPixeYy.y = (center2TextureXY + clickBoundsOff).y / b.size.y;

                // Outside 0..1 the press missed the texture and is ignored.
                if (clickPixeYy.x < 0 || clickPixeYy.x > 1 || clickPixeYy.y < 0 || clickPixeYy.y > 1)
                {
                    Debug.Log("------------");
                    return;
                }
                // Normalized coordinates are scaled to pixel indices by truncation; GetPixel
                // requires the texture to be readable.
                Color c = m_tex2D.GetPixel((int)(clickPixeYy.x * m_tex2D.width), (int)(clickPixeYy.y * m_tex2D.height));
                // Pure black pixels belong to no area and end the press handling.
                if (!(c.r == c.g && c.g == c.b && c.r == 0))
                {
                    for (int i = 0; i < m_objMapData.Length; i++)
                    {

                        MapArea area = m_objMapData[i].gameObject.GetComponent<MapArea>();
                        if (area != null)
                        {
                            // Channels are matched within 0.01 and the loop does not stop at a
                            // match. Every open matching area gets OnClickArea, and the last match
                            // stays in m_objSelectMap.
                            if (comparisonColor(area.m_PiexlColor, c))
                            {
                                // The area is remembered even when closed, so the release still
                                // forwards the click to its map data.
                                m_objSelectMap = area;
                                if (m_objSelectMap.gameObject.GetComponent<LegionBattleInterface_MapData>().GetOpenFlag())
                                {
                                    area.OnClickArea(lineout);
                                }
                            }
                        }
                    }
                }
                else
                {
                    return;
                }
            }
        }
        else
        {
            // The release first clears the selection look on every MapArea under this window by
            // broadcast.
            gameObject.BroadcastMessage("OnMapAreaUnSelect", false, SendMessageOptions.DontRequireReceiver);
            if (!m_bDrag)
            {
                if (m_objSelectMap != null && m_objSelectMap != null)
                {
                    m_objSelectMap.gameObject.GetComponent<LegionBattleInterface_MapData>().OnClickArea();
                    m_objSelectMap = null;
                }
            }
            m_bDrag = false;
            m_objSelectMap = null;
        }

    }

    /// <summary>
    /// Deltas are scaled by m_f32DragValue and passed to correctPos with the current scale as z, so
    /// dragging cannot expose an edge of the map. m_bDrag is set even while panning is locked.
    /// </summary>
    void OnDrag(Vector2 delta)
    {
        if (!m_lockDrag)
        {
            Vector3 dragOff = correctPos(new Vector3(delta.x * m_f32DragValue, delta.y * m_f32DragValue, m_sizeScale));
            Vector3 p = m_targetTran.localPosition;
            p.x += dragOff.x;
            p.y += dragOff.y;

            m_targetTran.localPosition = p;
        }
        m_bDrag = true;
    }

    /// <summary>
    /// True when any info entry of the last response has this LegionId.
    /// </summary>
    public bool IsOccupited(string legionId)
    {
        for (int i = 0; i < m_JsData["info"].Count; i++)
        {
            if (legionId == m_JsData["info"][i]["LegionId"].ToString())
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Outside record mode this leaves the window; in record mode it only leaves record mode and
    /// turns record display off on all areas.
    /// </summary>
    void OnBackButton()
    {
        if (m_btnRecords.activeSelf)
        {
            UISystem.Instance.Backward(gameObject);
            return;
        }
        m_bRecord = false;
        m_btnRecords.SetActive(true);
        if (m_JsData.Contains("info") && m_JsData["info"].IsArray)
        {
            for (int i = 0; i < m_JsData["info"].Count; i++)
            {

                m_objMapData[i].SetRecordActive(false);
            }
        }
        for (int i = m_JsData["info"].Count; i < m_objMapData.Length; i++)
        {

            m_objMapData[i].SetRecordActive(false);
        }
    }

    /// <summary>
    /// Toggles between the smallest allowed scale and m_f32MaxSizeScale and swaps the button
    /// sprite; 0 lets correctPos raise the scale to the minimum that fills the screen height.
    /// </summary>
    void OnMagnifyButton()
    {
        if (m_isMagnify)
        {
            setScale(0);
            m_ScalebtnSpr.spriteName = "round_fangda";
        }
        else
        {
            setScale(m_f32MaxSizeScale);
            m_ScalebtnSpr.spriteName = "round_suoxiao";
        }
        m_isMagnify = !m_isMagnify;
    }

    void OnMaxScale()
    {
        setScale(m_f32MaxSizeScale);
        m_isMagnify = true;
        m_MaxScale.SetActive(false);
        m_MinScale.SetActive(true);
    }

    void OnMinScale()
    {
        setScale(0);
        m_isMagnify = false;
        m_MaxScale.SetActive(true);
        m_MinScale.SetActive(false);
    }

    /// <summary>
    /// Also called after each info response while m_bRecord is set, so record display survives a
    /// refresh.
    /// </summary>
    void OnClickRecords()
    {
        m_bRecord = true;

        m_btnRecords.SetActive(false);
        if (m_JsData.Contains("info") && m_JsData["info"].IsArray)
        {
            for (int i = 0; i < m_JsData["info"].Count; i++)
            {

                m_objMapData[i].SetRecordActive(true);
            }
        }
        for (int i = m_JsData["info"].Count; i < m_objMapData.Length; i++)
        {

            m_objMapData[i].SetRecordActive(false);
        }
    }

    void OnContractionButton()
    {

    }

    /// <summary>
    /// 0 becomes 0.0001 so correctPos receives a small positive scale and raises it to the minimum.
    /// The x/y correction from correctPos is discarded and the map is recentered, so any zoom
    /// change resets a drag.
    /// </summary>
    public void setScale(float scale)
    {
        if (m_targetTran == null)
        {
            return;
        }

        float s = scale;
        if (s == 0)
            s = 0.0001f;

        Vector3 off = correctPos(new Vector3(0, 0, s));

        m_targetTran.localPosition = Vector3.zero; //设定贴图位置
        m_sizeScale = off.z;

        m_targetTran.localScale = new Vector3(off.z, off.z, 1f); //设定贴图大小
    }

    /// <summary>
    /// Takes an x/y move and a requested scale in z and returns them corrected. z is raised so the
    /// map's height fills the UI root height and capped at m_f32MaxSizeScale. x/y are shifted so no
    /// map edge moves inside the screen border.
    /// </summary>
    public Vector3 correctPos(Vector3 off)
    {
        Vector3 resOff = off;

        Bounds b = NGUIMath.CalculateRelativeWidgetBounds(transform, m_targetTran);

        m_lockDrag = false;
        float resScale = off.z;
        UIRoot rootUI = NGUITools.FindInParents<UIRoot>(gameObject);
        // Visible UI width in root units: manual height times the camera's pixel aspect ratio
        // times its orthographic size. Example: height 640, 1136x640 pixels and size 1 give 1136.
        float widthUI = rootUI.manualHeight * m_Camera.GetComponent<Camera>().pixelWidth / m_Camera.GetComponent<Camera>().pixelHeight * m_Camera.GetComponent<Camera>().orthographicSize;

        // b.size.y / m_sizeScale is the unscaled map height. Example: bounds height 800 at scale 2
        // is 400 unscaled; with manual height 640 a request of 1.2 gives 480 < 640, so the scale
        // becomes 640/400 = 1.6 and dragging locks.
        if ((b.size.y / m_sizeScale) * off.z < rootUI.manualHeight)
        { //限制图像最小缩放，不小于父视图（rootui的大小）
            float minScale = rootUI.manualHeight / (b.size.y / m_sizeScale);
            if (resScale < minScale)
                resScale = minScale;
            m_lockDrag = true;
        }

        if (resScale > m_f32MaxSizeScale)
            resScale = m_f32MaxSizeScale;

        resOff.z = resScale;

        if (resOff.z < 1f)
            Debug.Log("ree");
        // Corners use the corrected scale plus the uncorrected move. On each axis only one side is
        // fixed: if the minimum edge passes the left or bottom border the move shrinks by the gap.
        // Otherwise, if the maximum edge falls short of the far border, the move grows by the gap.
        Vector3 leftup = b.center - (b.size / m_sizeScale) * resOff.z * 0.5f + off;        //左上角
        Vector3 rightdowm = b.center + (b.size / m_sizeScale) * resOff.z * 0.5f + off;     //右下角

        if (leftup.x > -widthUI * 0.5f)
        {
            resOff.x -= leftup.x + widthUI * 0.5f;
        }
        else if (rightdowm.x < widthUI * 0.5f)
        {
            resOff.x += widthUI * 0.5f - rightdowm.x;
        }

        if (leftup.y > -rootUI.manualHeight * 0.5f)
        {
            resOff.y -= leftup.y + rootUI.manualHeight * 0.5f;     //left up y的偏移
        }
        else if (rightdowm.y < rootUI.manualHeight * 0.5f)
        {
            resOff.y += rootUI.manualHeight * 0.5f - rightdowm.y;
        }
        return resOff;
    }

    /// <summary>
    /// Each of r, g and b must differ by less than 0.01; alpha is not compared.
    /// </summary>
    private bool comparisonColor(Color c1, Color c2)
    {
        float threshold = 0.01f;
        if (Mathf.Abs(c1.r - c2.r) < threshold && Mathf.Abs(c1.g - c2.g) < threshold && Mathf.Abs(c1.b - c2.b) < threshold)
        {
            return true;
        }

        return false;
    }

}
