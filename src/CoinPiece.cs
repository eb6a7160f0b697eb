/*
 * Turns m_Power random eligible pieces into coin pieces through CategoryBridge.
 */
using UnityEngine;

public class CoinPiece : CategoryBridge {

	public CoinPiece()
	{
		m_Category = PIECE_CATEGORY.COIN;
    }
}
