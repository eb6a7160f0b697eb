/// <summary>
/// Returns only the excess of the advent multiplier: score 1000 with bonus 1.5 yields 500, and no
/// positive bonus yields 0.
/// </summary>
public class FormulaSpecialBonus : FormulaBase
{
    public FormulaSpecialBonus()
    {
    }

    public override double Calculate()
    {
        if (m_SpecialBonus <= 0f)
        {
            return 0d;
        }

        return m_CurrentScore * m_SpecialBonus - m_CurrentScore;
    }

    public override string Dump()
    {
        return " 計算式 : totalScore += " + this.Calculate() + "\n";
    }
}
