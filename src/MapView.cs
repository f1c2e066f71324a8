/*
 * Runs one world map page. init sets up every MapPoint, renders the points in their mask colours
 * through the selector's rtCamera into maskTexture, then restores the normal look. Clicks are
 * resolved by reading the mask pixel under the mouse and asking each point whether it owns that
 * colour. Update selects a point on press and clears it on release, while OnClick opens the
 * pressed map instead, using isClicking to stop the release from clearing it first. updateMapPoint
 * applies user progress to each point's lock, icons and cloud.
 */
using UnityEngine;

public class MapView : MonoBehaviour
{
    public UITexture background;
    public GameObject cloudGo;
    public UITexture colorTex;

    public Texture2D maskTexture;
    MapPoint[] maps;
    MapSelectorUI selector;
    MapPoint selected;
    /// <summary>
    /// OnClick sets this flag so that the next mouse-up in Update returns early once instead of
    /// clearing a selection.
    /// </summary>
    bool isClicking = false;

    public void init(MapSelectorUI ui)
    {
        selector = ui;
        // The page must be active for GetComponentsInChildren and the capture; it is hidden again
        // at the end.
        setViewActive( true);
        maps = GetComponentsInChildren<MapPoint>(true);
        foreach (MapPoint map in maps)
        {
            map.Init();
            map.initUnlockAnimation(selector.rotation_curve, selector.alpha_curve, selector.shineAttention);
        }
        int layer = this.gameObject.layer;
        // While the page is on the Inverted layer with background and cloud hidden, the capture
        // shows the points in their one-colour mode from Init over black.
        NGUITools.SetLayer(this.gameObject, LayerMask.NameToLayer("Inverted"));
        background.gameObject.SetActive(false);

        if (cloudGo != null)
        {
            cloudGo.SetActive(false);
        }

        // The panels are refreshed so the one-colour materials appear in the capture.
        foreach (UIPanel panel in gameObject.GetComponentsInChildren<UIPanel>(true))
        {
            panel.Refresh();
        }

        CaptureMaskTexture();
        NGUITools.SetLayer(this.gameObject, layer);
        background.gameObject.SetActive(true);
        if (cloudGo != null)
        {
            cloudGo.SetActive(true);
        }

        setViewActive(false);
    }

    void Update()
    {
        // 地图切换动画的点击输入会干扰到地图的输入，所以这里屏蔽之。
        if (!Singleton<TransferViewEffect>.Instance.isPlaying && Input.GetMouseButtonDown(0))
        {
            // 遮罩：有uiwindow出现则不显示
            if (UISystem.Instance.uiCamera.cachedCamera.GetComponentInChildren<MapUI>() != null)
            {
                return;
            }

            float fX = Input.mousePosition.x;
            float fY = Input.mousePosition.y;
            // The screen position is scaled to mask pixels. For example, x 480 on a 960-wide
            // screen with a 960-wide mask reads column 480.
            float tempX = (fX / Screen.width) * maskTexture.width;
            float tempY = (fY / Screen.height) * maskTexture.height;
            Color c = maskTexture.GetPixel((int)tempX, (int)tempY);

            // The first unlocked, unselected point whose colour matches is selected. An unmatched
            // pixel selects nothing.
            for (int i = 0; i < maps.Length; i++)
            {
                MapPoint map = maps[i];
                if (map.isInArea(c) && map.ifLocked() == false && !map.isSelected(true))
                {
                    selected = map;
                    map.SetSelect(true);
                    return;
                }
            }
            return;
        }

        if (Input.GetMouseButtonUp(0))
        {
            if (isClicking)
            {
                isClicking = false;
                return;
            }
            // Releasing without an OnClick first drops the pressed highlight.
            if (selected != null)
            {
                selected.SetSelect(false);
                selected = null;
            }

        }
    }

