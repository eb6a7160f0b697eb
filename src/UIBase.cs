/*
 * Base for animated screens and popups. Awake caches the required Animation component and calls
 * BeforeInit. Init moves to LOADING and, if the object is active, plays OpenClip in a coroutine
 * and then calls the subclass's OnInitialized. Hide moves to UNLOADING and plays CloseClip;
 * OnHided then updates the header, runs the done callback with the data dictionary and destroys
 * the object, whose OnDestroy calls OnFinal. Touch input is switched off through
 * UIManager.SetTouch from the start of each clip until it ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Animation))]
public abstract class UIBase : MonoBehaviour
{
    public enum UISTATE
    {
        NONE = 0,
        LOADING,        // オープンクリップ再生中
        LOADED,         // オープンクリップ再生終了後
        UNLOADING,      // クローズクリップ再生中
        UNLOADED        // クローズクリップ再生終了後
    }

    [SerializeField]
    private bool Cache = false;
    [SerializeField]
    private bool Preload = false;

    [SerializeField]
    protected AnimationClip OpenClip;
    [SerializeField]
    protected AnimationClip CloseClip;

    protected Animation m_Animation = null;
    protected UISTATE m_UIState = UISTATE.NONE;

    protected string m_Name;
    protected Dictionary<string, object> m_Data = null;
    protected Action<object> m_CallBackOnDone = null;
    

    public UISTATE CurrentUIState { get; set; }

    protected string UIObjectName
    {
        get
        {
            // An instance named "PopupHistory(Clone)" yields "PopupHistory".
            return gameObject.name.Replace("(Clone)", string.Empty);
        }
    }

    private void Awake()
    {
        m_Animation = GetComponent<Animation>();
        BeforeInit();
    }

    protected virtual void BeforeInit()
    {
    }

    public virtual void Init(Dictionary<string, object> _Data, Action<object> _CallBackOnDone)
    {
        m_UIState = UISTATE.LOADING;
        m_Data = _Data;
        m_CallBackOnDone = _CallBackOnDone;
        
        gameObject.name = m_Name = UIObjectName;

        // An inactive object plays no clip, never reaches OnInitialized and stays in LOADING.
        if (gameObject.activeSelf == true)
        {
            StartCoroutine(PlayClip(OnInitialized));
        }
    }

    /// <summary>
    /// init 初回以外のポップアップ再利用するときはこれを使う
    /// </summary>
    /// <param name="_Data"></param>
    /// <param name="_CallBackOnDone"></param>
    public virtual void Reset(Dictionary<string, object> _Data, Action<object> _CallBackOnDone)
    {
        // Replaces the data and callback only; the state is unchanged and no clip plays.
        m_Data = _Data;
        m_CallBackOnDone = _CallBackOnDone;
    }

    // UI固有のopenコルーチン
    abstract protected void OnInitialized();

    private IEnumerator PlayClip(Action onDone)
    {
        OnAnimationStart();

        AnimationClip usingClip = null;
        UISTATE destState = UISTATE.NONE;

        // Any state other than LOADING or UNLOADING leaves no clip and a destination of NONE, so
        // the state drops to NONE.
        switch (m_UIState)
        {
            case UISTATE.LOADING:
                usingClip = OpenClip;
                destState = UISTATE.LOADED;
                break;
            case UISTATE.UNLOADING:
                usingClip = CloseClip;
                destState = UISTATE.UNLOADED;
                break;
        }

        // Without a clip, everything including onDone finishes in the same call, before
        // StartCoroutine returns.
        if (usingClip == null)
        {
            m_UIState = destState;
            OnAnimationEnd();
            if (onDone != null)
            {
                onDone();
            }
            yield break;
        }

        string clipName = usingClip.name;
        // The clip is registered on the Animation component under its own name, because Play and
        // IsPlaying look clips up by name.
        m_Animation.AddClip(usingClip, clipName);
        m_Animation.Play(clipName);

        while (true == m_Animation.IsPlaying(clipName))
        {
            // Waits one frame per pass until the clip stops playing.
            yield return 0.0f;
        }

        m_UIState = destState;
        OnAnimationEnd();
        if (onDone != null)
        {
            onDone();
        }
    }

    public virtual void OnBack()
    {
    }

    private Coroutine m_HideCoroutine = null;
    public virtual void Hide()
    {
        // A close that has ended is not started again: without a close clip it ends (and its
        // callback runs) inside StartCoroutine, before m_HideCoroutine is set, so a Hide from that
        // callback (a scene change hides all popups) would close it over and over.
        if (m_UIState == UISTATE.UNLOADED)
        {
            return;
        }

        m_UIState = UISTATE.UNLOADING;

        // A second Hide while a close is running only sets the state again; the running coroutine
        // completes the close.
        if (m_HideCoroutine != null)
        {
            return;
        }
        m_HideCoroutine = StartCoroutine(PlayClip(OnHided));
    }

    // UI→closeアニメ再生後に呼ばれる。
    private void OnHided()
    {
        // Reads UIManager's name map, not its order list, so a popup already dropped from the name
        // map by HideAllPopup or RemovePopupReference is not counted.
        if (UIManager.CountPopup() <= 1)
        {
            // 最後のポップアップなら
            // ヘッダー戻す
            UIManager.OnCoverOnHeader(false);
        }

        // The callback gets m_Data, the same dictionary passed to Init or Reset, so a popup
        // returns results by writing into it.
        if (m_CallBackOnDone != null)
            m_CallBackOnDone(m_Data);
        
        // Cleared before Destroy so that a later Hide is able to start a close again.
        m_HideCoroutine = null;
        if (gameObject != null)
            Destroy(this.gameObject);
    }

    protected virtual void OnFinal()
    {
        // Runs on every destruction, including destruction that does not go through Hide.
        Resources.UnloadUnusedAssets();
    }

    void OnDestroy()
    {
        OnFinal();
    }

    /// ビューアニメーションクリップ再生開始
    protected virtual void OnAnimationStart()
    {
        // A subclass that overrides this without calling the base leaves touch on during the clip,
        // while OnAnimationEnd still switches it on afterwards.
        UIManager.SetTouch(false);
    }

    /// ビューアニメーションクリップ再生終了
    private void OnAnimationEnd()
    {
        UIManager.SetTouch(true);
    }

}
