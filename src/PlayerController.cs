/*
 * Controls a player avatar. It builds a PlayerModel for its index and forwards state requests and
 * animation-end events to its state control. Release drops the model, destroys the view's game
 * object and empties the event list.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerController : AvatarControllerBase
{
    private int m_lastCombo;
    private ComboProcess m_ComboProc;

    public PlayerController() : base()
    {
    }

    /// <summary>
    /// 상태 요청하기.
    /// </summary>
    public override void Request(AvatarStateBase.State req)
    {
        m_StateControl.Request(req);
    }

    protected override AvatarModel CreateModelData()
    {
        return new PlayerModel(m_Index);
    }

    protected override void RegisterEvents()
    {
        m_Events = new List<AvatarEvent>();
        // This handler is the only one registered, and it relays animation-end events to the state
        // control.
        m_Events.Add(OnAnimationEnd);
    }

    protected override void AvatarControlProcess()
    {
        // Pending requests are served before the update, so a state requested earlier takes effect
        // in this same step.
        m_StateControl.ServeRequest();
        m_StateControl.StateUpdate();
    }

    protected override void Release()
    {
        m_Model = null;
        UnityEngine.Object.Destroy(m_View.gameObject);
        m_Events.Clear();
        m_Events = null;
    }

    private void OnAnimationEnd(object sender, AvatarEventType type, object arg = null)
    {
        // Events that arrive while no state control is set are ignored.
        if (m_StateControl == null) {
            return;
        }

        m_StateControl.OnAnimationEnd(sender, type, arg);
    }


    /************************************
       캐릭터 Control Method
    *************************************/

    /// <summary>
    /// 공격하기.
    /// </summary>
    private void Attack()
    {
    }
}
