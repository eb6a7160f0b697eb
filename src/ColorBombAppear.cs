/*
 * Queues m_Power color bombs at random cells as the spawner's start-of-stage bombs, each marked by
 * IsColorBomb rather than a category.
 */
using System.Collections.Generic;

/// <summary>
/// カラーボムをランダムに出現
/// </summary>
public class ColorBombAppear : StartAppear
{
    public ColorBombAppear()
    {
    }

    public override void Setup()
    {
        base.Setup();

        List<PieceData> pieceDatas = new List<PieceData>();
        for (int idx = 0; idx < m_Power; idx++)
        {
            PieceData data = new PieceData();
            data.IsColorBomb = true;
            // Earlier entries are passed so picks try to avoid repeats.
            data.SetRandomIndexNoRepeat(pieceDatas);
            pieceDatas.Add(data);
        }

        PuzzleManager.instance.Spawner.StartAppearBombs = pieceDatas;
    }
}
