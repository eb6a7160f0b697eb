/*
 * Enemy state machine. StateUpdate turns a pending IDLE, ATTACK, DAMAGE or LOSE into ANIMATING,
 * plays the matching view animation and remembers the state in m_LastState. When the view reports
 * the animation done, a finished attack requests damage on the opponent. The state then returns to
 * IDLE, except after LOSE, where it stays ANIMATING.
 */
using UnityEngine;

/// <summary>
/// 敵ステートコントローラー
/// </summary>
public class EnemyStateControl : AvatarStateBase
{
	/// <summary>
	/// 敵が討伐されたら一度だけ呼ばれるコールバック
	/// </summary>
	public NoParameterDel OnEnemyDead;
	
	/// <summary>
    /// 再生OverrideState
    /// </summary>
    private State[] m_ReigenOverrideStates = new State[]{State.ATTACK,State.DAMAGE};

    protected override void SetupOverrides()
    {
        m_OverrideState = m_ReigenOverrideStates;
    }

	public override void StateUpdate()
    {
        switch (m_State)
        {
            case State.IDLE:
                m_LastState = m_State;
                m_State = State.ANIMATING;
                ((EnemyView)TargetView).Idle();
                break;

                case State.ATTACK:
                m_LastState = m_State;
                m_State = State.ANIMATING;
                ((EnemyView)TargetView).Attack();
                break;

            case State.DAMAGE:
                m_LastState = m_State;
                m_State = State.ANIMATING;
                ((EnemyView)TargetView).Damage();
                break;

            case State.LOSE:
                m_LastState = m_State;
                m_State = State.ANIMATING;
                ((EnemyView)TargetView).TimeScale = 1f;
				
                // With int bounds Random.Range excludes the maximum, so the pattern is 0, 1 or 2.
                int playPattern = UnityEngine.Random.Range(0, 3);

				// The death callback runs before the lose animation is set up and started.
				if (OnEnemyDead != null)
					OnEnemyDead();
                ((EnemyView)TargetView).Setup(0, (MotionStyle)playPattern,false).Lose();
                break;
        }
    }

    public override void OnAnimationEnd(object sender, AvatarEventType type, object arg = null)
    {
        // Other event types are ignored.
        if ((int)type != (int)AvatarEventType.ANIMATION_DONE)//状態のアニメーションが終わったのかどうか?
        {
            return;
        }

	    if (m_LastState == State.LOSE)
	    {
		    return;
	    }
	    
        if (m_LastState == State.ATTACK)
        {
            //対戦相手のアバターにダメージモーションをリクエストする
            AvatarManager.instance.GetOpponent(AvType).Request(State.DAMAGE);
            TargetView.PlaySE(SE.PUNCH_DMG);
        }

        m_State = State.IDLE;
    }
}
