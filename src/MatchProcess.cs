/*
 * Resolves a piece's match once it settles and tallies what is destroyed. The Matching coroutine
 * waits for the piece to stop moving and dropping, then clears color-swapped and area-bomb pieces
 * directly or runs NormalMatch, which counts matches, adds a combo, may turn the target into a
 * bomb and calls DestroyProcess. DestroyProcess gathers the cells to clear, destroys pieces,
 * collects bomb blast areas and hands them to the target's DetonateBomb. The Count methods fill
 * the tallies that the read-only properties expose.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class MatchProcess : MonoBehaviour
{
    private const float BOMB_EFFECT_DELAY = 0.3f;
    /// <summary>
    /// Destroyed counts per piece type; only the keys seeded in SetupPieceDict are ever
    /// incremented.
    /// </summary>
    Dictionary<PIECE_TYPE, int> m_DestroyedPiecesType;
    /// <summary>
    /// Per bomb category, six counters indexed by the piece type's numeric value.
    /// </summary>
    Dictionary<PIECE_CATEGORY, int[]> m_DestroyedBombCategory;
    /// <summary>
    /// Per obstruction category (BLOCK and above), six counters indexed by the piece type's value.
    /// </summary>
    Dictionary<PIECE_CATEGORY, int[]> m_DestroyedPiecesCategory;
    Dictionary<SPECIAL_BOMB, int> m_MixedBombCount;
    List<Dictionary<string, int>> m_ChestCount;
    private bool m_IsAdventMode;
    private AdventCondition m_AdventCondition;

    public Dictionary<PIECE_TYPE, int> DestroyedPiecesType
    {
        get { return m_DestroyedPiecesType; }
    }

    public Dictionary<PIECE_CATEGORY, int[]> DestroyedBombCategory
    {
        get { return m_DestroyedBombCategory; }
    }

    public Dictionary<PIECE_CATEGORY, int[]> DestroyedPiecesCategory
    {
        get { return m_DestroyedPiecesCategory; }
    }

    public Dictionary<SPECIAL_BOMB, int> MixedBombCount
    {
        get { return m_MixedBombCount; }
    }

    public List<Dictionary<string, int>> TreasureChestCount
    {
        get { return m_ChestCount; }
    }

    public AdventCondition ConditionView
    {
        get { return m_AdventCondition; }
    }

    void Awake()
    {
        // All tallies are created here, so the counting methods must not run before Awake.
        this.SetupPieceDict();
        this.SetupCategoryDict();
        this.SetupChestList();
        this.m_MixedBombCount = new Dictionary<SPECIAL_BOMB, int>();

        m_IsAdventMode = (PuzzleDataManager.AdventData != null);
    }

    void SetupPieceDict()
    {
        this.m_DestroyedPiecesType = new Dictionary<PIECE_TYPE, int>();

        // Seeds every type from NONE through PHYSICAL, plus COLOR, with 0; CountDestroyedPiece
        // skips types not seeded here.
        for (int i = (int)PIECE_TYPE.NONE; i <= (int)PIECE_TYPE.PHYSICAL; i++)
        {
            this.m_DestroyedPiecesType[(PIECE_TYPE)i] = 0;
        }

        this.m_DestroyedPiecesType[PIECE_TYPE.COLOR] = 0;
    }

    void SetupCategoryDict()
    {
        this.m_DestroyedPiecesCategory = new Dictionary<PIECE_CATEGORY, int[]>();

        // お邪魔駒
        for (int i = (int)PIECE_CATEGORY.BLOCK; i <= (int)PIECE_CATEGORY.BLOCK + 3; i++)
        {
            // Pre-seeds the four categories starting at BLOCK; other categories at or above BLOCK
            // are added on their first count.
            int[] values = new int[6] { 0, 0, 0, 0, 0, 0 };
            this.m_DestroyedPiecesCategory[(PIECE_CATEGORY)i] = values;
        }

        // 爆弾
        this.m_DestroyedBombCategory = new Dictionary<PIECE_CATEGORY, int[]>();

        for (int i = (int)PIECE_CATEGORY.VERTICAL; i <= (int)PIECE_CATEGORY.AREA; i++)
        {
            int[] values = new int[6] { 0, 0, 0, 0, 0, 0 };
            this.m_DestroyedBombCategory[(PIECE_CATEGORY)i] = values;
        }
    }

    void SetupChestList()
    {
        m_ChestCount = new List<Dictionary<string, int>>();
    }

    public void PieceMatchProcess(Piece target)
    {
        // Clears the hint cache on every match request, then resolves the match in a coroutine so
        // it can wait for the piece to settle.
        PieceUtils.ResetHintCache();
        StartCoroutine(Matching(target));
    }

    IEnumerator Matching(Piece target)
    {
        // Waits at least one frame, then until the piece is no longer moving, then until it is no
        // longer dropping, checked in that order.
        yield return new WaitForEndOfFrame();

        while (target.Status == PIECE_STATUS.MOVING)
        {
            yield return new WaitForEndOfFrame();
        }

        while (target.Status == PIECE_STATUS.DROPING)
        {
            yield return new WaitForEndOfFrame();
        }

        // (-1,-1) means no skipped cell; NormalMatch replaces it with the target's cell when a
        // bomb forms there, so that cell survives DestroyProcess.
        Vector2 skipPos = new Vector2(-1, -1);
        int map_x = (int)target.PositionMap.x;
        int map_y = (int)target.PositionMap.y;
        
        // A color-swapped piece is cleared on its own: with no match lists, DestroyProcess adds
        // its own position, and one combo is counted.
        if (target.IsColorSwapped)
        {
            target.SetStatus(PIECE_STATUS.UNMATCHABLE);
            DestroyProcess(skipPos, target);
            PuzzleManager.instance.ComboProcessor.AddComboCount();
            yield break;
        }

        // An armed NEXT_AREA piece becomes AREA and detonates after its WaitTime plus two drop
        // times, or three if its RemoveDelayCount is positive.
        if (target.Category == PIECE_CATEGORY.NEXT_AREA)
        {
            target.SetStatus(PIECE_STATUS.UNMATCHABLE);
            target.SetCategory(PIECE_CATEGORY.AREA);
            yield return new WaitForSeconds(target.WaitTime);
            int waitcnt = 2;
            if (target.RemoveDelayCount > 0)
            {
                waitcnt = 3;
            }
            yield return new WaitForSeconds(PuzzleManager.DROP_TIME * waitcnt);
            DestroyProcess(skipPos, target);
            PuzzleManager.instance.ComboProcessor.AddComboCount();
            yield break;
        }

        // A SPECIAL_AREA piece loses one life, becomes NEXT_AREA and is cleared as a mixed bomb
        // after its WaitTime plus two drop times.
        if (target.Category == PIECE_CATEGORY.SPECIAL_AREA)
        {
            target.SetStatus(PIECE_STATUS.UNMATCHABLE);
            target.SetCategory(PIECE_CATEGORY.NEXT_AREA);
            target.Life--;
            yield return new WaitForSeconds(target.WaitTime);
            yield return new WaitForSeconds(PuzzleManager.DROP_TIME * 2);
            DestroyProcess(skipPos, target, null, null, true);
            PuzzleManager.instance.ComboProcessor.AddComboCount();
            yield break;
        }

        NormalMatch(skipPos, target);
    }

    void NormalMatch(Vector2 skipPos, Piece target)
    {
        int map_x = (int)target.PositionMap.x;
        int map_y = (int)target.PositionMap.y;

        // Row matches are searched with (type, y, x) and column matches with (type, x, y); the
        // decisions below use their summed counts.
        List<Vector2> rowList = PieceUtils.GetMatchesInRow(target.PieceType, map_y, map_x);
        List<Vector2> columnList = PieceUtils.GetMatchesInColumn(target.PieceType, map_x, map_y);
        int rowCount = rowList.Count;
        int columnCount = columnList.Count;
        int total = rowCount + columnCount;

        // Each matched piece other than the target gets its truncated distance from the target as
        // RemoveOrder, e.g. two cells away gives 2.
        if (rowCount >= 3)
        {
            for (int i = 0; i < rowCount; i++)
            {
                GameObject o = PieceUtils.GetObjectFromList(rowList[i]);

                if (o == null)
                {
                    continue;
                }

                Piece piece = o.GetComponent<Piece>();

                if (piece == null)
                {
                    continue;
                }

                if (piece.PositionMap != target.PositionMap)
                {
                    piece.RemoveOrder = (int)Vector2.Distance(piece.PositionMap, target.PositionMap);
                }
            }
        }

        if (columnCount >= 3)
        {
            for (int i = 0; i < columnCount; i++)
            {
                GameObject o = PieceUtils.GetObjectFromList(columnList[i]);

                if (o == null)
                {
                    continue;
                }

                Piece piece = o.GetComponent<Piece>();

                if (piece == null)
                {
                    continue;
                }

                if (piece.PositionMap != target.PositionMap)
                {
                    piece.RemoveOrder = (int)Vector2.Distance(piece.PositionMap, target.PositionMap);
                }
            }
        }

        // A total of exactly three counts a combo and clears without making a bomb; a total below
        // three does nothing.
        if (total == 3)
        {
            PuzzleManager.instance.ComboProcessor.AddComboCount();
            DestroyProcess(skipPos, target, rowList, columnList);
        }
        else if (total > 3)
        {
            PuzzleManager.instance.ComboProcessor.AddComboCount();

            // 特殊爆弾消す時は爆弾出来ない
            // 爆弾出来ないと上に詰める挙動しないので
            if (target.IsBomb)
            {
                DestroyProcess(skipPos, target, rowList, columnList);
                return;
            }

            // The bomb checks run in order and stop at the first hit: color or area bomb, then a
            // row count of 4 (VERTICAL), then a column count of 4 (HORIZONTAL).
            bool isAreaBomb = ValidAreaBomb(target, rowCount, columnCount);

            if (!isAreaBomb)
            {
                isAreaBomb = ValidBombSetup(target, rowCount);
            }
            
            if (!isAreaBomb)
            {
                isAreaBomb = ValidBombSetup(target, columnCount, false);
            }

            if (isAreaBomb)
            {
                // The target's cell becomes the skip position, so the newly formed bomb piece is
                // not destroyed with the rest.
                skipPos = new Vector2((float)map_x, (float)map_y);
                AudioManager.PlayEffect(AudioConstants.SE(SE.BOMB_SPAWN), 1f, 128);
                BombCreateEffect(rowList, columnList);
            }

            DestroyProcess(skipPos, target, rowList, columnList);
        }
    }

    /// <summary>
    /// If either count is exactly 5 the target becomes a COLOR piece; otherwise a sum of at least 6
    /// makes it an AREA bomb. Counts 5 and 3 give COLOR, and 4 and 2 give AREA.
    /// </summary>
    private bool ValidAreaBomb(Piece target, int colCount, int rowCount)
    {
        bool isAreaBomb = false;

        // 5個もしくは縦横合わせて6個
        //（5*5で生成されたエリア爆弾はこっちに来ますので大規模エリア爆弾として処理して下さい
        if (colCount == 5 || rowCount == 5)
        {
            target.SetPieceType(PIECE_TYPE.COLOR);
            isAreaBomb = true;
        }
        else if (colCount + rowCount >= 6)
        {
            target.ChangeCategory(PIECE_CATEGORY.AREA);
            isAreaBomb = true;
        }

        return isAreaBomb;
    }

    /// <summary>
    /// Only a count of exactly 4 creates a line bomb; 3, or 6 and more, return false.
    /// </summary>
    private bool ValidBombSetup(Piece target, int count, bool isColumn = true)
    {
        bool isSetup = false;
        PIECE_CATEGORY category;

        switch (count)
        {
            case 4:
                category = (PIECE_CATEGORY)((isColumn) ? PIECE_CATEGORY.VERTICAL : PIECE_CATEGORY.HORIZONTAL);
                target.ChangeCategory(category);
                isSetup = true;

                break;
            default:
                break;
        }

        return isSetup;
    }

    public void DestroyProcess(Vector2 skipPos, Piece target, List<Vector2> columnList = null, List<Vector2> rowList = null, bool isMixBomb = false)
    {
        if (columnList == null)
        {
            columnList = new List<Vector2>();
        }

        if (rowList == null)
        {
            rowList = new List<Vector2>();
        }

        List<Vector2> total = new List<Vector2>();
        List<Vector2> bomb = new List<Vector2>();
        Vector2 pos = target.PositionMap;

        foreach (var item in columnList)
        {
            total.Add(item);
        }

        foreach (var item in rowList)
        {
            total.Add(item);
        }

        // The target's own cell is added only when there are no match lists and it is not the skip
        // position, as for color swaps and area bombs.
        if (skipPos != pos && rowList.Count + columnList.Count == 0)
        {
            total.Add(pos);
        }

        // フィーバー時は爆弾を巻き込む
        if (PuzzleManager.instance.IsFever)
        {
            var feverPieces = new List<Vector2>();

            foreach (var item in total)
            {
                feverPieces = feverPieces.Union(PieceUtils.GetFeverPieces(item))
                                         .Distinct()
                                         .ToList();
            }
            
            total = total.Union(feverPieces)
                         .Distinct()
                         .ToList();
        }

        // Captured before the loop because ResetBomb below can change the target's Category, while
        // DetonateByDelay needs the original values.
        PIECE_CATEGORY category = target.Category;
        PIECE_TYPE type = target.PieceType;

        foreach (var item in total)
        {
            // The skipped cell, a newly formed bomb, is neither destroyed nor detonated.
            if (item == skipPos)
            {
                continue;
            }

            GameObject o = PieceUtils.GetObjectFromList(item);

            if (o == null)
            {
                continue;
            }

            Piece piece = o.GetComponent<Piece>();

            if (piece.Status == PIECE_STATUS.DESTROYED)
            {
                continue;
            }

            if (piece.PositionMap != pos)
            {
                piece.RemoveDelayCount = 3;
            }

            // Only pieces with no life left are destroyed, breaking any barricade at that cell; a
            // bomb with life left is not destroyed here.
            if (piece.Life <= 0)
            {
                PieceUtils.BreakBarricade(item);
                piece.DestroyPiece();
            }

            // Each bomb's blast area is merged into one deduplicated list; the bomb is counted as
            // destroyed only when its life is exactly 0, then reset.
            if (piece.IsBomb)
            {
                bomb = bomb.Union(PuzzleManager.instance.Processor.GetBombAffectedPieces(piece.PositionMap, piece.Category, piece.PieceType, piece.RemoveColor, isMixBomb, true))
                           .Distinct()
                           .ToList();

                if (piece.Life == 0)
                {
                    CountDestroyedBomb(piece);
                }

                ResetBomb(piece);
            }
        }

        IEnumerator coroutine = DetonateByDelay(
            target,
            bomb,
            skipPos,
            0,
            category,
            type
        );

        StartCoroutine(coroutine);

        // These clear the caller's own lists, which are passed by reference, so NormalMatch's row
        // and column lists end up empty.
        columnList.Clear();
        rowList.Clear();
    }

    IEnumerator DetonateByDelay(Piece target, List<Vector2> bombs, Vector2 skipPos, int stepDelay, PIECE_CATEGORY target_CATEGORY, PIECE_TYPE target_TYPE)
    {
        // Waits 0.3 seconds unless the target was an AREA bomb or a COLOR piece, which detonate at
        // once.
        if (target_CATEGORY != PIECE_CATEGORY.AREA && target_TYPE != PIECE_TYPE.COLOR)
        {
            yield return new WaitForSeconds(BOMB_EFFECT_DELAY);
        }

        target.DetonateBomb(bombs, skipPos, stepDelay);
    }

    /// <summary>
    /// A bomb with life left loses one and re-arms as NEXT_AREA with RemoveDelayCount 2, e.g. Life
    /// 2 becomes 1; at 0 it reverts to NORMAL.
    /// </summary>
    public void ResetBomb(Piece piece)
    {
        if (piece.Life > 0)
        {
            piece.Life--;
            piece.Category = PIECE_CATEGORY.NEXT_AREA;
            piece.RemoveDelayCount = 2;
        }
        else
        {
            piece.Category = PIECE_CATEGORY.NORMAL;
        }
    }

    public void CountDestroyedPiece(Piece piece)
    {
        PIECE_TYPE type = piece.PieceType;
        PIECE_CATEGORY category = piece.Category;

        if (m_DestroyedPiecesType.ContainsKey(type))
        {
            m_DestroyedPiecesType[type]++;
            // In advent mode a non-bomb piece also adds its type's special value, so a special
            // value of 2 makes one piece count as 3.
            if (PuzzleDataManager.AdventData != null
            && !piece.IsBomb)
            {
                m_DestroyedPiecesType[type] += PuzzleDataManager.AdventData.special[(int)type];
            }
        }

        // Treasure pieces append a copy of their chest fields to the chest list.
        if (piece.IsTreasure)
        {
            Dictionary<string, int> chest = new Dictionary<string, int>();

            chest["hp"] = piece.Chest.hp;
            chest["type"] = piece.Chest.type;
            chest["obj_kind"] = piece.Chest.obj_kind;
            chest["obj_id"] = piece.Chest.obj_id;
            chest["obj_value"] = piece.Chest.obj_value;

            m_ChestCount.Add(chest);
        }

        // Categories at or above BLOCK are tallied per piece type, adding a zeroed array on first
        // use; types at or above DEBUG are not counted.
        if ((int)category >= (int)PIECE_CATEGORY.BLOCK)
        {
            if (m_DestroyedPiecesCategory.ContainsKey(category) == false)
            {
                m_DestroyedPiecesCategory.Add(category, new int[6] { 0, 0, 0, 0, 0, 0 });
            }

            if ((int)type < (int)PIECE_TYPE.DEBUG)
            {
                m_DestroyedPiecesCategory[category][(int)type]++;
            }

        }

        UpdateCondtion();
    }

    public void CountDestroyedBomb(Piece piece)
    {
        PIECE_TYPE type = piece.PieceType;
        PIECE_CATEGORY category = piece.Category;

        // Only VERTICAL through AREA are counted; other categories are ignored.
        if (((int)category >= (int)PIECE_CATEGORY.VERTICAL) && ((int)category <= (int)PIECE_CATEGORY.AREA))
        {
            if (m_DestroyedBombCategory.ContainsKey(category) == false)
            {
                m_DestroyedBombCategory.Add(category, new int[6] { 0, 0, 0, 0, 0, 0 });
            }

            if ((int)type < (int)PIECE_TYPE.DEBUG)
            {
                m_DestroyedBombCategory[category][(int)type]++;
            }

        }
    }

    /// <summary>
    /// In advent mode, the AdventCondition component is looked up once by GameObject name and
    /// cached; it must exist by the first call, since the update runs on the cached reference.
    /// </summary>
    public void UpdateCondtion()
    {
        if (m_IsAdventMode == false)
        {
            return;
        }

        if (m_AdventCondition == null)
        {
            GameObject obj = GameObject.Find("AdventCondition");

            if (obj != null)
            {
                m_AdventCondition = obj.GetComponent<AdventCondition>();
            }
        }

        m_AdventCondition.UpdateCondtion();
    }

    public void CountMixedBomb(SPECIAL_BOMB mixType)
    {
        // NONE is ignored; other kinds get a counter on first use.
        if (mixType == SPECIAL_BOMB.NONE)
        {
            return;
        }

        if (m_MixedBombCount.ContainsKey(mixType) == false)
        {
            m_MixedBombCount.Add(mixType, 0);
        }

        m_MixedBombCount[mixType]++;
    }

    void BombCreateEffect(List<Vector2> columnList, List<Vector2> rowList)
    {
        foreach (var vec in columnList)
        {
            PuzzleManager.instance.EffectManager.PlayBombCreateEffect(new Vector3(vec.x, vec.y, 0));
        }

        foreach (var vec in rowList)
        {
            PuzzleManager.instance.EffectManager.PlayBombCreateEffect(new Vector3(vec.x, vec.y, 0));
        }
    }
}
