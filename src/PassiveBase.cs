/*
 * Base for passive skills: Prepare stores the master and level and reads that level's power, which
 * each subclass's Setup then applies, so Prepare must come first.
 */
using UnityEngine;
using System;

public abstract class PassiveBase : Base.Object {

    protected MasterData.SkillMaster m_Master;
    protected int m_Level;
    protected int m_Power;
    protected PuzzleDataManager m_DataManager;

    public PassiveBase()
    {
        m_DataManager = PuzzleManager.instance.DataManager;
    }

    public void Prepare(MasterData.SkillMaster skill, int level)
    {
        m_Master = skill;
        m_Level = level;
        SetupPower();
    }

    public abstract void Setup();

    private void SetupPower()
    {
        // Level 2 reads property lv2_power by reflection; the (int) unbox needs an int value.
        string powerKey = SkillBase.GetPowerLevels()[m_Level];
        object power = m_Master.GetType().GetProperty(powerKey).GetValue(m_Master, null);

        Debug.Log(m_Master.name + ":" + powerKey + ":" + power.ToString());

        m_Power = (int)power;
    }
}
