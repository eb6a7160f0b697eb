/*
 * Turns random eligible pieces into horizontal line pieces, never vertical.
 */
using UnityEngine;

public class HlinePiece : CategoryBridge {

	public HlinePiece()
	{
		m_Category = PIECE_CATEGORY.HLINE;
		m_SameDirectionLine = true;
	}
}
