using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Skill that destroys every normal piece of the owner's attribute color, drawn above the cover,
/// then plays the change sound.
/// </summary>
public class ColorBurst : AttributeBridge {

	public ColorBurst()
	{
		m_SkillAction = RemoveAttributionColor;
	}

	void RemoveAttributionColor()
	{
		// スキル発動した持ち主の属性色がすべてぶっこわれる

		PrepareAttributeColor ();
		
		// Uses the same argument pattern as AllLinePiece, with m_AttributeColor as the searched
		// color.
		List<Vector2> randomIndexs = PuzzleManager.instance.Processor.GetBombAffectedPieces
			(new Vector2(-1,-1), PIECE_CATEGORY.NORMAL, PIECE_TYPE.COLOR, m_AttributeColor, false, true);  
		
		int newSort = m_PuzzleManager.SkillProcessor.CoverUnaffctedPiece (true);
		PieceUtils.DestroyPieceInList (randomIndexs, ++newSort, true);

		AudioManager.PlayEffect(AudioConstants.SE(SE.SKILL_CHANGE));
	}
}
