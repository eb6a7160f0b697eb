/*
 * Skill that finds every normal piece of the owner's attribute color and, after each piece's skill
 * animation, changes its category to m_Category. Bombs among them are skipped. When
 * m_SameDirectionLine stays false, each line piece gets its own random horizontal or vertical
 * direction.
 */
using UnityEngine;
using System.Collections.Generic;

public class AllLinePiece : AttributionColor {

	protected PIECE_CATEGORY m_Category;
	protected bool m_SameDirectionLine;

	public AllLinePiece()
	{
		m_Category = PIECE_CATEGORY.HLINE;
		// Replaces the ChangePieceColor action that the AttributionColor constructor sets first,
		// since base constructors run before this one.
		m_SkillAction = ChangePiece;
	}
	
	void ChangePiece()
	{
		// Reads m_AttributeColor again at cast time, so the searched color follows the current
		// m_PlayerIndex.
		PrepareAttributeColor ();

		int newSort = m_PuzzleManager.SkillProcessor.CoverUnaffctedPiece (true);
		List<Vector2> randomIndexs = PuzzleManager.instance.Processor.GetBombAffectedPieces(new Vector2(-1, -1), PIECE_CATEGORY.NORMAL, PIECE_TYPE.COLOR, m_AttributeColor, false, true);

		for (int i = 0, imax = randomIndexs.Count; i < imax; i++)
		{
			GameObject pieceObject = PieceUtils.GetObjectFromList(randomIndexs[i]);
			if(pieceObject == null)
			{
				continue;
			}
			
			Piece piece = pieceObject.GetComponent<Piece>();
			// Each target is drawn above the cover in turn; bombs keep this raised order but are
			// not converted.
			piece.ChangeDrawOrder(++newSort);
			if(piece.IsBomb)
			{
				continue ;
			}

			piece.SkillAffection (
				delegate
				{
					RecheckCategoryForLine();
					piece.ChangeCategory (m_Category);
					piece.ChangeDrawOrder(2);
				}
				);
		}
	}

	void RecheckCategoryForLine()
	{
		if(m_Category != PIECE_CATEGORY.HLINE && m_Category != PIECE_CATEGORY.VLINE)
		{
			return ;
		}
		
		if(m_SameDirectionLine)
		{
			return ;
		}
		
		m_Category = Random.Range(0, 10) < 5 ? PIECE_CATEGORY.HLINE : PIECE_CATEGORY.VLINE;
	}
}
