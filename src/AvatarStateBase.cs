/*
 * Runs a base state machine for an avatar, where a request either takes effect at once or waits in
 * a first-in first-out queue. ServeRequest releases one queued state each time the current state
 * has returned to IDLE. States listed in m_OverrideState skip the queue entirely. Derived classes
 * supply the per-frame update, the animation-end handling and the override setup.
 */
using System.Collections.Generic;

public abstract class AvatarStateBase : Base.Object
{
    public AvatarType AvType
    {
        get; set;
    }
    public BasicView TargetView
    {
        protected get; set;
    }

    public enum State
    {
        IDLE = 0,
        ATTACK,
        DAMAGE,
        WIN,
        LOSE,
        RECOVER,
        SKILL,
        ANIMATING,
    }

    protected State m_State;
    protected State m_LastState;
    Queue<State> m_RequestQueue = new Queue<State>();
    protected State[] m_OverrideState;

    public void Request(State reqState)
    {
        if (IsStateOverride(reqState))
        {
            m_State = reqState;
            return;
        }

        // IDLE is 0 and no state is lower, so the request is taken directly only when the last
        // state is IDLE.
        if (m_LastState <= 0)
        {
            m_State = reqState;
        }
        else
        {
            m_RequestQueue.Enqueue(reqState);
        }
    }

    public void ServeRequest()
    {
        if (m_State != State.IDLE)
        {
            return;
        }

        if (m_RequestQueue.Count <= 0)
        {
            return;
        }

        State nextState = m_RequestQueue.Dequeue();
        m_State = nextState;
    }

    bool IsStateOverride(State state)
    {
        bool result = false;

        // A null override list means no state can jump the queue.
        if (m_OverrideState == null) { return result; }

        for (int loop = 0; loop < m_OverrideState.Length; loop++)
        {
            if (state != m_OverrideState[loop]) { continue; }

            result = true;
            break;
        }

        return result;
    }

    public abstract void StateUpdate();
    public abstract void OnAnimationEnd(object sender, AvatarEventType type, object arg = null);
    protected abstract void SetupOverrides();
}
