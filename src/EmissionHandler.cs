/*
 * Mutes each child particle system at start while remembering its original rate, so callers can
 * later switch them all back on or off together.
 */
using UnityEngine;
using System.Collections.Generic;

public class EmissionHandler : MonoBehaviour {

	private List<ParticleSystem> m_Particles;
	private List<float> m_Rates;

	// Use this for initialization
	void Start () {
		m_Particles = new List<ParticleSystem>();
		m_Rates = new List<float>();
		foreach(Transform child in transform) {
			ParticleSystem p = child.gameObject.GetComponent<ParticleSystem>();
			if(p != null) {
				m_Particles.Add(p);
				m_Rates.Add(p.emissionRate);
				p.emissionRate = 0f;
			}
		}
	}

	public float EmissionRate {
		set {
			int i = 0;
			foreach(ParticleSystem p in m_Particles) {
				// Any nonzero value restores each system's own saved rate rather than using the
				// value itself; m_Rates lines up with m_Particles by position.
				p.emissionRate = value == 0f ? 0f : m_Rates[i++];
			}
		}
	}
}
