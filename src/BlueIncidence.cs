/// <summary>
/// 開始時の青ぷにーの出現確率上昇
/// </summary>
public class BlueIncidence : ColorIncidence
{
    public BlueIncidence()
    {
        // Selects blue as the piece type ColorIncidence.Setup passes to SetupFillRate.
        m_TargetType = PIECE_TYPE.BLUE;
    }
}
