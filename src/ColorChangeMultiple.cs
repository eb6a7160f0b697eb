using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Skill that collects every normal piece matching any type in m_Color, then converts up to m_Power
/// randomly chosen ones to the owner's attribute color. Each converted piece is then put through
/// match processing.
/// </summary>
public class ColorChangeMultiple : AttributionColor {

	protected PIECE_TYPE [] m_Color;

	public ColorChangeMultiple()
	{
		m_Color = new PIECE_TYPE[1];
		m_SkillAction = ChangePieceColorMultiple;
	}

	void ChangePieceColorMultiple()
	{
		PrepareAttributeColor ();
		int newSort = m_PuzzleManager.SkillProcessor.CoverUnaffctedPiece(true);

		List<Vector2> comparableList = new List<Vector2>();
		for(int i = 0; i < m_Color.Length; ++i)
		{
			List<Vector2> pieces = PuzzleManager.instance.Processor.GetBombAffectedPieces
				(new Vector2(-1,-1), PIECE_CATEGORY.NORMAL, PIECE_TYPE.COLOR, m_Color[i], false, false);

			for(int j = 0; j < pieces.Count; j++)
			{
				comparableList.Add(pieces[j]);
			}
		}

		for (int i = 0; i < m_Power; ++i)
		{
			if(comparableList.Count > 0)
			{
				int targetIndex = Random.Range(0, comparableList.Count);
				GameObject pieceObject = PieceUtils.GetObjectFromList(comparableList[targetIndex]);
				if(pieceObject == null)
				{
					continue;
				}
				
				Piece piece = pieceObject.GetComponent<Piece>();
				
				// A piece may have changed type since it was collected. Such picks, like empty
				// cells, use up one of the m_Power tries and stay in the list.
				if(!m_Color.Contains(piece.PieceType))
				{
					continue;
				}

				piece.ChangeDrawOrder(++newSort);

                piece.SkillAffection (
				  delegate
				    {		
						// Checked again when the callback runs, so a piece whose type has left
						// m_Color in the meantime is left alone.
						if(m_Color.Contains(piece.PieceType))
						{
							piece.SetPieceType(m_AttributeColor);
							piece.ChangeDrawOrder(2);
							PuzzleManager.instance.MatchProcessor.PieceMatchProcess(piece);
						}	
					}
				);
				
				// Removing the chosen entry keeps later iterations from picking the same cell.
				comparableList.RemoveAt(targetIndex);
			}
		}
	}
}
