/// <summary>
/// コインの獲得量をパーセンテージ分上昇 
/// </summary>
public class CoinPercentUp : PassiveBase
{
    public CoinPercentUp()
    {
    }

    public override void Setup()
    {
        // Stores the level's power as the coin bonus percentage.
        m_DataManager.CoinUpPercent = m_Power;
    }
}
