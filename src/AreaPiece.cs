/*
 * Turns m_Power random eligible pieces into area pieces through CategoryBridge.
 */
using UnityEngine;

public class AreaPiece : CategoryBridge {

	public AreaPiece()
	{
		m_Category = PIECE_CATEGORY.AREA;
	}
}
