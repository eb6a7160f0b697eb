/// <summary>
/// コインピースの出現確率上昇
/// </summary>
public class CoinPieceUp : IncidenceUp
{
    public CoinPieceUp()
    {
        // Category whose incidence IncidenceUp.Setup raises by the level's power.
        m_Incidence = PIECE_CATEGORY.COIN;
    }
}
