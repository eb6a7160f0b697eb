/*
 * Turns m_Power random eligible pieces into exp pieces through CategoryBridge.
 */
using UnityEngine;

public class ExpPiece : CategoryBridge {

	public ExpPiece()
	{
		m_Category = PIECE_CATEGORY.EXP;
	}
}
