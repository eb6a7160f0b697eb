/*
 * Sets the bonus seconds TimerStart adds from this skill's power.
 */
using UnityEngine;

/// <summary>
/// タイマータイムの増加 
/// </summary>
public class TimePlus : PassiveBase
{
    public TimePlus()
    {
    }

    public override void Setup()
    {
        PuzzleDataManager.BonusTime = m_Power;
    }
}
