/*
 * Shared Perform for active skills that play the mob cut-in. The game and timer are halted while
 * the cut-in plays; its end callback resumes the game, runs m_SkillAction and hides the hint. One
 * second later the cover is hidden, the timer resumes, bonus time is added, input is unlocked and
 * onSkillOver is called.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ApiData;

public class SkillBridge : SkillBase
{
    private const int TIME_ADDITION_BY_SKILL = 2;
    protected System.Action m_SkillAction;

    public override void Perform(NoParameterDel onSkillOver)
    {
        m_PuzzleManager = PuzzleManager.instance;

        float baseTime = m_PuzzleManager.CutinProcessor.Play(
            CutinProcess.CUTIN.MOB,
            () =>
            {
                // カットイン終了後の処理

                // ゲーム状態の解除
                m_PuzzleManager.GlobalResume();
                m_PuzzleManager.TimeProcessor.Pause();
                // The timer stays paused and input locked until the delayed block below releases
                // them.
                m_PuzzleManager.InputManager.Lock();

                // 解除や時間増加の処理は少し間をあけて
                StaticMonoBehaviour<AutoTimer>.instance.AddDelay(1.0f, () =>
                {
                    HideCover();
                    m_PuzzleManager.TimeProcessor.Resume();
                    TimeAdd();
                    m_PuzzleManager.InputManager.UnLock();
                    if (onSkillOver != null)
                    {
                        onSkillOver();
                    }
                });

                // Runs synchronously inside the cut-in callback, so the skill's effect starts
                // before the one-second delayed block.
                if (m_SkillAction != null)
                {
                    m_SkillAction();
                }

                PieceUtils.HideHint();
            }
        );

        // カットイン演出が流れる場合、ゲームを間で停止する
        if (baseTime > 0)
        {
            m_PuzzleManager.GlobalHalt();
            m_PuzzleManager.TimeProcessor.Pause();
        }

        // Plays as soon as Perform is called, whether or not a cut-in runs.
        AudioManager.PlayEffect(AudioConstants.SE(SE.SKILL_JG));
    }

    protected void HideCover()
    {
        m_PuzzleManager.SkillProcessor.CoverUnaffctedPiece(false);
    }

    protected bool IsIndexExists(Vector2 index, List<Vector2> list)
    {
        // Unity's Vector2 == tolerates tiny float differences, so near-equal indices count as
        // present.
        int exists = list.FindIndex(x => x == index);
        return exists >= 0;
    }

    protected void TimeAdd()
    {
        // Example: a top time_loss of 1 gives player TOP 2 - 1 = 1 second; a loss of 2 or more
        // adds zero or negative time.
        int timeAddValue = TIME_ADDITION_BY_SKILL;
        Intimidation best = PuzzleDataManager.IntimidationData;
        if (best != null
            && best.time_loss != null)
        {
            switch ((AvatarPosition)m_PlayerIndex)
            {
                case AvatarPosition.TOP:
                    timeAddValue -= best.time_loss.top;
                    break;
                case AvatarPosition.BOTTOM:
                    timeAddValue -= best.time_loss.bottom;
                    break;
                default:
                    timeAddValue -= best.time_loss.front;
                    break;
            }
        }

        m_PuzzleManager.TimeProcessor.TimeAddition(timeAddValue);

        PuzzleManager.instance.EffectManager.ShowTimeAddEffect(timeAddValue);
    }
}
