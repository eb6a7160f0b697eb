/*
 * Downloads and caches every asset bundle listed in a server manifest, then loads individual
 * bundles on demand and pulls prefabs, sprites, audio clips and text out of them for game screens.
 * PrepareAssetBundles builds version-specific URLs, fetches the manifest and registers each bundle
 * name with a null entry; LoadAssetBundle later fills that entry with the real bundle, loading its
 * dependencies first. The dictionaries m_Bundles and m_LoadingBundles are shared by all
 * coroutines, so PrepareAssetBundles must finish (IsPrepared) before any bundle is loaded.
 * Character, thumbnail and skill bundles are found by mapping numeric ids into fixed-size id
 * ranges, and loaded objects are tracked in m_AssetRef so ReleaseLoadedAssets can destroy them
 * together.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Single shared instance reached through instance; the static helpers below also go through it.
/// Asynchronous loaders report through AssetBundleFetchRequest objects or callbacks rather than
/// return values.
/// </summary>
public class ResourceManager : StaticMonoBehaviour<ResourceManager>
{
	#region ---Fields---
    /// <summary>
    /// Seconds, measured with Time.realtimeSinceStartup, after which a waiting bundle download
    /// stops waiting and goes to its error check.
    /// </summary>
    private const float ASSET_BUNDLE_TIME_OUT = 15f;
    private const long MAX_CACHED_SIZE = 1000000000;

    private const string Platform = "Android";
    public const string ASSET_VERSION_KEY = "bundle_version";

    private const string DOWNLOAD_PATH = "https://downloads.example/asset/";

    //ID filter definites
    private const string FRONT_FLIP_POSTFIX = "_f";
    private const string FRONT_THUMBNAIL_POSTFIX = "_th";

    private const string THUMBNAIL_FORMAT = "su_{0:D4}";
    private const string GACHA_THUMBNAIL_FORMAT = "gc_{0:D4}";
    private const string FRONT_FORMAT = "fr_{0:D4}_{1}";
    private const string SKILL_FORMAT = "skill_{0:D4}_{1}_{2}";
    private const string ID_POSTFIX = "{0:D4}_{1:D4}";

    private const string FRONT_BUNDLE = "fr_";
    private const string FRONT_THMUBNAIL_BUNDLE = "fr_th_";
    private const string THUMBNAIL_BUNDLE = "su_";
    private const string GC_THUMBNAIL_BUNDLE = "gc_";
    private const string SKILL_BUNDLE = "skill_";

    /// <summary>
    /// Front bundles group ids in blocks of FRONT_STEP starting at DEFAULT_FRONT, for ids below
    /// MAX_FRONT; ids outside fall back to the first block.
    /// </summary>
    private const int DEFAULT_FRONT = 1;
    private const int MAX_FRONT = 500;
    private const int FRONT_STEP = 10;

    /// <summary>
    /// Front thumbnail bundles use blocks of THUMBNAIL_STEP from DEFAULT_FRONT up to this limit.
    /// </summary>
    private const int MAX_FRONT_THUMBNAIL = 2000;

    /// <summary>
    /// Support and gacha thumbnails use blocks of THUMBNAIL_STEP from 5000 up to MAX_THUMBNAIL;
    /// 5000 is also the sprite id used when a thumbnail is missing.
    /// </summary>
    private const int DEFAULT_THUMBNAIL = 5000;
    private const int MAX_THUMBNAIL = 7000;
    private const int THUMBNAIL_STEP = 100;

    public const string BGM_BUNDLE = "bgm";
    public const string SE_BUNDLE = "se";
    public const string VFX_BUNDLE = "vfx";
    public const string TEXTURE_BUNDLE = "texture";

    private const string MATERIAL_PATH = "Materials/";

    private string m_AssetBundlePath;
    private string m_ManifestPath;
    
    /// <summary>
    /// Bundle name to loaded bundle. A key with a null value means the name is in the manifest but
    /// not yet loaded into memory.
    /// </summary>
    private Dictionary<string, AssetBundle> m_Bundles;
    /// <summary>
    /// Per-bundle busy flag so that two coroutines never load the same bundle at once; a second
    /// caller waits until the flag clears.
    /// </summary>
    private Dictionary<string, bool> m_LoadingBundles;
    private AssetBundleManifest m_Manifest;
    private bool m_Prepared = false;

    /// <summary>
    /// Bundle names that UnloadReleaseBundles skips, so these stay loaded.
    /// </summary>
    private string[] m_UnReleaseBundles = new string[] { BGM_BUNDLE, "master_data", SE_BUNDLE };


    /// <summary>
    /// Instantiated objects and sprites handed out by the loaders, destroyed together by
    /// ReleaseLoadedAssets.
    /// </summary>
    private List<UnityEngine.Object> m_AssetRef = new List<UnityEngine.Object>();

    #region ResManVar
    /// <summary>
    /// Version folder used in the download URLs; IsAssetUpdated sets it, so it must run before
    /// PrepareAssetBundles for the URLs to point at the server version.
    /// </summary>
    public string SERVER_VERSION = "0.0.0";
    #endregion
    #endregion

    #region ---InstanceMethods---
    public bool IsPrepared
    {
        get
        {
            return m_Prepared;
        }
    }

    /// <summary>
    /// Starts a full manifest download and returns a request whose progress climbs to 1 as bundles
    /// are cached. Calling it again first unloads every bundle and the manifest, so earlier bundle
    /// references become invalid.
    /// </summary>
    public AssetBundleFetchRequest PrepareAssetBundles()
    {
        if (m_Bundles == null)
        {
            m_Bundles = new Dictionary<string, AssetBundle>();
            m_LoadingBundles = new Dictionary<string, bool>();
        }
        else
        {
            UnloadAssetBundles();
        }
            
        SetupPath();
        // Cleared before the coroutine starts so IsPrepared reads false until every bundle is
        // cached again.
        m_Prepared = false;
        
        var request = new AssetBundleFetchRequest();
        StartCoroutine(DownloadAndCacheAssetBundles(request));
        return request;
    }
    #region -bundle-
    private void SetupPath()
    {
        // With SERVER_VERSION "1.2.0", bundles are fetched from the download root, then the
        // version folder, then the Android folder; the manifest bundle is the file named after the
        // platform inside that folder.
        m_AssetBundlePath = string.Format("{0}/{1}/{2}/", DOWNLOAD_PATH, SERVER_VERSION, Platform);
        m_ManifestPath = string.Format("{0}/{1}/{2}/{3}", DOWNLOAD_PATH, SERVER_VERSION, Platform, Platform);
    }
    /// <summary>
    /// Unload(false) frees the bundle files but keeps assets already taken from them alive.
    /// Clearing both dictionaries removes every registered name, so IsAssetBundleExist returns
    /// false until a new manifest download registers them again.
    /// </summary>
    void UnloadAssetBundles()
    {
        if (m_Bundles == null)
        {
            return;
        }

        foreach (var item in m_Bundles.Values)
        {
            if (item != null)
            {
                item.Unload(false);
            }
        }

        m_Bundles.Clear();
        m_LoadingBundles.Clear();
        DestroyImmediate(m_Manifest, true);

        m_Manifest = null;
        Resources.UnloadUnusedAssets();

    }

    /// <summary>
    /// Unloads every loaded bundle except those in m_UnReleaseBundles. Entries stay in m_Bundles,
    /// so IsBundleLoaded still reports them as loaded afterwards.
    /// </summary>
    public void UnloadReleaseBundles()
    {
        if (m_Bundles == null)
        {
            return;
        }

        var keys = m_Bundles.Keys;
        foreach (var item in keys)
        {
            if (m_UnReleaseBundles.Contains(item))
            {
                continue;
            }

            var bundle = m_Bundles[item];

            if (bundle == null)
            {
                continue;
            }

            bundle.Unload(false);
        }
    }
    #endregion
    #endregion

    #region ---Coroutines---
    #region -bundle-
    /// <summary>
    /// Downloads a bundle file over http and caches it on disk or simply load it from disk if already cached
    /// </summary>
    /// <returns>coroutinable IEnumerator</returns>
    /// 
    IEnumerator DownloadAndCacheAssetBundles(AssetBundleFetchRequest request)
    {
        // Unity's disk cache must be ready before LoadFromCacheOrDownload can be used.
        while (!Caching.ready)
            yield return null;

        var manifestRequest = HTTP.Request(m_ManifestPath, HTTP_PACKET_RESOURCE.ASSETBUNDLE);

        while (manifestRequest.isBusy)
        {
            // The HTTP request is polled every half second rather than every frame.
            yield return new WaitForSeconds(0.5f);
        }

        yield return new WaitForEndOfFrame();

        if (!manifestRequest.isSucceeded)
        {
            // On a failed manifest download the whole preparation restarts with a fresh request
            // object and this coroutine stops.
            PrepareAssetBundles();
            yield break;
        }

        AssetBundle manifestBundle = (AssetBundle)manifestRequest.response;
        if (manifestBundle == null)
        {
            Debug.LogError("Can't download manifest bundle");
            yield break;
        }

        var manifest = manifestBundle.LoadAsset<AssetBundleManifest>("AssetBundleManifest");
        m_Manifest = manifest;

        // The manifest object is kept in m_Manifest for hashes and dependencies, so only the
        // bundle holding it is unloaded here, with false so the manifest survives.
        string[] assets = manifest.GetAllAssetBundles();
        manifestBundle.Unload(false);

        int totalAB = assets.Length; 
        // Each cached bundle adds an equal share to progress: with 4 bundles, 0.25 per bundle.
        float stepValue = 1f / totalAB;
        foreach (var asset in assets)
        {
            var loadURL = m_AssetBundlePath + asset;

            float timeStamp = Time.realtimeSinceStartup;

            bool isSucceed = false;
            // Retries one bundle until it downloads without error; the hash from the manifest
            // makes LoadFromCacheOrDownload reuse the disk copy when the version matches.
            do
            {
                using (WWW www = WWW.LoadFromCacheOrDownload(loadURL, manifest.GetAssetBundleHash(asset)))
                {
                    while (!www.isDone)
                    {
                        yield return www;
                        if (Time.realtimeSinceStartup - timeStamp >= ASSET_BUNDLE_TIME_OUT)
                        {
                            Debug.LogError("TimeOut:Retry");
                            break;
                        }
                    }

                    if (www.error != null)
                    {
                        Debug.LogError("WWW download had an error:" + www.error);
                        // Inside a do-while, continue jumps to the loop condition, and because
                        // isSucceed is still false a new download of the same bundle starts.
                        continue;
                    }

                    Caching.MarkAsUsed(loadURL, manifest.GetAssetBundleHash(asset));
                    // Only registers the name as known and idle; the bundle itself is loaded later
                    // by LoadAssetBundle.
                    m_Bundles[asset] = null;
                    m_LoadingBundles[asset] = false;
                    isSucceed = true;
                    request.progress += stepValue;
                }
            } while (!isSucceed);
            
        }

        // Set exactly to 1 so IsDone holds even if float rounding left the sum just below 1.
        request.progress = 1f;
        m_Prepared = true;

    }

    /// <summary>
    /// Public entry point: starts loading one bundle and its dependencies and returns a request
    /// that is done when progress reaches 1.
    /// </summary>
    public AssetBundleFetchRequest LoadAssetBundle(string bundle)
    {
        AssetBundleFetchRequest request = new AssetBundleFetchRequest();
        StartCoroutine(LoadAssetBundle(bundle, request));
        return request;
    }

    /// <summary>
    /// Precondition: the name must be registered by a finished PrepareAssetBundles. When
    /// isDependency is true the shared request of the top-level load is passed in, and only errors
    /// are written to it, so the caller is not marked done before its own bundle is ready.
    /// </summary>
    IEnumerator LoadAssetBundle(string assetbundleName, AssetBundleFetchRequest request, bool isDependency = false)
    {
        if (!IsAssetBundleExist(assetbundleName))
        {
            Debug.LogError("Given assetbundle name:" + assetbundleName + " not exists!");
            request.IsError = true;
            request.progress = 1f;
            yield break;
        }

        // Waits while another coroutine loads the same bundle; afterwards the bundle is usually
        // loaded and the check below ends this call at once.
        while (m_LoadingBundles[assetbundleName])
        {
            yield return 0f;
        }

        // Claims the bundle; every exit path below must clear this flag or later loads of the
        // bundle wait forever.
        m_LoadingBundles[assetbundleName] = true;


        if (IsBundleLoaded(assetbundleName))
        {
            m_LoadingBundles[assetbundleName] = false;
            if (!isDependency)
            {
                request.progress = 1f;
            }
            yield break;
        }

        // Dependencies are loaded one after another before this bundle, each going through the
        // same busy-flag and already-loaded checks.
        var dependencies = m_Manifest.GetAllDependencies(assetbundleName);
        foreach (var dependency in dependencies)
        {
            Debug.LogError("Depend:" + dependency);
            yield return StartCoroutine(LoadAssetBundle(dependency, request, true));
        }

        var loadURL = m_AssetBundlePath + assetbundleName;

        using (WWW www = WWW.LoadFromCacheOrDownload(loadURL, m_Manifest.GetAssetBundleHash(assetbundleName)))
        {
            yield return www;
            if (www.error != null)
            {
                Debug.LogError("WWW download had an error:" + www.error);
                m_LoadingBundles[assetbundleName] = false;
                request.IsError = true;
                if (!isDependency)
                    request.progress = 1f;
                yield break;
            }

            // Stores the loaded bundle, which turns IsBundleLoaded true for this name.
            m_Bundles[assetbundleName] = www.assetBundle;
            m_LoadingBundles[assetbundleName] = false;
            if (isDependency)
                yield break;

            request.progress = 1f;
        }
    }

    //Load step by step
    //1.LoadAssetBundle
    //3.LoadAssetAsync

    public AssetBundleRequest LoadAssetAsync<T>(string assetName, string bundleName) where T : UnityEngine.Object
    {
        var bundle = m_Bundles[bundleName];
        var assetRequest = bundle.LoadAssetAsync<T>(assetName);
        return assetRequest;
    }

    /// <summary>
    /// Starts one asynchronous load per asset name in the bundle and returns the requests in the
    /// bundle's name order; the same loaded-bundle precondition applies.
    /// </summary>
    public List<AssetBundleRequest> LoadAllAssetsAsync<T>(string bundleName) where T: UnityEngine.Object
    {
        var assetRequests = new List<AssetBundleRequest>();
        var bundle = m_Bundles[bundleName];
        var assetNames = bundle.GetAllAssetNames();
        foreach (var assetName in assetNames)
        {
            assetRequests.Add(bundle.LoadAssetAsync<T>(assetName));
        }

        return assetRequests;
    }

    /// <summary>
    /// Synchronous variant; same precondition that the bundle is already loaded.
    /// </summary>
    public T LoadAsset<T>(string assetName, string bundleName) where T : UnityEngine.Object
    {
        var bundle = m_Bundles[bundleName];
        return bundle.LoadAsset<T>(assetName);
    }

    public TextAsset LoadTextAsset(string assetName, string bundleName)
    {
        var bundle = m_Bundles[bundleName];
       return bundle.LoadAsset(assetName, typeof(TextAsset)) as TextAsset;
    }

    #region -util-
    /// <summary>
    /// Load an bundle is exists in assets
    /// </summary>
    public bool IsBundleLoaded(string assetbundleName)
    {
        return m_Bundles.ContainsKey(assetbundleName) && m_Bundles[assetbundleName] != null;
    }


    /// <summary>
    /// True for any name registered from the manifest, loaded or not.
    /// </summary>
    public bool IsAssetBundleExist(string name)
    {
        return m_Bundles.ContainsKey(name);
    }
    #endregion
    #endregion
    #endregion
    #region -shader-
    public void ResetShaders(UnityEngine.Object asset)
    {
    }

    public Shader GetShader(string shaderName)
    {
        return Shader.Find(shaderName);
    }
    #endregion

    #region bundle version
    /// <summary>
    /// Stored in PlayerPrefs; a device that never saved a version reads "0.0.0", so any real server
    /// version compares as newer.
    /// </summary>
    static string AssetBundleVersion
    {
        get { return PlayerPrefs.GetString(ASSET_VERSION_KEY, "0.0.0"); }
        set { PlayerPrefs.SetString(ASSET_VERSION_KEY, value); PlayerPrefs.Save(); }
    }

    /// <summary>
    /// Returns true when an empty version is given, without storing it. Otherwise records the
    /// server version for the download URLs and compares with System.Version, which orders each
    /// part numerically: stored "1.2.0" and server "1.10.0" give true, since 10 is greater than 2.
    /// </summary>
    public static bool IsAssetUpdated(string serverVersion)
    {
        if (string.IsNullOrEmpty(serverVersion))
        {
            return true;
        }

        ResourceManager.instance.SERVER_VERSION = serverVersion;
        var current = new Version(AssetBundleVersion);
        var server = new Version(serverVersion);

        Debug.Log("<color=yellow>cur:" + AssetBundleVersion + "</color>");
        Debug.Log("<color=red>server:" + serverVersion + "</color>");

        return server > current;
    }

    /// <summary>
    /// Persists the version recorded by IsAssetUpdated, then makes AudioManager reload so it picks
    /// up clips from the new bundles.
    /// </summary>
    public static void SaveAssetVersion()
    {
        if (!AssetBundleVersion.Equals(instance.SERVER_VERSION))
        {
            AssetBundleVersion = instance.SERVER_VERSION;
        }

        if (AudioManager.instance != null)
        {
            AudioManager.Loaded = false;
            AudioManager.instance.Reload();
        }
    }
    #endregion

    #region loader
    /// <summary>
    /// Loads from Resources and clones; a failing load or clone is logged and reported as null.
    /// </summary>
    public static GameObject LoadPrefab(string path)
    {
        try
        {
        return Instantiate(Resources.Load(path)) as GameObject;
        }
        catch (Exception e)
        {
            Debug.LogError("Fail loading : " + path + "\n Err:" + e);
            return null;
        }
    }

    /// <summary>
    /// SetParent keeps the world transform by default, so scale, position and rotation are reset
    /// afterwards to sit exactly at the parent's origin.
    /// </summary>
    public static GameObject ClonePrefabAsChild(GameObject prefab, Transform parent)
    {
        var instance = ClonePrefab(prefab);
        instance.transform.SetParent(parent);

        instance.transform.localScale = Vector3.one;
        instance.transform.localPosition = Vector3.zero;
        instance.transform.localRotation = Quaternion.identity;

        return instance;
    }

    /// <summary>
    /// A null prefab yields an empty GameObject instead of null, so callers can always touch its
    /// transform.
    /// </summary>
    public static GameObject ClonePrefab(GameObject prefab)
    {
        if (prefab == null)
        {
			return new GameObject("Newbie");
        }
        return Instantiate(prefab) as GameObject;
    }

    /// <summary>
    /// Returns a copy so changes to the material do not alter the shared resource; null when no
    /// material exists under Materials/.
    /// </summary>
    public Material LoadMaterial(string materialName)
    {
        var path = MATERIAL_PATH + materialName;
        var material = Resources.Load<Material>(path);
        if (material != null)
        {
            return Instantiate(material) as Material;
        }

        return null;
    }

    #endregion

    #region -setup character-
    /// <summary>
    /// Builds the prefab name from id, evolve flag and flip: id 23 evolved and flipped gives
    /// fr_0023_1_f, found in bundle fr_0021_0030.
    /// </summary>
    public void SetupCharacterById(int id, bool isEvolve, bool isFlip, Action<GameObject> onLoadDone)
    {
        var target = string.Format(FRONT_FORMAT, id, isEvolve ? 1 : 0);
        if (isFlip)
        {
            target += FRONT_FLIP_POSTFIX;
        }

        var target_bundle = ConvertFrontIdToBundle(id);
        StartCoroutine(LoadFrontCharaPrefab(target, target_bundle, onLoadDone));
    }

    /// <summary>
    /// Waits for the bundle, then the prefab, instantiates it and tracks the instance in
    /// m_AssetRef. On any failure the callback is never called.
    /// </summary>
    IEnumerator LoadFrontCharaPrefab(string prefabName, string bundle, Action<GameObject> callback)
    {
        var request = LoadAssetBundle(bundle);
        while (!request.IsDone)
        {
            yield return 0f;
        }

        if (request.IsError)
        {
            yield break;
        }

        var assetRequest = LoadAssetAsync<GameObject>(prefabName, bundle);
        while (!assetRequest.isDone)
        {
            yield return new WaitForEndOfFrame();
        }

        if (assetRequest.asset == null)
        {
            Debug.LogError("Can't load:" + prefabName + " from bundle:" + bundle);
            yield break;
        }

        var frontChara = Instantiate(assetRequest.asset) as GameObject;
        ResetShaders(frontChara);
        if (callback != null)
        {
            callback(frontChara);
        }
        ResourceManager.instance.m_AssetRef.Add(frontChara);
    }
    #endregion
    #region -setup background-
    public void SetupPuzzleBg(string assetName, Image image)
    {
        StartCoroutine(SetupPuzzleBgFromAssetBundle(assetName, image));
    }

    /// <summary>
    /// Loads a sprite by name from the shared texture bundle; a missing sprite is only logged and
    /// the image keeps its current sprite.
    /// </summary>
    IEnumerator SetupPuzzleBgFromAssetBundle(string assetName, Image image)
    {
        var request = LoadAssetBundle(TEXTURE_BUNDLE);
        while (!request.IsDone)
        {
            yield return 0f;
        }

        if (request.IsError)
        {
            yield break;
        }

        var sprite = LoadAsset<Sprite>(assetName, TEXTURE_BUNDLE);

        if (sprite == null)
        {
            Debug.Log("<color=orange>" + assetName + " not exists!</color>");
        }
        else
        {
            Debug.Log("set bg sprite : " + assetName);
            image.sprite = sprite;
            ResourceManager.instance.m_AssetRef.Add(sprite);
        }
    }

    public void SetupImageFromPackedSprite(string assetName, string fname, Image image)
    {
Debug.Log("***** SetupImageFromPackedSprite(assetName : " + assetName + " / fname : " + fname + " / image)");
        StartCoroutine(SetupImageFromPackedSpriteFromAssetBundle(assetName, fname, image));
    }

    /// <summary>
    /// Loads the named texture with all its sub-sprites and picks the one whose name equals fname.
    /// </summary>
    IEnumerator SetupImageFromPackedSpriteFromAssetBundle(string assetName, string fname, Image image)
    {
        var request = LoadAssetBundle(TEXTURE_BUNDLE);
        while (!request.IsDone)
        {
            yield return 0f;
        }

        if (request.IsError)
        {
            yield break;
        }

        var bundle = m_Bundles[TEXTURE_BUNDLE];
        Sprite[] sprites = bundle.LoadAssetWithSubAssets<Sprite>(assetName);
        var sprite = Array.Find(sprites, item => item.name == fname);

        if (sprite == null)
        {
            Debug.Log("<color=orange>" + assetName + " not exists!</color>");
        }
        else
        {
            Debug.Log("set bg sprite : " + assetName);
            image.sprite = sprite;
            ResourceManager.instance.m_AssetRef.Add(sprite);
        }
    }
    #endregion

    #region -setup thumbnails-
    /// <summary>
    /// The image is hidden first and shown only after its sprite is assigned. Id 23 evolved looks
    /// for fr_0023_1_th in bundle fr_th_0001_0100.
    /// </summary>
    public void SetupThumbnailByIdAndSetActive(int id, bool isEvolve, Image image)
    {
        image.enabled = false;
        var target = string.Format(FRONT_FORMAT, id, isEvolve ? 1 : 0);
        target += FRONT_THUMBNAIL_POSTFIX;

        var target_bundle = ConvertFrontIdToThumnailBundle(id);
        StartCoroutine(SetupThumbnailAndSetActive(target, target_bundle, image));
    }
    
    public void SetupFrontThumbnailById(int id, bool isEvolve, Image image)
    {
        var target = string.Format(FRONT_FORMAT, id, isEvolve ? 1 : 0);
        target += FRONT_THUMBNAIL_POSTFIX;

        var target_bundle = ConvertFrontIdToThumnailBundle(id);
        StartCoroutine(SetupThumbnail(target, target_bundle, image));
    }

    public void SetupCharacterThumbnailById(int id, Image image)
    {
        var target = string.Format(THUMBNAIL_FORMAT, id);
        var target_bundle = ConvertSupportIdToBundle(id);

        StartCoroutine(SetupThumbnail(target, target_bundle, image));
    }

    public void SetupCharacterGcThumbnailById(int id, Image image)
    {
        var target = string.Format(GACHA_THUMBNAIL_FORMAT, id);
        var target_bundle = ConvertGcIdToBundle(id);

        StartCoroutine(SetupThumbnail(target, target_bundle, image));
    }

    /// <summary>
    /// If the named sprite is missing, the sprite su_5000 is tried from the same bundle before
    /// assigning.
    /// </summary>
    IEnumerator SetupThumbnail(string assetName, string bundle, Image image)
    {
        var request = LoadAssetBundle(bundle);
        while (!request.IsDone)
        {
            yield return 0f;
        }

        if (request.IsError)
        {
            yield break;
        }

        var sprite = LoadAsset<Sprite>(assetName, bundle);

        if (sprite == null)
        {
            Debug.Log("<color=orange>" + assetName + " not exists!</color>");
            assetName = string.Format(THUMBNAIL_FORMAT, DEFAULT_THUMBNAIL);
            sprite = LoadAsset<Sprite>(assetName, bundle);
        }
        image.sprite = sprite;
        ResourceManager.instance.m_AssetRef.Add(sprite);
    }

    IEnumerator SetupThumbnailAndSetActive(string assetName, string bundle, Image image)
    {
        var request = LoadAssetBundle(bundle);
        while (!request.IsDone)
        {
            yield return 0f;
        }

        // On a bundle error the GameObject is activated, but the image component stays disabled.
        if (request.IsError)
        {
            image.gameObject.SetActive(true);
            yield break;
        }

        var sprite = LoadAsset<Sprite>(assetName, bundle);

        if (sprite == null)
        {
            Debug.Log("<color=orange>" + assetName + " not exists!</color>");
            assetName = string.Format(THUMBNAIL_FORMAT, DEFAULT_THUMBNAIL);
            sprite = LoadAsset<Sprite>(assetName, bundle);
        }
        image.sprite = sprite;
        ResourceManager.instance.m_AssetRef.Add(sprite);
        image.enabled = true;
    }

    #endregion

    #region -load skillcutin-
    /// <summary>
    /// Rarity is reduced to 1 or 2 before naming: control id 23, rarity 3 and variation 0 give
    /// skill_0023_1_0 in bundle skill_0021_0030.
    /// </summary>
    public void LoadSkillCutin(int controlId, int rarity, int variation = 0, Action<GameObject> onSkillLoaded = null)
    {
        rarity = RecheckRarity(rarity);
        var prefab = string.Format(SKILL_FORMAT, controlId, rarity, variation);
        var bundle = ConvertControlIdToSkillBundle(controlId);

        StartCoroutine(LoadSkillCutinAsync(prefab, bundle, onSkillLoaded));
    }

    int RecheckRarity(int rarity)
    {
        // 2 stays 2; every other value, including 0 and negatives, becomes 1.
        return rarity == 2 ? 2 : 1;
    }

    IEnumerator LoadSkillCutinAsync(string prefab, string bundle, Action<GameObject> onDone)
    {
        var bundleRequest = LoadAssetBundle(bundle);
        while (!bundleRequest.IsDone)
        {
            yield return 0f;
        }

        if (bundleRequest.IsError)
        {
            yield break;
        }
        var request = LoadAssetAsync<GameObject>(prefab, bundle);
        while (!request.isDone)
        {
            yield return new WaitForEndOfFrame();
        }

        if (request.asset == null)
        {
            Debug.LogError("Can't load:" + prefab + " from bundle:" + bundle);
            yield break;
        }

        var skillCutin = Instantiate(request.asset) as GameObject;
        ResetShaders(skillCutin);

        // The instance is tracked before the callback runs, so ReleaseLoadedAssets destroys it
        // even if the callback does not keep it.
        ResourceManager.instance.m_AssetRef.Add(skillCutin);
        if (onDone != null)
        {
            onDone(skillCutin);
        }
    }
    #endregion

    #region -util-
    /// <summary>
    /// Pads both ends to four digits: 5200 and 5299 give 5200_5299.
    /// </summary>
    string MakePostFix(int startId, int endId)
    {
        return string.Format(ID_POSTFIX, startId, endId);
    }

    /// <summary>
    /// Finds the block of 100 holding the id: 5234 gives su_5200_5299. Ids below 5000 or from 7000
    /// up fall back to su_5000_5099.
    /// </summary>
    string ConvertSupportIdToBundle(int id)
    {
        for (int i = DEFAULT_THUMBNAIL; i < MAX_THUMBNAIL; i += THUMBNAIL_STEP)
        {
            if (id >= i && id < i + THUMBNAIL_STEP)
            {
                var baseName = THUMBNAIL_BUNDLE;
                var postFix = MakePostFix(i, i + THUMBNAIL_STEP - 1);
                return baseName + postFix;
            }
        }

        var defaultBundle = THUMBNAIL_BUNDLE;
        defaultBundle += MakePostFix(DEFAULT_THUMBNAIL, 5099);
        return defaultBundle;
    }
    
    /// <summary>
    /// Same block as the support thumbnail with the prefix swapped: 5234 gives gc_5200_5299.
    /// </summary>
    string ConvertGcIdToBundle(int id)
    {
        string bundle = ConvertSupportIdToBundle(id);
        string gcBundle = bundle.Replace(THUMBNAIL_BUNDLE, GC_THUMBNAIL_BUNDLE);
        return gcBundle;
    }

    /// <summary>
    /// Blocks of 10 start at 1: id 23 falls in 21 to 30, giving fr_0021_0030. Ids of 0 or below, or
    /// 501 and up, fall back to fr_0001_0010, the first block.
    /// </summary>
    string ConvertFrontIdToBundle(int id)
    {
        for (int i = DEFAULT_FRONT; i < MAX_FRONT; i += FRONT_STEP)
        {
            if (id >= i && id < i + FRONT_STEP)
            {
                var baseName = FRONT_BUNDLE;
                var postFix = MakePostFix(i, i + FRONT_STEP - 1);
                return baseName + postFix;
            }
        }

        var defaultBundle = FRONT_BUNDLE;
        defaultBundle += MakePostFix(DEFAULT_FRONT, FRONT_STEP);
        return defaultBundle;
    }

    /// <summary>
    /// Blocks of 100 start at 1: id 150 gives fr_th_0101_0200; ids outside 1 to 2000 fall back to
    /// fr_th_0001_0100.
    /// </summary>
    string ConvertFrontIdToThumnailBundle(int id)
    {
        for (int i = DEFAULT_FRONT; i < MAX_FRONT_THUMBNAIL; i += THUMBNAIL_STEP)
        {
            if (id >= i && id < i + THUMBNAIL_STEP)
            {
                var baseName = FRONT_THMUBNAIL_BUNDLE;
                var postFix = MakePostFix(i, i + THUMBNAIL_STEP - 1);
                return baseName + postFix;
            }
        }

        var defaultBundle = FRONT_THMUBNAIL_BUNDLE;
        defaultBundle += MakePostFix(DEFAULT_FRONT, THUMBNAIL_STEP);
        return defaultBundle;
    }

    /// <summary>
    /// Uses the front block with the prefix replaced: 23 gives skill_0021_0030.
    /// </summary>
    string ConvertControlIdToSkillBundle(int id)
    {
        string bundle = ConvertFrontIdToBundle(id);
        string skillBundle = bundle.Replace(FRONT_BUNDLE, SKILL_BUNDLE);
        return skillBundle;
    }

    #endregion

    #region -audio-
    /// <summary>
    /// The clip type is used directly as the bundle name, such as BGM_BUNDLE or SE_BUNDLE.
    /// </summary>
    public void LoadClips(string clipType, Action<AudioClip[]> callback)
    {
        string targetPack = clipType; //Get pack
        StartCoroutine(LoadClipsAsync(targetPack, callback));
    }

    /// <summary>
    /// Loads every asset in the bundle as an AudioClip and waits for each request in order. A
    /// failed asset is logged but still added as null, so the array keeps one slot per asset.
    /// </summary>
    IEnumerator LoadClipsAsync(string bundle, Action<AudioClip[]> onDone)
    {
        //download pack
        var bundleRequest = LoadAssetBundle(bundle);
        while (!bundleRequest.IsDone)
        {
            yield return 0f;
        }

        if (bundleRequest.IsError)
        {
            yield break;
        }

       var clips = new List<AudioClip>();
       var requests = LoadAllAssetsAsync<AudioClip>(bundle);
        foreach (var request in requests)
        {
            while (!request.isDone)
            {
                yield return new WaitForEndOfFrame();
            }
            if (request.asset == null)
            {
                Debug.LogError("Can't load: clips from bundle:" + bundle);
            }
            clips.Add((AudioClip)request.asset);
        }

        if (onDone != null)
        {
            onDone(clips.ToArray());
        }
    }

    public void LoadClip(string clipName, string bundleName = VFX_BUNDLE, Action<AudioClip> callback = null)
    {
        StartCoroutine(LoadClipAsync(clipName, bundleName, callback));
    }

    /// <summary>
    /// Loads one clip; when it is missing the callback is skipped and only an error is logged.
    /// </summary>
    IEnumerator LoadClipAsync(string clipName, string bundle, Action<AudioClip> onDone)
    {
        //download pack
        var bundleRequest = LoadAssetBundle(bundle);
        while (!bundleRequest.IsDone)
        {
            yield return 0f;
        }

        if (bundleRequest.IsError)
        {
            yield break;
        }

        var request = LoadAssetAsync<AudioClip>(clipName, bundle);
        while (!request.isDone)
        {
            yield return new WaitForEndOfFrame();
        }

        if (request.asset == null)
        {
            Debug.LogError("Can't load: clip " + clipName + " from bundle:" + bundle);
            onDone = null;
            yield break;
        }

        if (onDone != null)
        {
            onDone(request.asset as AudioClip);
        }
    }

    #endregion

    #region -release-
    /// <summary>
    /// DestroyImmediate with true also destroys asset objects such as sprites taken from bundles,
    /// so images still showing them lose their sprite; the list is then emptied.
    /// </summary>
    public void ReleaseLoadedAssets()
    {
        for (int i = 0; i < instance.m_AssetRef.Count; i++)
        {
            if (instance.m_AssetRef[i] != null)
            {
                DestroyImmediate(instance.m_AssetRef[i], true);
            }
        }
        instance.m_AssetRef.Clear();
    }
    #endregion
}

/// <summary>
/// Progress handle for asynchronous bundle work: the loader raises progress and sets IsError, and
/// callers poll IsDone, which is true once progress reaches 1, including after an error.
/// </summary>
public class AssetBundleFetchRequest
{
   

    public float progress;
    
    public bool IsError { get; set; }
    public bool IsDone
    {
        get
        {
            return progress >= 1f;
        }
    }
}
