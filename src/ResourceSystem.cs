/*
 * Resolves assets by Resources path to either a patch AssetBundle or the built-in Resources
 * folder, and keeps those bundles current. Check downloads a registry bundle, ParseRegistry merges
 * its package and asset lists with the built-in registry, and DownloadThread then fetches the
 * queued packages one at a time before the stored callback fires. The load methods look a path up
 * in m_dictAssets, find its package in m_dictPackages, and read from that package's bundle,
 * falling back to Resources.Load wherever a step finds nothing. Async loads fetch an unloaded
 * package on demand, and m_dictSources lets a newer request from the same source discard an older
 * request's pending result.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Threading.Tasks;
using UnityEngine;
using Object = UnityEngine.Object;

public class ResourceSystem : MonoBehaviour
{
    /// <summary>
    /// One registry record: the name of the package holding the asset, its type name as written in
    /// the registry, and whether the built-in registry flags it as local.
    /// </summary>
    public class Asset
    {
        public string packageName = null;
        public string type = null;
        public Object asset = null;
        public bool local = false;
    }

    /// <summary>
    /// Groups the registry records that share one asset path, keyed by type name, so records of
    /// different types under the same path are kept side by side.
    /// </summary>
    public class AssetsNamesakesEntry
    {
        public Dictionary<string, Asset> m_dictAssets = null;

        public AssetsNamesakesEntry()
        {
            m_dictAssets = new Dictionary<string, Asset>();
        }

        public void Add(string type, Asset res)
        {
            // Uses indexer assignment, so a second record with the same type name replaces the
            // first instead of throwing.
            m_dictAssets[type] = res;
        }

        public Asset Get(System.Type type)
        {
            // An untyped request takes whichever record the enumerator yields first, so with
            // several types under one path the pick depends on dictionary order.
            if (type == typeof(Object) || type == typeof(object))
            {
                var it = m_dictAssets.GetEnumerator();
                it.MoveNext();
                return it.Current.Value;
            }
            // Typed requests match on the full type name; for example, typeof(Texture2D) gives
            // "UnityEngine.Texture2D".
            return Get(type.ToString());
        }

        public Asset Get(string type)
        {
            Asset asset;
            if (m_dictAssets.TryGetValue(type, out asset))
                return asset;

            return null;
        }
    }

    /// <summary>
    /// Runtime state of one patch package: which bundle file to fetch, the bundle once it is
    /// loaded, and flags that coordinate concurrent loads, pre-downloading and Release.
    /// </summary>
    public class PackageEntry
    {
        public string name = null;
        public int version = 0;

        public AssetBundle assetBundle = null;

        public string PackageName
        {
            get 
            {
                // Builds the bundle file name. Name "ui" with version 3 gives "ui_3.patch9", so
                // each version has its own URL and cache entry.
                return name + "_" + version + ".patch9";
            }
        }

        /// <summary>
        /// Set while one load_async coroutine downloads this package; other coroutines that want it
        /// poll until it clears.
        /// </summary>
        public bool m_bInLoading = false;

        /// <summary>
        /// Set on packages queued by Check; Release skips these, so their bundles stay loaded.
        /// </summary>
        public bool bStatic = false;

        /// <summary>
        /// Set by ParseRegistry when at least one remote record in this package is not overridden
        /// by a newer local one. Under dynamic upgrading, Check pre-downloads only such packages.
        /// </summary>
        public bool hasNewerAssets = false;
    }

    public enum Status
    {
        UnChecked,
        Checking,
        UptoDate,
        Failure,
    }

    private static ResourceSystem _instance;

    protected Status m_eStatus;

    /// <summary>
    /// Maps an asset path ("Assets/Resources/...") to the records the downloaded registry provides;
    /// paths absent here load from Resources.
    /// </summary>
    Dictionary<string, AssetsNamesakesEntry> m_dictAssets = new Dictionary<string, AssetsNamesakesEntry>();
    /// <summary>
    /// Maps a package name to its entry. Rebuilt on each ParseRegistry, keeping existing entries
    /// whose version did not change.
    /// </summary>
    Dictionary<string, PackageEntry> m_dictPackages = new Dictionary<string, PackageEntry>();

    /// <summary>
    /// For each callback source, the call index of its latest pending load_async request; _SafeCall
    /// uses it to drop results of superseded requests.
    /// </summary>
    Dictionary<System.Object, List<int>> m_dictSources = new Dictionary<System.Object, List<int>>();

    /// <summary>
    /// Callback handed to Check, invoked through NextTick once checking ends, whether it succeeds
    /// or fails.
    /// </summary>
    System.Action m_pfunCallback;

    public static ResourceSystem Instance
    {
        get
        {
            // Reuses a ResourceSystem already in the scene, otherwise creates a GameObject for
            // one. DontDestroyOnLoad is called only in play mode.
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(ResourceSystem)) as ResourceSystem; 
                if (_instance == null)
                {
                    var go = new GameObject();
                    _instance = go.AddComponent<ResourceSystem>();
                }
                _instance.gameObject.name = "ResourceSystem";
                if (Application.isPlaying)
                    DontDestroyOnLoad(_instance.gameObject);
            }
            return _instance;
        }
    }

    public static string Platform
    {
        get
        {
            return "std";
        }
    }

    public Status status
    {
        get
        {
            return m_eStatus;
        }
    }

    string PackageBundleUrl = null;

    static string LocalPackageUrl
    {
        get
        {
            var assetPath = Application.dataPath;
            assetPath = assetPath.Remove(assetPath.Length - "Assets".Length);
            return "file:///" + assetPath + "../Patches/" + Platform + "/";
        }
    }

    static public string RegistryBundleName
    {
        get
        {
            return ("registry_" + Platform + ".patch9");
        }
    }

    static public string RegistryBundleUrl
    {
        get
        {
            // Uses the Patches folder beside the project when the editor is set to load local
            // packages, or whenever no host is configured.
            if ((Application.isEditor && GameClient.Instance.m_bEditorLoadLocalPackages) || string.IsNullOrEmpty(GameClient.Instance.m_strHost))
            {
                var assetPath = Application.dataPath;
                assetPath = assetPath.Remove(assetPath.Length - "Assets".Length);
                return "file:///" + assetPath + "../Patches/" + RegistryBundleName;
            }
            else
            {
                // Remote url
                string url = GameClient.Instance.m_strHost;

                url = url.Replace('\\', '/');
                if (!url.EndsWith("/"))
                    url += "/";
                return url + "public/wp8/" + RegistryBundleName;
            }
        }
    }

    public void SetUpdateUrl(string url)
    {
        url = url.Replace('\\', '/');
        if (!url.EndsWith("/"))
            url += "/";

        PackageBundleUrl = url + Platform + "/";

        if (Application.isEditor && GameClient.Instance.m_bEditorLoadLocalPackages)
        {
            PackageBundleUrl = LocalPackageUrl;
        }
    }

    public int finishDownloadCounter
    {
        get; protected set;
    }

    public int totalDownloadCount
    {
        get; protected set;
    }

    public float Progress
    {
        get
        {
            // With nothing queued, progress reads as complete; otherwise, for example, 3 finished
            // out of 4 gives 0.75.
            if (totalDownloadCount == 0)
                return 1f;

            return finishDownloadCounter / (float)totalDownloadCount;
        }
    }

    /// <summary>
    /// Load an image asset from resources
    /// </summary>
    public Object DefaultImg(string name)
    {
        // A null or empty name falls back to the generic card placeholder.
        if (string.IsNullOrEmpty(name))
            return Resources.Load("Imgs/Defaults/img_maxCard_default");
        return Resources.Load("Imgs/Defaults/" + name);
    }

    /// <summary>
    /// Stores the callback for the Check coroutine and runs that coroutine on GameClient's
    /// MonoBehaviour rather than on this component.
    /// </summary>
    public void Check(System.Action cb)
    {
        m_pfunCallback = cb;
        GameClient.Instance.StartCoroutine(Check());
    }

    /// <summary>
    /// Load an asset synchronously
    /// </summary>
    static public Object Load(string name)
    {
        return Instance.load<Object>(name);
    }

    /// <summary>
    /// Load an asset synchronously
    /// </summary>
    static public T Load<T>(string name) where T : UnityEngine.Object
    {
        return Instance.load<T>(name);
    }

    /// <summary>
    /// Load an asset asynchronously
    /// </summary>
    static public void LoadAsync(string name, Action<Object> cb)
    {
        // Texture assets deliver the card placeholder first, so cb can run twice: once with the
        // placeholder and again with the real texture.
        Instance.StartCoroutine(Instance.load_async(name, "img_maxCard_default", typeof(Object), cb));
    }

    /// <summary>
    /// The task completes with the loaded asset. No placeholder image is delivered first.
    /// </summary>
    static public async Task<Object> LoadAsync(string name)
    {
        // Passing null as the default keeps the callback to a single call, since a second
        // SetResult on the same TaskCompletionSource throws. Each call's lambda is also its own
        // source, so concurrent Task loads never supersede one another.
        TaskCompletionSource<Object> tc = new TaskCompletionSource<Object>();
        LoadAsync(name, null, (Object res)=>{
            tc.SetResult(res);
        });

        return await tc.Task;
    }

    static public void LoadAsync(string name, string defaultRes, Action<Object> cb)
    {
        Instance.StartCoroutine(Instance.load_async(name, defaultRes, typeof(Object), cb));
    }

    /// <summary>
    /// Unloads the bundles of packages not marked static by Check, together with the objects loaded
    /// from them (Unload(true)). The entries stay in m_dictPackages.
    /// </summary>
    static public void Release()
    {
        foreach (var it in Instance.m_dictPackages)
        {
            if( it.Value.bStatic )
                continue;
            if (it.Value.assetBundle != null)
                it.Value.assetBundle.Unload(true);
        }
    }

    /// <summary>
    /// Synchronous path. It never downloads; it reads only a bundle that is already loaded and
    /// otherwise returns the Resources copy. For name "Imgs/Cards/c1", the registry key is
    /// "Assets/Resources/Imgs/Cards/c1" and the bundle is asked for "c1".
    /// </summary>
    T load<T>(string name) where T : Object
    {
        // With patching disabled, the registry is ignored entirely.
        if (GameClient.Instance.EditorNotUsePatch || GameClient.Instance.DoNotUpgrading)
            return Resources.Load<T>(name);

        string fullPath = "Assets/Resources/" + name;
        string assetName = fullPath.Substring(fullPath.LastIndexOf('/') + 1);

        AssetsNamesakesEntry assets = null;
        if (!m_dictAssets.TryGetValue(fullPath, out assets))
        {
            return Resources.Load<T>(name);
        }

        Asset asset = assets.Get(typeof(T));
        if (asset == null)
        {
            return Resources.Load<T>(name);
        }

        PackageEntry package = null;
        if (!m_dictPackages.TryGetValue(asset.packageName, out package))
        {
            return Resources.Load<T>(name);
        }

        if (package.assetBundle == null)
        {
            // Asset bundle 未加载完成
            UnityEngine.Debug.LogWarningFormat("ResourceSystem 资源同步加载{0}, AssetBundle 还未加载", name);
            return Resources.Load<T>(name);
        }

        return package.assetBundle.LoadAsset<T>(assetName);
    }

    /// <summary>
    /// Resolves an asset like load&lt;T&gt;, but downloads the owning package when needed. Source
    /// defaults to cb; a newer request from the same source causes this one's result to be dropped
    /// in _SafeCall.
    /// </summary>
    IEnumerator load_async(string name, string defaultRes, Type type, Action<Object> cb, object source = null)
    {
        // Without a callback there is nothing to deliver to, so nothing is loaded.
        if (cb == null)
            yield break;

        if (source == null)
            source = cb;

        // These early fallbacks call cb directly, before any call index is registered, so a later
        // request cannot supersede them.
        if (GameClient.Instance.EditorNotUsePatch || GameClient.Instance.DoNotUpgrading)
        {
            cb(LoadLocal(name, type));
            yield break;
        }

        string fullPath = "Assets/Resources/" + name;
        string assetName = fullPath.Substring(fullPath.LastIndexOf('/') + 1);

        AssetsNamesakesEntry assets = null;
        if (!m_dictAssets.TryGetValue(fullPath, out assets))
        {
            cb(LoadLocal(name, type));
            yield break;
        }

        // A path that is in the registry but has no record for this type is logged as an error
        // before falling back.
        Asset asset = assets.Get(type);
        if (asset == null)
        {
            DebugLog.LogError("Asset " + name + " type of " + type.ToString() + " type doesn't exist in registry!");
            cb(LoadLocal(name, type));
            yield break;
        }

        PackageEntry package = null;
        if (!m_dictPackages.TryGetValue(asset.packageName, out package))
        {
            DebugLog.LogError("Asset " + name + " in package " + asset.packageName + " package not found!");
            cb(LoadLocal(name, type));
            yield break;
        }

        // The placeholder is sent directly, before the call-index bookkeeping, so it is delivered
        // even if this request is later superseded.
        if (asset.type == "UnityEngine.Texture2D" && !string.IsNullOrEmpty(defaultRes))
        {
            cb(DefaultImg(defaultRes));
        }

        int n32CallIndex = 0;

        // The first request from a source gets index 0. A later request made while an earlier one
        // is pending bumps it, for example from [0] to [1], so the earlier result (index 0) no
        // longer matches. After a result is delivered the entry is removed, and the next request
        // starts again at 0.
        if (source != null)
        {
            if (!m_dictSources.ContainsKey(source))
            {
                List<int> que = new List<int>();
                que.Add(n32CallIndex);
                m_dictSources.Add(source, que);
            }
            else
            {
                n32CallIndex = m_dictSources[source][0] + 1;
                m_dictSources[source].Clear();
                m_dictSources[source].Add(n32CallIndex);
            }
        }

        if (package.assetBundle == null)
        {
            // Another coroutine is already fetching this package, so poll every frame; if that
            // download failed, fall back to Resources.
            if (package.m_bInLoading)
            {
                while (package.m_bInLoading)
                {
                    yield return null;
                }

                if (package.assetBundle == null)
                {
                    SafeCall(cb, source, n32CallIndex, LoadLocal(name, type));
                    yield break;
                }
            }
            else
            {
                package.m_bInLoading = true;
                
                // Download the patch package
                var cached = Caching.IsVersionCached(PackageBundleUrl + package.PackageName, 1);

                // Downloads the bundle or reads it from the cache. The cache version is fixed at 1
                // because the file name already carries the package version, and the cached flag
                // above only chooses the log message.
                var www = WWW.LoadFromCacheOrDownload(PackageBundleUrl + package.PackageName, 1);
                yield return www;

                // On failure the loading flag is cleared, so coroutines waiting on this package
                // stop polling and fall back as well.
                if (!string.IsNullOrEmpty(www.error) || www.assetBundle == null)
                {
                    DebugLog.LogError("Error: downloading " + PackageBundleUrl + package.PackageName + " failed with \"" + www.error + "\"");
                    package.m_bInLoading = false;
                    SafeCall(cb, source, n32CallIndex, LoadLocal(name, type));
                    yield break;
                }
                
                if (!cached)
                {
                    DebugLog.Log("Downloading " + PackageBundleUrl + package.PackageName + " succeed");
                }

                package.assetBundle = www.assetBundle;

                package.m_bInLoading = false;
            }
        }

        // asset package is ready
        var req = package.assetBundle.LoadAssetAsync(assetName, type);
        // Loads only the named asset of the requested type from the bundle, and whatever req.asset
        // holds is delivered.
        yield return req;

        SafeCall(cb, source, n32CallIndex, req.asset);
    }

    void SafeCall(Action<Object> cb, object source, int n32CallIndex, Object asset)
    {
        // Delivery runs in its own coroutine; the code up to its first yield executes during this
        // StartCoroutine call.
        StartCoroutine(_SafeCall(cb, source, n32CallIndex, asset));
    }

    /// <summary>
    /// Drops the result without calling cb when the source has no pending entry, or when its list
    /// no longer holds this call index.
    /// </summary>
    IEnumerator _SafeCall(Action<Object> cb, object source, int n32CallIndex, Object asset)
    {
        if (source == null)
            yield break;

        if (!m_dictSources.ContainsKey(source))
            yield break;
        
        var que = m_dictSources[source];

        if( que.Count == 0 )
            yield break;

        if( !que.Contains(n32CallIndex) )
            yield break;
        
        while (que[0] != n32CallIndex)
        {
            DebugLog.LogWarning("Waiting for another load op");
            yield return null;
        }

        // Removing the last index drops the source entirely, so its next request starts again at
        // index 0.
        que.RemoveAt(0);
        if (que.Count == 0)
            m_dictSources.Remove(source);

        try
        {
            cb(asset);
        }
        catch (Exception e)
        {
            // A MissingReferenceException thrown by the callback is swallowed; any other exception
            // is logged and not rethrown.
            if (e is MissingReferenceException)      // Image or other might be destroyed
            {
            }
            else
                UnityEngine.Debug.LogException(e);
        }
    }

    Object LoadLocal(string name, Type type)
    {
        return Resources.Load(name, type);
    }

    /// <summary>
    /// Builds the live tables from the downloaded registry text, using the built-in "registry"
    /// TextAsset only to decide which remote assets are already covered locally. Both registries
    /// hold packages as [name, version] pairs and assets as [path, type, package] arrays; the
    /// built-in one adds a local flag.
    /// </summary>
    void ParseRegistry(string text)
    {
        Dictionary<string, PackageEntry> dictPackages = new Dictionary<string, PackageEntry>();
        Dictionary<string, AssetsNamesakesEntry> dictAssets = new Dictionary<string, AssetsNamesakesEntry>();

        // The built-in registry is parsed into temporary tables that are cleared at the end.
        var reg = Resources.Load<TextAsset>("registry");
        if (reg != null)
        {
            var data = LitJson.JsonMapper.ToObject(reg.text);

            for (int i = 0; i < data["packages"].Count; i++)
            {
                PackageEntry pkg = new PackageEntry();
                pkg.name = data["packages"][i][0].ToString();
                pkg.version = (int)data["packages"][i][1];

                dictPackages.Add(pkg.name, pkg);
            }

            for (int i = 0; i < data["assets"].Count; i++)
            {
                Asset res = new Asset();

                var asset = data["assets"][i];

                var name = asset[0].ToString();
                res.type = asset[1].ToString();
                res.packageName = asset[2].ToString();
                res.local = (bool)asset[3];

                AssetsNamesakesEntry assets = null;
                if (!dictAssets.TryGetValue(name, out assets))
                {
                    assets = new AssetsNamesakesEntry();
                    dictAssets.Add(name, assets);
                }

                assets.Add(res.type, res);
            }

            data.Clear();
        }

        Resources.UnloadAsset(reg);

        // Old entries whose name and version both match are carried over with their loaded
        // bundles; any entry left in the old table is unloaded below.
        var orignPackages = m_dictPackages;
        
        m_dictPackages = new Dictionary<string, PackageEntry>();

        var registry = LitJson.JsonMapper.ToObject(text);
        
        for (int i = 0; i < registry["packages"].Count; i++)
        {
            PackageEntry pkg = new PackageEntry();
            pkg.name = registry["packages"][i][0].ToString();
            pkg.version = (int)registry["packages"][i][1];
            
            // For example, old ui v3 and new ui v3 keeps the old entry and its bundle, while new
            // ui v4 gets a fresh entry with no bundle.
            if (orignPackages.ContainsKey(pkg.name) && orignPackages[pkg.name].version == pkg.version)
            {
                m_dictPackages.Add(pkg.name, orignPackages[pkg.name]);
                orignPackages.Remove(pkg.name);
            }
            else
            {
                m_dictPackages.Add(pkg.name, pkg);
            }
        }

        foreach (var it in orignPackages)
        {
            if (it.Value.assetBundle != null)
                it.Value.assetBundle.Unload(true);
        }
        orignPackages.Clear();

        // Asset records are rebuilt from scratch; a record naming a package missing from the new
        // package list is logged and skipped.
        m_dictAssets.Clear();

        for (int i = 0; i < registry["assets"].Count; i++)
        {
            Asset res = new Asset();

            var asset = registry["assets"][i];

            var name = asset[0].ToString();
            res.type = asset[1].ToString();
            res.packageName = asset[2].ToString();

            PackageEntry packageEntry = null;
            if (!m_dictPackages.TryGetValue(res.packageName, out packageEntry))
            {
                DebugLog.LogError("Asset " + name + " in package " + res.packageName + " package not found!");
                continue;
            }

            // Check whether local entry overrides this asset. 
            AssetsNamesakesEntry localEntries = null;
            if (dictAssets.TryGetValue(name, out localEntries))
            {
                var localEntry = localEntries.Get(res.type);
                // A remote record is skipped when the built-in registry has the same path and type
                // flagged local, and its version of that package is at least the remote one. For
                // example, local v5 against remote v4 keeps the asset out of m_dictAssets, so it
                // loads from Resources.
                if (localEntry != null && localEntry.local)
                {
                    PackageEntry localPackage = null;
                    if (dictPackages.TryGetValue(res.packageName, out localPackage))
                    {
                        if (localPackage.version >= packageEntry.version)
                        {
                            continue;   // Local asset entry overrides this one because it's newer.
                        }
                    }
                }
            }

            // Only packages that contribute at least one record get this flag.
            packageEntry.hasNewerAssets = true;

            AssetsNamesakesEntry assetEntry = null;
            if (!m_dictAssets.TryGetValue(name, out assetEntry))
            {
                assetEntry = new AssetsNamesakesEntry();
                m_dictAssets.Add(name, assetEntry);
            }

            assetEntry.Add(res.type, res);
        }

        dictAssets.Clear();
        dictPackages.Clear();

        registry.Clear();
    }

    /// <summary>
    /// If patching is skipped, the status becomes UptoDate. A failed registry download, or a
    /// registry bundle without its text asset, sets Failure. Otherwise DownloadThread sets the
    /// final status, and the stored callback goes through NextTick in every outcome.
    /// </summary>
    IEnumerator Check()
    {
        if (GameClient.Instance.EditorNotUsePatch || GameClient.Instance.DoNotUpgrading)
        {
            DebugLog.LogWarning("Set to not upgrading");
            m_eStatus = Status.UptoDate;
            GameClient.Instance.NextTick(m_pfunCallback);
            yield break;
        }

        bool cached = false;
        DebugLog.Log(string.Format("Checking registry {0}", RegistryBundleUrl));

        // Download registry info 
        {
            // The registry uses GameClient.HttpVersion as its cache version, so changing that
            // value makes the registry download again rather than come from the cache.
            cached = Caching.IsVersionCached(RegistryBundleUrl, GameClient.Instance.HttpVersion);

            var www = WWW.LoadFromCacheOrDownload(RegistryBundleUrl, GameClient.Instance.HttpVersion);
            yield return www;

            var reg = www.assetBundle;

            if (!string.IsNullOrEmpty(www.error) || reg == null)
            {
                m_eStatus = Status.Failure;
                DebugLog.LogError("Error: Download " + RegistryBundleUrl + " Failed " + www.error);
                GameClient.Instance.NextTick(m_pfunCallback);
                yield break;
            }
            else
            {
                if (cached)
                {
                    DebugLog.Log(string.Format("Load {0} from cache...", RegistryBundleName));
                }
                else
                {
                    DebugLog.Log(string.Format("Download {0} succeed.", RegistryBundleUrl));
                }
                
                TextAsset txt = reg.LoadAsset("registry", typeof(TextAsset)) as TextAsset;
                
                if (txt == null)
                {
                    DebugLog.LogError("Error: Loading " + RegistryBundleUrl + " Failed registry.txt doesn't exist");
                    m_eStatus = Status.Failure;
                    GameClient.Instance.NextTick(m_pfunCallback);
                    yield break;
                }

                ParseRegistry(txt.text);
                // Parsing runs before the registry bundle is unloaded, because txt is loaded from
                // that bundle.
                reg.Unload(true);

                DebugLog.Log(string.Format("Load {0} success, {1} asset entries found, {2} packages needed", RegistryBundleName, m_dictAssets.Count, m_dictPackages.Count));
            }
        }

        DebugLog.Log("Begin update from " + PackageBundleUrl);

        finishDownloadCounter = 0;
        totalDownloadCount = 0;

        // Clears any queue left over from an earlier check before refilling it.
        this.downloadQueue.Clear();

        foreach (var it in m_dictPackages)
        {
            // Under dynamic upgrading, only world_map_ and poster_ packages with new records are
            // pre-downloaded and the rest are left to load_async; otherwise every package is
            // queued. Queued packages are marked static so Release keeps them.
            if (GameClient.Instance.DynamicUpgrading)
            {
                if ((it.Value.name.StartsWith("world_map_") || it.Value.name.StartsWith("poster_")) && it.Value.hasNewerAssets)
                {
                    ++totalDownloadCount;
                    it.Value.bStatic = true;
                    downloadQueue.Enqueue(it.Value);
                }
            }
            else
            {
                ++totalDownloadCount;
                it.Value.bStatic = true;
                downloadQueue.Enqueue(it.Value);
            }
        }

        Instance.StartCoroutine(DownloadThread());
    }

    private Queue<PackageEntry> downloadQueue = new Queue<PackageEntry>();

    /// <summary>
    /// Fetches queued packages one after another. A package that already holds a bundle is skipped
    /// without counting toward finishDownloadCounter, and the first error sets Failure and stops
    /// the loop.
    /// </summary>
    IEnumerator DownloadThread()
    {
        while (downloadQueue.Count > 0)
        {
            PackageEntry pack = downloadQueue.Dequeue();
            {
                if (pack.assetBundle != null)
                {
                    DebugLog.Log("Downloading " + pack.PackageName + " succeed");
                    continue;
                }

                var www = WWW.LoadFromCacheOrDownload(PackageBundleUrl + pack.PackageName, 1);
                yield return www;

                // Counted before the error check, so a failed download still advances Progress.
                ++finishDownloadCounter;

                if (!string.IsNullOrEmpty(www.error))
                {
                    m_eStatus = Status.Failure;
                    DebugLog.LogError("Error: downloading " + PackageBundleUrl + pack.PackageName + " failed with \"" + www.error + "\"");
                    break;
                }
                else
                {
                    DebugLog.Log("Downloading " + pack.PackageName + " succeed");
                }
                pack.assetBundle = www.assetBundle;
            }
        }

        // A Failure set by a download is kept; any other status ends as UptoDate.
        if (m_eStatus != Status.Failure)
            m_eStatus = Status.UptoDate;

        GameClient.Instance.NextTick(m_pfunCallback);
    }
}
