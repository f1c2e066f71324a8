/*
 * Loads the album's data once and then switches between four sub-panels. Two chained requests
 * fetch first the catalogue, then the user's props, and store them in AlbumData before the cards
 * tab opens. The two requests run again only after a failure. Each tab handler sets m_nCurTab,
 * refreshes the tab visuals through UpdateBtnState and shows exactly one panel. Opening the
 * warehouse repeats the fetch if it has not yet succeeded. Update rescales the content whenever
 * the screen width changes.
 */
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// Album window with four tabs: cards, runes, relics and storage; m_nCurTab holds the selected
/// tab index 0 to 3 used by UpdateBtnState.
/// </summary>
public class AlbumInterface : UIWindow
{
    public Menu_Cards m_cardsInterface;
    public Menu_Runes m_runesInterface;
    public Menu_Halidom m_shengwuInterface;
    public WarehouseInterface m_wareInterface;

    public GameObject mobj_Warehouse;
    public GameObject mobj_Halidom;
    public GameObject mobj_Havenum;
    public Transform m_tsfContent;
    public UISprite[] m_sprBtnBgs;
    public UISprite[] m_sprXians;
    public UILabel[] m_labSelect;
    public UILabel[] m_labUnSelect;

    private int statetype;

    private int m_nWidthRecord = 0;

    private int m_nCurTab = 1;

    /// <summary>
    /// Becomes true only after both requests succeed, so a failure lets the next OnLoad or
    /// warehouse click retry the whole fetch.
    /// </summary>
    private bool initData = false;
    protected override async void OnLoad(UISystem.Navigation op)
    {
        op.startLoading = true;
        m_nCurTab = 1;
        if (!initData)
        {
            // Completes only on full success; on any failure the window goes Backward, the await
            // never resumes and OnClickCards is not reached.
            var tc = new TaskCompletionSource<bool>();
            GameServer.Instance.Request("prop.php?do=GetAllProp", null, delegate (GameServer.Response res)
            {
                if (!res.Success)
                {
                    UISystem.Instance.Backward(gameObject);
                    return;
                }
                // The second request is issued from inside the first callback, so user props are
                // fetched only after the catalogue request has succeeded.
                GameServer.Instance.Request("prop.php?do=GetUserProps", null, delegate (GameServer.Response res2)
                {
                    // Called before the success check, so loading ends whether or not the second
                    // request succeeds.
                    UISystem.Instance.OnLoadOK(gameObject);
                    if (!res2.Success)
                    {
                        UISystem.Instance.Backward(gameObject);
                        return;
                    }
                    // These panel inits run before the user props are stored in AlbumData below.
                    m_wareInterface.InitPanelData();
                    m_shengwuInterface.InitPanelData();
                    Singleton<AlbumData>.Instance.ResetUserPropData(res2.Body);
                    tc.SetResult(true);
                    initData = true;
                });
                Singleton<AlbumData>.Instance.ResetAllPropData(res.Body);
            });
            await tc.Task;
        }
        statetype = 1;
        OnClickCards();
    }

    private void OnClickCards()
    {
        m_nCurTab = 0;
        UpdateBtnState();
        m_cardsInterface.Show(true);
        m_runesInterface.Show(false);
        m_shengwuInterface.Show(false);
        m_wareInterface.Show(false);
        // The owned-count object is shown for the cards and runes tabs and hidden for the
        // warehouse and relics tabs.
        mobj_Havenum.SetActive(true);

    }
    private void OnClickRunes()
    {
        m_nCurTab = 1;
        if(m_nCurTab != 1)
        { return; }
        UpdateBtnState();
        m_runesInterface.Show(true);
        m_cardsInterface.Show(false);
        m_shengwuInterface.Show(false);
        m_wareInterface.Show(false);
        mobj_Havenum.SetActive(true);
    }

