using UnityEngine;

/// <summary>
/// 盤面のシャッフル. Every CheckAutoShuffle_Time seconds without a destroyed piece, a settled board
/// that has no move left is shuffled; the player can ask for a shuffle too.
/// </summary>
public class ShuffleControl
{
	/// <summary>シャッフル演出中は true (スキルは使えない)</summary>
	public static bool IsInShuffle { get; private set; }

	private float m_LastCheckTime;
	private bool m_IsEnd;

	public ShuffleControl()
	{
		IsInShuffle = false;
		ResetAutoShuffleCheckTime();
	}

	public void ResetAutoShuffleCheckTime()
	{
		m_LastCheckTime = Time.realtimeSinceStartup;
	}

	public void Update()
	{
		if (m_IsEnd || IsInShuffle || PuzzleManager.instance.SkillProcessor.IsInSkill)
		{
			ResetAutoShuffleCheckTime();
			return;
		}

		if (Time.realtimeSinceStartup - m_LastCheckTime < PuzzleManager.CheckAutoShuffle_Time)
		{
			return;
		}
		ResetAutoShuffleCheckTime();

		if (IsSettled() && PieceUtils.FindMove() == null)
		{
			Shuffle();
		}
	}

	public void ShuffleByPlayer()
	{
		if (m_IsEnd || IsInShuffle || !IsSettled())
		{
			return;
		}
		Shuffle();
	}

	public void OnGameEnd()
	{
		m_IsEnd = true;
	}

	// Every cell holds an idle piece.
	private bool IsSettled()
	{
		int count = 0;
		foreach (Vector2 index in PieceUtils.GetAllPieces())
		{
			if (PieceUtils.GetObjectFromList(index).GetComponent<Piece>().Status != PIECE_STATUS.IDLE)
			{
				return false;
			}
			count++;
		}
		return count == PuzzleDataManager.MaxColumn * PuzzleDataManager.MaxRow;
	}

	/// <summary>
	/// Input is locked while the colours of the plain pieces are drawn again, without lines of
	/// three and until a move exists.
	/// </summary>
	private void Shuffle()
	{
		IsInShuffle = true;
		PuzzleManager.instance.InputManager.Lock();
		PieceUtils.HideHint();
		PieceUtils.ResetHintCache();

		StaticMonoBehaviour<AutoTimer>.instance.AddDelay(PuzzleDataManager.SHUFFLE_START_DELAY, () =>
		{
			for (int tries = 0; tries < 100; tries++)
			{
				foreach (Vector2 index in PieceUtils.GetAllPieces())
				{
					Piece piece = PieceUtils.GetObjectFromList(index).GetComponent<Piece>();
					if (piece.IsNormalPiece)
					{
						piece.Shuffle();
						PieceUtils.ColumnShuffle(piece);
						PieceUtils.RowShuffle(piece);
						piece.UpdateImage();
					}
				}
				if (PieceUtils.FindMove() != null)
				{
					break;
				}
			}

			StaticMonoBehaviour<AutoTimer>.instance.AddDelay(PuzzleDataManager.SHUFFLE_EFFECT_TIME, () =>
			{
				IsInShuffle = false;
				ResetAutoShuffleCheckTime();
				if (!m_IsEnd)
				{
					PuzzleManager.instance.InputManager.UnLock();
				}
			});
		});
	}
}
