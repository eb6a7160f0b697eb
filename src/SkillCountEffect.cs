/*
 * Shows a skill count animation. Play picks one of four values by index and fires the matching
 * Animator trigger. PlayCountAnimation and OnFinish set the matching number display, and OnFinish
 * also resets the Animator and hides the object.
 */
using UnityEngine;

public class SkillCountEffect : MonoBehaviour {
	private const string PREFIX = "count_";
	private const string RESET = "reset";
	private const int UP_AMOUNT = 5;

	[SerializeField] private Animator m_Animator;
	[SerializeField] private NumberManager[] m_Numbers;

	private int m_Index;
	private int[] m_Values = new int[]{ 25, 50, 75, 100 };

	public void Play( int index ) {
		m_Index = index;
		this.gameObject.SetActive( true );
		// Index 2 fires "count_75"; an index outside 0 to 3 throws.
		m_Animator.SetTrigger( PREFIX + m_Values[ index ] );
	}

	public void PlayCountAnimation() {
		m_Numbers[ m_Index ].Value = m_Values[ m_Index ];
	}

	public void OnFinish() {
		if( m_Index < m_Numbers.Length ) {
			// For index 2 this leaves 70 on the display.
			m_Numbers[ m_Index ].Value = m_Values[ m_Index ] - UP_AMOUNT;
		} else {
			m_Numbers[ m_Index ].Value = UP_AMOUNT;
		}
		m_Animator.SetTrigger( RESET );
		this.gameObject.SetActive( false );
	}
}
