// Stand-in for the Lean Touch input plug-in: only the finger events and the finger values that the
// game's handlers (PieceInput, Gacha) read. Nothing reads a touch screen; the Raise* methods are the
// stand-in's own API, for the start program and the tests to deliver a finger event.
using System;
using UnityEngine;

namespace Lean.Touch
{
	public class LeanFinger
	{
		public Vector2 StartScreenPosition;
		public Vector2 LastScreenPosition;
		public Vector2 ScreenPosition;

		/// <summary>Movement since the last frame.</summary>
		public Vector2 ScreenDelta
		{
			get { return ScreenPosition - LastScreenPosition; }
		}
	}

	public static class LeanTouch
	{
		public static event Action<LeanFinger> OnFingerDown;
		public static event Action<LeanFinger> OnFingerSet;
		public static event Action<LeanFinger> OnFingerUp;
		public static event Action<LeanFinger> OnFingerSwipe;

		public static void RaiseFingerDown(LeanFinger finger) { if (OnFingerDown != null) OnFingerDown(finger); }
		public static void RaiseFingerSet(LeanFinger finger) { if (OnFingerSet != null) OnFingerSet(finger); }
		public static void RaiseFingerUp(LeanFinger finger) { if (OnFingerUp != null) OnFingerUp(finger); }
		public static void RaiseFingerSwipe(LeanFinger finger) { if (OnFingerSwipe != null) OnFingerSwipe(finger); }
	}
}
