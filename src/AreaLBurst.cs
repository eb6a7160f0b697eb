/*
 * Skill that picks m_Power distinct random cells, grows each one into the area given by
 * m_AreaType, and destroys the merged set drawn above the cover. Subclasses change only
 * m_AreaType.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class AreaLBurst : SkillBridge {

	protected RANDOM_BURST m_AreaType;

	public AreaLBurst()
	{
		m_AreaType = RANDOM_BURST.AREA_L_BURST;
		m_SkillAction = AreaBurst;
	}

	public override void Perform(NoParameterDel onSkillOver)
	{
		base.Perform(onSkillOver);
	}

	void AreaBurst()
	{
		List<Vector2> randomIndexs = GetRandomIndexs ();
		// The foreach keeps enumerating the original list object; reassigning randomIndexs only
		// swaps the variable, so only the first picks are expanded.
		foreach (Vector2 index in randomIndexs)
		{
			List<Vector2> areaIndexs = PieceUtils.GetAreaSkillPieces(index, m_AreaType);
			
			randomIndexs = randomIndexs.Union(areaIndexs).Distinct().ToList();
		}
		
		int newSort = m_PuzzleManager.SkillProcessor.CoverUnaffctedPiece (true);
		PieceUtils.DestroyPieceInList (randomIndexs, ++newSort, true);
	}

	bool IsIndexExists(Vector2 index, List<Vector2> list)
	{
		int exists = list.FindIndex(
			delegate(Vector2 x)
			{
				return x == index;
			}
		);
		
		return exists >= 0;
	}
	
	List<Vector2> GetRandomIndexs()
	{
		List<Vector2> indexs = new List<Vector2>();
		// Redraws a cell until it is not already in the list, so a power of 3 yields three
		// different cells.
		for(int i = 0; i < m_Power; ++i)
		{
			Vector2 index = PieceUtils.GetRandomIndex();
			if(indexs.Count > 0)
			{
				while(IsIndexExists(index, indexs))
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
}
