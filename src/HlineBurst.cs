/*
 * Skill that picks random start cells and, for each category in m_Categories, asks the processor
 * which cells that line piece would clear from there. It destroys the union drawn above the cover.
 * The base class clears m_Power horizontal lines on distinct rows. Subclasses swap the categories
 * and m_ExistCheckAction, the rule that rejects a repeated pick.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class HlineBurst : SkillBridge {

	protected List<PIECE_CATEGORY> m_Categories;
	protected System.Func<Vector2, List<Vector2>, bool> m_ExistCheckAction;

	public HlineBurst()
	{
		m_ExistCheckAction = IsRowExists;
		m_Categories = new List<PIECE_CATEGORY> ();
		m_Categories.Add(PIECE_CATEGORY.HLINE);
		m_SkillAction = LinesBurst;
	}

	public override void Perform(NoParameterDel onSkillOver)
	{
		base.Perform(onSkillOver);
	}

	void LinesBurst()
	{
		List<Vector2> randomIndexs = GetRandomIndexs ();

		foreach (Vector2 index in randomIndexs)
		{
			foreach(PIECE_CATEGORY category in m_Categories)
			{
				List<Vector2> hlineIndexs = m_PuzzleManager.Processor.GetBombAffectedPieces
				(index, category, PIECE_TYPE.NONE, PIECE_TYPE.NONE, false, false);

				// Enumeration stays on the original list of picks even as randomIndexs is
				// reassigned, so only the picked cells act as origins.
				randomIndexs = randomIndexs.Union(hlineIndexs).Distinct().ToList();
			}
		}

		int newSort = m_PuzzleManager.SkillProcessor.CoverUnaffctedPiece (true);
		PieceUtils.DestroyPieceInList (randomIndexs, ++newSort, true);
	}

	List<Vector2> GetRandomIndexs()
	{
		List<Vector2> indexs = new List<Vector2>();
		if(m_Categories.Contains(PIECE_CATEGORY.DIAGONAL))
		{
			// A DIAGONAL set ignores m_Power and uses one central cell: on a 7 by 9 board integer
			// division gives (3, 4).
			int middleHorizontalLine = PuzzleDataManager.MaxColumn / 2;
			int middleVerticalLine = PuzzleDataManager.MaxRow / 2;
			indexs.Add(new Vector2(middleHorizontalLine, middleVerticalLine));
			return indexs;
		}

		for(int i = 0; i < m_Power; ++i)
		{
			Vector2 index = PieceUtils.GetRandomIndex();
			if(indexs.Count > 0)
			{
				// With IsRowExists, any earlier pick on the same row rejects the cell, so each of
				// the m_Power lines is on a different row.
				while(m_ExistCheckAction(index, indexs))
				{
					index = PieceUtils.GetRandomIndex();
				}
				
				indexs.Add(index);
			}
			else
			{
				indexs.Add(index);
			}
		}
		
		return indexs;
	}

	bool IsRowExists(Vector2 index, List<Vector2> list)
	{
		int exists = list.FindIndex(
			delegate(Vector2 x)
				{
					// Coordinates are compared as ints; x is ignored.
					return (int)x.y == (int)index.y;
				}
		);

		return exists >= 0;
	}
}
