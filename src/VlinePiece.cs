/*
 * Turns random eligible pieces into vertical line pieces, never horizontal.
 */
using UnityEngine;

public class VlinePiece : CategoryBridge {

	public VlinePiece()
	{
		m_Category = PIECE_CATEGORY.VLINE;
		m_SameDirectionLine = true;
	}
}
