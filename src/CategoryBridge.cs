/*
 * Skill that picks m_Power distinct random cells, skipping treasure and COLOR-type pieces, and
 * after each piece's skill animation changes its category to m_Category. Subclasses set m_Category
 * and m_SameDirectionLine. A line category with m_SameDirectionLine false gets a random direction
 * for each piece. The change sound plays once all callbacks are registered.
 */
using UnityEngine;
using System.Collections.Generic;

public class CategoryBridge : SkillBridge {

	protected PIECE_CATEGORY m_Category;
	protected bool m_SameDirectionLine;
	
	public CategoryBridge()
	{
		m_SkillAction = ChangeCategory;
	}

	void ChangeCategory()
	{
		List<Vector2> randomIndexs = GetNormalCategoryRandomIndexs ();

		int newSort = m_PuzzleManager.SkillProcessor.CoverUnaffctedPiece (true);
		for (int i = 0, imax = randomIndexs.Count; i < imax; i++)
		{
			GameObject pieceObject = PieceUtils.GetObjectFromList(randomIndexs[i]);
			if(pieceObject == null)
			{
				continue;
			}
			
			Piece piece = pieceObject.GetComponent<Piece>();
			piece.ChangeDrawOrder(++newSort);
			// Bombs are raised with the rest but keep their category.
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

		AudioManager.PlayEffect(AudioConstants.SE(SE.SKILL_CHANGE));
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

		// Random.Range(0, 10) returns 0 to 9, so values 0 to 4 give HLINE and 5 to 9 give VLINE,
		// an even split. The result is written back to m_Category, which stays a line category, so
		// the next piece rolls again.
		m_Category = Random.Range(0, 10) < 5 ? PIECE_CATEGORY.HLINE : PIECE_CATEGORY.VLINE;
	}

	List<Vector2> GetNormalCategoryRandomIndexs()
	{
		List<Vector2> indexs = new List<Vector2>();
		for(int i = 0; i < m_Power; ++i)
		{
			Vector2 randomIndex = PieceUtils.GetRandomIndex();
			if(indexs.Count > 0)
			{
				while(IsIndexExists(randomIndex, indexs) || IsSkipIndex(randomIndex))
				{
					randomIndex = PieceUtils.GetRandomIndex();
				}
				
				indexs.Add(randomIndex);
			}
			else
			{
				while(IsSkipIndex(randomIndex))
				{
					randomIndex = PieceUtils.GetRandomIndex();
				}
				
				indexs.Add(randomIndex);
			}
		}
		
		return indexs;
	}

	bool IsSkipIndex(Vector2 index)
	{
		GameObject pieceObject = PieceUtils.GetObjectFromList(index);
		
		// Empty cells are not skipped here; ChangeCategory later passes over them, so fewer than
		// m_Power pieces may change.
		if(pieceObject == null)
		{
			return false ;
		}
		
		Piece piece = pieceObject.GetComponent<Piece>();
		
		if(piece == null)
		{
			return false ;
		}
		
		if(piece.IsTreasure)
		{
			return true ;
		}

		if(piece.PieceType == PIECE_TYPE.COLOR)
		{
			return true ;
		}
		
		return false ;
	}

}
