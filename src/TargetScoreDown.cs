/*
 * Lowers the target score when the timer starts and shows a matching effect; both handlers run
 * once, since TimerStart clears OnTimeStart after calling it.
 */
using System;

using MasterData;

/// <summary>
/// ステージ開始時にターゲットスコアを減少
/// </summary>
public class TargetScoreDown : PassiveBase
{
    public TargetScoreDown()
    {
    }

	public override void Setup()
    {
        PuzzleManager.instance.TimeProcessor.OnTimeStart += () =>
        {
            // A power of 15 passes 0.15 and labels the effect -15%.
            PuzzleManager.instance.ScoreProcessor.TargetScoreDownBySkill(m_Power / 100.0f);
        };

        PuzzleManager.instance.TimeProcessor.OnTimeStart += () =>
        {
            PuzzleManager.instance.EffectManager.PlayTargetScoreDownEffect(StaticMonoBehaviour<UserDataManager>.instance.Proxy.Enemies.Count, "-" + m_Power.ToString() + "%");
        };
    }
}
