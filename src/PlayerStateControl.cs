/*
 * Player state machine. StateUpdate plays the view animation for a pending IDLE, ATTACK, DAMAGE or
 * SKILL and moves to ANIMATING. OnAnimationEnd returns to IDLE when the animation-done event
 * arrives. Unlike the enemy controller, a finished attack here does not request damage on the
 * opponent.
 */
using UnityEngine;

/// <summary>
/// プレイヤーステートコントロール
/// </summary>
public class PlayerStateControl : AvatarStateBase
{

    /// <summary>
    /// プレイヤーのオーバーライドステート
    /// </summary>
    private State[] m_MobOverrideStates = new State[]{State.ATTACK,State.DAMAGE};

    protected override void SetupOverrides()
    {
        m_OverrideState = m_MobOverrideStates;
    }
    
    public override void StateUpdate()
    {
        switch (m_State)
        {
            case State.IDLE:
                m_LastState = m_State;
                m_State = State.ANIMATING;
                ((PlayerView)TargetView).Idle();
                break;

            case State.ATTACK:
                m_LastState = m_State;
                m_State = State.ANIMATING;
                ((PlayerView)TargetView).Attack();
                break;

            case State.DAMAGE:
                m_LastState = m_State;
                m_State = State.ANIMATING;
                ((PlayerView)TargetView).Damage();
                break;

            case State.SKILL:
            m_LastState = m_State;
            m_State = State.ANIMATING;                
            ((PlayerView)TargetView).Skill();
            break;
        }
        
    }

    //アニメーション終了処理
    public override void OnAnimationEnd(object sender, AvatarEventType type, object arg = null)
    {
        if ((int)type != (int)AvatarEventType.ANIMATION_DONE)//状態のアニメーションが終わったのかどうか?
        {
            return;
        }

        // Any finished animation, idle included, re-enters IDLE, so the next StateUpdate plays the
        // idle animation again.
        m_State = State.IDLE;
    }
}
