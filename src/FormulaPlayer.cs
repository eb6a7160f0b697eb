/// <summary>
/// Scales the running score by the user's score_bonus over 1000, so 1200 yields the score times
/// 1.2; a bonus of zero or less returns the score unchanged. Dump prints the scaled bonus with the
/// user level.
/// </summary>
public class FormulaPlayer : FormulaBase
{
    public FormulaPlayer()
    {
    }

    public override double Calculate()
    {
        if (m_Proxy.PuzzleUser.score_bonus <= 0)
        {
            return m_CurrentScore;
        }

        return m_Proxy.PuzzleUser.score_bonus * m_CurrentScore * (double)FormulaBase.INT_TO_FLOAT_OFFSET;
    }

    public override string Dump()
    {
        string dump = "Playerスコアボーナス\n";
        string button = "{0}のスコアボーナス:{1}\n";
        string replace = " 計算式 : totalScore *= {0}\n";
        float scoreBonus = m_Proxy.PuzzleUser.score_bonus * FormulaBase.INT_TO_FLOAT_OFFSET;
        dump += string.Format(button, m_Proxy.UserInfoData.level, scoreBonus);
        dump += string.Format(replace, scoreBonus);
        return dump;
    }
}
