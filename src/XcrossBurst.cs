/*
 * Replaces the line categories with DIAGONAL, fired from the board center.
 */
using UnityEngine;

public class XcrossBurst : CrossBurst {

	public XcrossBurst()
	{
		m_Categories.Clear();
		m_Categories.Add(PIECE_CATEGORY.DIAGONAL);
	}
}
