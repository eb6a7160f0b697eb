/*
 * Displays a web page in a native web view inside a popup, with a title and optional seasonal
 * decoration. Init reads the url and title from the popup data and computes screen-pixel margins
 * from the reference resolution. It then initialises, loads and shows the web view. Hide destroys
 * the web view object before closing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupWebview : UIPopup
{
    [SerializeField]
    private Text m_lblTitle;

    [SerializeField]
    protected WebViewObject m_WebView;

    [SerializeField]
    protected Image m_BgSeason;

    [SerializeField]
    protected Image m_TitleSeason;

    [SerializeField]
    protected Image m_Ribbon1;

    [SerializeField]
    protected Image m_Ribbon2;

    /// <summary>
    /// Margins in reference-resolution units, as left, top, right, bottom in x, y, z, w.
    /// CalculateScale converts them to screen pixels in place.
    /// </summary>
    [Header("左、上、右、下の順で設定してください!")]
    public Vector4 Margin;

    [Header("基準解像度:540x960")]
    public Vector2 Resolution;
    private float m_BaseResolutionScale;
    private float m_DeviceResolutionScale;
    private float m_AdjustScale;
    private float m_HScale = 1f;
    private float m_VScale = 1f;
    private float m_WidthOffset;
    /// <summary>
    /// Aspect-ratio factor above which the left and right margins are also pushed in by
    /// m_WidthOffset.
    /// </summary>
    private const float OFFSET_ADJUST_LIMIT = 1.3f;
    protected Action<string> m_InitCallback;

    public override void Init(Dictionary<string, object> _Data, System.Action<object> _CallBackOnDone)
    {
        base.Init(_Data, _CallBackOnDone);
        // Without data the popup closes at once and no web view is shown.
        if (this.m_Data == null)
        {
            this.Hide();
        }
        else
        {
            // A missing key or a non-string value throws here.
            string url = (string)this.m_Data["url"];
            string str2 = (string)this.m_Data["title"];
            this.m_lblTitle.text = str2;
            Debug.Log("<color=red>WebView:" + url + "</color>");
            // Seasonal sprites apply only outside the Start scene and when SeasonDecoration is
            // positive; the number selects the UISeason sprite pack.
            if (Application.loadedLevelName != "Start")
            {
                Debug.Log("***** season : " + UserDataManager.instance.Proxy.SeasonDecoration);
                if (UserDataManager.instance.Proxy.SeasonDecoration > 0)
                {
                    ResourceManager.instance.SetupImageFromPackedSprite("UISeason" + UserDataManager.instance.Proxy.SeasonDecoration, "PopupWindow", this.m_BgSeason);
                    this.m_BgSeason.type = Image.Type.Tiled;
                    ResourceManager.instance.SetupImageFromPackedSprite("UISeason" + UserDataManager.instance.Proxy.SeasonDecoration, "PopupTitle", this.m_TitleSeason);
                    ResourceManager.instance.SetupImageFromPackedSprite("UISeason" + UserDataManager.instance.Proxy.SeasonDecoration, "PopupWindowRibbon", this.m_Ribbon1);
                    ResourceManager.instance.SetupImageFromPackedSprite("UISeason" + UserDataManager.instance.Proxy.SeasonDecoration, "PopupWindowRibbon", this.m_Ribbon2);
                }
            }
            // The scale must be computed before ShowWebView, which passes Margin to the web view.
            this.CalculateScale();
            this.ShowWebView(url);
        }
    }

    private void CalculateScale()
    {
        // Example with a 540x960 reference on a 1536x2048 screen: HScale is 2.844, VScale 2.133,
        // the aspect ratios are 0.5625 and 0.75, and AdjustScale is 1.333. HScale then becomes
        // 3.793, and WidthOffset is (1536 - 540 * 2.459) / 2 = 104. Since HScale > 1 and
        // AdjustScale > 1.3, 104 pixels are added to the left and right margins. On a 1080x1920
        // screen AdjustScale is 1, so the margins are only doubled.
        m_HScale = ((float)Screen.width) / Resolution.x;
        m_VScale = ((float)Screen.height) / Resolution.y;
        m_BaseResolutionScale = Divide(Resolution.x, Resolution.y);
        m_DeviceResolutionScale = Divide(Screen.width, Screen.height);
        m_AdjustScale = Divide(m_DeviceResolutionScale, m_BaseResolutionScale);
        m_WidthOffset = 0f;
        m_HScale *= m_AdjustScale;
        m_WidthOffset = Divide(Screen.width - (Resolution.x * (m_HScale - m_AdjustScale)), 2f);
        // With the value itself as the upper bound, Clamp only raises a negative offset to zero.
        m_WidthOffset = Mathf.Clamp(m_WidthOffset, 0f, m_WidthOffset);
        Margin.x *= m_HScale;
        Margin.y *= m_VScale;
        Margin.z *= m_HScale;
        Margin.w *= m_VScale;
        if (!(m_HScale <= 1f) && (m_AdjustScale > OFFSET_ADJUST_LIMIT))
        {
            Margin.x += m_WidthOffset;
            Margin.z += m_WidthOffset;
        }
    }

    private void ShowWebView(string url)
    {
        // Init comes before LoadURL and SetMargins, and the view becomes visible only after it has
        // been sized.
        this.m_WebView.Init(this.m_InitCallback);
        this.m_WebView.LoadURL(url);
        this.m_WebView.SetMargins(Margin);
        this.m_WebView.SetVisibility(true);
    }

    private float Divide(float v1, float v2)
    {
        return v1 / v2;
    }

    public override void Hide()
    {
        // The web view object is destroyed before the popup hides, also when Init hides for
        // missing data.
        UnityEngine.Object.Destroy(this.m_WebView.gameObject);
        base.Hide();
    }
}
