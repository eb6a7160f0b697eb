using UnityEngine;

/// <summary>
/// Skill that plays the mob cut-in, halting the puzzle and timer while it shows, then starts fever
/// time for m_Power.
/// </summary>
public class NormalRule : SkillBridge {

	public NormalRule()
	{
		m_SkillAction = FeverRule;
	}

	void FeverRule()
	{
		m_PuzzleManager.FeverProcessor.FeverTime (m_Power);
	}

	public override void Perform(NoParameterDel onSkillOver)
	{
		m_PuzzleManager = PuzzleManager.instance;
		
		// Play returns a value above zero when the cut-in starts; only then are the puzzle and
		// timer halted here.
		float started =  m_PuzzleManager.CutinProcessor.Play(CutinProcess.CUTIN.MOB, delegate () {
			
			m_PuzzleManager.GlobalResume(true);
			m_PuzzleManager.TimeProcessor.Pause();
			
			// The timer stays paused one more second, then the cover hides, the timer resumes,
			// TimeAdd runs and completion is reported. The fever action runs right away, before
			// that delay ends.
			StaticMonoBehaviour<AutoTimer>.instance.AddDelay(1.0f, delegate ()
			{
				HideCover();

				m_PuzzleManager.TimeProcessor.Resume();
				TimeAdd();

				if(onSkillOver != null)
				{
					onSkillOver();
				}

			});
			
			if (m_SkillAction != null)
			{
				m_SkillAction();
			}
			
			PieceUtils.HideHint();
		});
		
		if(started > 0)
		{
			m_PuzzleManager.GlobalHalt(true);
			m_PuzzleManager.TimeProcessor.Pause();
		}

		AudioManager.PlayEffect(AudioConstants.SE(SE.SKILL_JG));
	}
}
