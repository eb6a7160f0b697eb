/*
 * Turns random eligible pieces into line pieces, each with a random direction.
 */
using UnityEngine;

public class LinePiece : CategoryBridge {

	public LinePiece()
	{
		m_Category = PIECE_CATEGORY.HLINE;
	}
}
