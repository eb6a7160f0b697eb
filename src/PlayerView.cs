/*
 * A player view that adds a damage effect and an attack blink to BasicView. InitView loads the
 * effect prefab, attaches it at a fixed offset and hides it. Damage re-shows the effect. Attack
 * and Skill start the attack blink before the base motion.
 */
using UnityEngine;

public class PlayerView : BasicView
{
    private const string DAMAGE_EFFECT = "Effects/FontGaRoot";

    private EmissionHandler m_AuraEmission;
    private GameObject m_DamageEffect;

    protected override void InitView()
    {
        base.InitView();

        m_DamageEffect = ResourceManager.LoadPrefab(DAMAGE_EFFECT);
        if (m_DamageEffect == null) {
            // If the prefab fails to load, the field stays null and Damage skips the effect.
            return;
        }

        UIUtil.AddChild(gameObject, m_DamageEffect, -40.0f, 100.0f);
        m_DamageEffect.SetActive(false);
    }

    public override void Idle()
    {
        base.Idle();
    }

    public override void Attack()
    {
        MotionBlinkParam blinks = m_BlinkData.GetBlinkData(MotionType.ATTACK);
        var motion = SetupBlink(blinks);
        motion.Blink();

        base.Attack();
    }

    public override void Skill()
    {
        if (m_AuraEmission != null) {
            // This only runs when an aura emission handler is set.
            m_AuraEmission.EmissionRate = 1.0f;
        }

        MotionBlinkParam blinks = m_BlinkData.GetBlinkData(MotionType.ATTACK);
        var motion = SetupBlink(blinks);
        motion.Blink();

        base.Skill();
    }

    public override void Damage()
    {
        if (m_DamageEffect != null) {
            // Disabling and then enabling the effect re-enables it even while it is still active
            // from an earlier hit.
            m_DamageEffect.SetActive(false);
            m_DamageEffect.SetActive(true);
        }

        base.Damage();
    }
}
