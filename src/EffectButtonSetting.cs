/*
 * Holds the button presets and acts as a lazily created singleton that polls input each frame and
 * broadcasts screen positions of touch moves and releases. Instance searches the scene first and
 * then instantiates the Resources prefab; Init keeps that object across scene loads. In the editor
 * the left mouse button is read; on device only a single touch is reported, and frames with
 * several touches send nothing.
 */
using System;
using UnityEngine;

public class EffectButtonSetting : MonoBehaviour 
{
    public delegate void ToucDel(Vector2 touchScreenPos);

    private static EffectButtonSetting instance;

    [SerializeField]
    public TSUMBtnSettingData[] TSUMBtnSettingDatas;
    /// <summary>
    /// Multicast delegates; each EffectButton adds its handlers, and every subscriber receives the
    /// same position.
    /// </summary>
    public ToucDel OnTouchUp, OnTouchMove;

    public static EffectButtonSetting Instance
    {
        get
        {
            if (instance == null)
            {
                instance = GameObject.FindObjectOfType<EffectButtonSetting>();
                if (instance != null)
                {
                    instance.Init();
                }
            }

            if (instance == null)
            {
                instance = GameObject.Instantiate<GameObject>(Resources.Load<GameObject>("Prefabs/EffectButtonSetting")).GetComponent<EffectButtonSetting>();
                if (instance != null)
                {
                    instance.Init();
                }
            }

            return instance;
        }
    }

    /// <summary>
    /// Reports whether an instance is cached without triggering the lookup or instantiation
    /// Instance performs.
    /// </summary>
    public static bool IsDestroy
    {
        get
        {
            return instance == null;
        }
    }

    private void Init()
    {
        this.gameObject.SetActive(true);
        DontDestroyOnLoad(this.gameObject);
    }

    void Update()
    {
        if (Application.isEditor)
        {
            InputUpdate_PC();
        }
        else
        {
            InputUpdate_Phone();
        }
    }

    private void InputUpdate_PC()
    {
        // Fires every frame the button is held, even without movement.
        if (Input.GetMouseButton(0))
        {
            if (OnTouchMove != null)
            {
                OnTouchMove(Input.mousePosition);
            }
        }

        // On the release frame GetMouseButton is already false, so only the release is sent.
        if (Input.GetMouseButtonUp(0))
        {
            if (OnTouchUp != null)
            {
                OnTouchUp(Input.mousePosition);
            }
        }
    }

    private void InputUpdate_Phone()
    {
        if (Input.touchCount == 1)
        {
            Touch touch = Input.GetTouch(0);

            // Press start is not broadcast; buttons receive it through their own pointer-down
            // handler.
            if (touch.phase == TouchPhase.Began)
            {
            }
            else if (touch.phase == TouchPhase.Moved)
            {
                if (OnTouchMove != null)
                {
                    OnTouchMove(touch.position);
                }
            }

            // Only the Ended phase reports a release.
            if (touch.phase == TouchPhase.Ended)
            {
                if (OnTouchUp != null)
                {
                    OnTouchUp(touch.position);
                }
            }
        }
    }
}

/// <summary>
/// A preset that EffectButton.Awake copies field by field into a button chosen by
/// DefaultValueIndex.
/// </summary>
[Serializable]
public class TSUMBtnSettingData
{
    [SerializeField]
    public string Caption = "通常のボタン";
    public Vector3 MaxScale = new Vector3(1.1f, 1.1f, 1.1f);
    public float ScaleLerp = 0.6f;
    public float ClickDaley = 0.24f;
    public float DownUpEffectTime = 0.3f;
    public bool IsPlayShowAni = true;
    public bool IsDisappearWhenInactive;
    public bool IsExecuteClickEventImmediately;
    public float MaxMoveDisPerToForceUp = 0.13f;
    public AnimationCurve ShowEffectCurve;
    public AnimationCurve ClickEffectCurve;
    public Color DisableColor = Color.white;
}
