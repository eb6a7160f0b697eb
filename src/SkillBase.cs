/*
 * Base for active skills. Prepare records the master, level and player index, sets that player's
 * entry in the shared static gauge maximums from the level's charge value plus any position-based
 * charge-up, then reads the level's power into m_Power. Subclasses implement Perform and call the
 * given callback when done.
 */
using UnityEngine;
using ApiData;

public abstract class SkillBase : Base.Object
{
    // カバー戻し時間
    public const float SKILL_COVER_HIDING_TIME = 1.0f;
    protected PuzzleManager m_PuzzleManager;
    protected MasterData.SkillMaster m_Master;
    protected int m_Level;
    protected int m_Power;
    protected int m_PlayerIndex = 0;

    public SkillBase()
    {
        m_PuzzleManager = PuzzleManager.instance;
    }

    /// <summary>
    /// スキル演出の基本格納クラス
    /// </summary>
    public abstract void Perform(NoParameterDel onSkillOver);

    /// <summary>
    /// Index 0 is a placeholder so a level from 1 to 6 indexes its own key directly; level 4 gives
    /// lv4_charge and lv4_power.
    /// </summary>
    private static string[] ChargeLevels = { string.Empty, "lv1_charge", "lv2_charge", "lv3_charge", "lv4_charge", "lv5_charge", "lv6_charge" };
    private static string[] PowerLevels = { string.Empty, "lv1_power", "lv2_power", "lv3_power", "lv4_power", "lv5_power", "lv6_power" };
    public static string[] GetPowerLevels()
    {
        return PowerLevels;
    }

    public void Prepare(MasterData.SkillMaster skill, int level, int playerIndex)
    {
        m_Master = skill;
        m_Level = level;
        m_PlayerIndex = playerIndex;
        SetupGauge();
        SetupPower();
    }

    private void SetupGauge()
    {
        string powerKey = ChargeLevels[m_Level];
        object gauge = m_Master.GetType().GetProperty(powerKey).GetValue(m_Master, null);

        // スキル発動に必要なゲージ量設定
        PuzzleDataManager.GaugeMaxValue[m_PlayerIndex] = (int)gauge;

        // Runs after the assignment above, since the charge-up is added onto that stored maximum.
        SetupChargeUpIntimidation();
    }

    private void SetupPower()
    {
        string powerKey = PowerLevels[m_Level];
        object power = m_Master.GetType().GetProperty(powerKey).GetValue(m_Master, null);

        Debug.Log(m_Master.name + ":" + powerKey + ":" + power.ToString());

        m_Power = (int)power;
    }

    private void SetupChargeUpIntimidation()
    {
        // Without intimidation data or without a charge_up entry, the maximum stays at the master
        // value.
        if (PuzzleDataManager.IntimidationData == null)
        {
            return;
        }

        IntimidationData data = PuzzleDataManager.IntimidationData.charge_up;
        if (data == null)
        {
            return;
        }

        int charge = 0;
        switch ((AvatarPosition)m_PlayerIndex)
        {
            case AvatarPosition.TOP:
                charge = data.top;
                break;
            case AvatarPosition.BOTTOM:
                charge = data.bottom;
                break;
            default:
                charge = data.front;
                break;
        }

        // Example: lv3_charge 80 with a top charge-up of 5 makes player TOP's maximum 85; any
        // position other than TOP or BOTTOM uses front.
        PuzzleDataManager.GaugeMaxValue[m_PlayerIndex] += charge;
    }
}
