/// <summary>
/// スコアピースの出現確率上昇
/// </summary>
public class ScorePieceUp : IncidenceUp
{
    public ScorePieceUp()
    {
        // Score pieces are the category whose incidence Setup raises by m_Power.
        m_Incidence =  PIECE_CATEGORY.SCORE;
    }
}
