/*
 * Converts every owner-color piece into a vertical line piece after its animation.
 */
using UnityEngine;

public class AllVlinePiece : AllLinePiece {

	public AllVlinePiece()
	{
		m_Category = PIECE_CATEGORY.VLINE;
		m_SameDirectionLine = true;
	}
}
