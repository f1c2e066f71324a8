/*
 * Manages a Unity UI stack. Full-screen windows sit in a list, bottom to top, mirrored by a
 * name-keyed dictionary, and message boxes sit in five priority queues plus one separate
 * quit-confirmation box. Init must run first: it builds these collections, configures the UI
 * camera and adopts the single window already in the scene as the root. Creating a window or box
 * loads its prefab, parents it under the UI camera and hands it a Navigation describing the
 * transition. Windows that are removed go through pendingDestroyWindows so their GameObjects
 * survive until the next transition finishes. Loading overlays, the input-blocking board and the
 * guide dialog are extra single instances tracked beside the stack.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System.Threading.Tasks;
using Spine.Unity;
using DG.Tweening;

public class UISystem
{
    private static UISystem s_Instance;
    /// <summary>
    /// Created lazily on first access. Construction does nothing else, so callers still have to
    /// call Init before using the stack or the queues.
    /// </summary>
    public static UISystem Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new UISystem();
            }
            return s_Instance;
        }
    }

    /// <summary>
    /// Set at the very start of Init, so it stays true even when Init returns early for a missing
    /// UIRoot or UICamera, and Init will not retry.
    /// </summary>
    public bool inited { get; protected set; }
    public UIRoot uiRoot { get; protected set; }
    public UICamera uiCamera { get; protected set; }
    public UIRoot debugRoot { get; protected set; }
    /// <summary>
    /// True from StartLoading until OnLoadOK or OnWindowLoadFailedAndBackward clears it. While it
    /// is set, Escape opens the quit prompt instead of reaching the top window.
    /// </summary>
    public bool inLoading { get; protected set; }
    /// <summary>
    /// Supported aspect range is 1920x1080 (about 1.778) to 2400x1080 (about 2.222). SetScreenRect
    /// letterboxes or pillarboxes the cameras outside it.
    /// </summary>
    public const float MIN_ASPECT = 1920f / 1080f;
    public const float MAX_ASPECT = 2400f / 1080f;
    public float Height { get { return uiRoot.manualHeight; } }
    public float Width { get { return AspectRatio * Height; } }
    /// <summary>
    /// Only the lower bound is clamped. A 1600x1200 screen gives 1.333 and returns 1.778, while
    /// 3000x1080 returns 2.778 unchanged. Width multiplies this by manualHeight, so 2400x1080 with
    /// height 1080 gives 2400.
    /// </summary>
    public float AspectRatio
    {
        get
        {
            float ratio = Screen.width / (float)Screen.height;
            if (ratio < MIN_ASPECT)
                return MIN_ASPECT;
            return ratio;
        }
    }

    //return the aspect compensate scale
    public Vector3 uniformScale
    {
        get
        {
            // Inverts each axis of the root scale, so a child scaled by the result cancels the
            // root's scaling. A root scale of 0.002 yields 500.
            Vector3 scale = uiRoot.transform.localScale;
            return new Vector3(1f / scale.x, 1f / scale.y, 1f / scale.z);
        }
    }

    public StepDialog Dialogue { get; protected set; }

    /// <summary>
    /// Keyed by the last path segment of the prefab path, which is also the window's GameObject
    /// name. It always holds the same windows as m_listWindows, so two windows with the same file
    /// name cannot coexist.
    /// </summary>
    Dictionary<string, UIWindow> m_dictWindows;
    /// <summary>
    /// Index 0 is the root window and the last entry is the top.
    /// </summary>
    List<UIWindow> m_listWindows;
    /// <summary>
    /// One queue per message-box z-order, indexed by GetBoxQue, so index 0 is the highest priority.
    /// Only the front of each queue counts as showing, and it is the only one that may be
    /// destroyed.
    /// </summary>
    Queue<UIMessageBox>[] m_pqueMessageBox = new Queue<UIMessageBox>[5];
    /// <summary>
    /// Windows already taken off the stack and told to Destroy, whose GameObjects are destroyed
    /// only when the next transition completes (DestroyPendingWindows).
    /// </summary>
    List<UIWindow> pendingDestroyWindows = new List<UIWindow>();
    Queue<GameObject> m_queNotices;

    public UIWindow RootWindow
    {
        get
        {
            if (m_listWindows != null && m_listWindows.Count > 0)
            {
                return m_listWindows[0];
            }
            return null;
        }
    }
    public UIWindow TopWindow
    {
        get
        {
            if (m_listWindows != null && m_listWindows.Count > 0)
            {
                return m_listWindows[m_listWindows.Count - 1];
            }
            return null;
        }
    }

    public UIWindow SecondWindow
    {
        get
        {
            if (m_listWindows != null && m_listWindows.Count > 1)
            {
                return m_listWindows[m_listWindows.Count - 2];
            }
            return null;
        }
    }

    /// <summary>
    /// Priority order: first the quit box, then the front box of the first non-empty queue,
    /// scanning from Layer_MessageBox_Top down to Layer_MessageBox_Low.
    /// </summary>
    public UIMessageBox TopMessageBox
    {
        get
        {
            if (m_pobjQuitMessageBox != null)
            {
                return m_pobjQuitMessageBox;
            }
            for (int i = 0; i < m_pqueMessageBox.Length; i++)
            {
                if (m_pqueMessageBox[i] != null && m_pqueMessageBox[i].Count > 0)
                {
                    return m_pqueMessageBox[i].Peek();
                }
            }
            return null;
        }
    }

    /// <summary>
    /// A showing message box takes precedence over any window.
    /// </summary>
    public UILayer TopLayer
    {
        get
        {
            if (TopMessageBox != null)
            {
                return TopMessageBox;
            }
            return TopWindow;
        }
    }

    /// <summary>
    /// Order matters here: the collections are built before the scene is searched, and
    /// SetScreenRect needs uiCamera, so a missing root or camera ends Init with the collections
    /// empty.
    /// </summary>
    public void Init()
    {
        if (inited)
            return;

        inited = true;
        m_dictWindows = new Dictionary<string, UIWindow>();
        m_listWindows = new List<UIWindow>();

        for (int i = 0; i < m_pqueMessageBox.Length; i++)
        {
            m_pqueMessageBox[i] = new Queue<UIMessageBox>();
        }
        m_queNotices = new Queue<GameObject>();
        // find uiRoot
        UIRoot[] allUIRoots = UnityEngine.Object.FindObjectsOfType(typeof(UIRoot)) as UIRoot[];

        // Roots tagged "Debug" go to debugRoot. Among the others the last one found wins, with a
        // warning.
        for (int i = 0; i < allUIRoots.Length; i++)
        {
            if(allUIRoots[i].tag == "Debug")
            {
                debugRoot = allUIRoots[i];
                continue;
            }

            if (uiRoot != null)
                DebugLog.LogWarning("UIRoot has more than 1!");
            uiRoot = allUIRoots[i];
        }

        if (uiRoot == null)
        {
            DebugLog.LogWarning("No UIRoot found!");
            return;
        }

        uiCamera = uiRoot.GetComponentInChildren<UICamera>();
        if (uiCamera == null)
        {
            DebugLog.LogWarning("No UICamera found!");
            return;
        }

        // Camera clip range, solid black clear and the "Inverted" layer (added to both the render
        // mask and the event mask) are forced here, whatever the scene had.
        uiCamera.GetComponent<Camera>().nearClipPlane = -50f;
        uiCamera.GetComponent<Camera>().farClipPlane = 5f;
        uiCamera.GetComponent<Camera>().clearFlags = CameraClearFlags.SolidColor;
        uiCamera.GetComponent<Camera>().backgroundColor = Color.black;
        uiCamera.GetComponent<Camera>().useOcclusionCulling = false;
        uiCamera.GetComponent<Camera>().cullingMask |= 1 << LayerMask.NameToLayer("Inverted");
        uiCamera.eventReceiverMask |= 1 << LayerMask.NameToLayer("Inverted");
        SetScreenRect();

        m_dictWindows.Clear();
        m_listWindows.Clear();

        // Destroys camera children from the last one backwards until one is left. That survivor is
        // registered as the root window and Init returns. With no children, no window is
        // registered.
        while (uiCamera.transform.childCount > 0)
        {
            GameObject obj = uiCamera.transform.GetChild(uiCamera.transform.childCount - 1).gameObject;
            UIWindow window = obj.GetComponent<UIWindow>();

            if (uiCamera.transform.childCount == 1)
            {
                m_dictWindows.Add(obj.name, window);
                m_listWindows.Add(window);
                return;
            }
            else
            {
                DebugLog.LogWarning("Multiple origin layer in scene " + Application.loadedLevelName + "! Have destroy " + obj.name);
                GameObject.DestroyImmediate(obj);
            }
        }
    }

    /// <summary>
    /// Re-runs Load on the current top window with a Create navigation whose previous is null and
    /// whose next is the window itself.
    /// </summary>
    public void topWindowLoadNavigation()
    {
        if (TopWindow != null)
        {
            Navigation navigation = new Navigation();
            navigation.next = TopWindow;
            navigation.status = Navigation.Status.Create;
            TopWindow.Load(navigation);
        }
    }

	public void SetScreenRect(){
		// Recomputed every OnUpdate, so resizing the screen takes effect on the next frame. Every
		// camera under the UI camera gets the same viewport.
		float ratio = Screen.width / (float)Screen.height;
		if (ratio < MIN_ASPECT)
		{
            Camera[] cams = uiCamera.GetComponentsInChildren<Camera>();
            // Narrower than 16:9 letterboxes. At 4:3, ratio_scale = 1.333/1.778 = 0.75, giving a
            // viewport y of 0.125 and height of 0.75, centred vertically.
            float ratio_scale = ratio / MIN_ASPECT;
            foreach(var cam in cams)
                cam.rect = new Rect(0, (1 - ratio_scale) / 2.0f, 1, ratio_scale);

            ratio = MIN_ASPECT;
		}
		else if(ratio > MAX_ASPECT)
		{
			Camera[] cams = uiCamera.GetComponentsInChildren<Camera>();
			// Wider than MAX_ASPECT pillarboxes. At 3000x1080 (2.778), ratio_scale = 2.222/2.778 =
			// 0.8, giving x = 0.1 and width = 0.8.
			float ratio_scale = Mathf.Clamp01 (MAX_ASPECT/ratio);
			
			foreach(var cam in cams)
				cam.rect = new Rect( (1 - ratio_scale) / 2.0f, 0, ratio_scale, 1);

            ratio = MIN_ASPECT;
		}
		else
		{
			Camera[] cams = uiCamera.GetComponentsInChildren<Camera>();
			foreach(var cam in cams)
				cam.rect = new Rect(0, 0, 1, 1);
		}
		MainInterface mainUI = FindWindow<MainInterface>();
		if (mainUI != null && mainUI.isAtop) {
			// Applies only while MainInterface is on top, and trims the UI camera horizontally by
			// delta on each side. At ratio 2.0, delta = (2.0-1.778)/(2.222-1.778)/35 = 0.5/35,
			// about 0.0143. Both clamping branches leave ratio at MIN_ASPECT, so delta is 0 there.
			float delta = (ratio - MIN_ASPECT) / (MAX_ASPECT - MIN_ASPECT);
			delta /= 35;
			var rect = uiCamera.cachedCamera.rect;
			uiCamera.cachedCamera.rect = new Rect (rect.x + delta, rect.y, rect.width - 2 * delta, rect.height);
		}
    }

    // for current scene only
    public void EnableControl(bool enable)
    {
        // Calls do not nest: any number of disables create one board, and a single enable removes
        // it.
        if (enable)
        {
            if (m_pobjDisableBox != null)
                GameObject.Destroy(m_pobjDisableBox);
            m_pobjDisableBox = null;
        }
        else
        {
            if (m_pobjDisableBox == null)
            {
                GameObject _box_prefab = ResourceSystem.Load<GameObject>("GUI/Common/Internal/_static_board");
                m_pobjDisableBox = GameObject.Instantiate(_box_prefab);
                m_pobjDisableBox.transform.parent = uiCamera.transform;
                m_pobjDisableBox.transform.localPosition = new Vector3(0, 0, -1195);
                m_pobjDisableBox.transform.localScale = Vector3.one;
            }
        }
    }

    /// <summary>
    /// Escape is routed to the highest-priority target only: the quit box, then the first queued
    /// box, then the quit prompt, then the top window. This reads m_pqueMessageBox without null
    /// checks, so Init must have run.
    /// </summary>
    public void OnUpdate()
    {
        SetScreenRect();
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            if(m_pobjQuitMessageBox != null)
            {
                m_pobjQuitMessageBox.SendMessage("OnCancelButton");
                return;
            }
            // Scans queues in priority order and cancels just the front box of the first non-empty
            // one.
            for(int i = 0;i < m_pqueMessageBox.Length;i++)
            {
                if(m_pqueMessageBox[i].Count > 0)
                {
                    UIMessageBox messageBox = m_pqueMessageBox[i].Peek();
                    if (messageBox != null)
                    {
                        messageBox.Cancel();
                        return;
                    }
                }
            }
            // The quit prompt replaces the window's own Escape handling during a guide, a guide
            // dialog or loading, or when only the root window is on the stack.
            if(Singleton<GuideSystem>.Instance.InAnyGuide 
                || Dialogue != null 
                || inLoading
                || TopWindow == RootWindow)
            {
                CreateQuitMessageBox();
                return;
            }
            TopWindow.OnEscape();
        }
    }

    /// <summary>
    /// This method, HasWindow and IsRootWindow compare only the last path segment, so "GUI/A/Shop"
    /// and "Shop" match the same window. An empty name, or one made only of separators, leaves no
    /// items and the indexing throws.
    /// </summary>
    public bool InWindow(string name)
    {
        char[] splitters = { '/', '\\' };
        string[] items = name.Split(splitters, StringSplitOptions.RemoveEmptyEntries);
        name = items[items.Length - 1];

        return TopWindow.name.Equals(name);
    }

    public bool HasWindow(string name)
    {
        char[] splitters = { '/', '\\' };
        string[] items = name.Split(splitters, StringSplitOptions.RemoveEmptyEntries);
        name = items[items.Length - 1];
        return m_dictWindows.ContainsKey(name);
    }


    public bool IsRootWindow(string name)
    {
        char[] splitters = { '/', '\\' };
        string[] items = name.Split(splitters, StringSplitOptions.RemoveEmptyEntries);
        name = items[items.Length - 1];

        return RootWindow.name.Equals(name);
    }

    /// <summary>
    /// Visits windows from top to bottom: i = 0 is the top window and the last index is the root.
    /// </summary>
    public void EachWindow(System.Action<int, UIWindow> proc)
    {
        if (m_listWindows == null)
            return;

        for(int i = 0; i < m_listWindows.Count; i++)
        {
            if (proc != null)
                proc(i, m_listWindows[m_listWindows.Count - i - 1]);
        }
    }

    /// <summary>
    /// The callback only fires when the window is created. For an existing name or a missing prefab
    /// it never runs and the returned task never completes.
    /// </summary>
    public async Task<UIWindow> CreateWindow(string path)
    {
        var tc = new TaskCompletionSource<UIWindow>();
        CreateWindow(path, (window) =>
        {
            tc.SetResult(window);
        });
        return await tc.Task;
    }
    public void CreateWindow(string path, Color exchangeColor = default(Color))
    {
        CreateWindow(path, null, exchangeColor);  
    }

    /// <summary>
    /// The old windows get Destroy now, but their GameObjects wait in pendingDestroyWindows until
    /// the new root becomes ready. The collections are emptied first so the new window starts a
    /// fresh stack.
    /// </summary>
    public void CreateRootWindow(string path, Color exchangeColor = default(Color))
    {
        foreach(var window in m_listWindows)
        {
            pendingDestroyWindows.Add(window);
            window.Destroy();
        }
        m_dictWindows.Clear();
        m_listWindows.Clear();
        GameClient.Instance.GC(true);
        CreateWindow(path, exchangeColor);
    }

    /// <summary>
    /// Runs synchronously: the prefab is loaded with a blocking call, and cb runs before the method
    /// returns. It does nothing, and skips cb, for a duplicate name or a missing prefab.
    /// </summary>
    public void CreateWindow(string path, Action<UIWindow> cb, Color exchangeColor = default(Color))
    {
        char[] splitters = { '/', '\\' };
        string[] items = path.Split(splitters, StringSplitOptions.RemoveEmptyEntries);
        string name = items[items.Length - 1];

        UIWindow window = null;
        if (m_dictWindows.TryGetValue(name, out window))
        {
            Debug.Log( "Window named " + name + " already exists" );
            return;
        }
        UnityEngine.Object prefab = ResourceSystem.Load(path);

        if (prefab == null)
        {
            DebugLog.LogWarning("GUI prefab " + path + " could not found!");
            return;
        }

        window = (GameObject.Instantiate(prefab) as GameObject).GetComponent<UIWindow>();
        window.transform.parent = uiCamera.transform;
        window.transform.localPosition = UILayer.hidePosition;
        window.transform.localScale = Vector3.one;
        window.transform.localEulerAngles = Vector3.zero;
        window.name = name;
        window.exchangeColor = exchangeColor;

        Navigation navigation = new Navigation();
        navigation.status = Navigation.Status.Create;
        // previous is the window being covered, or null when the stack is empty.
        navigation.previous = m_listWindows.Count > 0 ? m_listWindows[m_listWindows.Count - 1] : null;
        navigation.next = window;
        // Registered before Load, so the new window is already TopWindow during its own Load and
        // any readiness checks compare against it.
        m_dictWindows.Add(name,window);
        m_listWindows.Add(window);
        window.Load( navigation );

        if (cb != null) {
            cb (window);
        }
    }

    /// <summary>
    /// Returns the lowest window on the stack of type T, or any subclass of it.
    /// </summary>
    public T FindWindow<T>() where T : UIWindow
    {
        if (m_listWindows == null || m_listWindows.Count == 0)
            return null;

        foreach (UIWindow window in m_listWindows)
        {
            if (window is T)
                return window as T;
        }
        return null;
    }

    /// <summary>
    /// Finishes a window's appearance. The transition effect is awaited before the top check, so if
    /// another window was pushed during the fade, this window is not activated and pending windows
    /// stay queued.
    /// </summary>
    public async void OnNewWindowReady(UIWindow window)
    {
        if (window == null)
            return;
        window.inited = true;

        // play fade in and system need current windows is null  
        if (window.startTransferEffect)
        {
            TaskCompletionSource<bool> tc = new TaskCompletionSource<bool>();
            Singleton<TransferViewEffect>.Instance.showFadeChangeViewEffect(window.exchangeColor, () =>
            {
                tc.SetResult(true);
            });
            await tc.Task;
        }

        //check window status latest
        if (window != TopWindow)
            return;
        // Old GameObjects are destroyed only now, after the fade, so they stay visible behind the
        // transition.
        DestroyPendingWindows();

        Navigation notify = new Navigation();
        notify.status = Navigation.Status.WindowDown;
        notify.next = TopWindow;
        // Every window below the top gets WindowDown with itself as previous and the top as next.
        for (int i = 0; i < m_listWindows.Count - 1; i++)
        {
            notify.previous = m_listWindows[i];
            m_listWindows[i].WindowDown(notify);
        }

        // The top gets WindowAtop with previous = itself and next = the window just under it (null
        // if it is alone).
        notify = new Navigation();
        notify.status = Navigation.Status.Create;
        notify.next = SecondWindow;
        notify.previous = TopWindow;
        TopWindow.WindowAtop(notify);
    }
    /// <summary>
    /// Unlike Backward, this destroys the GameObject at once, whether or not RemoveWindow found it
    /// registered.
    /// </summary>
    void DestroyWindow(UIWindow layer)
    {
        if (layer == null)
            return;

        RemoveWindow(layer);
        GameObject.Destroy(layer.gameObject);
    }

    /// <summary>
    /// Skips layers already marked destroyed or not registered under their name, so a second call
    /// is harmless. The dictionary and the list are updated together to keep them in step.
    /// </summary>
    void RemoveWindow(UIWindow layer)
    {
        if (layer == null)
            return;
        if (layer.destroyed)
            return;   
        
        if(m_dictWindows.ContainsKey(layer.name))
        {
            Debug.Log("移除了窗口 " + layer.name);
            layer.Destroy();
            m_dictWindows.Remove(layer.name);
            m_listWindows.Remove(layer);
        }
    }

    /// <summary>
    /// Empties the pending list after destroying, so each GameObject is destroyed once.
    /// </summary>
    void DestroyPendingWindows()
    {
        if (pendingDestroyWindows.Count > 0)
        {
            foreach (var wd in pendingDestroyWindows)
            {
                //Destroy Display Object
                GameObject.Destroy(wd.gameObject);
            }     
            pendingDestroyWindows.Clear();
        } 
    }

    /// <summary>
    /// Pops the top window. It returns null and still runs finishedCallback when only the root is
    /// left or when source is not inside the top window.
    /// </summary>
    public UIWindow Backward(GameObject source, Action finishedCallback = null)
    {
        if (m_listWindows.Count <= 1)
        {
			if (finishedCallback != null) {
				finishedCallback ();
			}
            return null;
        }

        // Only a GameObject inside the current top window may trigger going back. Calls from a
        // covered window are refused.
        if (!source.transform.IsChildOf(m_listWindows[m_listWindows.Count - 1].transform))
        {
            DebugLog.LogError("Backward operation from wrong layer");
            if (finishedCallback != null)
            {
                finishedCallback();
            }
            return null;
        }

        // Read before RemoveWindow, because TopWindow refers to the window below once the top is
        // removed.
        var effect = TopWindow.startTransferEffect;
        var hasInited = TopWindow.inited;
        pendingDestroyWindows.Add(TopWindow);
        RemoveWindow(TopWindow);
        // Runs immediately. Without a transfer effect it finishes before Backward returns; with
        // one, the rest (destroying, WindowAtop, finishedCallback) happens after the fade
        // completes.
        new Action(async () =>
        {
            Navigation notify = new Navigation();
            notify.status = Navigation.Status.WindowTop;
            //play fade in
            if (effect)
            {
                TaskCompletionSource<bool> tc = new TaskCompletionSource<bool>();
                Singleton<TransferViewEffect>.Instance.showFadeChangeViewEffect(Color.black, () =>
                {
                    tc.SetResult(true);
                });
                await tc.Task;
            }
                        
            DestroyPendingWindows();
            // A window popped before it finished initializing leaves its loading overlay behind,
            // which is removed here unless a new load has already started.
            if (!hasInited && m_pobjLoadingUI != null && !inLoading)
            {
                //Destroy loading layer
                GameObject.Destroy(m_pobjLoadingUI);
                m_pobjLoadingUI = null;
            }
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                GameClient.Instance.GC(false);
            }
            // A revealed window that never became ready is not told it is on top.
            if (TopWindow.inited)
            {
                TopWindow.WindowAtop(notify);
            }
            if (finishedCallback != null)
            {
                finishedCallback();
            }
        })();
        // Returns the new top as soon as the old one is off the stack, possibly before the fade
        // completes.
        return TopWindow;
    }

    /// <summary>
    /// Pops every window above the named one at once, with no fade. It returns null when only the
    /// root exists or the name is unknown.
    /// </summary>
    public UIWindow BackwardTo(string name)
    {
        if (m_listWindows.Count <= 1)
            return null;

        char[] splitters = { '/', '\\' };
        string[] items = name.Split(splitters, StringSplitOptions.RemoveEmptyEntries);
        name = items[items.Length - 1];

        UIWindow target;
        if(!m_dictWindows.TryGetValue(name,out target))
        {
            DebugLog.LogError("Try to backward to an unexist layer");
            return null;
        }

        // LastIndexOf finds the window's position. Everything above it is destroyed from the top
        // down, and the target then gets WindowAtop with previous and next left null.
        int index = m_listWindows.LastIndexOf(target);

        while (m_listWindows.Count > index + 1)
        {
            DestroyWindow(m_listWindows[m_listWindows.Count - 1]);
        }
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            GameClient.Instance.GC(false);
        }
        Navigation notify = new Navigation();
        notify.status = Navigation.Status.WindowTop;
        target.WindowAtop(notify);

        return target;
    }

    /// <summary>
    /// Needs at least one window on the stack, since m_listWindows[0] is read unconditionally.
    /// </summary>
    public void BacktoRoot()
    {
        while (m_listWindows.Count > 1)
        {
            DestroyWindow(m_listWindows[m_listWindows.Count - 1]);
        }
        GameClient.Instance.GC(false);
        Navigation _trans = new Navigation();
        _trans.status = Navigation.Status.WindowTop;
        m_listWindows[0].WindowAtop(_trans);
    }

    /// <summary>
    /// Undoes a push whose window failed to load. It acts only while loading, only for the top
    /// window, and only if that window never became ready.
    /// </summary>
    public void OnWindowLoadFailedAndBackward(UIWindow window)
    {
        if (!inLoading)
            return;
        // Cleared before the other checks, so loading ends even when the window no longer
        // qualifies.
        inLoading = false;

        if (window != TopWindow)
            return;

        if (window.inited)
            return;

        if (m_pobjLoadingUI != null)
        {
            //Destroy loading layer
            GameObject.Destroy(m_pobjLoadingUI);
            m_pobjLoadingUI = null;
        }
        DestroyPendingWindows();

        DestroyWindow(window);

        Navigation notify = new Navigation();
        notify.status = Navigation.Status.WindowDown;
        notify.next = TopWindow;
        for (int i = 0; i < m_listWindows.Count - 1; i++)
        {
            notify.previous = m_listWindows[i];
            m_listWindows[i].WindowDown(notify);
        }

        notify = new Navigation();
        notify.status = Navigation.Status.Create;
        notify.next = SecondWindow;
        notify.previous = TopWindow;
        TopWindow.WindowAtop(notify);
    }

    


    /// <summary>
    /// Maps the five message-box z-orders to queue indices 0 to 4 in priority order. Any other
    /// z-order gives -1.
    /// </summary>
    int GetBoxQue( UILayer.ZOrder layer )
    {
        if (layer == UILayer.ZOrder.Layer_MessageBox_Top)
            return 0;
        else if (layer == UILayer.ZOrder.Layer_MessageBox_High)
            return 1;
        else if (layer == UILayer.ZOrder.Layer_Dialogue)
            return 2;
        else if (layer == UILayer.ZOrder.Layer_MessageBox_Medium)
            return 3;
        else if (layer == UILayer.ZOrder.Layer_MessageBox_Low)
            return 4;
        else
            return -1;
    }

    /// <summary>
    /// Same search order as TopMessageBox, but any box in a queue can match, not just the front
    /// one.
    /// </summary>
    public T FindMessageBox<T>() where T : UIMessageBox
    {
        if (m_pobjQuitMessageBox is T)
            return m_pobjQuitMessageBox as T;
        for (int i = 0; i < m_pqueMessageBox.Length;i++)
        {
            if (m_pqueMessageBox[i] == null)
                continue;
            foreach(UIMessageBox box in m_pqueMessageBox[i])
            {
                if (box is T)
                    return box as T;
            }
        }
        return null;
    }

    public void CreateMessageBox(string path, Action<UIMessageBox> cb)
    {
        CreateMessageBox(path, UILayer.ZOrder.Layer_MessageBox_Low, cb);
    }

    /// <summary>
    /// Both task wrappers complete when the asynchronous prefab load finishes. A missing prefab
    /// completes them with null.
    /// </summary>
    public async Task<UIMessageBox> CreateMessageBox(string path)
    {
        var tc = new TaskCompletionSource<UIMessageBox>();
        CreateMessageBox(path, UILayer.ZOrder.Layer_MessageBox_Low, (box) =>
        {
            tc.SetResult(box);
        });
        return await tc.Task;
    }

    public async Task<UIMessageBox> CreateMessageBox(string path, UILayer.ZOrder layerIndex)
    {
        var tc = new TaskCompletionSource<UIMessageBox>();
        CreateMessageBox(path, layerIndex, (box) =>
        {
            tc.SetResult(box);
        });
        return await tc.Task;
    }

    /// <summary>
    /// cb is invoked directly in every outcome, so it must not be null.
    /// </summary>
    public void CreateMessageBox(string path, UILayer.ZOrder layerIndex, Action<UIMessageBox> cb)
    {
        // A z-order that is not a message-box layer is replaced by Layer_MessageBox_Low, so every
        // box stored in a queue has a valid queue index.
        if (GetBoxQue(layerIndex) == -1)
        {
            Debug.LogErrorFormat("Create message box:{0} in wrong layer:{1}", path, layerIndex);
            layerIndex = UILayer.ZOrder.Layer_MessageBox_Low;
        }

		// On a missing prefab the callback gets null, which is passed straight on to cb.
		_createMessageBox (path, layerIndex, (box) => {
            if (box == null)
            {
                cb(null);
                return;
            }
            // Added at the back: a new box under an existing box of the same priority stays hidden
            // until the earlier ones are dismissed.
            m_pqueMessageBox[GetBoxQue(layerIndex)].Enqueue(box);
            Navigation notice = new Navigation();
            notice.previous = TopWindow;
            notice.next = box;
            notice.status = Navigation.Status.Create;
            box.Load(notice);
            // Only a box that reports itself as top layer is presented immediately. Others wait
            // for DestroyMessageBox to present them.
            if(box.isTopLayer)
                box.Present(notice);
			cb (box);
		});
    }

    /// <summary>
    /// Held outside the five queues, so it outranks every queued box, and DestroyMessageBox clears
    /// it without a queue check.
    /// </summary>
    private UIMessageBox m_pobjQuitMessageBox;
    /// <summary>
    /// When m_eAuthPlatforms is 0, shows an in-game agree/cancel prompt. Otherwise quitting is
    /// handed to PluginConnect.
    /// </summary>
    void CreateQuitMessageBox()
    {
        if (GameClient.Instance.m_eAuthPlatforms == 0)
        {
            _createMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelBoxPrefab", UILayer.ZOrder.Layer_MessageBox_Top, (layer) =>
            {
				m_pobjQuitMessageBox = layer;
                AgreeCancelBox QuitMessageBox = layer.GetComponent<AgreeCancelBox>();
                Navigation notice = new Navigation();
                notice.previous = TopWindow;
                notice.next = QuitMessageBox;
                notice.status = Navigation.Status.Create;
                QuitMessageBox.Load(notice);
                QuitMessageBox.Present(notice);
                QuitMessageBox.Init("app_back");
                    // A result of 1 quits the application. Any other result resumes the battle
                    // when a BattleGroundBase window is on top.
                    QuitMessageBox.SetCallback((ret) =>
                    {
                        if (ret == 1)
                        {
                            Debug.Log("UISystem QuiteGame");
                            Application.Quit();
                        }
                        else
                        {
                            BattleGroundBase battleGroudScene = TopWindow as BattleGroundBase;
                            if (battleGroudScene != null) {
                                battleGroudScene.Wrapper.Resume();
                            }
                        }
                    });
            });
        }
        else
        {
            PluginConnect.Instance.QuitGame();
        }
    }



    /// <summary>
    /// Builds the box but does not enqueue or load it. Callers decide whether it joins a queue or
    /// becomes the quit box.
    /// </summary>
    void _createMessageBox(string path, UILayer.ZOrder layerIndex, Action<UIMessageBox> cb)
    {
        char[] splitter = { '/', '\\' };
        string[] items = path.Split(splitter, StringSplitOptions.RemoveEmptyEntries);
        string boxName = items[items.Length - 1];

        ResourceSystem.LoadAsync(path, (prefab) =>
        {
            if (prefab == null)
            {
                DebugLog.LogWarning("GUI prefab " + path + " could not found!");
                cb(null);
                return;
            }

            GameObject newBox = GameObject.Instantiate(prefab) as GameObject;
            newBox.transform.parent = uiCamera.transform;
            newBox.transform.localScale = Vector3.one;
            newBox.transform.localPosition = UILayer.hidePosition;
            newBox.transform.localEulerAngles = Vector3.zero;
            newBox.name = boxName;

            //large back ground cull
            GameObject background = GameObject.Instantiate(ResourceSystem.Load<GameObject>("GUI/Common/Internal/_static_board"));
            background.transform.parent = newBox.transform;
            background.transform.localPosition = Vector3.zero;
            background.transform.localScale = new Vector3(4096, 4096, 1);

            // zOrder is set here so DestroyMessageBox can later find the right queue for this box.
            UIMessageBox layer = newBox.GetComponent<UIMessageBox>();
            layer.zOrder = layerIndex;
            cb(layer);
        });
    }

    /// <summary>
    /// pobjBox may be any object inside a box. A null argument returns without calling
    /// destroyCallback, while a non-box or non-front box calls it and logs an error.
    /// </summary>
    public void DestroyMessageBox(GameObject pobjBox, Action destroyCallback = null)
    {
        if(pobjBox == null)
        {
            return;
        }

        UIMessageBox layer = pobjBox.GetComponentInParent<UIMessageBox>();

        if(layer == null)
        {
            if (destroyCallback != null)
                destroyCallback();
            DebugLog.LogError("Try to destroy an object that is not a MessageBox");
            return;
        }

        if(m_pobjQuitMessageBox == layer)
        {
            m_pobjQuitMessageBox = null;
        }
        else
        {
            // A queued box can only be destroyed while it is the front of its queue. Boxes behind
            // it must wait.
            int que = GetBoxQue( layer.zOrder );
            if (m_pqueMessageBox[que].Count < 1 || m_pqueMessageBox[que].Peek() != layer)
            {
                if (destroyCallback != null)
                    destroyCallback();
                DebugLog.LogError("Try to destroy a non-top MessageBox");
                return;
            }
            m_pqueMessageBox[que].Dequeue();
        }

        // After the layer's destruction finishes, the callback runs first and then whichever box
        // is now on top is presented again, so a hidden queued box appears.
        layer.Destroy( () =>
        {
            if (destroyCallback != null)
                destroyCallback();
            Navigation transitions = new Navigation();
            transitions.previous = TopMessageBox;
            transitions.next = TopMessageBox;
            transitions.status = Navigation.Status.Create;
            if (TopMessageBox != null)
            {
                TopMessageBox.Present(transitions);
            }
        });
    }

    /// <summary>
    /// Ends only if each Cancel removes the front box from the queue before returning; otherwise
    /// Peek keeps returning the same box.
    /// </summary>
    public void CloseAllMessagebox( UILayer.ZOrder layer )
    {
        int que = GetBoxQue( layer );
        if (que < 0)
            return;
        while (m_pqueMessageBox[que].Count > 0)
        {
            m_pqueMessageBox[que].Peek().Cancel();
        }
    }

    /// <summary>
    /// Only one guide dialog at a time: a second request gets null. Input stays blocked until the
    /// prefab load completes. On load failure the board is removed as well.
    /// </summary>
    public void CreateDialogGuideBox(string path, Action<StepDialog> cb)
    {
        if (this.Dialogue != null)
        {
            cb(null);
            return;
        }

        EnableControl(false);
        char[] splitter = { '/', '\\' };
        string[] items = path.Split(splitter, StringSplitOptions.RemoveEmptyEntries);
        string boxName = items[items.Length - 1];
        // The path is prefixed with "GUI/", and the dialog is named after the last path segment.
        ResourceSystem.LoadAsync("GUI/" + path, (prefab) =>
        {
            if (prefab == null)
            {
                DebugLog.LogWarning("GUI prefab GUI/" + path + " could not found!");
                EnableControl(true);
                cb(null);
                return;
            }
            Dialogue = (GameObject.Instantiate(prefab) as GameObject).GetComponent<StepDialog>();
            Dialogue.transform.parent = uiCamera.transform;
            Dialogue.transform.localScale = Vector3.one;
            Dialogue.transform.localPosition = new Vector3(0, 0, -700);
            Dialogue.transform.localEulerAngles = Vector3.zero;
            Dialogue.name = boxName;

            EnableControl(true);

            cb(Dialogue);
        });
    }
    /// <summary>
    /// Same as CreateDialogGuideBox except that the prefab is loaded from under "Console/GUI/".
    /// </summary>
    public void CreateDialogGuideBoxForConsole(string path, Action<StepDialog> cb)
    {
        if (this.Dialogue != null)
        {
            cb(null);
            return;
        }

        EnableControl(false);
        char[] splitter = { '/', '\\' };
        string[] items = path.Split(splitter, StringSplitOptions.RemoveEmptyEntries);
        string boxName = items[items.Length - 1];
        ResourceSystem.LoadAsync("Console/GUI/" + path, (prefab) =>
        {
            if (prefab == null)
            {
                DebugLog.LogWarning("Console/GUI prefab Console/GUI/" + path + " could not found!");
                EnableControl(true);
                cb(null);
                return;
            }
            Dialogue = (GameObject.Instantiate(prefab) as GameObject).GetComponent<StepDialog>();
            Dialogue.transform.parent = uiCamera.transform;
            Dialogue.transform.localScale = Vector3.one;
            Dialogue.transform.localPosition = new Vector3(0, 0, -700);
            Dialogue.transform.localEulerAngles = Vector3.zero;
            Dialogue.name = boxName;

            EnableControl(true);

            cb(Dialogue);
        });
    }

    /// <summary>
    /// Clearing Dialogue is what lets a new guide dialog be created and lets Escape reach windows
    /// again.
    /// </summary>
    public void DestroyGuideDialog()
    {
        if (Dialogue != null)
        {
            GameObject.Destroy(Dialogue.gameObject);
            Dialogue = null;
        }
        else
            DebugLog.LogWarning("Try to destroy an unmatched DialogGuide");
    }

    //loading
    GameObject m_pobjLoadingUI;
    /// <summary>
    /// The single input-blocking board managed by EnableControl.
    /// </summary>
    GameObject m_pobjDisableBox;

    /// <summary>
    /// Only warns when the caller is not inside the top window, then starts loading anyway. With a
    /// non-null argument it reads the top window, so the stack must not be empty.
    /// </summary>
    public void StartLoading(GameObject pobjLayer = null)
    {
        if (inLoading)
            return;

        if (pobjLayer != null && !pobjLayer.transform.IsChildOf(m_listWindows[m_listWindows.Count - 1].transform))
        {
            DebugLog.LogWarning("ShowLoading not happen on the top layer");
        }
        StartLoading(null, null);
    }

    public void StartLoading(string loadbox, Action<GameObject> callback)
    {
        if (inLoading)
            return;
        // Set before the asynchronous load so repeated calls are ignored while the prefab is still
        // loading.
        inLoading = true;
        if (string.IsNullOrEmpty(loadbox))
        {
            loadbox = "GUI/Common/LoadingBox/LoadingUIPrefab";
        }
        ResourceSystem.LoadAsync (loadbox, (UnityEngine.Object prefab) => {
            // if _start_loading has callback there 
            if (!inLoading) {
                return;
            }

            if (m_pobjLoadingUI != null)
                return;

            m_pobjLoadingUI = GameObject.Instantiate (prefab) as GameObject;
            m_pobjLoadingUI.transform.parent = uiCamera.transform;
            m_pobjLoadingUI.transform.localScale = Vector3.one;
            m_pobjLoadingUI.transform.localPosition = new Vector3 (0, 0, -800);
            m_pobjLoadingUI.transform.localEulerAngles = Vector3.zero;

            if (callback != null) {
                callback (m_pobjLoadingUI);
            }
		});
    }

    /// <summary>
    /// Ends loading. When the caller is not inside the top window (or is null), it does so only if
    /// the top window is already ready.
    /// </summary>
    public void OnLoadOK(GameObject pobjLayer = null)
    {
        if (!inLoading)
            return;
        if (pobjLayer == null || !pobjLayer.transform.IsChildOf(TopWindow.transform))
        {
            if (!TopWindow.inited)
                return;
        }

        inLoading = false;
        if (m_pobjLoadingUI != null)
        {
            //Destroy loading layer
            GameObject.Destroy(m_pobjLoadingUI);
            m_pobjLoadingUI = null;
        }

        // Example: a newly pushed window A calls StartLoading, then OnLoadOK with one of its own
        // objects while A is not yet ready; the overlay is removed and OnNewWindowReady activates
        // A.
        if (pobjLayer != null && pobjLayer.transform.IsChildOf(TopWindow.transform) && !TopWindow.inited)
        {
            OnNewWindowReady(TopWindow);
        }
    }

    /// <summary>
    /// Snapshots the windows before sending so handlers that push or pop windows do not disturb the
    /// iteration. Windows go from bottom to top, then boxes in queue priority order; the quit box
    /// and the guide dialog are not reached.
    /// </summary>
    public void BroadcastMessage(string function, object param)
    {
        UIWindow[] windows = new UIWindow[m_listWindows.Count];
        m_listWindows.CopyTo(windows);
        foreach (var window in windows)
        {
            BroadCast(window.gameObject, function, param);
        }

        // Each queue is also copied to an array first, because a handler may dequeue boxes.
        foreach(Queue<UIMessageBox> list in m_pqueMessageBox)
        {
            UIMessageBox[] boxes = new UIMessageBox[list.Count];
            list.CopyTo(boxes, 0);
            foreach(var b in boxes)
            {
                BroadCast(b.gameObject,function,param);
            }
        }
    }

    /// <summary>
    /// Same order and snapshotting as the overload above, but it sends no argument.
    /// </summary>
    public void BroadcastMessage(string function)
    {
        UIWindow[] windows = new UIWindow[m_listWindows.Count];
        m_listWindows.CopyTo(windows);
        foreach (var window in windows)
        {
            BroadCast(window.gameObject, function);
        }

        foreach (Queue<UIMessageBox> list in m_pqueMessageBox)
        {
            UIMessageBox[] boxes = new UIMessageBox[list.Count];
            list.CopyTo(boxes, 0);
            foreach (var b in boxes)
            {
                BroadCast(b.gameObject, function);
            }
        }
    }

    /// <summary>
    /// Sends to the object itself and every descendant, inactive ones included. Only the first
    /// parameter is passed on, and any exception thrown by a receiver is swallowed so the remaining
    /// objects still receive the message.
    /// </summary>
    void BroadCast(GameObject go, string function, params object[] param)
    {
        Transform[] transforms = go.transform.GetComponentsInChildren<Transform>(true);
        for (int i = 0, imax = transforms.Length; i < imax; ++i)
        {
            try
            {
                if (param == null || param.Length == 0)
                {
                    transforms[i].SendMessage(function, SendMessageOptions.DontRequireReceiver);
                }
                else
                {
                    transforms[i].SendMessage(function, param[0], SendMessageOptions.DontRequireReceiver);
                }
            }
            catch (Exception)
            {
            }
        }

    }

    /// <summary>
    /// Describes one transition passed to Load, Present, WindowAtop and WindowDown. Callers fill
    /// previous and next differently, and BackwardTo and BacktoRoot leave both null.
    /// </summary>
    public class Navigation
    {
        public bool startLoading;
        public bool transparent;
        public Status status;
        public UILayer previous;
        public UILayer next;
        public bool resetSprite = true;
        public bool startTransferEffect = true;

        /// <summary>
        /// Create is used both for new windows and boxes and for re-activating the top after a
        /// push. WindowTop marks a window revealed by popping, and WindowDown marks windows that
        /// were covered.
        /// </summary>
        public enum Status
        {
            Create = 0,
            WindowTop = 1,
            WindowDown = 2,
            CoverByBox = 3,
            UnCover = 4,
        }
    }
}
