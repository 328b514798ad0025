// Stand-in for the Spine runtime (Spine, Spine.Unity): nothing is drawn. An animation "plays" for
// AnimationState.StandInDuration of game time, then raises Complete (again at each loop end when looping);
// the named events that the host declares for an animation (Engine.RegisterAnimationEvents) are raised
// while it plays, spread evenly over its time before Complete.
using System;
using UnityEngine;

namespace Spine
{
	public class Animation { public string name; }
	public class EventData { public string Name; }

	public class Event
	{
		public EventData data;
		public EventData Data => data;
	}

	public class TrackEntry
	{
		public Animation animation;
		internal bool loop, done;
		internal float time;
		internal int nextEvent;
	}

	public class Skeleton { public void SetToSetupPose() { } }

	public class AnimationState
	{
		public const float StandInDuration = 0.5f;
		public delegate void TrackEntryDelegate(TrackEntry trackEntry);
		public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Spine.Event e);
		public event TrackEntryDelegate Complete;
		public event TrackEntryEventDelegate Event;
		internal readonly object owner;
		internal TrackEntry current;

		internal AnimationState(object owner) { this.owner = owner; }

		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			return current = new TrackEntry { animation = new Animation { name = animationName }, loop = loop };
		}

		public void ClearTracks() { current = null; }

		internal void Update(float delta)
		{
			TrackEntry entry = current;
			if (entry == null || entry.done) return;
			entry.time += delta;
			// Event i of n is raised at (i + 1) / (n + 1) of the time, unless a handler has changed the animation.
			if (Engine.animationEvents.TryGetValue(entry.animation.name, out var names))
				while (current == entry && entry.nextEvent < names.Length && entry.time >= StandInDuration * (entry.nextEvent + 1) / (names.Length + 1))
				{
					string name = names[entry.nextEvent++];
					Event?.Invoke(entry, new Spine.Event { data = new EventData { Name = name } });
				}
			if (current != entry || entry.time < StandInDuration) return;
			if (entry.loop) { entry.time -= StandInDuration; entry.nextEvent = 0; } else entry.done = true;
			Complete?.Invoke(entry);
		}
	}
}

namespace Spine.Unity
{
	public class SkeletonRenderer : MonoBehaviour
	{
		[NonSerialized] public Skeleton skeleton = new Skeleton();
		public virtual void Initialize(bool overwrite) { }
	}

	public class SkeletonAnimation : SkeletonRenderer
	{
		[NonSerialized] Spine.AnimationState _state;

		// Made on first use and owned by this component, so a copied field is never shared.
		public Spine.AnimationState state => _state != null && _state.owner == this ? _state : _state = new Spine.AnimationState(this);
		public string AnimationName => state.current?.animation.name;

		public override void Initialize(bool overwrite) { if (overwrite) _state = null; }

		void Update() { state.Update(Time.deltaTime); }
	}
}
