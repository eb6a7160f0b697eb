/*
 * Skill that picks m_Power distinct random cells whose piece is eligible and not already the
 * owner's color, and raises them above the cover. After each piece's skill animation it recolors
 * that piece to m_AttributeColor and runs match processing on it. IsAttributionIncluded and
 * IsNormalPiece filter the candidates, and subclasses share the picking helper.
 */
using UnityEngine;
using System.Collections.Generic;

public class AttributionColor : AttributeBridge {

	public AttributionColor()
	{
		m_SkillAction = ChangePieceColor;
	}

	void ChangePieceColor()
	{
		PrepareAttributeColor ();

		int newSort = m_PuzzleManager.SkillProcessor.CoverUnaffctedPiece (true);
		List<Vector2> randomIndexs = GetAttributionExcludedIndexs ();

		for (int i = 0, imax = randomIndexs.Count; i < imax; i++)
		{
			GameObject pieceObject = PieceUtils.GetObjectFromList(randomIndexs[i]);
			if(pieceObject == null)
			{
				continue;
			}
			
			Piece piece = pieceObject.GetComponent<Piece>();
			// Consecutive draw orders counted up from the cover's returned base keep the targets
			// above it; the callback drops each one back to order 2.
			piece.ChangeDrawOrder(++newSort);

			piece.SkillAffection (
			  delegate
			    {		
					piece.SetPieceType(m_AttributeColor);
					piece.ChangeDrawOrder(2);
					PuzzleManager.instance.MatchProcessor.PieceMatchProcess(piece);
				}
			);
		}
	}

	protected List<Vector2> GetAttributionExcludedIndexs()
	{
		List<Vector2> indexs = new List<Vector2>();
		for(int i = 0; i < m_Power; ++i)
		{
			Vector2 randomIndex = PieceUtils.GetRandomIndex();
			if(indexs.Count > 0)
			{
				// Empty cells fail IsNormalPiece, so only occupied cells are accepted.
				while(IsIndexExists(randomIndex, indexs) || IsAttributionIncluded(randomIndex) || !IsNormalPiece(randomIndex))
				{
					randomIndex = PieceUtils.GetRandomIndex();
				}
				
				indexs.Add(randomIndex);
			}
			else
			{
				while(IsAttributionIncluded(randomIndex) || !IsNormalPiece(randomIndex))
				{
					randomIndex = PieceUtils.GetRandomIndex();
				}
				
				indexs.Add(randomIndex);
			}
		}
		
		return indexs;
	}

	bool IsAttributionIncluded(Vector2 index)
	{
		bool isIncluded = false;
		GameObject pieceObject = PieceUtils.GetObjectFromList(index);
		if(pieceObject != null)
		{
			isIncluded = PieceUtils.IsSameType(pieceObject, m_AttributeColor);
		}
		
		return isIncluded;
	}
	
	bool IsNormalPiece(Vector2 index)
	{
		GameObject pieceObject = PieceUtils.GetObjectFromList(index);
		if(pieceObject != null)
		{
			Piece piece = pieceObject.GetComponent<Piece>();
			if(piece != null)
			{
				// For the COLOR attribute any non-treasure piece qualifies; otherwise the piece
				// must report IsNormalPiece.
				if(m_AttributeColor == PIECE_TYPE.COLOR)
				{
					return !piece.IsTreasure;
				}
				else
				{
					return piece.IsNormalPiece;
				}
			}
		}
		
		return false ;
	}
}
