using ApiData;
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class StrongEnemyWidget : UIWidget
{
    private const string END_DATE_FORMAT = "";

    [SerializeField]
    private Image m_Banner;

    [SerializeField]
    private Text m_EndDate;

    /// <summary>
    /// The m enemy index.
    /// </summary>
    private int m_EnemyIndex;

    /// <summary>
    /// The m advent info.
    /// </summary>
    private AdventInfo m_AdventInfo;

    /// <summary>
    /// The m end date time.
    /// </summary>
    private DateTime m_endDateTime;

    /// <summary>
    /// Inits the with zero parameter
    /// </summary>
    public override void Init(Dictionary<string, object> _Data, System.Action<object> _CallBackOnDone)
    {
      base.Init(_Data, _CallBackOnDone);
      m_EnemyIndex = (int)m_Data["index"];
      // "index" must be a boxed int within AdventInfoList.
      m_AdventInfo = StaticMonoBehaviour<UserDataManager>.instance.Proxy.AdventInfoList[m_EnemyIndex];
      SetupUI();
    }

    /// <summary>
    /// on banner selected
    /// </summary>
    public void OnBannerSelected()
    {
        Dictionary<string, object> _PopupData = new Dictionary<string, object>();
        _PopupData["index"] = m_EnemyIndex;
        UIManager.ShowPopup("PopupStrongEnemy", _PopupData, (object data) =>
        {
            // Closing the detail popup hides the banner only once the end time has passed.
            if(DateTime.Now >= this.m_endDateTime)
            {
                this.Hide();
            }
       });        
    }

    /// <summary>
    /// Setups the UI.
    /// </summary>
    private void SetupUI()
    {
        // Started by name, so StopCoroutine can stop it by the same string.
        StartCoroutine("SetupBanner");
        SetupEndDate();
    }

    /// <summary>
    /// Setups the banner.
    /// </summary>
    private IEnumerator SetupBanner()
    {
        // 各表示情報
        string imageFile = string.Format(AdventInfo.LIST_BANNER_FILE_NAME, m_AdventInfo.id, m_AdventInfo.list_ver);

        DownLoadImageData downloadImageData = ImageDownLoader.download(imageFile, "img");
        while (!downloadImageData.IsFinish) yield return null;

        if (downloadImageData.ImageTexture != null)
        {
            m_Banner.sprite = downloadImageData.convertSprite();
        }
        downloadImageData = null;
     }

    /// <summary>
    /// Setups the end date.
    /// </summary>
    private void SetupEndDate()
    {
        // end_date must match this exact pattern or ParseExact throws, which also stops Init.
        m_endDateTime = DateTime.ParseExact(m_AdventInfo.end_date, "yyyy-MM-dd HH:mm:ss", null);
        m_EndDate.text = m_endDateTime.ToString(AdventInfo.END_DATE_FORMAT);
    }

    /// <summary>
    /// Raises the final event.
    /// </summary>
    protected override void OnFinal()
    {
        // The downloaded sprite is destroyed here, not just released; the second argument also
        // allows destroying assets.
        DestroyImmediate(m_Banner.sprite, true);
        m_Banner.sprite = null;
        base.OnFinal();
    }
}
