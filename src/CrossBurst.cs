/*
 * Clears a horizontal and a vertical line from each distinct random cell.
 */
using UnityEngine;

public class CrossBurst : HlineBurst {

	public CrossBurst()
	{
		m_ExistCheckAction = IsIndexExists;
		m_Categories.Add(PIECE_CATEGORY.VLINE);
	}
}
