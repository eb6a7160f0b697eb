/*
 * Contributes nothing: Calculate returns 0 and Dump an empty string.
 */
using UnityEngine;

public class FormulaCritical : FormulaBase
{
    public FormulaCritical()
    {
    }

    public override double Calculate()
    {
        return 0;
    }

    public override string Dump()
    {
        return string.Empty;
    }
}
