/*
 * Hides a particle effect once it finishes. Each frame it deactivates every cached child system
 * that is no longer alive, and if any was, it deactivates its own GameObject. OnEnable reactivates
 * all of them so the effect can be shown again.
 */
using UnityEngine;
using System.Collections.Generic;


public class ParticleAutoHide : MonoBehaviour {
	private List<ParticleSystem> m_ParticleSystem;

	void Awake() {
		// Inactive children are skipped by default, so only systems active at Awake are tracked.
		var particleSystems = GetComponentsInChildren<ParticleSystem>();
		if( particleSystems == null ) {
			this.enabled = false;
		}
		m_ParticleSystem = new List<ParticleSystem>();
		foreach( var prt in particleSystems ) {
			m_ParticleSystem.Add( prt );
		}
	}

	void Validate() {
		var b = true;
		foreach( var prt in m_ParticleSystem ) {
			if( prt.IsAlive( true ) == false ) {
				prt.gameObject.SetActive( false );
				b = false;
			}
		}
		if( !b ) {
			this.gameObject.SetActive( b );
		}
	}

	void OnEnable() {
		Enable( true );
	}

	void Enable( bool flg ) {
		foreach( var prt in m_ParticleSystem ) {
			prt.gameObject.SetActive( flg );
		}
	}

	void Update() {
		Validate();
	}
}
