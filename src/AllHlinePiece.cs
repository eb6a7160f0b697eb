/*
 * Converts every owner-color piece into a horizontal line piece after its animation.
 */
using UnityEngine;

public class AllHlinePiece : AllLinePiece {

	public AllHlinePiece()
	{
		m_Category = PIECE_CATEGORY.HLINE;
		m_SameDirectionLine = true;
	}
}
