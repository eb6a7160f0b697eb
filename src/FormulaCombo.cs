/*
 * Multiplies the running score by a combo bonus taken from the combo processor's Max, recomputed
 * on every Calculate and Dump call.
 */
using UnityEngine;

public class FormulaCombo : FormulaBase
{
    const float MIN_COMBO_PLUS = 1.0f;
    const float MAX_COMBO_PLUS = 1.4f;
    const float MUL_OFFSET_PER_COMBO = 0.003f;
    float m_ComboBonus;

    public FormulaCombo()
    {
    }

    public override double Calculate()
    {
        CalculateComboBonus();

        return m_CurrentScore * m_ComboBonus;
    }

    private void CalculateComboBonus()
    {
        ComboProcess comboProcess = PuzzleManager.instance.ComboProcessor;

        // Each combo adds 0.003 to a base of 1.0, clamped to the range 1.0 to 1.4: Max 50 gives
        // 1.15, and Max 200 would give 1.6 but is capped at 1.4.
        m_ComboBonus = comboProcess.Max * MUL_OFFSET_PER_COMBO + 1.0f;
        m_ComboBonus = Mathf.Clamp(m_ComboBonus, MIN_COMBO_PLUS, MAX_COMBO_PLUS);
    }

    public override string Dump()
    {
        CalculateComboBonus();

        string dump = "Combo:スコア計算最後に計算される\n";
        string bonus = "コンボボーナス倍率:{0}%\n";
        dump += "最大コンボ数:" + PuzzleManager.instance.ComboProcessor.Max;
        dump += string.Format(bonus, m_ComboBonus);
        dump += string.Format("計算式 : totalScore = totalScore * {0}\n", m_ComboBonus);
        return dump;
    }
}
