/*
 * Gives a UI image press feedback by scaling it toward maxScale on pointer down. On release inside
 * an enlarged hit rectangle it plays a click sound and animates, then invokes up to three click
 * callbacks. Only the press comes from Unity's pointer event. Moves and releases arrive through
 * the EffectButtonSetting singleton's OnTouchMove and OnTouchUp delegates, subscribed in Awake and
 * removed in OnDestroy. Every scale effect shares the one effectTimer field, which Update
 * advances, so starting an effect replaces whichever was running. A deferred click turns off the
 * shared EventSystem until the click event runs, blocking other UI input meanwhile.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class EffectButton : MonoBehaviour, IPointerDownHandler
{ 
    /// <summary>
    /// When true, Awake overwrites the inspector values with the preset at DefaultValueIndex; an
    /// index outside the preset array keeps the inspector values.
    /// </summary>
    public bool IsUseDefaultValue = true;
    public int DefaultValueIndex = 0;

    public System.Object Tag;
    public bool IsPlayShowAni;
    public bool IsDisappearWhenInactive;
    public bool IsDisappearImmediately;
    public bool IsExecuteClickEventImmediately = false;
    public NoParameterDel OnClickWhenEffectOver;
    public OnEffectButtonClick OnEBClickWhenEffectOver;
    public bool IsOneTimeOver;
    /// <summary>
    /// Fraction of Screen.width the pointer may travel while held before the press is cancelled
    /// without a click; for example 0.13 on a 1080-pixel-wide screen allows 140.4 pixels of
    /// accumulated path.
    /// </summary>
    public float MaxMoveDisPerToForceUp = 0.13f;

    private bool isBtnActive = true;
    /// <summary>
    /// Shared by every button and found lazily by CheckEventSystem, so one button disabling it
    /// blocks presses on all of them.
    /// </summary>
    private static EventSystem eventSystem;
    private static Camera uiCamera;

    /// <summary>
    /// Replaced in Awake by the object's actual local scale; it is the rest scale every effect
    /// returns to.
    /// </summary>
    private Vector3 defScale = new Vector3(1, 1, 1);
    [SerializeField]
    private Vector3 maxScale = new Vector3(1.1f, 1.1f, 1.1f);
    [SerializeField]
    private float scaleLerp = 0.6f;
    [SerializeField]
    private float clickDaley = 0.24f;
    [SerializeField]
    private float downUpEffectTime = 0.3f;
    [SerializeField]
    private Vector3 inactiveScaleOffset = new Vector3(1, 1, 1);
    [SerializeField]
    private SE m_ClickEffect = SE.BUTTON_COMMON;
    [SerializeField]
    public Button.ButtonClickedEvent onClickWhenEffectOver;

    private Image image;
    private Sprite activeSprite;
    [SerializeField]
    private Sprite inactiveSprite;
    private Button button;

    /// <summary>
    /// Width and height factor for the hit rectangle used on move and release, so a press survives
    /// drifting slightly past the image's edges.
    /// </summary>
    private float clickRangeExtend = 1.3f;

    /// <summary>
    /// Null when no effect is running; each new effect overwrites it, and its callbacks clear it
    /// when they finish.
    /// </summary>
    private Countdown effectTimer;

    public static EventSystem EventSystem { get { return eventSystem; } }

    public bool IsBtnActive { get { return isBtnActive; } }

    public AnimationCurve showEffectCurve;
    public AnimationCurve clickEffectCurve;

    [SerializeField]
    public Color NormalColor = Color.white;
    public Color DisableColor = Color.white;

    /// <summary>
    /// Applies the preset first, then captures the sprite, scale and colour the other methods treat
    /// as the active state.
    /// </summary>
    private void Awake()
    {
        if (IsUseDefaultValue)
        {
            TSUMBtnSettingData setting = null;
            if (DefaultValueIndex < EffectButtonSetting.Instance.TSUMBtnSettingDatas.Length && DefaultValueIndex >= 0)
            {
                setting = EffectButtonSetting.Instance.TSUMBtnSettingDatas[DefaultValueIndex];
                IsPlayShowAni = setting.IsPlayShowAni;
                maxScale = setting.MaxScale;
                scaleLerp = setting.ScaleLerp;
                clickDaley = setting.ClickDaley;
                downUpEffectTime = setting.DownUpEffectTime;

                showEffectCurve = setting.ShowEffectCurve;
                clickEffectCurve = setting.ClickEffectCurve;

                IsDisappearWhenInactive = setting.IsDisappearWhenInactive;
                IsExecuteClickEventImmediately = setting.IsExecuteClickEventImmediately;

                MaxMoveDisPerToForceUp = setting.MaxMoveDisPerToForceUp;

                DisableColor = setting.DisableColor;
            }
        }

        // Reading Instance may find or instantiate the setting object, so every button subscribes
        // to the same input source.
        EffectButtonSetting.Instance.OnTouchMove += OnTouchMove;
        EffectButtonSetting.Instance.OnTouchUp += OnTouchUp;

        button = this.GetComponent<Button>();

        CheckEventSystem();

        image = this.gameObject.GetComponent<Image>();
        if (image == null)
        {
            image = this.gameObject.GetComponentInChildren<Image>();
        }
        if (image != null)
        {
            activeSprite = image.sprite;
        }
        else
        {
            Debug.LogError(("TSUMButtonEffect -> error : '" + this.gameObject.name + "' image == null ..."));
        }

        defScale = this.transform.localScale;

        // Removes any Animator on the same object, leaving localScale to this component's effects
        // alone.
        Animator animator = this.gameObject.GetComponent<Animator>();
        if (animator != null)
        {
            Destroy(animator);
        }

        if (image != null)
        {
            NormalColor = image.color;
        }
        // NormalColor now holds the image's own colour, so this shows it or DisableColor according
        // to IsButtonActive.
        ChangeColor();
    }

    /// <summary>
    /// Changing the GameObject first runs OnEnable or OnDisable before the colour is recomputed.
    /// </summary>
    public void SetActive(bool isActive)
    {
        this.gameObject.SetActive(isActive);
        ChangeColor();
    }

    /// <summary>
    /// Sets the logical enabled state, which is separate from GameObject activity; with no image
    /// found it returns without changing isBtnActive.
    /// </summary>
    public void SetButtonActive(bool isActive)
    {
        if (image == null)
        {
            return;
        }

        if (isActive)
        {
            // Stops a running disappear animation; a pending click keeps its timer.
            if (IsDisappearWhenInactive && !isBtnActive)
            {
                effectTimer = null;
            }
            image.sprite = activeSprite;
            // Scales the image's transform, which is this object's transform only when the Image
            // sits on this object rather than a child.
            image.transform.localScale = new Vector3(defScale.x, defScale.y, defScale.z);
        }
        else
        {
            if (IsDisappearWhenInactive)
            {
                // Only the transition from active starts the disappear effect, so repeated calls
                // with false do not restart it.
                if (isBtnActive)
                {
                    ButtonDisappear();
                }
            }
            else
            {
                image.sprite = inactiveSprite;

                image.transform.localScale = new Vector3(defScale.x * inactiveScaleOffset.x,
                                                         defScale.y * inactiveScaleOffset.y,
                                                         defScale.z * inactiveScaleOffset.z);
            }
        }

        // Assigned after the branches because they test the previous value.
        isBtnActive = isActive;
        ChangeColor();
    }

    /// <summary>
    /// Any sprite other than activeSprite, including null, is treated as inactive and switches to
    /// activeSprite.
    /// </summary>
    public void ChangeSprite()
    {
        if (image == null)
        {
            return;
        }

        if (image.sprite == activeSprite)
        {
            image.sprite = inactiveSprite;
        }
        else
        {
            image.sprite = activeSprite;
        }
    }

    public void SetButtonClickedEvent(Button.ButtonClickedEvent onClickWhenEffectOver)
    {
        this.onClickWhenEffectOver = onClickWhenEffectOver;
    }

    private void Update()
    {
        if (effectTimer != null)
        {
            effectTimer.Update();
        }
    }

    /// <summary>
    /// Press state: whether a press is held, the path length moved since it began in screen pixels,
    /// and the last pointer position.
    /// </summary>
    private bool isDown = false;
    private float inDownStatusMoveDis;
    private Vector2 inDownStatusLastPos = Vector2.zero;

    /// <summary>
    /// Clears any stale press, then either hides an inactive disappearing button or grows the
    /// object from zero along showEffectCurve.
    /// </summary>
    private void OnEnable()
    {
        isDown = false;

        if (IsDisappearWhenInactive && !isBtnActive)
        {
            ButtonDisappear();
        }
        else if (IsPlayShowAni)
        {
            transform.localScale = Vector3.zero;

            effectTimer = new Countdown(downUpEffectTime, () => {
                effectTimer = null;
                transform.localScale = defScale;
            }, () => {
                float per = effectTimer.Per;
                transform.localScale = defScale * showEffectCurve.Evaluate(per);
            });

            effectTimer.Start(true);
        }

        ChangeColor();
    }

    /// <summary>
    /// Reports a release at (-999, -999), outside any on-screen hit rectangle, then re-enables the
    /// EventSystem so an interrupted deferred click cannot leave UI input off.
    /// </summary>
    private void OnDisable()
    {
        OnTouchUp(Vector2.one * -999f);

        if (eventSystem != null)
        {
            eventSystem.enabled = true;
        }

        ChangeColor();
    }

    /// <summary>
    /// Ignores a second press while one is held, and any press while a deferred click has the
    /// EventSystem turned off.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        if (isDown || !IsButtonActive())
        {
            return;
        }
        if (eventSystem != null && !eventSystem.enabled)
        {
            return;
        }

        isDown = true;

        inDownStatusMoveDis = 0;
        inDownStatusLastPos = eventData.position;

        OnDownLogic();
    }

    private void OnTouchMove(Vector2 touchScreenPos)
    {
        if (!isDown || !IsButtonActive())
        {
            return;
        }
        if (touchScreenPos != inDownStatusLastPos)
        {
            // Adds path length rather than net displacement, so moving back and forth still counts
            // toward the cancel limit.
            inDownStatusMoveDis += Vector2.Distance(touchScreenPos, inDownStatusLastPos);
            inDownStatusLastPos = touchScreenPos;
            // For example, on a 1000-pixel-wide screen with 0.13, a press is dropped once the
            // pointer has travelled more than 130 pixels.
            if (inDownStatusMoveDis > Screen.width * MaxMoveDisPerToForceUp)
            {
                isDown = false;
                OnUpLogic();
                return;
            }
        }

        // Leaving the extended rectangle ends the press; OnTouchUp repeats the area test with the
        // same point and takes the release-without-click path.
        if (!IsInCanClickArea(touchScreenPos, clickRangeExtend))
        {
            OnTouchUp(touchScreenPos);
        }
    }

    private void OnTouchUp(Vector2 touchScreenPos)
    {
        if (!isDown || !IsButtonActive())
        {
            return;
        }

        if (isDown && IsInCanClickArea(touchScreenPos, clickRangeExtend))
        {
            OnClickLogic();
        }
        else 
        {
            OnUpLogic();
        }

        isDown = false;
    }

    /// <summary>
    /// Checks in order the Button component, this component and the GameObject, then the logical
    /// state.
    /// </summary>
    public bool IsButtonActive()
    {
        if (button != null)
        {
            if (!button.enabled || !button.interactable)
            {
                return false;
            }
        }

        if (this.enabled == false ||
            this.gameObject.activeSelf == false ||
            this.gameObject.activeInHierarchy == false)
        {
            return false;
        }

        // Without an image or captured active sprite the logical state is ignored and the button
        // counts as active.
        if (image == null || activeSprite == null)
        {
            return true;
        }

        return isBtnActive;
    }

    /// <summary>
    /// Either hides at once, or starts at defScale and moves a scaleLerp fraction of the remaining
    /// scale toward zero per update; with 0.6 each step leaves 40% of the previous scale until the
    /// finishing callback sets zero.
    /// </summary>
    private void ButtonDisappear()
    {
        if (IsDisappearImmediately)
        {
            effectTimer = null;
            transform.localScale = Vector3.zero;
        }
        else
        {
            transform.localScale = defScale;

            effectTimer = new Countdown(downUpEffectTime, () => {
                effectTimer = null;
                transform.localScale = Vector3.zero;
            }, () => {
                transform.localScale = Vector3.Lerp(transform.localScale, Vector3.zero, scaleLerp);
            });

            effectTimer.Start(true);
        }
    }

    /// <summary>
    /// With no image it logs and reports inside, so releases then always count as clicks.
    /// </summary>
    private bool IsInCanClickArea(Vector2 touchScreenPos, float _clickRangeExtend = 1f)
    {
        if (image == null)
        {
            Debug.LogError(("TSUMButtonEffect -> error : '" + this.gameObject.name + "' image == null ..."));
            return true;
        }
        Vector3Rect vr = GetRectByPivot(image.rectTransform, _clickRangeExtend);
        if (IsContains(touchScreenPos, vr))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Eases toward maxScale by scaleLerp per update and snaps to it when finished, replacing any
    /// running effect.
    /// </summary>
    private void OnDownLogic()
    {
        effectTimer = new Countdown(downUpEffectTime, () => {
            effectTimer = null;
            transform.localScale = maxScale;
        }, () => {
            transform.localScale = Vector3.Lerp(transform.localScale, maxScale, scaleLerp);
        });

        effectTimer.Start(true);
    }

    /// <summary>
    /// Plays the click sound, then either runs the click event at once or delays it by clickDaley
    /// behind a scale animation.
    /// </summary>
    private void OnClickLogic()
    {
        AudioManager.PlayEffect(AudioConstants.SE(m_ClickEffect), 1f, 128);

        // The event fires now; the timer has no per-update callback and only restores defScale at
        // the end.
        if (IsExecuteClickEventImmediately)
        {
            ExecuteClickEvent();
            effectTimer = new Countdown(clickDaley, () => {
                effectTimer = null;
                transform.localScale = defScale;
            });
        }
        else
        {
            // The EventSystem is turned off here and turned back on at the start of
            // ExecuteClickEvent.
            CheckEventSystem();
            if (eventSystem != null)
            {
                eventSystem.enabled = false;
            }

            effectTimer = new Countdown(clickDaley, () => {
                effectTimer = null;
                transform.localScale = defScale;
                ExecuteClickEvent();
            }, () => {
                // For example, NowTime 0.06 with clickDaley 0.24 evaluates clickEffectCurve at
                // 0.75.
                float per = 1 - (effectTimer.NowTime / clickDaley);
                transform.localScale = defScale * clickEffectCurve.Evaluate(per);
            });
        }
        effectTimer.Start(true);
    }

    private void OnUpLogic()
    {
        effectTimer = new Countdown(downUpEffectTime, () => {
            effectTimer = null;
            transform.localScale = defScale;
        }, () => {
            transform.localScale = Vector3.Lerp(transform.localScale, defScale, scaleLerp);
        });

        effectTimer.Start(true);
    }

    /// <summary>
    /// Re-enables the EventSystem before the active check, so a button that went inactive during
    /// the delay still restores input.
    /// </summary>
    private void ExecuteClickEvent()
    {
        if (eventSystem != null)
        {
            eventSystem.enabled = true;
        }

        if (!IsButtonActive())
        {
            return;
        }

        if (OnClickWhenEffectOver != null)
        {
            OnClickWhenEffectOver();
        }

        if (OnEBClickWhenEffectOver != null)
        {
            OnEBClickWhenEffectOver(this);
        }

        if (onClickWhenEffectOver != null)
        {
            onClickWhenEffectOver.Invoke();
        }

        // After the first click the component disables itself, and IsButtonActive then reports
        // false for every later press.
        if (IsOneTimeOver)
        {
            this.enabled = false;
        }
    }

    /// <summary>
    /// Looks up the camera by the GameObject name "UICamera" and caches it in a static shared by
    /// all buttons.
    /// </summary>
    private Camera GetCamera()
    {
        if (uiCamera == null || uiCamera.gameObject == null)
        {
            uiCamera = GameObject.Find("UICamera").GetComponent<Camera>();
        }

        return uiCamera;
    }

    /// <summary>
    /// Bounds are inclusive; LeftUp holds the minimum x and maximum y, RightDown the maximum x and
    /// minimum y, with screen y increasing upward.
    /// </summary>
    private bool IsContains(Vector2 clickScreenPos, Vector3Rect newRect)
    {
        if (clickScreenPos.x < newRect.LeftUp.x)
            return false;
        if (clickScreenPos.x > newRect.RightDown.x)
            return false;

        if (clickScreenPos.y < newRect.RightDown.y)
            return false;
        if (clickScreenPos.y > newRect.LeftUp.y)
            return false;
        return true;
    }

    private class Vector3Rect
    {
        public Vector3 LeftUp, RightDown;
    }

    /// <summary>
    /// Tests IsDestroy instead of reading Instance, because Instance would find or instantiate a
    /// new setting object during teardown.
    /// </summary>
    void OnDestroy()
    {
        if (!EffectButtonSetting.IsDestroy)
        {
            EffectButtonSetting.Instance.OnTouchMove -= OnTouchMove;
            EffectButtonSetting.Instance.OnTouchUp -= OnTouchUp;
        }
    }

    /// <summary>
    /// Sets a colour directly; the next state change overwrites it through the parameterless
    /// overload.
    /// </summary>
    public void ChangeColor(Color c)
    {
        if (image == null)
        {
            return;
        }

        image.color = c;
    }

    /// <summary>
    /// Used after every state change so the tint matches IsButtonActive.
    /// </summary>
    private void ChangeColor()
    {
        if (image == null)
        {
            return;
        }

        if (!IsButtonActive())
        {
            image.color = DisableColor;
        }
        else
        {
            image.color = NormalColor;
        }
    }

    private void CheckEventSystem()
    {
        if (eventSystem == null)
        {
            eventSystem = GameObject.FindObjectOfType<EventSystem>();
        }
    }

    /// <summary>
    /// Places the image's pivot at its screen position and scales the rect by canvas scaleFactor
    /// and the extension factor.
    /// </summary>
    private Vector3Rect GetRectByPivot(RectTransform rt, float _clickRangeExtend)
    {
        Vector3Rect vr = new Vector3Rect();
        Rect newRect = rt.rect;

        Vector2 sPos = RectTransformUtility.WorldToScreenPoint(image.canvas.worldCamera, image.transform.position);
        newRect.x = sPos.x;
        newRect.y = sPos.y;
        newRect.width *= image.canvas.scaleFactor * _clickRangeExtend;
        newRect.height *= image.canvas.scaleFactor * _clickRangeExtend;

        // Example: width 200 and height 100 with scaleFactor 1 and extension 1.3 become 260 by
        // 130; with pivot (0.5, 0.5) at screen point (500, 300) this offset is (130, 65).
        Vector2 smallHalfPos = new Vector2(newRect.width * rt.pivot.x, newRect.height * rt.pivot.y);
        // Continuing the example, LeftUp is (370, 365) and RightDown below is (630, 235).
        vr.LeftUp = sPos - smallHalfPos + new Vector2(0, newRect.height);
        vr.RightDown = sPos - smallHalfPos + new Vector2(newRect.width, 0);
        return vr;
    }
}
