/*
 * Base for the start-of-stage bomb passives; its Setup does nothing, so subclasses call it and
 * then fill PieceData lists. PieceData holds a bomb's category, color-bomb flag and board cell.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StartAppear : PassiveBase
{
    public class PieceData
    {
        public PIECE_CATEGORY Category;
        public bool IsColorBomb;

        Vector2 index;
        public int IntIndex
        {
            get
            {
                // Flattens the cell as x + y * MaxRow; with MaxRow 6, cell (2, 1) gives 8.
                return (int)index.x + (int)index.y * PuzzleDataManager.MaxRow;
            }
        }

        private bool IsContains(List<PieceData> pieceDatas)
        {
            for (int idx = 0; idx < pieceDatas.Count; idx++)
            {
                if (pieceDatas[idx].IntIndex == this.IntIndex)
                {
                    return true;
                }
            }
            return false;
        }

        public void SetRandomIndexNoRepeat(List<PieceData> pieceDatas)
        {
            // After 20 colliding picks the last one is kept, so a duplicate cell is possible.
            int repCount = 20;
            while (repCount > 0)
            {
                repCount--;
                // x is drawn from [0, MaxColumn) and y from [0, MaxRow).
                index = new Vector2(UnityEngine.Random.Range(0, PuzzleDataManager.MaxColumn), UnityEngine.Random.Range(0, PuzzleDataManager.MaxRow));
                if (!IsContains(pieceDatas))
                {
                    break;
                }
            }
        }
    }

    public StartAppear()
    {

    }

    public override void Setup()
    {
    }
}