    public void showRtImage()
    {
        // On the first call this shows the mask over the page at z -20, scaled to the screen.
        if (colorTex == null)
        {
            colorTex = UnityEngine.Object.Instantiate<UITexture>(background);
            Destroy(colorTex.GetComponent<UIStretch>());
            colorTex.mainTexture = maskTexture;
            colorTex.transform.parent = this.transform;
            colorTex.transform.localPosition = Vector3.zero;
            Vector3 v = colorTex.transform.localPosition;
            v.z = -20;
            colorTex.transform.localPosition = v;
            colorTex.transform.localScale = new Vector3(Screen.width, Screen.height, 1);
        }
        else
        {
            Destroy(colorTex);
        }
    }

    public void updateMapPoint()
    {
        foreach (MapPoint map in maps)
        {
            map.setIcons();
            string id = map.name.Substring(3);
            var mapData = MapDataBase.Instance.GetMapData(id);
            if (mapData != null)
            {
                map.setMapName(mapData.Name);

                UserMap userMap = UserData.UserMapStageManager.GetMap(mapData.ID);
                // Counter and nightmare icons show only on active maps, and inactive maps are
                // locked.
                map.setCounterStatus(userMap.hasCounter && userMap.isActive);
                map.setNightMareStatus(UserData.UserMapStageManager.IsMapNightmare(mapData.ID) && userMap.isActive);
                map.setLockStatus(!userMap.isActive);
                map.setCloudVisible(false);
            }
            else
            {
                // Points without map data are locked, show no icons and are covered by their
                // cloud.
                map.setCounterStatus(false);
                map.setNightMareStatus(false);
                map.setLockStatus(true);
                map.setCloudVisible(true);
            }
        }
    }

    public void setViewActive(bool ifActive)
    {
        this.gameObject.SetActive(ifActive);
    }

    void OnClick()
    {
        isClicking = true;
        // 遮罩：有uiwindow出现则不显示
        if (UISystem.Instance.uiCamera.cachedCamera.GetComponentInChildren<MapUI>() != null)
        {
            return;
        }
        // The point is deselected before openMap so it leaves its raised, highlighted state.
        if (selected != null)
        {
            selected.SetSelect(false);
            selected.openMap();
            selected = null;
        }
    }

    public void playUnlockAnimation(string mapId)
    {
        foreach (MapPoint mapPoint in maps)
        {
            if (mapPoint.getMapId() == mapId)
            {
                mapPoint.playUnlockAnimation();
                return;
            }
        }
    }

    void CaptureMaskTexture()
    {
        // The render target matches the screen size, which is why Update scales mouse positions by
        // the Screen size.
        RenderTexture rt = RenderTexture.GetTemporary(Screen.width, Screen.height);
        selector.rtCamera.targetTexture = rt;
        // The black clear colour fills every pixel that no point covers. The -5 to 5 clip range
        // and the Inverted culling mask limit what is drawn.
        selector.rtCamera.clearFlags = CameraClearFlags.SolidColor;
        selector.rtCamera.backgroundColor = Color.black;
        selector.rtCamera.nearClipPlane = -5.0f;
        selector.rtCamera.farClipPlane = 5.0f;
        selector.rtCamera.cullingMask = LayerMask.GetMask("Inverted");
        selector.rtCamera.Render();
        selector.rtCamera.targetTexture = null;
        // ReadPixels copies from the active render texture, so rt is made active before the copy
        // and cleared afterwards.
        RenderTexture.active = rt;
        maskTexture = new Texture2D(rt.width, rt.height, TextureFormat.RGB24, false);
        Rect rect = new Rect(0f, 0f, rt.width, rt.height);
        maskTexture.ReadPixels(rect, 0, 0);
        maskTexture.Compress(false);
        maskTexture.wrapMode = TextureWrapMode.Clamp;
        maskTexture.Apply();
        RenderTexture.active = null;
        RenderTexture.ReleaseTemporary(rt);
    }

    public void DestroyText2D()
    {
        // MapSelectorUI.Backward calls this for each page to free the captured mask.
        Destroy(maskTexture);
    }
}
