/*
 * AreaLBurst variant whose random cells expand to the AREA_S_BURST area.
 */
using UnityEngine;

public class AreaSBurst : AreaLBurst {

	public AreaSBurst()
	{
		m_AreaType = RANDOM_BURST.AREA_S_BURST;
	}
}
