/// <summary>
/// 時間ピース出現確率上昇
/// </summary>
public class TimePieceUp : IncidenceUp
{
    public TimePieceUp()
    {
        // Time pieces are the category whose incidence Setup raises by m_Power.
        m_Incidence =  PIECE_CATEGORY.TIME;
    }
}
