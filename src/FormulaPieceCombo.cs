/// <summary>
/// Extra score from the current combo: the rate is 0.1 per started block of ten combos, capped at
/// 1.0, times the running score and truncated to int. Combo 15 gives 0.2, and combo 0 returns 0.
/// </summary>
public class FormulaPieceCombo : FormulaBase
{
    private const float Combo_Phase     = 10f;
    private const float Phase_ScorePlus = 0.1f;
    private const float Max_ScorePlus   = 1.0f;

    public FormulaPieceCombo()
    {
    }

    public override double Calculate()
    {
        int combo = PuzzleManager.instance.ComboProcessor.Combo;

        if (combo == 0)
        {
            return 0d;
        }

        float rate = (int)((combo - 1) / Combo_Phase) + 1;
        rate *= Phase_ScorePlus;

        if (rate > Max_ScorePlus)
        {
          rate = Max_ScorePlus;
        }

        return (int)((double)m_CurrentScore * (double)rate);
    }

    public override string Dump()
    {
        return " 計算式 : ... \n";
    }
}
