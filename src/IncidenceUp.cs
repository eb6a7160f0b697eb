/// <summary>
/// パーセンテージ分ピース出現確率増加
/// </summary>
public class IncidenceUp : PassiveBase {
	/// <summary>
	/// Chosen by subclass constructors; Setup passes it with m_Power to SetupIncidence.
	/// </summary>
	protected PIECE_CATEGORY m_Incidence;

	public IncidenceUp()
	{
	}

	public override void Setup()
	{
		m_DataManager.SetupIncidence(m_Incidence, m_Power);
	}
}
