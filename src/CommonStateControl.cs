/*
 * Runs a two-state loop for a common avatar. In IDLE, an update switches to ANIMATING and plays
 * the view's idle motion. An animation-done event then returns it to IDLE, so idle replays after
 * each finished animation.
 */
using UnityEngine;

public class CommonStateControl : AvatarStateBase
{
    private AvatarStateBase.State[] m_CommonOverrideStates = new AvatarStateBase.State[1];

    protected override void SetupOverrides()
    {
        m_OverrideState = m_CommonOverrideStates;
    }

    public override void StateUpdate()
    {
        switch (m_State) {
            case AvatarStateBase.State.IDLE:
                m_LastState = m_State;
                // The state moves to ANIMATING before Idle is called, so later updates do nothing
                // until the end event arrives.
                m_State = AvatarStateBase.State.ANIMATING;
                (TargetView as CommonView).Idle();
                break;

            case AvatarStateBase.State.ANIMATING:
                break;
        }
    }

    public override void OnAnimationEnd(object sender, AvatarEventType type, object arg = null)
    {
        if (type != AvatarEventType.ANIMATION_DONE) {
            return;
        }

        m_State = AvatarStateBase.State.IDLE;
    }
}