    /// <summary>
    /// Public, and it repeats OnLoad's fetch, so the warehouse can be opened even if the initial
    /// fetch never succeeded.
    /// </summary>
    public async void OnClickWarehouse()
    {
        if (!initData)
        {
            var tc = new TaskCompletionSource<bool>();
            GameServer.Instance.Request("prop.php?do=GetAllProp", null, delegate (GameServer.Response res)
            {
                if(!res.Success)
                {
                    UISystem.Instance.Backward(gameObject);
                    return;
                }
                GameServer.Instance.Request("prop.php?do=GetUserProps", null, delegate (GameServer.Response res2)
                {
                    UISystem.Instance.OnLoadOK(gameObject);
                    if (!res2.Success)
                    {
                        UISystem.Instance.Backward(gameObject);
                        return;
                    }
                    m_wareInterface.InitPanelData();
                    m_shengwuInterface.InitPanelData();
                    Singleton<AlbumData>.Instance.ResetUserPropData(res2.Body);
                    tc.SetResult(true);
                    initData = true;
                });
                Singleton<AlbumData>.Instance.ResetAllPropData(res.Body);
            });
            await tc.Task;
        }
        m_nCurTab = 2;
        if(m_nCurTab != 2)
        { return; }
        UpdateBtnState();
        m_runesInterface.Show(false);
        m_cardsInterface.Show(false);
        m_shengwuInterface.Show(false);
        m_wareInterface.Show(true);
        mobj_Havenum.SetActive(false);
    }

    private void OnClickShengwu()
    {
        m_nCurTab = 3;
        if(m_nCurTab != 3)
        { return; }
        UpdateBtnState();
        m_shengwuInterface.Show(true);
        m_runesInterface.Show(false);
        m_cardsInterface.Show(false);
        m_wareInterface.Show(false);
        mobj_Havenum.SetActive(false);
    }

    /// <summary>
    /// In each array, the element whose index equals m_nCurTab is the selected one: its background
    /// gets alpha 1 and depth 2, drawn over the others at depth 0; its line is visible; its
    /// selected label is shown and its unselected label hidden. With m_nCurTab = 2, element 2 is
    /// highlighted and elements 0, 1 and 3 are dimmed. Each array is looped over on its own, so an
    /// array shorter than the index highlights nothing.
    /// </summary>
    private void UpdateBtnState()
    {
        for (var i = 0; i < m_sprBtnBgs.Length; i++)
        {
            if (m_nCurTab == i)
            {
                m_sprBtnBgs[i].alpha = 1f;
                m_sprBtnBgs[i].depth = 2;
            }
            else
            {
                m_sprBtnBgs[i].alpha = 0f;
                m_sprBtnBgs[i].depth = 0;
            }
        }

        for (var i = 0; i < m_sprXians.Length; i++)
        {
            if (m_nCurTab == i)
            {
                m_sprXians[i].alpha = 1f;
            }
            else
            {
                m_sprXians[i].alpha = 0f;
            }
        }
        for (var i = 0; i < m_labSelect.Length; i++)
        {
            if (m_nCurTab == i)
            {
                m_labSelect[i].gameObject.SetActive(true);
            }
            else
            {
                m_labSelect[i].gameObject.SetActive(false);
            }
        }
        for (var i = 0; i < m_labUnSelect.Length; i++)
        {
            if (m_nCurTab == i)
            {
                m_labUnSelect[i].gameObject.SetActive(false);
            }
            else
            {
                m_labUnSelect[i].gameObject.SetActive(true);
            }
        }
    }

    private void OnClickClose()
    {
        UISystem.Instance.Backward(gameObject);
    }

    

    private void Update()
    {
        base.Update();

        // The work below runs only when the width changes; the record starts at 0, so the first
        // frame with a real width always runs it.
        if (Screen.width == m_nWidthRecord)
        {
            return;
        }

        m_nWidthRecord = Screen.width;

        // Height over width above 0.59375 scales the content to 0.9. For example, 768/1024 = 0.75
        // gives 0.9, and 1080/1920 = 0.5625 gives 1.0. A change in height alone does not trigger
        // this.
        float _rate = Screen.height / (float)Screen.width;
        _rate = (_rate > 0.59375f) ? 0.9f : 1.0f;
        m_tsfContent.localScale = new Vector3(_rate, _rate, 1);
    }
}
