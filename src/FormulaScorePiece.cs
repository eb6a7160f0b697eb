/*
 * For SCORE-category pieces, plays the score effect and returns the running score itself; any
 * other category returns 0 without the effect.
 */
using UnityEngine;

public class FormulaScorePiece : FormulaBase
{
    public FormulaScorePiece()
    {
    }

    public override double Calculate()
    {
        if (m_Category != PIECE_CATEGORY.SCORE)
        {
            return 0d;
        }

        PuzzleManager.instance.EffectManager.ShowScoreEffect();
        return m_CurrentScore;
    }

    public override string Dump()
    {
        return " 計算式 : スコア駒を消すと totalScore が2倍 \n";
    }
}
