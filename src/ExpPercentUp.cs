/// <summary>
/// 経験値の獲得率をパーセンテージ分上昇 
/// </summary>
public class ExpPercentUp : PassiveBase
{
    /// <summary>
    /// The base constructor caches the data manager, and Prepare still reads this skill's power.
    /// </summary>
    public ExpPercentUp()
    {
    }

    public override void Setup()
    {
    }
}
