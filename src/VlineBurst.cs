/*
 * HlineBurst variant that clears vertical lines from picks on distinct columns.
 */
using UnityEngine;
using System.Collections.Generic;

public class VlineBurst : HlineBurst {

	public VlineBurst()
	{
		m_ExistCheckAction = IsColumnExists;
		// Overwrites the HLINE entry added by the base constructor.
		m_Categories[0] = PIECE_CATEGORY.VLINE;
	}

	bool IsColumnExists(Vector2 index, List<Vector2> list)
	{
		int exists = list.FindIndex(
			delegate(Vector2 x)
			{
				return (int)x.x == (int)index.x;
			}
		);
		
		return exists >= 0;
	}
}
