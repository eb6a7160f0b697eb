/*
 * Runs the skill gauge and the timed fever mode of a puzzle screen. GainFever adds one point per
 * call while in the GAIN state, and UpdateGauge pushes each change to the slider, the percent text
 * and the 25% count effects. Reaching the maximum plays a voice, switches the skill and moves to
 * PENDING, which holds until ResetFever clears the gauge, reloads the maximum for the current
 * player and returns to GAIN. FeverTime starts a countdown that Update runs each frame unless
 * paused; it swaps the gauge UI and music, and InFeverDone swaps them back. The shared
 * PuzzleManager.instance.IsFever flag also caps gains while a fever runs.
 */
using UnityEngine;
using System;

public class FeverProcess : MonoBehaviour
{
    public UnityEngine.UI.Slider FeverGauge;
    public UnityEngine.UI.Text FeverPercent;
    public UnityEngine.UI.Text FeverCharge;
    public SkillCountEffect CountEffect;
    public UnityEngine.UI.Slider InFeverGauge;
    public UnityEngine.UI.Image FeverBarTop;
    public UnityEngine.UI.Image FeverBarDown;
    public GameObject FeverEffect;
    public GameObject PuzzleBoardBack_SkillCharge;

    public Animator Footer_SkillCharge;
    public Animator Header_SkillCharge;
    public Animator GainAnimator;

    enum FEVER_STATE
    {
        GAIN,
        PENDING
    }
    
    private bool m_Pause = false;
    /// <summary>
    /// Starts as GAIN, the enum's first value, so gains count even before any ResetFever.
    /// </summary>
    private FeverProcess.FEVER_STATE m_State;
    private float m_GaugeValue;
    /// <summary>
    /// One flag per 25% band: index 0 is 25–49%, 1 is 50–74%, 2 is 75–99% and 3 is 100%. A set flag
    /// stops that band's effect from replaying.
    /// </summary>
    private bool[] m_CountEffectFlag = new bool[4];
    /// <summary>
    /// Band of the most recently played count effect; -1 means none has played since the last
    /// reset.
    /// </summary>
    private int m_LastIndex = -1;
    private bool m_IsFever = false;
    private float m_FeverTimeCached;
    private float m_FeverTime;

    public void Pause()
    {
        m_Pause = true;
    }
    
    public void Resume()
    {
        m_Pause = false;
    }
    
    public bool IsFeverMax
    {
        get { return m_GaugeValue >= FeverGauge.maxValue; }
    }

    private bool IsFeverMin
    {
        get { return m_GaugeValue <= 0.0f; }
    }

    public void Setup()
    {
        FeverGauge.value = 0.0f;
        FeverGauge.minValue = 0.0f;
        // Setup always takes the maximum for index 0, while ResetupGauge later takes the entry for
        // AvatarManager.instance.CurrentPlayer.
        FeverGauge.maxValue = PuzzleDataManager.GaugeMaxValue[0];
        FeverCharge.text = string.Format("{0}チャージ", PuzzleDataManager.GaugeMaxValue[0]);
    }

    public void GainFever()
    {
        if(m_State != FeverProcess.FEVER_STATE.GAIN)
            return;

		//違うキャラのフィーバーのんとき
		if (PuzzleManager.instance.IsFever && GetGaugePercent () >= 0.33333f) {
			return;
		}

        m_GaugeValue++;

        UpdateGauge();

        // Reaching the maximum runs this path once and ends by setting PENDING, so later calls
        // return at the state check until ResetFever.
        if(IsFeverMax)
        {
            //Skill available
            SkillAvailableAnimation(true);

			// CurrentPlayer 0 uses the front character's voice parameters. 2 uses the top member,
			// and so does 1 when there is no bottom member; any other value uses the bottom member.
			if (AvatarManager.instance.CurrentPlayer == 0) {
				GlobalVFXParam param = UserDataManager.instance.Proxy.FrontVFXParam;
				param.Spot = VOICE_SPOT.SKILL_MAX;
				AudioManager.PlayVoice(AudioConstants.GlobalVFX(param), 1.0f);
			} else {			
				GlobalVFXParam param = new GlobalVFXParam();
				int charaId = 0;
				if (AvatarManager.instance.CurrentPlayer == 2 || UserDataManager.instance.Proxy.PuzzleCharacter.bottom == null) {
					charaId = UserDataManager.instance.Proxy.PuzzleCharacter.top.id;
				} else {
					charaId = UserDataManager.instance.Proxy.PuzzleCharacter.bottom.id;
				}
				MasterData.CharacterMaster chara_master = StaticMonoBehaviour<MasterDataManager>.instance.GetCharaById(charaId);
				if (chara_master != null) {
					param.ControlId = chara_master.control_id;
					// A rarity below 2 uses the BELOW_SR voice set; everything else uses SR.
					param.Rarity = (chara_master.rarity < 2) ? VOICE_RARITY.BELOW_SR : VOICE_RARITY.SR;
					param.Spot = VOICE_SPOT.SKILL_MAX;
					AudioManager.PlayVoice(AudioConstants.GlobalVFX(param), 1.0f);
				}
			}

            //Change skill
            PuzzleManager.instance.SkillProcessor.SkillSwitch(true);

            //Quick skill
            PuzzleManager.instance.SkillProcessor.IsSkillMax = true;

            //Change state
            m_State = FeverProcess.FEVER_STATE.PENDING;
        }
    }

    //in case of debug
    public void Test_FeverMax()
    {
        if(m_State != FeverProcess.FEVER_STATE.GAIN)
            return;

        if(PuzzleManager.instance.IsFever)
            return;

        if(IsFeverMax)
            return;

        // Sets the gauge one short of full so that the single GainFever call below reaches the
        // maximum and runs the whole skill-max path.
        m_GaugeValue = FeverGauge.maxValue - 1;

        GainFever();
    }

