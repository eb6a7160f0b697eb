using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 盤面の検索と操作. Cells are (column, row) of the spawner's PieceList; row 0 is the bottom.
/// </summary>
public static class PieceUtils
{
	private const int MIN_MATCH = PuzzleDataManager.MINMUM_MATCH_COUNT;

	/// <summary>オートシャッフル制御 (PuzzleManager が開始時に作る)</summary>
	public static ShuffleControl ShuffleCtrl { get; set; }

	private static List<Piece> m_Hint;
	private static List<Vector2> m_Barricades = new List<Vector2>();

	private static GameObject[,] Board { get { return PuzzleManager.instance.Spawner.PieceList; } }

	//---------------------------------------------------------------------------------------
	// 参照
	//---------------------------------------------------------------------------------------
	public static bool IsBoundSafe(Vector2 index)
	{
		return index.x >= 0 && index.x < PuzzleDataManager.MaxColumn && index.y >= 0 && index.y < PuzzleDataManager.MaxRow;
	}

	public static GameObject GetObjectFromList(Vector2 index)
	{
		if (!IsBoundSafe(index) || Board == null)
		{
			return null;
		}
		return Board[(int)index.x, (int)index.y];
	}

	public static GameObject GetObjectFromList(int x, int y)
	{
		return GetObjectFromList(new Vector2(x, y));
	}

	private static Piece GetPiece(int x, int y)
	{
		GameObject obj = GetObjectFromList(x, y);
		return obj == null ? null : obj.GetComponent<Piece>();
	}

	private static bool IsEmpty(int x, int y)
	{
		if (!IsBoundSafe(new Vector2(x, y)))
		{
			return false;
		}
		Piece piece = GetPiece(x, y);
		return piece == null || piece.Status == PIECE_STATUS.DESTROYED;
	}

	public static Vector2 GetRandomIndex()
	{
		return new Vector2(Random.Range(0, PuzzleDataManager.MaxColumn), Random.Range(0, PuzzleDataManager.MaxRow));
	}

	public static bool IsSameType(GameObject pieceObject, PIECE_TYPE type)
	{
		Piece piece = pieceObject.GetComponent<Piece>();
		return piece != null && piece.PieceType == type;
	}

	public static bool IsColorBomb(Piece piece)
	{
		return piece.PieceType == PIECE_TYPE.COLOR;
	}

	//---------------------------------------------------------------------------------------
	// マッチ
	//---------------------------------------------------------------------------------------
	/// <summary>
	/// The unbroken run of idle pieces of the type along the row through (col, row), the cell
	/// itself counted as that type; empty when shorter than three.
	/// </summary>
	public static List<Vector2> GetMatchesInRow(PIECE_TYPE type, int row, int col)
	{
		return GetRun(type, col, row, 1, 0);
	}

	/// <summary>Same as GetMatchesInRow, along the column.</summary>
	public static List<Vector2> GetMatchesInColumn(PIECE_TYPE type, int col, int row)
	{
		return GetRun(type, col, row, 0, 1);
	}

	private static List<Vector2> GetRun(PIECE_TYPE type, int x, int y, int dx, int dy)
	{
		List<Vector2> run = new List<Vector2>();
		if ((int)type < 0 || (int)type > 5)
		{
			return run;
		}

		run.Add(new Vector2(x, y));
		for (int dir = -1; dir <= 1; dir += 2)
		{
			for (int i = 1; ; i++)
			{
				Piece piece = GetPiece(x + dx * i * dir, y + dy * i * dir);
				if (piece == null || piece.PieceType != type || piece.Status != PIECE_STATUS.IDLE)
				{
					break;
				}
				run.Add(piece.PositionMap);
			}
		}

		if (run.Count < MIN_MATCH)
		{
			run.Clear();
		}
		return run;
	}

	//---------------------------------------------------------------------------------------
	// 爆弾の範囲
	//---------------------------------------------------------------------------------------
	public static List<Vector2> GetEntireRow(int row)
	{
		List<Vector2> list = new List<Vector2>();
		for (int x = 0; x < PuzzleDataManager.MaxColumn; x++)
		{
			list.Add(new Vector2(x, row));
		}
		return list;
	}

	public static List<Vector2> GetEntireColumn(int column)
	{
		List<Vector2> list = new List<Vector2>();
		for (int y = 0; y < PuzzleDataManager.MaxRow; y++)
		{
			list.Add(new Vector2(column, y));
		}
		return list;
	}

	/// <summary>3x3 or 5x5 around pos, within the board.</summary>
	public static List<Vector2> GetAreaPiecs(Vector2 pos, AREA_TYPE type)
	{
		return GetSquare(pos, type == AREA_TYPE.FIVE_FIVE ? 2 : 1);
	}

