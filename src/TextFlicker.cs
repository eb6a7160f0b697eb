/*
 * Makes an Image's tint pulse between Color1 and Color2 on a private copy of its material. A
 * Countdown of Time seconds drives it: its update callback blends the two colors and its end
 * callback flips the direction.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextFlicker : MonoBehaviour {
	public Color Color1 = new Color(0.5f, 0.5f, 0.5f, 1.0f);
	public Color Color2 = Color.white;
	public float Time = 0.5f;

	private bool _1to2 = true;
	private Material mat;
	private Countdown cd;

	void Start () { 
		// Copying the material keeps the tint change off other Images that share it.
		this.mat = (Material)Object.Instantiate  (GetComponent<Image> ().material);
		GetComponent<Image> ().material = this.mat;
		this.cd = new Countdown (this.Time, new NoParameterDel(this.OnTimeEnd), new NoParameterDel(this.OnTimeUpdate));
		cd.Start (false);
	}

	void Update () {
		cd.Update ();
	}

	private void OnTimeEnd () {
		this._1to2 = !this._1to2;
	}

	private void OnTimeUpdate (){
		if (this._1to2) {
			this.mat.SetColor ("_TintColor", Color.Lerp (Color1, Color2, cd.Per));
		} else {
			this.mat.SetColor ("_TintColor", Color.Lerp (Color2, Color1, cd.Per));
		}
	}
	
}
