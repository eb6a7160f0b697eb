/*
 * Skill that adds m_Power to the puzzle timer and shows the time effect.
 */
using UnityEngine;

public class TimeAddition : SkillBridge {

	public TimeAddition()
	{
		m_SkillAction = AddTime;
	}

	void AddTime()
	{
		m_PuzzleManager.TimeProcessor.TimeAddition (this.m_Power);
		
		m_PuzzleManager.EffectManager.ShowTimeEffect ();
	}
}
