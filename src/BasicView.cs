/*
 * Plays named motions on top of AvatarView: each action method sets the motion type on m_PlayTrack
 * with the current style and plays it, and Damage also flashes the skeleton's color. Values from
 * Setup last for one play only, because Play resets channel, style and loop afterwards.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(BlinkData))]
public class BasicView : AvatarView {
    public struct Param {
        public int Channel;
        public MotionStyle Style;
        public bool Loop;
        public MotionBlinkParam BlinkParam;
    }

    private Param m_Setting;

    protected MotionTrack m_PlayTrack;
    protected BlinkData m_BlinkData;

    GameObject m_HitEffectObj;

    /// <summary>
    /// Returns this so calls can be chained, as in Setup(1, style, true).Attack(); it also sets the
    /// blink parameters back to BlinkData.Default.
    /// </summary>
    public BasicView Setup(int channel, MotionStyle style, bool loop) {
        m_Setting.Channel = channel;
        m_Setting.Style = style;
        m_Setting.Loop = loop;
        m_Setting.BlinkParam = BlinkData.Default;
        return this;
    }

    public BasicView SetupBlink(MotionBlinkParam param) {
        m_Setting.BlinkParam = param;
        return this;
    }

    void ResetSetting() {
        m_Setting.Channel = 0;
        m_Setting.Style = MotionStyle.DEFAULT;
        m_Setting.Loop = false;
    }

    void Play() {
        PlayMotion(m_PlayTrack, m_Setting.Channel, m_Setting.Loop);
        // Only channel, style and loop are reset here; the blink parameters stay as they were.
        ResetSetting();
    }

    protected override void InitView() {
        m_BlinkData = GetComponent<BlinkData>();
    }

    public virtual void Idle() {
        m_PlayTrack.Mtype = MotionType.IDLE;
        m_PlayTrack.Mstyle = m_Setting.Style;
        Play();
    }

    public virtual void Attack() {
        m_PlayTrack.Mtype = MotionType.ATTACK;
        m_PlayTrack.Mstyle = m_Setting.Style;
        Play();
    }

    public virtual void Damage() {
        var param = m_BlinkData.GetBlinkData(MotionType.DAMAGE);
        // The blink starts before the damage motion and uses the per-motion values from BlinkData.
        SetupBlink(param).Blink();

        m_PlayTrack.Mtype = MotionType.DAMAGE;
        m_PlayTrack.Mstyle = m_Setting.Style;
        Play();
    }

    public virtual void Lose() {
        m_PlayTrack.Mtype = MotionType.LOSE;
        m_PlayTrack.Mstyle = m_Setting.Style;
        Play();
    }

    public virtual void Skill() {
        m_PlayTrack.Mtype = MotionType.SKILL;
        m_PlayTrack.Mstyle = m_Setting.Style;
        Play();
    }

    public void Blink() {
        StartCoroutine("BlinkForSeconds");
    }

    IEnumerator BlinkForSeconds() {
        // The counter starts at one frame's delta, not zero, and grows by MBDelay on each toggle.
        // With a 0.5 s duration, a 0.05 s delay and a delta of 0.016, it toggles 10 times (0.016
        // up to 0.466) and then sets the color back to white.
        float startTime = Time.deltaTime;

        while (startTime < m_Setting.BlinkParam.MBDuration) {
            UseColor = UseColor == Color.white ? m_Setting.BlinkParam.MBColor : Color.white;
            yield return new WaitForSeconds(m_Setting.BlinkParam.MBDelay);
            startTime += m_Setting.BlinkParam.MBDelay;
        }

        UseColor = Color.white;
    }
}
