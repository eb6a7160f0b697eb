/*
 * Keeps the Image's material color matched to the Image color every frame, so a color set through
 * setColorForMaterial lasts only until the next Update copies the Image color back.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColorSetForMaterial : MonoBehaviour {

	private Image m_Img;
	private Material m_Mat;
	private Color m_Color;
	// Use this for initialization
	void Start () {
		m_Mat = gameObject.GetComponent<Image>().material;
		m_Img = gameObject.GetComponent<Image>();
	}

	// Update is called once per frame
	void Update () {
		m_Mat.color = m_Img.color;
	}

	public void setColorForMaterial(float r, float g, float b, float a) {
		m_Color.r = r;
		m_Color.g = g;
		m_Color.b = b;
		m_Color.a = a;
		m_Mat.color = m_Color;

	}

}
