/// <summary>
/// Applies a fill rate of m_Power to the piece type each subclass constructor selects.
/// </summary>
public class ColorIncidence : PassiveBase
{
    protected PIECE_TYPE m_TargetType;

    public ColorIncidence()
    {
    }

    public override void Setup()
    {
        m_DataManager.SetupFillRate(m_TargetType, m_Power);
    }
}
