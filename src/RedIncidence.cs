/// <summary>
/// 開始時の赤ぷにーの出現確率上昇
/// </summary>
public class RedIncidence : ColorIncidence
{
    public RedIncidence()
    {
        // Selects red as the piece type whose fill rate gets m_Power.
        m_TargetType = PIECE_TYPE.RED;
    }
}
