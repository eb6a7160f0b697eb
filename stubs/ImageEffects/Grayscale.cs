// Stands in for the Grayscale image effect of Unity's Standard Assets (UnityStandardAssets.ImageEffects):
// a plain component that keeps its values; nothing is drawn.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class Grayscale : MonoBehaviour
	{
		public Texture textureRamp;
		public float rampOffset;
	}
}