	private static List<Vector2> GetSquare(Vector2 pos, int radius)
	{
		List<Vector2> list = new List<Vector2>();
		for (int x = -radius; x <= radius; x++)
		{
			for (int y = -radius; y <= radius; y++)
			{
				Vector2 index = new Vector2(pos.x + x, pos.y + y);
				if (IsBoundSafe(index))
				{
					list.Add(index);
				}
			}
		}
		return list;
	}

	/// <summary>
	/// Area of a burst skill: L is 5x5, M the cells within two steps (a diamond), S is 3x3.
	/// </summary>
	public static List<Vector2> GetAreaSkillPieces(Vector2 index, RANDOM_BURST type)
	{
		if (type == RANDOM_BURST.AREA_S_BURST)
		{
			return GetSquare(index, 1);
		}

		List<Vector2> list = GetSquare(index, 2);
		if (type == RANDOM_BURST.AREA_M_BURST)
		{
			list.RemoveAll(v => Mathf.Abs(v.x - index.x) + Mathf.Abs(v.y - index.y) > 2);
		}
		return list;
	}

	/// <summary>Both diagonals through pos.</summary>
	public static List<Vector2> GetLeftRightDiagonal(Vector2 pos)
	{
		List<Vector2> list = new List<Vector2>();
		int size = System.Math.Max(PuzzleDataManager.MaxColumn, PuzzleDataManager.MaxRow);
		for (int i = -size; i <= size; i++)
		{
			Vector2 right = new Vector2(pos.x + i, pos.y + i);
			Vector2 left = new Vector2(pos.x + i, pos.y - i);
			if (IsBoundSafe(right) && !list.Contains(right))
			{
				list.Add(right);
			}
			if (IsBoundSafe(left) && !list.Contains(left))
			{
				list.Add(left);
			}
		}
		return list;
	}

	/// <summary>Row and column through the piece (line + line).</summary>
	public static List<Vector2> GetCrossBombPieces(Piece piece)
	{
		List<Vector2> list = GetEntireRow((int)piece.PositionMap.y);
		list.AddRange(GetEntireColumn((int)piece.PositionMap.x));
		return list;
	}

	/// <summary>Three rows and three columns centred on the piece (line + area).</summary>
	public static List<Vector2> GetThreeLinePieces(Piece piece)
	{
		List<Vector2> list = new List<Vector2>();
		for (int i = -1; i <= 1; i++)
		{
			int row = (int)piece.PositionMap.y + i;
			int column = (int)piece.PositionMap.x + i;
			if (row >= 0 && row < PuzzleDataManager.MaxRow)
			{
				list.AddRange(GetEntireRow(row));
			}
			if (column >= 0 && column < PuzzleDataManager.MaxColumn)
			{
				list.AddRange(GetEntireColumn(column));
			}
		}
		return list;
	}

