/// <summary>
/// 経験値ピースの出現確率上昇
/// </summary>
public class ExpPieceUp : IncidenceUp
{
    public ExpPieceUp()
    {
        // Experience pieces are the category whose incidence Setup raises.
        m_Incidence = PIECE_CATEGORY.EXP;
    }
}
