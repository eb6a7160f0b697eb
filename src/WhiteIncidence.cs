/// <summary>
/// 開始時の白ぷにーの出現確率上昇
/// </summary>
public class WhiteIncidence : ColorIncidence
{
    public WhiteIncidence()
    {
        // Selects white as the piece type whose fill rate gets m_Power.
        m_TargetType = PIECE_TYPE.WHITE;
    }
}
