/*
 * Turns grayscale image effects on or off together. Awake gathers the Grayscale components found
 * at that moment and switches them off. SwitchOn then sets each one's enabled flag, except on
 * objects whose tag is listed in ExclusiveTags.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class GrayscaleControl : MonoBehaviour {
	private Grayscale[]		m_grayscaleComps;
	public List<string>	ExclusiveTags;

	void Awake () 
	{
		m_grayscaleComps	= FindObjectsOfType(typeof(Grayscale)) as Grayscale[];

		SwitchOn( false );
	}

	public void SwitchOn( bool flag )
	{
		for( int cp = m_grayscaleComps.Length, i = 0; i < cp; i++ )
		{
			if( IsExclusive( m_grayscaleComps[ i ].tag ) )
			{
				continue;
			}
			m_grayscaleComps[ i ].enabled	= flag;
		}
	}

	private bool IsExclusive( string tag )
	{
		// A null list excludes nothing.
		if (ExclusiveTags == null) {
			return false;
		}

		return ExclusiveTags.Contains( tag );
	}

}
