/*
 * Queues m_Power line bombs, each randomly a column or a row bomb, as the spawner's start-of-stage
 * bombs.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 縦列か横列のボムをランダムに出現
/// </summary>
public class LineBombAppear : StartAppear
{
    public LineBombAppear()
    {
    }

    public override void Setup()
    {
        base.Setup();

        List<PieceData> pieceDatas = new List<PieceData>();
        for (int idx = 0; idx < m_Power; idx++)
        {
            PieceData data = new PieceData();
            // Integer Range(0, 10) yields 0 to 9, so values 0 to 4 pick a column bomb: an even
            // split.
            data.Category = (UnityEngine.Random.Range(0, 10) < 5) ? PIECE_CATEGORY.LINE_COL : PIECE_CATEGORY.LINE_ROW;
            data.SetRandomIndexNoRepeat(pieceDatas);
            pieceDatas.Add(data);
        }

        PuzzleManager.instance.Spawner.StartAppearBombs = pieceDatas;
    }
}
