// Stands in for the Spine runtime's animation types (Spine.AnimationState, AnimationStateData,
// SkeletonData, Animation, TrackEntry, Skeleton, Event, AtlasPage) as far as the game calls them.
// An animation only has a name and a duration; a track counts time and raises Complete when it
// reaches the end (once, or on every loop when looping).
using System;

namespace Spine
{
	public class Skeleton
	{
		public float R = 1f, G = 1f, B = 1f, A = 1f;
		public bool FlipX;
	}

	public class Animation
	{
		public string Name { get; private set; }
		public float Duration { get; set; }

		public Animation(string name, float duration)
		{
			Name = name;
			Duration = duration;
		}
	}

	public class SkeletonData
	{
		public ExposedList<Animation> Animations = new ExposedList<Animation>();

		public Animation FindAnimation(string name)
		{
			foreach (var a in Animations)
			{
				if (a.Name == name) return a;
			}
			return null;
		}
	}

	public class AnimationStateData
	{
		public SkeletonData SkeletonData { get; private set; }

		public AnimationStateData(SkeletonData data)
		{
			SkeletonData = data;
		}
	}

	public class TrackEntry
	{
		public Animation Animation { get; internal set; }
		public bool Loop { get; internal set; }
		public float Time { get; internal set; }
		public event AnimationState.CompleteDelegate Complete;

		int m_Completed;

		internal void Advance(AnimationState state, int index, float delta)
		{
			if (delta <= 0f || (!Loop && m_Completed > 0)) return;
			Time += delta;
			if (Time < Animation.Duration * (m_Completed + 1)) return;
			m_Completed++;
			if (Complete != null) Complete(state, index, m_Completed);
		}
	}

	public class AnimationState
	{
		public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);

		public AnimationStateData Data { get; private set; }
		readonly ExposedList<TrackEntry> m_Tracks = new ExposedList<TrackEntry>();

		public AnimationState(AnimationStateData data)
		{
			Data = data;
		}

		/// <summary>Replaces what plays on the track; an unknown name throws, as in Spine.</summary>
		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			Animation animation = Data.SkeletonData.FindAnimation(animationName);
			if (animation == null) throw new ArgumentException("Animation not found: " + animationName);
			while (m_Tracks.Count <= trackIndex) m_Tracks.Add(null);
			var entry = new TrackEntry { Animation = animation, Loop = loop };
			m_Tracks.Items[trackIndex] = entry;
			return entry;
		}

		public void Update(float delta)
		{
			for (int i = 0; i < m_Tracks.Count; i++)
			{
				if (m_Tracks.Items[i] != null) m_Tracks.Items[i].Advance(this, i, delta);
			}
		}
	}

	public class Event
	{
	}

	public class AtlasPage
	{
	}
}
