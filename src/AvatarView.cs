using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Spine.Unity;

public abstract class AvatarView : MonoBehaviour {
    public event AvatarEvent EventHandler;

    protected Quaternion m_Rotation;
    protected AvatarDirection m_Dir;
    protected AvatarModel m_Model;
    protected SkeletonGraphic m_SkeletonGraphic;
    private MotionTrack[] m_ValidMotions;

    [Spine.Unity.SpineAnimation("","")]
    protected string m_currentAnimation;

    private List<string> m_CheckedMotions;
    private float m_ResumeTimeScale = 1.8f;

    public Color UseColor {
        get {
            return m_SkeletonGraphic.Skeleton.GetColor();
        }
        set {
            m_SkeletonGraphic.Skeleton.SetColor(value);
        }
    }

    public float TimeScale {
        get {
            return m_SkeletonGraphic.timeScale;
        }
        set {
            if (m_SkeletonGraphic != null) {
                m_SkeletonGraphic.timeScale = value;
            }
        }
    }

    public Vector3 Position {
        get {
            return transform.position;
        }
        set {
            transform.position = value;
        }
    }

    public Vector3 Scale{
        get{
            return transform.localScale;
        }
        set{
            transform.localScale = value;
        }
    }

    public Quaternion Rotation {
        get {
            return m_Rotation;
        }
        set {
            m_Rotation = value;
            transform.localRotation = m_Rotation;
        }
    }

    public AvatarDirection Direction {
        get {
            return m_Dir;
        }
        set {
            m_Dir = value;
            SetupDirection();
        }
    }

    public int Order{
        get; 
        set;
    }

    void Awake() {
        m_SkeletonGraphic = GetComponentInChildren<SkeletonGraphic>();
        TimeScale = 1.8f;
        InitView();

        PrepareValidClips();
    }

    protected virtual void InitView() {
    }

    protected virtual void PrepareValidClips() {
        m_CheckedMotions = new List<string>();

        var ani = this.m_SkeletonGraphic.AnimationState.Data.SkeletonData.Animations;
        m_ValidMotions = new MotionTrack[ani.Count];
        var i = 0;
        foreach (var v in ani) {
            var mt = new MotionTrack();
            mt.ConvertFromClip(v.Name);
            m_ValidMotions[i++] = mt;
        }
    }

    public void SetupModel(AvatarModel model) {
        m_Model = model;
    }

    public void PlayMotion(MotionTrack track, int channel = 0, bool loop = false) {
        PlayAnimation(channel, track.ClipName(), loop);
    }

    public void PlayAnimation(int channel = 0, string animationName = "", bool loop = false) {
        if (animationName.Equals(m_currentAnimation) && m_SkeletonGraphic.startingLoop) {
            return;
        }

        if (!m_CheckedMotions.Contains(animationName)) {
            var result = IsValidMotion(animationName);
            if (result == false) {
#if UNITY_EDITOR
                Debug.LogWarning(animationName + " is not valid motion");
#endif
                return;
            } else {
                m_CheckedMotions.Add(animationName);
            }
        }

        var track = m_SkeletonGraphic.AnimationState.SetAnimation(channel, animationName, loop);
        m_SkeletonGraphic.startingLoop = loop;
        m_currentAnimation = animationName;
        OnAnimationChange();
        track.Complete += OnAnimationEnd;
    }

    public void PlaySE(SE se){
        AudioManager.PlayEffect(AudioConstants.SE(se), 1.0f, 128);
    }

    public void Pause() {
        if (m_SkeletonGraphic.timeScale != 0) {
            m_ResumeTimeScale = m_SkeletonGraphic.timeScale;
        }
        m_SkeletonGraphic.timeScale = 0;
        OnPause();
    }

    public void Resume() {
        m_SkeletonGraphic.timeScale = m_ResumeTimeScale;
        OnResume();
    }

    public void Reset() {
    }

    public virtual void ChangeSkin() { 
    }

    protected virtual void OnPause() {
        InvokeEvent(AvatarEventType.PAUSE);
    }

    protected virtual void OnResume() {
        InvokeEvent(AvatarEventType.RESUME);
    }

    protected virtual void OnAnimationChange() {
        InvokeEvent(AvatarEventType.ANIMATION_CHANGE);
    }

    protected virtual void OnAnimationEnd(Spine.AnimationState state, int trackIndex, int loopCount) {
        m_currentAnimation = string.Empty;
        InvokeEvent(AvatarEventType.ANIMATION_DONE);
    }

    void InvokeEvent(AvatarEventType type, object arg = null) {
        if (EventHandler == null) {
            return;
        }
        EventHandler(this, type, arg);
    }

    bool IsValidMotion(string animationClip) {
        var motions = from x in m_ValidMotions
        where x.IsSameClip(animationClip)
        select x;

        return motions.Count() > 0;
    }

    void SetupDirection() {
        switch (m_Dir) {
            case AvatarDirection.LEFT:
                m_SkeletonGraphic.Skeleton.FlipX = false;
                break;
            case AvatarDirection.RIGHT:
                m_SkeletonGraphic.Skeleton.FlipX = true;
                break;
        }
    }
}
