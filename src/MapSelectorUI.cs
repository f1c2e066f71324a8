/*
 * Hosts the world map selection window as a row of MapView pages, each holding up to 15 map ids.
 * After the stage data loads, it instantiates every page, and each page captures its colour mask
 * with the shared rtCamera. It then shows one page at a time and keeps the arrow and return
 * buttons consistent with mapViewId. Paging goes through a screen transition whose callback
 * changes the page. playUnlockAnimationByMapId jumps to the page holding an id before animating
 * it, and MapPoint reaches back here through openMapUI.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapSelectorUI : UIWindow
{
    List<MapView> mapViews = new List<MapView>();
    public UIButton leftArrow;
    public UIButton rightArrow;
    public UIButton btn_return;
    public GameObject shineAttention;
    public MapUI mapUI;
    public Camera rtCamera;
    public AnimationCurve rotation_curve;
    public AnimationCurve alpha_curve;
    /// <summary>
    /// Index of the page shown. left, right and playUnlockAnimationByMapId keep it between 0 and
    /// mapViews.Count - 1.
    /// </summary>
    int mapViewId = 0;

    protected override void OnLoad(UISystem.Navigation op)
    {
        UserData.Instance.RequestUserStage();
        // The controls stay hidden while loading; updateCurrentMapView shows them once the pages
        // exist.
        op.startLoading = true;
        leftArrow.gameObject.SetActive(false);
        rightArrow.gameObject.SetActive(false);
        btn_return.gameObject.SetActive(false);
        rtCamera.gameObject.SetActive(false);
        shineAttention.SetActive(false);
    }

    public void setMapUI(MapUI mu)
    {
        mapUI = mu;
    }

    public void showAttention(bool bl, Vector3 v)
    {
        shineAttention.SetActive(bl);
        shineAttention.transform.localPosition = v;
    }

    public void openMapUI(string mapId)
    {
        UISystem.Instance.CreateWindow("GUI/MapStage/MapUI");
        if (mapUI != null)
        {
            mapUI.openMapUIByMapId(mapId);
        }
    }


    private void OnStageLoaded(bool success)
    {
        // Nothing is built while a MapUI is already attached.
        if (mapUI != null)
        {
            return;
        }

        // The do/while(false) lets each failed check break out to the single failure call after
        // the loop, while success returns early.
        do
        {
            if (!success)
            {
                break;
            }		

            if (UserData.Instance.Stages == null)
            {
                break;
            }

            initMapView();

            UISystem.Instance.OnLoadOK(this.gameObject);

            // 进入地图选择界面后触发
			Singleton<GuideSystem>.Instance.OnEvent (GuideEvent.EnterMapSelectorUI);
			return;

        } while (false);

        UISystem.Instance.OnWindowLoadFailedAndBackward(this);
    }
    
    void initMapView()
    {
        // The page count is the number of maps divided by 15, plus one. For example, 20 maps give
        // 20 / 15 + 1 = 2 pages.
        int maxMapViewCount = MapDataBase.Instance.MapArray.Length / 15 + 1;
        for (int i = 0; i < maxMapViewCount; i++)
        {
            GameObject go = Instantiate<GameObject>(ResourceSystem.Load<GameObject>(string.Format("Imgs/WorldMaps/world_map_{0}/world_map_{0}", i + 1)));
            go.transform.parent = this.transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;

            // The camera and the page are both shifted by i * 1500 on x before MapView.init
            // captures the mask, so they sit at the same offset during the capture.
            // updateCurrentMapView later moves both back to zero.
            Vector3 dir = rtCamera.transform.localPosition;
            dir.x = i * 1500;
            rtCamera.transform.localPosition = dir;

            dir = go.transform.localPosition;
            dir.x += i * 1500;
            go.transform.localPosition = dir;

            MapView mapView = go.GetComponent<MapView>();
            mapView.setViewActive(false);
            mapView.init(this);
            mapViews.Add(mapView);
        }
        updateCurrentMapView();
    }

    public void updateCurrentMapView()
    {
        for (int i = 0; i < mapViews.Count; i++)
        {
            mapViews[i].setViewActive(i == mapViewId);
            // Every page refreshes its points, not only the one shown.
            mapViews[i].updateMapPoint();
        }
        leftArrow.gameObject.SetActive(mapViewId > 0);
        rightArrow.gameObject.SetActive(mapViewId < mapViews.Count - 1);
        if (btn_return.isActiveAndEnabled == false)
        {
            btn_return.gameObject.SetActive(true);
        }

        rtCamera.transform.localPosition = Vector3.zero;
        mapViews[mapViewId].transform.localPosition = Vector3.zero;
    }

    void left()
    {
        if (mapViewId > 0)
        {
            mapViewId--;
            updateCurrentMapView();
        }
    }
    void right()
    {
        if (mapViewId < mapViews.Count - 1)
        {
            mapViewId++;
            updateCurrentMapView();
        }
    }

    public void pageLeft()
    {
        // The transition direction is the opposite of the page change, and left is passed as the
        // effect's callback.
        Singleton<TransferViewEffect>.Instance.showBlackMovingChangeViewEffect(BlackMovingEffectDirect.RIGHT,left);
    }

    public void pageRight()
    {
        Singleton<TransferViewEffect>.Instance.showBlackMovingChangeViewEffect(BlackMovingEffectDirect.LEFT, right);
    }

    public void Backward()
    {
        // Each page's mask texture is destroyed before the window goes back.
        foreach (MapView mapView in mapViews)
        {
            mapView.DestroyText2D();
        }
        UISystem.Instance.Backward(this.gameObject); 
    }

    [ContextMenu("Test Anim")]
    public void test()
    {
        playUnlockAnimationByMapId("16");
    }

    public void playUnlockAnimationByMapId(string mapId)
    {
        // Ids 1 to 15 are page 0 and 16 to 30 are page 1. For example, "16" gives (16 - 1) / 15 =
        // 1.
        int pageNumber = Mathf.FloorToInt((int.Parse(mapId) - 1) / 15);

        // Switches page like updateCurrentMapView but without refreshing map points. If that page
        // does not exist, the current page is kept and the id is looked up there.
        if (pageNumber <= mapViews.Count - 1 && mapViewId != pageNumber)
        {
            mapViewId = pageNumber;
            for (int i = 0; i < mapViews.Count; i++)
            {
                mapViews[i].setViewActive(i == mapViewId);
            }
            leftArrow.gameObject.SetActive(mapViewId > 0);
            rightArrow.gameObject.SetActive(mapViewId < mapViews.Count - 1);
            if (btn_return.isActiveAndEnabled == false)
            {
                btn_return.gameObject.SetActive(true);
            }

            rtCamera.transform.localPosition = Vector3.zero;
            mapViews[mapViewId].transform.localPosition = Vector3.zero;
        }
        
        mapViews[mapViewId].playUnlockAnimation(mapId);
    }
}