	/// <summary>フィーバー中に巻き込む上下左右のセル</summary>
	public static List<Vector2> GetFeverPieces(Vector2 pos)
	{
		List<Vector2> list = new List<Vector2>();
		foreach (Vector2 offset in new Vector2[] { new Vector2(-1, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(0, -1) })
		{
			if (IsBoundSafe(pos + offset))
			{
				list.Add(pos + offset);
			}
		}
		return list;
	}

	public static List<Vector2> GetAllPieceOfSameType(PIECE_TYPE type)
	{
		return FindPieces(p => p.PieceType == type);
	}

	public static List<Vector2> GetAllPieces()
	{
		return FindPieces(p => true);
	}

	private static List<Vector2> FindPieces(System.Predicate<Piece> match)
	{
		List<Vector2> list = new List<Vector2>();
		for (int x = 0; x < PuzzleDataManager.MaxColumn; x++)
		{
			for (int y = 0; y < PuzzleDataManager.MaxRow; y++)
			{
				Piece piece = GetPiece(x, y);
				if (piece != null && piece.Status != PIECE_STATUS.DESTROYED && match(piece))
				{
					list.Add(piece.PositionMap);
				}
			}
		}
		return list;
	}

	/// <summary>
	/// The kind of bomb pair two pieces make (line, area or colour on both sides), or NONE.
	/// </summary>
	public static SPECIAL_BOMB GetSpecialBomb(Piece p1, Piece p2)
	{
		int kinds = BombKind(p1) | BombKind(p2);
		if (BombKind(p1) == 0 || BombKind(p2) == 0)
		{
			return SPECIAL_BOMB.NONE;
		}

		switch (kinds)
		{
		case 1: return SPECIAL_BOMB.LINE_LINE;
		case 3: return SPECIAL_BOMB.LINE_AREA;
		case 5: return SPECIAL_BOMB.LINE_COLOR;
		case 2: return SPECIAL_BOMB.AREA_AREA;
		case 6: return SPECIAL_BOMB.AREA_COLOR;
		default: return SPECIAL_BOMB.COLOR_COLOR;
		}
	}

	// 1 line, 2 area, 4 colour, 0 not a bomb
	private static int BombKind(Piece piece)
	{
		if (piece.PieceType == PIECE_TYPE.COLOR)
		{
			return 4;
		}
		switch (piece.Category)
		{
		case PIECE_CATEGORY.HLINE:
		case PIECE_CATEGORY.VLINE:
			return 1;
		case PIECE_CATEGORY.AREA:
			return 2;
		}
		return 0;
	}

	/// <summary>Every plain piece of the bomb's colour takes the bomb's category.</summary>
	public static void MakeSamePieceBomb(Piece bomb)
	{
		foreach (Vector2 index in GetAllPieceOfSameType(bomb.PieceType))
		{
			Piece piece = GetPiece((int)index.x, (int)index.y);
			if (piece != bomb && piece.IsNormalPiece)
			{
				piece.ChangeCategory(bomb.Category);
			}
		}
	}

	/// <summary>
	/// Destroys the pieces at the cells, drawn above the skill cover; bySkill plays the skill
	/// effect on each first.
	/// </summary>
	public static void DestroyPieceInList(List<Vector2> indexs, int sortingOrder, bool bySkill)
	{
		foreach (Vector2 index in indexs)
		{
			Piece piece = GetPiece((int)index.x, (int)index.y);
			if (piece == null || piece.Status == PIECE_STATUS.DESTROYED || piece.Status == PIECE_STATUS.UNMATCHABLE)
			{
				continue;
			}

			piece.ChangeDrawOrder(sortingOrder);
			if (bySkill)
			{
				piece.DestroyPieceBySkill();
			}
		}
	}

	/// <summary>
	/// Sets off every bomb and bonus piece left on the board (game end). False when none is left.
	/// </summary>
	public static bool ExplodeAllBomb()
	{
		bool found = false;
		foreach (Vector2 index in FindPieces(p => p.Status == PIECE_STATUS.IDLE && p.IsAutoDestoryWhenGameEnd()))
		{
			Piece piece = GetPiece((int)index.x, (int)index.y);
			if (piece.Status == PIECE_STATUS.IDLE)
			{
				PuzzleManager.instance.MatchProcessor.DestroyProcess(new Vector2(-1, -1), piece);
				found = true;
			}
		}
		return found;
	}

	//---------------------------------------------------------------------------------------
	// 落下と補充
	//---------------------------------------------------------------------------------------
	/// <summary>
	/// Lets every idle piece with room below fall, lowest first; a piece slides down sideways only
	/// into a cell that cannot be refilled from above.
	/// </summary>
	public static void DropAll()
	{
		for (int y = 1; y < PuzzleDataManager.MaxRow; y++)
		{
			for (int x = 0; x < PuzzleDataManager.MaxColumn; x++)
			{
				Piece piece = GetPiece(x, y);
				if (piece == null || piece.Status != PIECE_STATUS.IDLE || piece.IsBarricade)
				{
					continue;
				}

				if (IsEmpty(x, y - 1)
					|| (IsEmpty(x - 1, y - 1) && IsBarricadeHalt(x - 1, y - 1))
					|| (IsEmpty(x + 1, y - 1) && IsBarricadeHalt(x + 1, y - 1)))
				{
					piece.PieceDrop();
				}
			}
		}
	}

	/// <summary>
	/// Checks again every idle piece that stands in a line of three, so a match missed while
	/// pieces were landing is still cleared.
	/// </summary>
	public static void Recover()
	{
		foreach (Vector2 index in FindPieces(p => p.Status == PIECE_STATUS.IDLE))
		{
			Piece piece = GetPiece((int)index.x, (int)index.y);
			if (GetMatchesInRow(piece.PieceType, (int)index.y, (int)index.x).Count > 0
				|| GetMatchesInColumn(piece.PieceType, (int)index.x, (int)index.y).Count > 0)
			{
				PuzzleManager.instance.MatchProcessor.PieceMatchProcess(piece);
			}
		}
	}

	//---------------------------------------------------------------------------------------
	// 障害物
	//---------------------------------------------------------------------------------------
	/// <summary>Remembers where the barricades are.</summary>
	public static void SearchBarricades()
	{
		m_Barricades = FindPieces(p => p.IsBarricade);
	}

	/// <summary>True when a barricade above the cell keeps new pieces from falling into it.</summary>
	public static bool IsBarricadeHalt(int x, int y)
	{
		return m_Barricades.Exists(v => (int)v.x == x && (int)v.y > y);
	}

	/// <summary>A barricade next to a cleared cell is broken.</summary>
	public static void BreakBarricade(Vector2 index)
	{
		foreach (Vector2 cell in GetFeverPieces(index))
		{
			Piece piece = GetPiece((int)cell.x, (int)cell.y);
			if (piece != null && piece.IsBarricade && piece.Status == PIECE_STATUS.IDLE)
			{
				m_Barricades.Remove(cell);
				piece.DestroyPiece();
			}
		}
	}

	//---------------------------------------------------------------------------------------
	// 初期配置のシャッフル
	//---------------------------------------------------------------------------------------
	/// <summary>Re-rolls the piece while the two to its left have its colour.</summary>
	public static void ColumnShuffle(Piece piece)
	{
		ShuffleAgainst(piece, -1, 0);
	}

	/// <summary>Re-rolls the piece while the two below it have its colour.</summary>
	public static void RowShuffle(Piece piece)
	{
		ShuffleAgainst(piece, 0, -1);
	}

	private static void ShuffleAgainst(Piece piece, int dx, int dy)
	{
		int x = (int)piece.PositionMap.x;
		int y = (int)piece.PositionMap.y;
		bool changed = false;
		while (IsSameType(x + dx, y + dy, piece.PieceType) && IsSameType(x + dx * 2, y + dy * 2, piece.PieceType))
		{
			piece.Shuffle();
			changed = true;
		}
		if (changed)
		{
			piece.UpdateImage();
		}
	}

	private static bool IsSameType(int x, int y, PIECE_TYPE type)
	{
		Piece piece = GetPiece(x, y);
		return piece != null && piece.PieceType == type;
	}

	//---------------------------------------------------------------------------------------
	// ヒント
	//---------------------------------------------------------------------------------------
	/// <summary>Finds a swap that would clear something and keeps it until the board changes.</summary>
	public static void MakeHint()
	{
		if (m_Hint == null)
		{
			m_Hint = FindMove();
		}
	}

	public static void ResetHintCache()
	{
		m_Hint = null;
	}

	public static void BlinkHint()
	{
		if (m_Hint == null)
		{
			return;
		}
		foreach (Piece piece in m_Hint)
		{
			if (piece != null)
			{
				piece.OnHint();
			}
		}
	}

	public static void HideHint()
	{
		foreach (Vector2 index in GetAllPieces())
		{
			GetPiece((int)index.x, (int)index.y).StopHint();
		}
	}

	/// <summary>
	/// The two pieces of a swap that would clear something (a line of three, a colour bomb or two
	/// bombs), or null when the board has none.
	/// </summary>
	public static List<Piece> FindMove()
	{
		for (int x = 0; x < PuzzleDataManager.MaxColumn; x++)
		{
			for (int y = 0; y < PuzzleDataManager.MaxRow; y++)
			{
				Piece a = GetPiece(x, y);
				if (a == null || !a.IsTouchable)
				{
					continue;
				}
				foreach (Piece b in new Piece[] { GetPiece(x + 1, y), GetPiece(x, y + 1) })
				{
					if (b != null && b.IsTouchable && IsMove(a, b))
					{
						return new List<Piece> { a, b };
					}
				}
			}
		}
		return null;
	}

	private static bool IsMove(Piece a, Piece b)
	{
		if (GetSpecialBomb(a, b) != SPECIAL_BOMB.NONE)
		{
			return true;
		}
		if ((IsColorBomb(a) && !b.IsTreasure) || (IsColorBomb(b) && !a.IsTreasure))
		{
			return true;
		}
		return IsLineAfterSwap(a, b) || IsLineAfterSwap(b, a);
	}

	// Would src, moved into dest's cell, stand in a line of three?
	private static bool IsLineAfterSwap(Piece src, Piece dest)
	{
		int x = (int)dest.PositionMap.x;
		int y = (int)dest.PositionMap.y;
		int[,] axes = { { 1, 0 }, { 0, 1 } };
		for (int a = 0; a < 2; a++)
		{
			int count = 1;
			for (int dir = -1; dir <= 1; dir += 2)
			{
				for (int i = 1; ; i++)
				{
					Piece piece = GetPiece(x + axes[a, 0] * i * dir, y + axes[a, 1] * i * dir);
					if (piece == src)
					{
						piece = dest;
					}
					if (piece == null || piece.PieceType != src.PieceType || !piece.IsTouchable)
					{
						break;
					}
					count++;
				}
			}
			if (count >= MIN_MATCH && (int)src.PieceType >= 0 && (int)src.PieceType <= 5)
			{
				return true;
			}
		}
		return false;
	}
}
