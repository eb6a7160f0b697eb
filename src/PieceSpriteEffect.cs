/*
 * Plays the star animation of a piece-clear effect. Play fires the Animator trigger "Effect"
 * followed by the piece index, and OnDone destroys the parent object that holds the whole effect.
 */
using UnityEngine;

public class PieceSpriteEffect : MonoBehaviour {
	[SerializeField] private GameObject m_Star;

	private int m_EffectIndex;
	private GameObject m_Parent;

	void Awake() {
		m_Parent = transform.parent.gameObject;
	}

	public void Play( int pieceIndex ) {
		m_EffectIndex = pieceIndex;
		this.PlayStar();
	}

	public void PlayStar() {
		// Negative indexes become 0 and others pass unchanged, so index 4 fires "Effect4".
		m_EffectIndex = Mathf.Clamp( m_EffectIndex, 0, m_EffectIndex );
		var triggerName = "Effect";

		if( m_EffectIndex == 100 ) {
			triggerName = "Effect";
		}

		triggerName = triggerName + m_EffectIndex;

		m_Star.GetComponent<Animator>().SetTrigger( triggerName );
	}

	public void OnDone() {
		GameObject.Destroy( m_Parent );
	}
}
