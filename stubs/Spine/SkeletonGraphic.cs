// Stands in for the Spine runtime's UI renderer (Spine.Unity.SkeletonGraphic), its colour helpers
// (SkeletonExtensions) and the SpineAnimation inspector attribute. Nothing is drawn: the component
// keeps its skeleton and animation state and advances the state each frame by Time.deltaTime
// times timeScale, so track Complete events fire as the animations end.
using UnityEngine;

namespace Spine.Unity
{
	public class SkeletonGraphic : MonoBehaviour
	{
		public float timeScale = 1f;
		public bool startingLoop;

		Skeleton m_Skeleton = new Skeleton();
		AnimationState m_State = new AnimationState(new AnimationStateData(new SkeletonData()));

		public Skeleton Skeleton { get { return m_Skeleton; } }
		public AnimationState AnimationState { get { return m_State; } }

		void Update()
		{
			m_State.Update(Time.deltaTime * timeScale);
		}
	}

	public static class SkeletonExtensions
	{
		public static Color GetColor(this Skeleton s)
		{
			return new Color(s.R, s.G, s.B, s.A);
		}

		public static void SetColor(this Skeleton s, Color color)
		{
			s.R = color.r; s.G = color.g; s.B = color.b; s.A = color.a;
		}
	}

	/// <summary>Marks a field as holding an animation name; only read by the Unity inspector.</summary>
	[System.AttributeUsage(System.AttributeTargets.Field)]
	public class SpineAnimationAttribute : System.Attribute
	{
		public SpineAnimationAttribute(string startsWith, string dataField)
		{
		}
	}
}
