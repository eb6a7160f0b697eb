/*
 * An enemy view whose init, idle and attack overrides only pass through to BasicView.
 */
using UnityEngine;

public class EnemyView : BasicView
{
    protected override void InitView()
    {
        base.InitView();
    }

    public override void Idle()
    {
        base.Idle();
    }

    public override void Attack()
    {
        base.Attack();
    }
}
