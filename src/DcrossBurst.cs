/*
 * CrossBurst that always uses two origin cells, overriding m_Power when performed.
 */
using UnityEngine;

public class DcrossBurst : CrossBurst {

	public DcrossBurst()
	{
	}

	public override void Perform(NoParameterDel onSkillOver)
	{
		m_Power = 2;
		base.Perform(onSkillOver);
	}
}
