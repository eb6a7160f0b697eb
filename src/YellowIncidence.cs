/// <summary>
/// 開始時の黄ぷにーの出現確率上昇
/// </summary>
public class YellowIncidence : ColorIncidence
{
    public YellowIncidence()
    {
        // Selects yellow as the piece type whose fill rate gets m_Power.
        m_TargetType = PIECE_TYPE.YELLOW;
    }
}