    public void ResetFever()
    {
        SkillAvailableAnimation(false);

        // Lower flags were already cleared as the band advanced, so only the top one can still be
        // set; resetting m_LastIndex means the next crossing clears nothing.
        m_CountEffectFlag[m_CountEffectFlag.Length-1] = false;
        m_LastIndex = -1;

        m_GaugeValue = 0.0f;
        UpdateGauge();

        // The maximum is replaced after the zero value is shown, because a zero gauge reads 0%
        // under any maximum.
        ResetupGauge();
        StartGain();
    }

    private void ResetupGauge()
    {
        int player_char_index = AvatarManager.instance.CurrentPlayer;
        FeverGauge.maxValue = PuzzleDataManager.GaugeMaxValue[player_char_index];
        FeverCharge.text = string.Format("{0}チャージ", PuzzleDataManager.GaugeMaxValue[player_char_index]);
    }

    private void StartGain()
    {
        m_State = FeverProcess.FEVER_STATE.GAIN;
    }

    private void UpdateGauge()
    {
        FeverGauge.value = m_GaugeValue;

        // Percent runs from 0 to 100, so 15 of 20 gives 75, which the n0 format shows as a whole
        // number.
        float percent = m_GaugeValue / FeverGauge.maxValue * 100;
        FeverPercent.text = string.Format("{0:n0}", percent);

        CallCountEffect(percent);
    }

    private float GetGaugePercent()
    {
        return m_GaugeValue/FeverGauge.maxValue;
    }

    public void GainAnimation()
    {
        GainAnimator.SetTrigger("skillgain");
    }

    public void SkillAvailableAnimation(bool flag)
    {
        GainAnimator.SetBool("skillmax", flag);
        PuzzleBoardBack_SkillCharge.SetActive(flag);

        Footer_SkillCharge.SetBool("IsSkillMax", flag);
        Header_SkillCharge.SetBool("IsSkillMax", flag);
    }

    private void CallCountEffect(float percent)
    {
        // The cast applies before the division. 75% gives 3 and then band 2, 100% gives band 3,
        // and anything under 25% gives -1 and returns.
        int index = (int)percent/25;
        index -= 1;

        if(index < 0)
            return;

        //前のやつの処理を最後の1回だけやる
        if(index > m_LastIndex &&
           m_LastIndex > -1)
        {
            m_CountEffectFlag[m_LastIndex] = false;
        }

        if(!m_CountEffectFlag[index])
        {
            m_LastIndex = index;
            m_CountEffectFlag[index] = true;
            CountEffect.Play(index);
        }
    }

    //================ FEVERTIME =======================

    public void FeverTime(int time)
    {
        // Both start at the full time; the cached copy is the divisor that makes InFeverGauge fall
        // from 1 to 0.
        m_FeverTimeCached = m_FeverTime = time;
        InFeverStart();
        // Setting the shared flag is what makes GainFever apply its one-third cap during the
        // fever.
        PuzzleManager.instance.IsFever = m_IsFever = true;
    }
	
	void Update ()
	{
        if(!m_IsFever)
            return;
        if(m_Pause)
            return;

	    // With a 10 second fever, 2.5 seconds of unpaused frames leave the gauge at 0.75.
	    m_FeverTime -= Time.deltaTime;
        InFeverGauge.value = m_FeverTime/m_FeverTimeCached;

        if(m_FeverTime <= 0)
        {
            PuzzleManager.instance.IsFever = m_IsFever = false;
            InFeverDone();
        }
	    
	}

    private void InFeverStart()
    {
        FeverGauge.transform.parent.gameObject.SetActive(false);
        GainAnimator.gameObject.SetActive(false);
        Footer_SkillCharge.enabled = false;
        Header_SkillCharge.enabled = false;
        InFeverGauge.gameObject.SetActive(true);
        InFeverGauge.value = 1.0f;
        FeverBarTop.color = new Color(0.5f,0.5f,0.5f,1.0f);
        FeverBarDown.color = new Color(0.5f,0.5f,0.5f,1.0f);
        FeverEffect.SetActive(true);
        
        // Channel 0's music is paused rather than stopped so that InFeverDone can resume it. Audio
        // exceptions are swallowed, so fever still begins.
        try {
            AudioManager.GetStreamChannel(0).Pause();
            AudioManager.PlayStream(1, AudioConstants.BGM(BGM.FEVER));
        } catch (Exception e) {
        }
    }

    private void InFeverDone()
    {
        try {
            AudioManager.GetStreamChannel(0).Play();
            AudioManager.StopStream(1);
        } catch (Exception e) {
        }
        
        InFeverGauge.gameObject.SetActive(false);
        InFeverGauge.value = 0.0f;
        Footer_SkillCharge.enabled = true;
        Header_SkillCharge.enabled = true;
        FeverEffect.SetActive(false);
        FeverGauge.transform.parent.gameObject.SetActive(true);
        GainAnimator.gameObject.SetActive(true);
        
        // The gain animator's object and the header and footer animators were switched off during
        // the fever, so the skill-max state is applied again if the gauge is still full.
        if(IsFeverMax)
        {
            //Skill available
            SkillAvailableAnimation(true);
        }
    }

    private void OnDestroy()
    {
        // Explicitly destroys the in-fever gauge's object as well; the check skips a reference
        // that is unset or already destroyed.
        if(InFeverGauge != null &&
           InFeverGauge.gameObject != null)
        {
            Destroy(InFeverGauge.gameObject);
        }
    }
}
