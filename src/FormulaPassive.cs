/*
 * Score-up multiplier taken once at construction from the puzzle data manager's ScoreUpPercent.
 */
using UnityEngine;

public class FormulaPassive : FormulaBase
{
    int m_ScoreUpPercent;
    float m_ScoreUpValue;

    public FormulaPassive()
    {
        m_ScoreUpPercent = PuzzleManager.instance.DataManager.ScoreUpPercent;
        // The percent becomes a factor: 20 gives 1.2, so Calculate returns the running score times
        // 1.2, while 0 leaves it unchanged.
        m_ScoreUpValue = (float)(m_ScoreUpPercent * 0.01) + 1.0f;
    }

    public override double Calculate()
    {
        return m_CurrentScore * m_ScoreUpValue;
    }

    public override string Dump()
    {
        string dump = "Passive:タイムアップ時に発動する\n";
        string per = "スコアアップ率:{0}%\n";
        dump += string.Format(per, m_ScoreUpPercent);
        dump += string.Format("計算式 : totalScore += totalScore * {0}\n", m_ScoreUpValue);
        return dump;
    }
}
