/*
 * Creates one formula instance per FORMULA enum value, in enum order, by turning each value's name
 * into a class name and instantiating it through MasterData.Utility.
 */
using System.Collections.Generic;

public class FormulaFactory
{
    public FormulaFactory()
    {
    }

    public List<FormulaBase> CreateFormulas()
    {
        List<FormulaBase> results = new List<FormulaBase>();

        foreach (FORMULA item in System.Enum.GetValues(typeof(FORMULA)))
        {
            FormulaBase instance = GetFormulaClass(item.ToString());
            results.Add(instance);
        }

        return results;
    }

    private FormulaBase GetFormulaClass(string className)
    {
        if (className.Equals(string.Empty))
        {
            return new FormulaPiece();
        }

        // The name is lowercased before the PascalCase conversion, and the result must name a
        // FormulaBase subclass.
        className = MasterData.Utility.ToPascalCase(className.ToLower());

        return MasterData.Utility.StringToInstance<FormulaBase>(className);
    }
}
