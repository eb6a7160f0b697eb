/*
 * Turns numeric (type, category) pairs into skill logic. The type picks an enum from SKILLS or
 * PASSIVES, the category must be a defined member of it, and the member's lowercased name through
 * ToPascalCase names the class instantiated. Invalid pairs or failed lookups yield ColorBurst or
 * TimePlus.
 */
using UnityEngine;
using System;

/// <summary>
/// スキル生成クラス
/// </summary>
public class SkillFactory
{
    /// <summary>
    /// Indexed by the active type; each entry only supplies its enum type, so type 2 selects
    /// COLOR_CHANGE.
    /// </summary>
    private static object[] SKILLS = 
    {
        SKILL.NONE,
        RANDOM_BURST.NONE,
        COLOR_CHANGE.NONE,
        PIECE_CHANGE.NONE,
        ADDITIVE.NONE,
        FEVER.NONE,
        COLOR_PIECE_CHANGE.NONE,
        COLOR_CHANGE_MULTIPLE.NONE
    };
    /// <summary>
    /// Indexed by the passive type; type 1 selects TIME_PASSIVE.
    /// </summary>
    private static object[] PASSIVES =
    {
        PASSIVE_SKILL.NONE,
        TIME_PASSIVE.NONE,
        SCORE_PASSIVE.NONE,
        COIN_PASSIVE.NONE,
        EXP_PASSIVE.NONE,
        INCIDENCE_PASSIVE.NONE
    };

    public SkillBase CreateSkillLogic(ActiveSkill activeSkill)
    {
        // 無効な場合はキャラクター不在なのでデフォルトスキルを作成する
        if (!activeSkill.IsValid())
        {
            return new ColorBurst();
        }

        string skillClass = GetSkillClass(activeSkill.skill, activeSkill.category, SKILLS);

        if (skillClass.Equals(string.Empty))
        {
            return new ColorBurst();
        }

        return MasterData.Utility.StringToInstance<SkillBase>(skillClass);
    }

    public PassiveBase CreatePassiveLogic(PassiveSkill passiveSkill)
    {
        if (!passiveSkill.IsValid())
        {
            return new TimePlus();
        }

        string skillClass = GetSkillClass(passiveSkill.passive, passiveSkill.category, PASSIVES);

        if (skillClass.Equals(string.Empty))
        {
            return new TimePlus();
        }

        return MasterData.Utility.StringToInstance<PassiveBase>(skillClass);
    }

    /// <summary>
    /// グローバル定数から正しくスキルファイルを取得する
    /// </summary>
    /// <returns></returns>
    private string GetSkillClass(int type, int category, object[] types)
    {
        try
        {
            // A type beyond the array throws IndexOutOfRangeException, which the catch turns into
            // an empty name.
            object instance_type1 = System.Enum.Parse(types[type].GetType(), "NONE");
            Type enumType = instance_type1.GetType();
            // Enum.Parse accepts a numeric string even for undefined values: category 3 becomes
            // value 3 whether or not a member has it, hence the IsDefined check.
            object instance_type2 = Enum.Parse(enumType, category.ToString());
            if (!Enum.IsDefined(enumType, instance_type2))
            {
                throw new ArgumentOutOfRangeException("category", category, enumType.Name);
            }
            return MasterData.Utility.ToPascalCase(instance_type2.ToString().ToLower());
        }
        catch (Exception e)
        {
            Debug.LogError(e.ToString());
            return string.Empty;
        }
    }
}
