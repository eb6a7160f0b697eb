using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// タイトルシーンの処理
/// </summary>
public class StartScreen : SceneBase
{
    /// <summary>
    /// バナー切り替え時間秒数
    /// </summary>
    public static readonly float BANNER_SWITCH_TIME = 3.0f;

    [SerializeField] private UnityEngine.UI.Slider m_DownloadProgress;
    [SerializeField] private GameObject m_DownloadPage;

    [SerializeField]
    private Image m_TitleBanner;

    private List<Sprite> m_BannerSprites;
    private float m_BannerElapsedTime;
    private int m_BannerIndex;

    private Animator animator;

    private Dictionary<int, string> bannerAndJumpURL = new Dictionary<int, string>();

    /// <summary>
    /// スタートボタンランディング
    /// </summary>
    public void OnPlayButton()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            var noChargedata = new Dictionary<string, object>();
            noChargedata.Add("title", "通信エラー");
            noChargedata.Add("message", "タイムアウトしました");
            noChargedata.Add("type", 0);
            UIManager.ShowPopup("PopupCommon", noChargedata);
            return;
        }

        if (this.MaintainenceCheck())
        {
            return;
        }
        if (this.VersionUpCheck())
        {
            return;
        }

        AudioManager.PlayVoice(AudioConstants.TitleVFX());

        if (this.IsAssetCacheLimitOver())
        {
            this.ShowAssetClearAlert();
        }
        else
        {
            this.GameStart();
        }
    }

    private void ShowAssetClearAlert()
    {
        var title = "アプリ容量について";
        var msg = "アプリ容量が大きくなっています。\nキャッシュをクリアすることで\n最適化できます。\nキャッシュをクリアしますか？";

        var data = new Dictionary<string, object>();
        data["title"] = title;
        data["message"] = msg;
        data["type"] = 1;

        UIManager.ShowPopup("PopupCommon", data, (d) =>
        {
            if (d != null)
            {
                if (((Dictionary<string, object>)d).ContainsKey("confirm") && (bool)((Dictionary<string, object>)d)["confirm"])
                {
                    Caching.CleanCache();
                    ImageLocalCache.DeleteDataFolder("img");
                }
            }
            this.GameStart();
        });
    }

    private bool IsAssetCacheLimitOver()
    {
        if (false == Caching.ready)
        {
            return false;
        }
        if ((int)StaticMonoBehaviour<UserDataManager>.instance.Proxy.AssetCacheSizeLimit <= 0)
        {
            return false;
        }
        var ret = (int)(Caching.spaceOccupied * 0.000001f); // MByte
        return ((int)StaticMonoBehaviour<UserDataManager>.instance.Proxy.AssetCacheSizeLimit < ret);
    }

    private void GameStart()
    {
        // 利用規約に同意済みかどうか
        if (CryptographicProtection.IsAgreementOk())
        {
            this.FetchAndStart();
        }
        else
        {
            this.ForceAgreement();
        }
    }

    public void OnPlayBanner()
    {
        if (this.m_TitleBanner.sprite != null)
        {
            var instanceId = this.m_TitleBanner.sprite.GetInstanceID();
            if (this.bannerAndJumpURL.ContainsKey(instanceId))
            {
                if (this.bannerAndJumpURL[instanceId] != string.Empty)
                {
                    Application.OpenURL(this.bannerAndJumpURL[instanceId]);
                    return;
                }
            }
        }
        this.OnPlayButton();
    }

    private void Awake()
    {
        m_SceneStart = OnStart();
        this.animator = this.GetComponent<Animator>();
        this.animator.enabled = false;
    }

    private IEnumerator OnStart()
    {
        // BGM
        AudioManager.PlayStream((int)BGMChannel.Over, AudioConstants.BGM(BGM.MAIN));

        // アニメーションはスプラッシュから最初に遷移したときのみ、
        if (SceneDirector.instance.PrevScene == Scenes.SPLASH)
        {
            this.animator.enabled = true;
        }

        if (!CryptographicProtection.IsAgreementOk())
        {
            this.m_State = SCENE_STATE.READY;
            yield break;
        }

        this.m_BannerSprites = new List<Sprite>();
        int packetNumber = StaticMonoBehaviour<ApiDataManager>.instance.FetchTitleBanners();
        while (StaticMonoBehaviour<ApiDataManager>.instance.IsBusy)
        {
            yield return new WaitForSeconds(1.0f);
        }
        yield return new WaitForEndOfFrame();
        if (!HTTP.PacketSuccession(packetNumber))
        {
            this.m_State = SCENE_STATE.READY;
            yield break;
        }

        var apidata = StaticMonoBehaviour<ApiDataManager>.instance.GetApiData(ApiDataEnum.BANNER);
        if (apidata == null)
        {
            this.m_State = SCENE_STATE.READY;
            yield break;
        }

        List<ApiData.News> bannerData = (List<ApiData.News>)apidata;
        // カテゴリが20(TitleBanner) の記事が書いてあるURLからDLする
        foreach (ApiData.News banner in bannerData)
        {
            if (20 != banner.category_id)
            {
                continue;
            }
            string url = banner.article_url;
            DownLoadImageData downLoadImageData = ImageDownLoader.download(url, "img");
            while (!downLoadImageData.IsFinish)
            {
                yield return 0.0f;
            }
            if (downLoadImageData.ImageTexture != null)
            {
                var sprite = downLoadImageData.convertSprite();
                if (null != banner.jump_url)
                {
                    this.bannerAndJumpURL[sprite.GetInstanceID()] = banner.jump_url.Trim();
                }
                this.m_BannerSprites.Add(sprite);
                downLoadImageData.clear();
            }
        }
        this.m_BannerIndex = 0;
        this.RenewBanner();

        this.m_State = SCENE_STATE.READY;
        this.animator.enabled = true;
    }

    /// <summary>
    /// 一定時間毎にバナーを切り替える
    /// </summary>
    private void Update()
    {
        m_BannerElapsedTime += Time.deltaTime;
        if (m_BannerElapsedTime >= BANNER_SWITCH_TIME)
        {
            m_BannerElapsedTime = 0.0f;
            ++m_BannerIndex;
            RenewBanner();
        }
    }
    /// <summary>
    /// バナーの更新
    /// </summary>
    private void RenewBanner()
    {
        if (null == m_BannerSprites) return;
        if (0 >= m_BannerSprites.Count)
        {
            m_TitleBanner.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
        }
        else
        {
            m_BannerIndex = m_BannerIndex % m_BannerSprites.Count;
            m_TitleBanner.color = Color.white;
            m_TitleBanner.sprite = m_BannerSprites[m_BannerIndex];
        }
    }

    /// <summary>
    /// 利用規約チェック
    /// </summary>
    private void ForceAgreement()
    {
        var data = new Dictionary<string, object>();
        data["title"] = "利用規約";
        data["url"] = GlobalSettings.ConstPage(GlobalSettings.AGREEMENT);
        UIManager.ShowPopup("PopupAgreement", data, d =>
        {
            if (null != d)
            {
                var din = (Dictionary<string, object>)d;
                var isConfirm = (bool)din["confirm"];
                if (isConfirm)
                {
                    CryptographicProtection.SaveAgreement();
                    this.FetchAndStart();
                }
            }
            return;
        });
    }

    /// <summary>
    /// 利用規約の表示
    /// </summary>
    public void OnAgreement()
    {
        var data = new Dictionary<string, object>();
        data["title"] = "利用規約";
        data["url"] = GlobalSettings.ConstPage(GlobalSettings.AGREEMENT);
        UIManager.ShowPopup("PopupWebview", data);
    }

    /// <summary>
    /// キャッシュクリア
    /// </summary>
    public void OnCleanCache()
    {
        var data = new Dictionary<string, object>();
        data["title"] = "キャッシュクリア";
        data["message"] = "本当にクリアしますか？";
        data["type"] = 1;
        UIManager.ShowPopup("PopupCommon", data, d =>
        {
            if (d != null)
            {
                if (((Dictionary<string, object>)d).ContainsKey("confirm") && (bool)((Dictionary<string, object>)d)["confirm"])
                {
                    Caching.CleanCache();
                    ImageLocalCache.DeleteDataFolder("img");
                    Helper.DeleteDataFile("gamedata.json");
                }
            }
            return;
        });
    }

    /// <summary>
    /// 引継ぎ
    /// </summary>
    public void OnTransfer()
    {
        if (this.MaintainenceCheck())
        {
            return;
        }
        if (this.VersionUpCheck())
        {
            return;
        }

        UIManager.ShowPopup("PopupTransfer");
    }

    /// <summary>
    /// チュートリアルに進むのか、通常画面へ移行するか
    /// </summary>
    private void FetchAndStart()
    {
        // タイトルボタンを無効にする
        Helper.FindChild<EffectButton>(transform, "Btn_Play").enabled = false;

        if (CryptographicProtection.IsUserCreated())
        {
            this.StartCoroutine(this.TutorialCheck());
        }
        else
        {
            this.StartCoroutine(this.TutorialRoutine());
        }
    }

    /// <summary>
    /// チュートリアルが完了しているかどうかのチェック
    /// </summary>
    private IEnumerator TutorialCheck()
    {
        // チュートリアルかどうかのチェック
        int packetNumber = StaticMonoBehaviour<UserDataManager>.instance.FetchTutorial();
        while (StaticMonoBehaviour<UserDataManager>.instance.IsBusy)
        {
            yield return 0.0f;
        }
        if (!HTTP.PacketSuccession(packetNumber))
        {
            // タイトルボタンを有効にする
            Helper.FindChild<EffectButton>(transform, "Btn_Play").enabled = true;
            yield break;
        }

        if (StaticMonoBehaviour<UserDataManager>.instance.TutorialSystem.IsTutorialDone)
        {
            // 通常画面へ
            yield return this.StartCoroutine(this.NormalGameRoutine());
        }
        else
        {
            // チュートリアルへ
            yield return this.StartCoroutine(this.TutorialRoutine());
        }
    }

    /// <summary>
    /// 通常画面への移行
    /// </summary>
    private IEnumerator NormalGameRoutine()
    {
        StaticMonoBehaviour<UserDataManager>.instance.FetchUserInfo();
        while (StaticMonoBehaviour<UserDataManager>.instance.IsBusy)
        {
            yield return 0.0f;
        }

#if !UNITY_EDITOR
        {
            HTTPPacket userCharacter = StaticMonoBehaviour<UserDataManager>.instance.FetchUserCharacters(false);
            while (false == userCharacter.isSucceeded)
            {
                while (userCharacter.isBusy)
                {
                    yield return new WaitForSeconds(1.0f);
                }
                yield return new WaitForEndOfFrame();
                if (userCharacter.isForced)
                {
                    Helper.FindChild<EffectButton>(this.transform, "Btn_Play").enabled = true;
                    yield break;
                }
                if (!userCharacter.isSucceeded)
                {
                    userCharacter = StaticMonoBehaviour<UserDataManager>.instance.FetchUserCharacters(false);
                }
            }
        }
#endif
        yield return this.StartCoroutine(this.DownloadAssetBundles());

        SceneDirector.instance.NextScene(Scenes.MAIN);
    }

    /// <summary>
    /// チュートリアルへの移行
    /// </summary>
    private IEnumerator TutorialRoutine()
    {
        HTTPPacket v = StaticMonoBehaviour<ApiDataManager>.instance.VersionCheck();

        while (v.isBusy)
        {
            yield return new WaitForSeconds(1.0f);
        }
        yield return new WaitForEndOfFrame();

        if (!v.isSucceeded)
        {
            // versionCheckに成功しない時は、それ以上も無理
            Helper.FindChild<EffectButton>(this.transform, "Btn_Play").enabled = true;
            yield break;
        }

        yield return this.StartCoroutine(this.DownloadAssetBundles());

        // チュートリアル開始
        StaticMonoBehaviour<UserDataManager>.instance.TutorialSystem.Execute();
    }

    /// <summary>
    /// サーバーが提供するアセットのバージョンチェック
    /// </summary>
    private IEnumerator VersionCheck()
    {
        HTTPPacket v = StaticMonoBehaviour<ApiDataManager>.instance.VersionCheck();

        while (v.isBusy)
        {
            yield return new WaitForSeconds(1.0f);
        }
        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// アセットバンドルのロードと、キャッシュ作成
    /// </summary>
    private IEnumerator DownloadAssetBundles()
    {
        this.m_DownloadPage.SetActive(true);
        this.m_DownloadProgress.value = 0.0f;

        AssetBundleFetchRequest request = StaticMonoBehaviour<ResourceManager>.instance.PrepareAssetBundles();
        while (false == request.IsDone)
        {
            this.m_DownloadProgress.value = request.progress;
            yield return 0.0f;
        }
        this.m_DownloadProgress.value = request.progress;

        ResourceManager.SaveAssetVersion();

        // Master のロード
        StaticMonoBehaviour<MasterDataManager>.instance.MasterLoad();

        // Master の読み込み完了待ち
        while (false == StaticMonoBehaviour<MasterDataManager>.instance.IsReady)
        {
            // 無限ループに陥らないように十分な感覚で完了のチェック
            yield return new WaitForSeconds(0.5f);
        }

        // サウンドデータの読み込み完了待ち
        while (false == AudioManager.Loaded)
        {
            // 無限ループに陥らないように十分な感覚で完了のチェック
            yield return new WaitForSeconds(0.5f);
        }
    }

    /// <summary>
    /// メンテナンスチェック
    /// </summary>
    private bool MaintainenceCheck()
    {
        bool result = false;

        // メンテチェック
        if (StaticMonoBehaviour<ApiDataManager>.instance.MaintainenceMode)
        {
            result = true;
            ImageLocalCache.DeleteDataFolder("img");
            var data = new Dictionary<string, object>();
            var fmt = "終了時刻は{0}ごろを\n予定しています";
            var endTime = StaticMonoBehaviour<ApiDataManager>.instance.MaintainenceTime;
            data["title"] = "メンテナンス中です";
            data["message"] = String.Format(fmt, endTime);
            data["type"] = 2;
            UIManager.ShowMaintenence(true);
            UIManager.ShowPopup("PopupCommon", data, (d) =>
            {
                // 生きてるかチェックへ
                this.StartCoroutine("VersionCheck");
                UIManager.ShowMaintenence(false);
            });
        }

        return result;
    }

    /// <summary>
    /// マスターバージョンチェック
    /// </summary>
    private bool VersionUpCheck()
    {
        bool result = false;

        if (StaticMonoBehaviour<ApiDataManager>.instance.VersionUp)
        {
            result = true;
            ImageLocalCache.DeleteDataFolder("img");
            var data = new Dictionary<string, object>();
            data["title"] = "アプリ バージョンアップ";
            data["message"] = "ストアに移動して　最新バージョンへ\nアップデートしてください";
            data["type"] = 0;
            UIManager.ShowPopup("PopupCommon", data, (d) =>
            {
                if (d != null)
                {
                    if ((d as IDictionary)["confirm"] != null)
                    {
                        var isConfirm = (bool)(d as IDictionary)["confirm"];
                        if (isConfirm)
                        {
                            Application.OpenURL(GlobalSettings.AppStorePath());
                        }
                    }
                }
                return;
            });
        }

        return result;
    }

    private void OnGUI()
    {
    }
}
