/*
 * AreaLBurst variant whose random cells expand to the AREA_M_BURST area.
 */
using UnityEngine;

public class AreaMBurst : AreaLBurst {

	public AreaMBurst()
	{
		m_AreaType = RANDOM_BURST.AREA_M_BURST;
	}
}
