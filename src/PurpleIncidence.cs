/// <summary>
/// 開始時の紫ぷにーの出現確率上昇
/// </summary>
public class PurpleIncidence : ColorIncidence
{
    public PurpleIncidence()
    {
        // Selects purple as the piece type whose fill rate gets m_Power.
        m_TargetType = PIECE_TYPE.PURPLE;
    }
}
