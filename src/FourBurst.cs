/*
 * Skill that destroys every piece on the board's outer ring, drawn above the cover.
 */
using UnityEngine;
using System.Collections.Generic;

public class FourBurst : SkillBridge {

	protected RANDOM_BURST m_AreaType;
	
	public FourBurst()
	{
		m_AreaType = RANDOM_BURST.FOUR_BURST;
		m_SkillAction = FourAreaBurst;
	}

	void FourAreaBurst()
	{
		List<Vector2> fourSpots = GetIndexs();
		
		int newSort = m_PuzzleManager.SkillProcessor.CoverUnaffctedPiece (true);
		PieceUtils.DestroyPieceInList (fourSpots, ++newSort, true);
	}

	List<Vector2> GetIndexs()
	{
		List<Vector2> indexs = new List<Vector2>();
		
		// Adds row MaxRow - 1, row 0, column 0, then column MaxColumn - 1. Corners are added
		// twice, so a 7 by 9 board gives 7 + 7 + 9 + 9 = 32 entries for 28 distinct cells.
		for(int i = 0; i < PuzzleDataManager.MaxColumn; i++)
		{
			indexs.Add(new Vector2(i, PuzzleDataManager.MaxRow - 1));
		}
		
		for(int i = 0; i < PuzzleDataManager.MaxColumn; i++)
		{
			indexs.Add(new Vector2(i, 0));
		}
		
		for(int i = 0; i < PuzzleDataManager.MaxRow; i++)
		{
			indexs.Add(new Vector2(0, i));
		}
		
		for(int i = 0; i < PuzzleDataManager.MaxRow; i++)
		{
			indexs.Add(new Vector2(PuzzleDataManager.MaxColumn - 1, i));
		}

		return indexs; 
	}
}
