/// <summary>
/// スコアの獲得量をパーセンテージ分上昇 
/// </summary>
public class ScorePercentUp : PassiveBase
{
    public ScorePercentUp()
    {
    }
	
	public override void Setup()
	{
		// Stores the level's power as the score bonus percentage.
		m_DataManager.ScoreUpPercent = m_Power;
	}
}
