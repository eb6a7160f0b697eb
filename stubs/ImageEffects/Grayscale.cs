// Stands in for the Grayscale image effect of Unity's Standard Assets (UnityStandardAssets.ImageEffects):
// a plain component that GrayscaleControl finds and turns on or off; nothing is drawn.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class Grayscale : MonoBehaviour
	{
	}
}
