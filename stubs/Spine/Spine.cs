// Stand-in for the Spine runtime (spine-csharp and spine-unity's SkeletonGraphic): skeleton data with skins and
// animations, a skeleton that wears a skin, and an animation state with tracks, queued entries and events as
// time passes. Nothing is drawn: the skeleton data is a placeholder of names and durations.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Spine
{
    public class ExposedList<T>
    {
        // Exactly as long as the list: no spare slots at its end.
        public T[] Items = new T[0];
    }

    public class Skin
    {
        public string Name { get; }
        public Skin(string name) { Name = name; }
    }

    public class EventData
    {
        public string Name { get; }
        public EventData(string name) { Name = name; }
    }

    public class Event
    {
        public EventData Data { get; }
        public float Time { get; }
        public Event(float time, EventData data) { Time = time; Data = data; }
    }

    public class Animation
    {
        public string Name { get; }
        public float Duration { get; }
        internal readonly Event[] events;

        public Animation(string name, float duration, params Event[] events)
        {
            Name = name;
            Duration = duration;
            this.events = events;
        }
    }

    public class SkeletonData
    {
        internal ExposedList<Skin> skins = new ExposedList<Skin>();
        public ExposedList<Skin> Skins => skins;
        public readonly Animation[] animations;

        // Skin 0 is the default skin.
        public SkeletonData(string[] skinNames, params Animation[] animations)
        {
            skins.Items = skinNames.Select(n => new Skin(n)).ToArray();
            this.animations = animations;
        }
    }

    public class Skeleton
    {
        internal SkeletonData Data { get; }
        public Skin Skin { get; private set; }

        public Skeleton(SkeletonData data) { Data = data; }

        public void SetSkin(string skinName) =>
            SetSkin(Array.Find(Data.skins.Items, s => s.Name == skinName) ?? throw new ArgumentException("Skin not found: " + skinName));

        public void SetSkin(Skin newSkin) => Skin = newSkin;
        /// <summary>
        /// Does nothing here, unlike Spine, where it returns every slot to its setup pose.
        /// </summary>
        public void SetSlotsToSetupPose() { }
    }

    public class TrackEntry
    {
        public Animation Animation { get; internal set; }
        internal bool Loop { get; set; }
        internal float TrackTime { get; set; }
        public float MixDuration { get; set; }

        public float AnimationTime => Loop && Animation.Duration > 0 ? TrackTime % Animation.Duration : Math.Min(TrackTime, Animation.Duration);
    }

    public class AnimationState
    {
        public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Spine.Event e);
        public event TrackEntryEventDelegate Event;

        static readonly Animation empty = new Animation("<empty>", 0);
        readonly SkeletonData data;
        // Each track: its current entry first, then the queued ones.
        readonly SortedDictionary<int, List<TrackEntry>> tracks = new SortedDictionary<int, List<TrackEntry>>();

        public AnimationState(SkeletonData data) { this.data = data; }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop) => Set(trackIndex, Entry(animationName, loop));
        public TrackEntry SetEmptyAnimation(int trackIndex, float mixDuration) => Set(trackIndex, new TrackEntry { Animation = empty, MixDuration = mixDuration });
        /// <summary>
        /// delay is ignored here: the entry starts as soon as the one ahead ends, while Spine uses
        /// delay to time its start.
        /// </summary>
        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay) => Add(trackIndex, Entry(animationName, loop));
        public TrackEntry AddEmptyAnimation(int trackIndex, float mixDuration, float delay) => Add(trackIndex, new TrackEntry { Animation = empty, MixDuration = mixDuration });
        public TrackEntry GetCurrent(int trackIndex) => tracks.TryGetValue(trackIndex, out var q) ? q[0] : null;

        TrackEntry Entry(string name, bool loop) => new TrackEntry
        {
            Animation = Array.Find(data.animations, a => a.Name == name) ?? throw new ArgumentException("Animation not found: " + name),
            Loop = loop
        };

        TrackEntry Set(int trackIndex, TrackEntry entry)
        {
            tracks[trackIndex] = new List<TrackEntry> { entry };
            return entry;
        }

        TrackEntry Add(int trackIndex, TrackEntry entry)
        {
            if (!tracks.TryGetValue(trackIndex, out var q))
                return Set(trackIndex, entry);
            q.Add(entry);
            return entry;
        }

        // Time passes on every track: events fire as their time passes; a one-shot that has ended gives way to the next queued entry.
        public void Update(float delta)
        {
            foreach (var q in tracks.Values.ToArray())
            {
                var entry = q[0];
                float from = entry.TrackTime, to = entry.TrackTime += delta, duration = entry.Animation.Duration;
                foreach (var e in entry.Animation.events)
                    for (float t = e.Time + (entry.Loop && duration > 0 ? MathF.Floor(from / duration) * duration : 0); t <= to; t += entry.Loop && duration > 0 ? duration : float.PositiveInfinity)
                        if (t > from)
                            Event?.Invoke(entry, e);
                // Only a one-shot gives way here, so an entry queued behind a looping one never
                // starts, unlike Spine, which starts it after the loop.
                if (!entry.Loop && to >= duration && q.Count > 1)
                    q.RemoveAt(0);
            }
        }

        internal string Show() => string.Concat(tracks.Select(t => $" {t.Key}:{t.Value[0].Animation.Name}"));
    }
}

namespace Spine.Unity
{
    public class SkeletonGraphic : MonoBehaviour
    {
        public SkeletonData skeletonData;
        public string initialSkinName;
        public float timeScale = 1;
        Skeleton skeleton;
        AnimationState state;

        public SkeletonData SkeletonData => skeletonData;
        public Skeleton Skeleton { get { Initialize(); return skeleton; } }
        public AnimationState AnimationState { get { Initialize(); return state; } }

        // Made on first use, wearing initialSkinName.
        void Initialize()
        {
            if (skeleton != null)
                return;
            skeleton = new Skeleton(skeletonData);
            if (!string.IsNullOrEmpty(initialSkinName))
                skeleton.SetSkin(initialSkinName);
            state = new AnimationState(skeletonData);
        }

        void Update() => state?.Update(Time.deltaTime * timeScale);

        /// <summary>
        /// Empty here, so nothing is drawn; in spine-unity, LateUpdate rebuilds the mesh.
        /// </summary>
        public void LateUpdate() { }

        internal override string Show() => skeleton == null ? "" : " skin=" + skeleton.Skin?.Name + state.Show() + (timeScale == 1 ? "" : " speed=" + timeScale);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SpineAnimation : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SpineSkin : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SpineEvent : Attribute { }
}
