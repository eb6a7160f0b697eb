/*
 * Runs the board's timed drop, refill and recovery passes and decides what happens when two
 * adjacent pieces are swapped. MatchAndUndo tests the pair in both orders through IsMatchFound.
 * That check first lets ProcessSpecialBomb resolve special pairings and destroy their targets,
 * then handles colour bombs, then looks for ordinary row or column runs. On a match, ListSwap
 * updates the board array, each piece goes to the match processor, and PieceSwap updates the
 * stored column and row; otherwise both pieces animate toward each other. Update does nothing
 * until IsStarted is true.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PieceProcess : MonoBehaviour
{
    /// <summary>
    /// Gates Update and is read by PieceInput's hint machine; nothing drops, spawns or recovers
    /// while it is false.
    /// </summary>
    public bool IsStarted = false;

    /// <summary>
    /// Incremented once per accepted swap in MatchAndUndo.
    /// </summary>
    public int TotalMatches { get; private set; }
    private bool m_IsDrop = false, m_IsHintMakable = false;

    private float m_LastDropTime = 0f;

    private const int MOVE_LIMIT = 1;
    private const int MIN_MATCH_NECESSARY = 2;
    private const float RE_DROP_TIME = 0.2f;

    #region Piece recovery variable

    private bool m_IsRecover = false;
    private float m_LastRecoveryTime;
    private int m_PieceRecoveryTime = 2;

    #endregion


    void Start()
    {
        // Starting with the flag set suppresses a drop in the first 0.2 s window.
        m_IsDrop = true;
        m_LastDropTime = Time.realtimeSinceStartup;

        // Only a positive master-data value replaces the 2 s recovery interval; zero or less keeps
        // the default.
        if (StaticMonoBehaviour<MasterDataManager>.instance.GetGlobalData().piece_recover_time > 0)
        {
            m_PieceRecoveryTime = StaticMonoBehaviour<MasterDataManager>.instance.GetGlobalData().piece_recover_time;
        }

    }

    void Update()
    {
        if (IsStarted == false) return;
        DropProcess();
        RecoverProcess();
    }

    /// <summary>
    /// Runs DropAll and SpawnPiece at most once per 0.2 s window. The frame that finds the window
    /// elapsed restarts it and clears the flag, and the next frame inside the new window drops and
    /// sets the flag. A frame arriving 0.2 s or more after a restart only restarts again, so a drop
    /// needs a frame less than 0.2 s after the restart.
    /// </summary>
    private void DropProcess()
    {
        if (Time.realtimeSinceStartup - m_LastDropTime >= RE_DROP_TIME)
        {
            m_LastDropTime = Time.realtimeSinceStartup;
            m_IsDrop = false;
        }
        else
        {
            if (m_IsDrop == false)
            {
                m_IsDrop = true;
                PieceUtils.DropAll();
                PuzzleManager.instance.Spawner.SpawnPiece();
            }
        }
    }

    /// <summary>
    /// Same windowed pattern as DropProcess with m_PieceRecoveryTime seconds. m_LastRecoveryTime
    /// starts at 0, so if the game has run for less than that interval, the first frame recovers at
    /// once; otherwise that frame first restarts the window.
    /// </summary>
    private void RecoverProcess()
    {
        if (Time.realtimeSinceStartup - m_LastRecoveryTime >= m_PieceRecoveryTime)
        {
            m_LastRecoveryTime = Time.realtimeSinceStartup;
            m_IsRecover = false;
        }
        else
        {
            if (m_IsRecover == false)
            {
                m_IsRecover = true;
                PieceUtils.Recover();
            }
        }
    }

    /// <summary>
    /// Returns distinct board indices a bomb covers. HLINE takes the whole row at pos.y, VLINE the
    /// whole column at pos.x, and AREA an area around pos, THREE_THREE when IsMix and FIVE_FIVE
    /// otherwise. DIAGONAL takes the GetLeftRightDiagonal set, and other categories add nothing.
    /// Effects play only when PlayEffect is true, but the bomb sound plays whenever the list is
    /// non-empty.
    /// </summary>
    public List<Vector2> GetBombAffectedPieces(Vector2 pos, PIECE_CATEGORY cat, PIECE_TYPE type, PIECE_TYPE removeColor, bool IsMix = false, bool PlayEffect = true)
    {
        List<Vector2> indexList = new   List<Vector2>();

        switch (cat)
        {
            case PIECE_CATEGORY.HLINE:
                // The union with the empty list plus Distinct only strips duplicates from the
                // helper's result.
                indexList = PieceUtils.GetEntireRow((int)pos.y).Union(indexList).Distinct().ToList();

                if (PlayEffect)
                {
                    PuzzleManager.instance.LineProcessor.Draw(LineDrawer.LINE_TYPE.HLINE, (int)pos.x, (int)pos.y);
                }
                break;
            case PIECE_CATEGORY.VLINE:
                indexList = PieceUtils.GetEntireColumn((int)pos.x).Union(indexList).Distinct().ToList();
                
                if (PlayEffect)
                {
                    PuzzleManager.instance.LineProcessor.Draw(LineDrawer.LINE_TYPE.VLINE, (int)pos.x, (int)pos.y);
                }
                break;
            case PIECE_CATEGORY.AREA:
                AREA_TYPE areaType = IsMix ? AREA_TYPE.THREE_THREE : AREA_TYPE.FIVE_FIVE;
                indexList = PieceUtils.GetAreaPiecs(pos, areaType).Union(indexList).Distinct().ToList();

                if (PlayEffect)
                {
                    PuzzleManager.instance.EffectManager.PlayAreaBombEffect(new Vector3(pos.x, pos.y, 0), false);
                }
                break;
            case PIECE_CATEGORY.DIAGONAL:
                indexList = PieceUtils.GetLeftRightDiagonal(pos).Union(indexList).Distinct().ToList();
                break;
        }

        // A COLOR piece adds every piece of removeColor; when that is NONE, a random integer from
        // 0 to 5 is cast to PIECE_TYPE, since integer Random.Range excludes 6.
        if (type == PIECE_TYPE.COLOR)
        {
            if (removeColor == PIECE_TYPE.NONE)
            {
                removeColor = (PIECE_TYPE)(Random.Range(0, 6));
            }
            indexList = indexList.Union(PieceUtils.GetAllPieceOfSameType(removeColor)).Distinct().ToList();
			if (PlayEffect)
			{
				PuzzleManager.instance.EffectManager.PlayColorEffect(new Vector3(pos.x, pos.y, 0));
			}
			if (indexList != null && indexList.Count > 0 && PlayEffect)
			{
				foreach (var item in indexList)
				{
					PuzzleManager.instance.EffectManager.PlayColorEffect(new Vector3(item.x, item.y, 0));
				}
			}
        }

        if (indexList.Count > 0)
        {
            AudioManager.PlayEffect(AudioConstants.SE(SE.COMMON_BOMB));
        }

        return indexList;
    }

    /// <summary>
    /// Returns false when the pair forms no special combination, letting IsMatchFound try its other
    /// rules. Otherwise the combination's targets and both swapped cells are destroyed, and true is
    /// returned even if every target is skipped.
    /// </summary>
    public bool ProcessSpecialBomb(Piece p1, Piece p2)
    {
        var bombType = PieceUtils.GetSpecialBomb(p1, p2);
        if (bombType == SPECIAL_BOMB.NONE) return false;

        List<Vector2> targetIndex = new List<Vector2>();
        switch (bombType)
        {
            case SPECIAL_BOMB.LINE_LINE:
                targetIndex = Line_Line_Bomb(p1, p2);
                break;
            case SPECIAL_BOMB.LINE_AREA:
                // Line_Area_Bomb expects the AREA piece as its first argument, so the pair is
                // reordered to put it there.
                if (p1.Category == PIECE_CATEGORY.AREA)
                {
                    targetIndex = Line_Area_Bomb(p1, p2);
                }
                else
                {
                    targetIndex = Line_Area_Bomb(p2, p1);
                }
                break;
            case SPECIAL_BOMB.LINE_COLOR:
                targetIndex = Line_Color_Bomb(p1, p2);
                break;
            case SPECIAL_BOMB.AREA_COLOR:
                targetIndex = Area_Color_Bomb(p1, p2);
                break;
            case SPECIAL_BOMB.AREA_AREA:
                targetIndex = Area_Area_Bomb(p1, p2);
                break;
            case SPECIAL_BOMB.COLOR_COLOR:
                targetIndex = Color_Color_Bomb(p1, p2);
                break;
        }

        // Adding both swapped cells guarantees the pair is destroyed and the list holds at least
        // two entries, so the sound below always plays.
        targetIndex.Add(p1.PositionMap);
        targetIndex.Add(p2.PositionMap);
        targetIndex = targetIndex.Distinct().ToList();
        
        if (targetIndex != null && targetIndex.Count > 0)
        {
            foreach (var target in targetIndex)
            {
                // Board indices are (column, row): x selects the first array dimension.
                int j = (int)target.x;
                int i = (int)target.y;

                GameObject obj = PuzzleManager.instance.Spawner.PieceList[j, i];
                if (obj == null)
                    continue;

                Piece p = obj.GetComponent<Piece>();
                if (p.IsTouchable == false) continue;

                // Every hit piece except the swapped pair is flagged as bomb-affected; a flag that
                // is already true is never cleared here.
                bool notExp = !(p.PositionMap == p1.PositionMap || p.PositionMap == p2.PositionMap);
                if (p.IsBombAffection == false)
                    p.IsBombAffection = notExp;

                PuzzleManager.instance.MatchProcessor.DestroyProcess(new Vector2(-1, -1), p);
            }
        }

        if (targetIndex.Count > 0)
        {
            AudioManager.PlayEffect(AudioConstants.SE(SE.COMMON_BOMB));
        }

        return true;
    }

    /// <summary>
    /// Takes the cross pattern from p2 and counts both pieces as destroyed bombs. Both are demoted
    /// to NORMAL before the destroy loop in ProcessSpecialBomb reaches them.
    /// </summary>
    private List<Vector2> Line_Line_Bomb(Piece p1, Piece p2)
    {
        List<Vector2> targetIndex = PieceUtils.GetCrossBombPieces(p2);

        PuzzleManager.instance.MatchProcessor.CountDestroyedBomb(p1);
        PuzzleManager.instance.MatchProcessor.CountDestroyedBomb(p2);

        p1.Category = PIECE_CATEGORY.NORMAL;
        p2.Category = PIECE_CATEGORY.NORMAL;

        return targetIndex;
    }

    private List<Vector2> Line_Area_Bomb(Piece p1, Piece p2)
    {
        PuzzleManager.instance.MatchProcessor.CountDestroyedBomb(p1);
        PuzzleManager.instance.MatchProcessor.CountDestroyedBomb(p2);

        // p1 is the AREA piece here, and the three-line pattern comes from the line piece p2; p1
        // also gets Life 0.
        var targetIndex = PieceUtils.GetThreeLinePieces(p2);

        p1.Category = PIECE_CATEGORY.NORMAL;
        p1.Life = 0;
        p2.Category = PIECE_CATEGORY.NORMAL;

        return targetIndex;
    }

    /// <summary>
    /// The COLOR-type piece is counted as a destroyed piece and the other as a destroyed bomb.
    /// Order matters: GetBombAffectedPieces reads line.Category and line.PieceType (after
    /// MakeSamePieceBomb) before the line is demoted and the colour piece's type is cleared. This
    /// applies the line's pattern at the colour piece's cell and adds every piece of the line's
    /// type.
    /// </summary>
    private List<Vector2> Line_Color_Bomb(Piece p1, Piece p2)
    {
        Piece colorPiece = null;
        Piece line = null;

        if (p1.PieceType == PIECE_TYPE.COLOR)
        {
            colorPiece = p1;
            line = p2;

            PuzzleManager.instance.MatchProcessor.CountDestroyedPiece(p1);
            PuzzleManager.instance.MatchProcessor.CountDestroyedBomb(p2);
        }
        else
        {
            colorPiece = p2;
            line = p1;

            PuzzleManager.instance.MatchProcessor.CountDestroyedBomb(p1);
            PuzzleManager.instance.MatchProcessor.CountDestroyedPiece(p2);
        }

        PieceUtils.MakeSamePieceBomb(line);

        var targetIndex = GetBombAffectedPieces(colorPiece.PositionMap, line.Category, colorPiece.PieceType, line.PieceType);

        line.Category = PIECE_CATEGORY.NORMAL;
        colorPiece.PieceType = PIECE_TYPE.NONE;

        return targetIndex;
    }

    /// <summary>
    /// Both area effects play at p2, and the targets are the FIVE_FIVE area around p2. Only p1 is
    /// counted as a destroyed bomb and becomes SPECIAL_AREA, while p2 is demoted with Life 0.
    /// </summary>
    private List<Vector2> Area_Area_Bomb(Piece p1, Piece p2)
    {
        PuzzleManager.instance.EffectManager.PlayAreaBombEffect((Vector3)p2.PositionMap, true);

		var targetIndex = PieceUtils.GetAreaPiecs(p2.PositionMap, AREA_TYPE.FIVE_FIVE);

        PuzzleManager.instance.EffectManager.PlayAreaBombEffect(new Vector3(p2.PositionMap.x, p2.PositionMap.y, 0), false);

        PuzzleManager.instance.MatchProcessor.CountDestroyedBomb(p1);

        p1.Category = PIECE_CATEGORY.SPECIAL_AREA;
        p2.Category = PIECE_CATEGORY.NORMAL;

        p2.Life = 0;

        return targetIndex;
    }

    /// <summary>
    /// Targets the THREE_THREE area around the colour piece plus every piece of the area piece's
    /// type, which is read after MakeSamePieceBomb. The colour piece's type is cleared, and the
    /// area piece becomes SPECIAL_AREA.
    /// </summary>
    private List<Vector2> Area_Color_Bomb(Piece p1, Piece p2)
    {
        Piece colorPiece = null;
        Piece area = null;

        if (p1.PieceType == PIECE_TYPE.COLOR)
        {
            colorPiece = p1;
            area = p2;

            PuzzleManager.instance.MatchProcessor.CountDestroyedPiece(p1);
        }
        else
        {
            colorPiece = p2;
            area = p1;

            PuzzleManager.instance.MatchProcessor.CountDestroyedPiece(p2);
        }

        PieceUtils.MakeSamePieceBomb(area);
        colorPiece.PieceType = PIECE_TYPE.NONE;

        colorPiece.IsColorSwapped = true;
        var targetIndex = PieceUtils.GetAreaPiecs(colorPiece.PositionMap, AREA_TYPE.THREE_THREE);
        PuzzleManager.instance.EffectManager.PlayAreaBombEffect(new Vector3(colorPiece.PositionMap.x, colorPiece.PositionMap.y, 0), false);

        area.Category = PIECE_CATEGORY.SPECIAL_AREA;

        targetIndex = targetIndex.Union(PieceUtils.GetAllPieceOfSameType(area.PieceType)).Distinct().ToList();
        return targetIndex;
    }

    /// <summary>
    /// Targets every piece returned by GetAllPieces after demoting both pieces.
    /// </summary>
    private List<Vector2> Color_Color_Bomb(Piece p1, Piece p2)
    {
        p1.Category = PIECE_CATEGORY.NORMAL;
        p2.Category = PIECE_CATEGORY.NORMAL;

        var targetIndex = PieceUtils.GetAllPieces();

        return targetIndex;
    }

    /// <summary>
    /// Sets each piece's ColumnPos and RowPos to the other's local transform position, truncated by
    /// the int cast (x 2.9 becomes 2). Animations are stopped first so no move is running when the
    /// values change. It runs after ListSwap has already exchanged PositionMap.
    /// </summary>
    private void PieceSwap(GameObject srcObj, GameObject destObj)
    {
        var src = srcObj.GetComponent<Piece>();
        var dest = destObj.GetComponent<Piece>();
        src.StopAnimateMove();
        dest.StopAnimateMove();

        Vector2 tempSrc = new Vector2(srcObj.transform.localPosition.x, srcObj.transform.localPosition.y);
        Vector2 tempDest = new Vector2(destObj.transform.localPosition.x, destObj.transform.localPosition.y);

        src.ColumnPos = (int)tempDest.x;
        dest.ColumnPos = (int)tempSrc.x;
        src.RowPos = (int)tempDest.y;
        dest.RowPos = (int)tempSrc.y;
    }

    /// <summary>
    /// Exchanges the two objects in the spawner's board array and their PositionMap values, so
    /// later index lookups find each piece in its new cell.
    /// </summary>
    private void ListSwap(GameObject srcObj, GameObject destObj)
    {
        Piece srcPiece = srcObj.GetComponent<Piece>();
        Piece destPiece = destObj.GetComponent<Piece>();

        Vector2 tempSrc = srcPiece.PositionMap;
        Vector2 tempDest = destPiece.PositionMap;

        PieceSpawner pieceList = PuzzleManager.instance.Spawner;

        pieceList.PieceList[(int)tempSrc.x, (int)tempSrc.y] = null;
        pieceList.PieceList[(int)tempDest.x, (int)tempDest.y] = null;

        pieceList.PieceList[(int)tempSrc.x, (int)tempSrc.y] = destObj;
        pieceList.PieceList[(int)tempDest.x, (int)tempDest.y] = srcObj;

        srcPiece.PositionMap = tempDest;
        destPiece.PositionMap = tempSrc;
    }

    public void MatchAndUndo(GameObject srcObj, GameObject destObj)
    {
        PieceUtils.HideHint();

        var src = srcObj.GetComponent<Piece>();
        var dest = destObj.GetComponent<Piece>();
        src.PieceOrder = PIECE_ORDER.SOURCE;
        dest.PieceOrder = PIECE_ORDER.DESTINATION;

        // Both orders are tried because colour-bomb and run checks look from src onto dest's cell;
        // the second call runs only if the first returns false. A special combination is destroyed
        // inside ProcessSpecialBomb before this condition finishes.
        if (IsMatchFound(srcObj, destObj) || IsMatchFound(destObj, srcObj))
        {
            TotalMatches++;

            // Combo time resumes only outside a skill, while the time processor counts down on
            // every accepted swap.
            if (PuzzleManager.instance.SkillProcessor.IsInSkill == false)
            {
                PuzzleManager.instance.ComboProcessor.TimeResume();
            }

            PuzzleManager.instance.TimeProcessor.CountDown();

            // The array is swapped before matching so the match processor sees each piece in its
            // new cell.
            ListSwap(srcObj, destObj);
            
			PuzzleManager.instance.MatchProcessor.PieceMatchProcess(src);

			PuzzleManager.instance.MatchProcessor.PieceMatchProcess(dest);

            PieceSwap(srcObj, destObj);
        }
        else
        {
			// Without a match the board array is untouched; each piece only animates toward the
			// other.
			AudioManager.PlayEffect(AudioConstants.SE(SE.UNMATCH));
            src.AnimateMove(dest);
            dest.AnimateMove(src);
        }
    }

    /// <summary>
    /// Tests whether src would match if moved to dest's cell. Special combinations come first. Then
    /// comes a colour bomb on either side, refused when the other piece is a treasure, which
    /// records the other piece's type as the colour to remove. Otherwise it gathers cells of src's
    /// type in dest's row and column, discounting both swapped cells.
    /// </summary>
    private bool IsMatchFound(GameObject srcObj, GameObject destObj)
    {
        var src = srcObj.GetComponent<Piece>();
        var dest = destObj.GetComponent<Piece>();

        if (PuzzleManager.instance.Processor.ProcessSpecialBomb(src, dest))
            return true;

        if (PieceUtils.IsColorBomb(src))
        {
            if (dest.IsTreasure) return false;
            src.IsColorSwapped = true;
            dest.IsColorSwapped = true;
            dest.IsBombAffection = true;

            src.RemoveColor = dest.PieceType;
            return true;
        }

        if (PieceUtils.IsColorBomb(dest))
        {
            if (src.IsTreasure) return false;
            src.IsColorSwapped = true;
            dest.IsColorSwapped = true;
            src.IsBombAffection = true;

            dest.RemoveColor = src.PieceType;
            return true;
        }

        List<Vector2> rowTriple = PieceUtils.GetMatchesInRow(src.PieceType, (int)dest.PositionMap.y, (int)dest.PositionMap.x);
        List<Vector2> colTriple = PieceUtils.GetMatchesInColumn(src.PieceType, (int)dest.PositionMap.x, (int)dest.PositionMap.y);

        rowTriple.Remove(dest.PositionMap);
        rowTriple.Remove(src.PositionMap);
        colTriple.Remove(dest.PositionMap);
        colTriple.Remove(src.PositionMap);

        // Exactly two remaining cells must lie within 2 of each other on both axes. (1, 4) and (2,
        // 4) pass, while (0, 4) and (5, 4) are 5 apart and get cleared. Lists of three or more
        // skip this check.
        if (rowTriple.Count == 2)
        {
            if (!IsMatchableDistance(rowTriple))
                rowTriple.Clear();
        }

        if (colTriple.Count == 2)
        {
            if (!IsMatchableDistance(colTriple))
                colTriple.Clear();
        }

        if (rowTriple.Count >= 2 || colTriple.Count >= 2)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Same orthogonal-neighbour rule as in PieceInput: (2, 3) and (3, 4) are 1 and 1 apart and are
    /// rejected as diagonal.
    /// </summary>
    private bool IsValidDistance(GameObject srcObj, GameObject destObj)
    {
        if (srcObj == null || destObj == null) return false;

        Vector3 localSrc = srcObj.transform.localPosition;
        Vector3 localDest = destObj.transform.localPosition;
        float distX = Mathf.Abs(localSrc.x - localDest.x);
        float distY = Mathf.Abs(localSrc.y - localDest.y);
        if (distX > 1f || distY > 1f) return false;
        if (distX - distY == 0) return false;    // aslant

        return true;
    }

    /// <summary>
    /// Only the first two entries are compared, so the list must hold at least two.
    /// </summary>
    private bool IsMatchableDistance(List<Vector2> indexList)
    {
        if (Mathf.Abs(indexList[0].x - indexList[1].x) <= 2
            && Mathf.Abs(indexList[0].y - indexList[1].y) <= 2)
        {
            return true;
        }

        return false;
    }
}
