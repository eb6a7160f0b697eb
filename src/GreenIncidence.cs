/// <summary>
/// 開始時の緑ぷにーの出現確率上昇
/// </summary>
public class GreenIncidence : ColorIncidence
{
    public GreenIncidence()
    {
        // Selects green as the piece type whose fill rate gets m_Power.
        m_TargetType = PIECE_TYPE.GREEN;
    }
}
