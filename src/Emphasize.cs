/*
 * Shows a UI image cut to one region of its texture. Awake copies the Image's material and builds
 * a category lookup from m_Details. Perform sets the copy's texture scale and offset and activates
 * the object, and Done hides it again.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;


public class Emphasize : MonoBehaviour {
	public enum CATEGORY {
		SCORE,
		COIN
	}
	
	[System.Serializable]
	public struct EmphasizeDetail {
		public CATEGORY category;
		public Vector4 offset;
	}
	
	private Image m_Image;
	private Material m_Mat;
	public EmphasizeDetail[] m_Details;
	private Dictionary<CATEGORY, EmphasizeDetail> m_Emphasizes;
	
	void Awake () {
		m_Image = GetComponent<Image>();
		// A copy, so changing scale and offset affects this Image only and not others that share
		// the material.
		m_Mat = new Material( m_Image.material );
		m_Emphasizes = new Dictionary<CATEGORY, EmphasizeDetail>();
		foreach( var emp in m_Details ) {
			m_Emphasizes[ emp.category ] = emp;
		}
	}
	
	public void Perform( CATEGORY cat ) {
		this.gameObject.SetActive( true );
		// Throws KeyNotFoundException for a category with no entry in m_Details; with duplicate
		// entries the last one wins.
		this.Perform( m_Emphasizes[ cat ].offset );
	}
	
	public void Perform( Vector4 offset ) {
		this.gameObject.SetActive( true );
		// x and y are the texture scale and z and w the offset; for example (0.5, 1, 0.5, 0) shows
		// the right half of the texture.
		var v2_scale = new Vector2( offset.x, offset.y );
		var v2_offset = new Vector2( offset.z, offset.w );
		m_Mat.mainTextureScale = v2_scale;
		m_Mat.mainTextureOffset = v2_offset;
		m_Image.material = m_Mat;
	}
	
	public void Done() {
		this.gameObject.SetActive( false );
	}
}
