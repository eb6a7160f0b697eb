/*
 * Converts every owner-color piece into an area piece after its animation.
 */
using UnityEngine;

public class AllAreaPiece : AllLinePiece {

	public AllAreaPiece()
	{
		m_Category = PIECE_CATEGORY.AREA;
		m_SameDirectionLine = true;
	}
}
