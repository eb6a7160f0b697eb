/*
 * Recolor skill fixed to PIECE_TYPE.COLOR, applied to non-treasure pieces.
 */
using UnityEngine;

public class ColorBomb : AttributionColor {

	public ColorBomb()
	{
		m_AttributeColor = PIECE_TYPE.COLOR;
	}
}
