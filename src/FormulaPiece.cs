/*
 * Base score per cleared piece: 100 times the 1000 offset, so Calculate always returns 100000 and
 * ignores Setup.
 */
using UnityEngine;

public class FormulaPiece : FormulaBase
{
    const float SCORE_PER_PIECE = 100f;
    
    public FormulaPiece()
    {
    }

    public override double Calculate()
    {
        return SCORE_PER_PIECE * FLOAT_TO_INT_OFFSET;
    }

    public override string Dump()
    {
        return " 計算式 : totalScore = 100 * 駒 \n";
    }
}
