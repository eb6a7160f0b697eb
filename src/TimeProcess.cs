/*
 * Runs the puzzle countdown in whole seconds of real time. Start loads the turn total, TimerStart
 * adds bonus seconds, fires OnTimeStart once and begins ticking, and Update removes one second
 * each time a real second has passed while unpaused. Two pause flags let skills and focus changes
 * stop the clock separately, and at 10 seconds or less the timeout audio and mist start once.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TimeProcess : MonoBehaviour
{
    #region Property
    public bool IsPaused
    {
        get
        {
            // Either flag pauses; resuming one leaves the other in force.
            if (m_IsPaused || m_IsPausedByApplicationFocus)
            {
                return true;
            }
            return false;
        }
    }
    public int TimeLeft { get { return m_Time; } }
    #endregion

    public NoParameterDel OnTimeStart;
    public NumberManager TimeLabel;
    public GameObject CountDownObject;
    public Image Background;
    public Image TimeFillImage;
    int m_Time;
    float m_LastTime;
    bool m_Started;
    bool m_IsLastTime;
    bool m_IsPaused;
    bool m_IsPausedByApplicationFocus;

    bool isEncounterEventEnemy;

    // Use this for initialization
    void Start()
    {
        m_Time = PuzzleDataManager.TotalTurn;
        m_LastTime = Time.realtimeSinceStartup;
        SetupTime();
    }

    /// <summary>
    /// カウントダウン終了後にタイマーを起動させる
    /// </summary>
    public void TimerStart()
    {
        if (PuzzleDataManager.BonusTime > 0)
        {
            PuzzleManager.instance.EffectManager.ShowTimeEffect();
        }
        // BonusTime, which TimePlus sets, is added once here.
        m_Time += PuzzleDataManager.BonusTime;
        SetupTime();
        m_Started = true;
        m_LastTime = Time.realtimeSinceStartup;
        if (OnTimeStart != null)
        {
            OnTimeStart();
            // Cleared after the call, so each subscribed handler runs only once per TimerStart.
            OnTimeStart = null;
        }
    }

    public void CountDown()
    {
    }

    public void TimeAddition(int plusTime)
    {
        m_Time += plusTime;
        SetupTime();
        // Restarts the partial second, so an addition also delays the next tick by up to a second.
        m_LastTime = Time.realtimeSinceStartup;
    }

    public void TimeAddition(PIECE_CATEGORY cat)
    {
        if (cat != PIECE_CATEGORY.TIME)
        {
            return;
        }

        // Only TIME pieces count, each adding 3 seconds.
        TimeAddition(3);

        PuzzleManager.instance.EffectManager.ShowTimeEffect();
    }

    // Update is called once per frame
    void Update()
    {
        if (!m_Started) return;

        if (IsPaused)
        {
            // Resetting the reference while paused keeps paused time from counting as an elapsed
            // second.
            m_LastTime = Time.realtimeSinceStartup;
            return;
        }

        // 上部の時間がゼロになっている場合
        if (IsEnd())
        {
            m_LastTime = Time.realtimeSinceStartup;
            return;
        }

        // realtimeSinceStartup ignores Time.timeScale, so the clock runs at real speed; a long
        // frame still removes just one second.
        if (Time.realtimeSinceStartup - m_LastTime >= 1.0f)
        {
            m_Time--;
            m_LastTime = Time.realtimeSinceStartup;
            SetupTime();
        }

        // タイマーが少ない場合は演出を別に起動させる
        if (!m_IsLastTime && m_Time <= 10)
        {
            Background.enabled = false;

            //残り時間にSEを立てる
            try
            {
                AudioManager.GetStreamChannel(0).Stop();
                AudioManager.GetStreamChannel(1).Stop();
                AudioManager.PlayEffect(AudioConstants.SE(SE.TIMEOUT_SE));
                AudioManager.PlayStream(0, AudioConstants.BGM(BGM.TIMEOUT));
            }
            catch (Exception) { }
            // Set even if the audio calls throw, so this block runs only once.
            m_IsLastTime = true;

            PuzzleManager.instance.Mist(true);
        }
    }

    public void SetTime(int newTime)
    {
        this.m_Time = newTime;
    }

    public void Pause()
    {
        m_IsPaused = true;
    }
    public void Pause_ApplicationFocus()
    {
        m_IsPausedByApplicationFocus = true;
    }

    public void Resume()
    {
        m_IsPaused = false;
    }

    public void Resume_ApplicationFocus()
    {
        m_IsPausedByApplicationFocus = false;
    }

    public void Stop()
    {
        m_Started = false;
        m_Time = 0;
    }

    public bool IsEnd()
    {
        // Only exactly zero counts as ended.
        return m_Time == 0;
    }

    void SetupTime()
    {
        TimeLabel.Value = m_Time;
        // Fraction of the base total: TotalTurn 60 and 45 seconds left give 0.75.
        TimeFillImage.fillAmount = (m_Time * 1.0f) / PuzzleDataManager.TotalTurn;
    }
}
