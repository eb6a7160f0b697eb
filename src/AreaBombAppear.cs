/*
 * Queues m_Power area bombs at random cells as the spawner's start-of-stage bombs; a power of 3
 * gives three AREA entries.
 */
using System.Collections.Generic;

/// <summary>
/// 範囲ボムをランダムに出現
/// </summary>
public class AreaBombAppear : StartAppear
{
    public AreaBombAppear()
    {
    }

    public override void Setup()
    {
        base.Setup();

        List<PieceData> pieceDatas = new List<PieceData>();
        for (int idx = 0; idx < m_Power; idx++)
        {
            PieceData data = new PieceData();
            data.Category = PIECE_CATEGORY.AREA;
            // Passing earlier entries makes each pick try to avoid cells already taken.
            data.SetRandomIndexNoRepeat(pieceDatas);
            pieceDatas.Add(data);
        }

        PuzzleManager.instance.Spawner.StartAppearBombs = pieceDatas;
    }
}
