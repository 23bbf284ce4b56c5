// Stand-in for the Unity engine (not Unity's code): pointer events, UnityEvent, the timeline player
// with its tracks and signals, and the namespaces that the scripts only name.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        /// <summary>
        /// Has no Middle value in this stub, unlike Unity, whose InputButton also names the middle
        /// button.
        /// </summary>
        public enum InputButton { Left, Right }

        public InputButton button;
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    /// <summary>
    /// Empty in this stub, so it holds no listeners and has no AddListener or Invoke, unlike
    /// Unity's UnityEvent.
    /// </summary>
    public class UnityEvent
    {
    }
}

namespace UnityEngine.Playables
{
    public enum DirectorWrapMode { Hold, Loop, None }

    public class PlayableAsset : Object
    {
    }

    /// <summary>Plays its timeline from time, advancing with the frames.</summary>
    public class PlayableDirector : Behaviour
    {
        public PlayableAsset playableAsset;
        public DirectorWrapMode extrapolationMode;
        public double time;
        private bool playing;

        public void Play() => playing = true;

        public void Stop()
        {
            playing = false;
            time = 0;
        }

        private void Update()
        {
            if (!playing || !(playableAsset is Timeline.TimelineAsset timeline))
            {
                return;
            }
            double end = time + Time.deltaTime;
            if (end >= timeline.duration && extrapolationMode != DirectorWrapMode.Hold)
            {
                timeline.Fire(time, timeline.duration);
                end -= timeline.duration;
                time = 0;
                playing = extrapolationMode == DirectorWrapMode.Loop;
                if (!playing)
                {
                    return;
                }
            }
            end = Math.Min(end, timeline.duration);
            timeline.Fire(time, end);
            time = end;
        }
    }
}

namespace UnityEngine.Timeline
{
    public class TrackAsset : Playables.PlayableAsset
    {
        public bool muted;
        /// <summary>Each signal's action runs when playing passes its time.</summary>
        public List<(double time, Action action)> signals = new List<(double, Action)>();
    }

    public class TimelineAsset : Playables.PlayableAsset
    {
        public double duration;
        public List<TrackAsset> tracks = new List<TrackAsset>();

        public TrackAsset GetOutputTrack(int index) => tracks[index];

        internal void Fire(double from, double to)
        {
            foreach (var signal in tracks.Where(t => !t.muted).SelectMany(t => t.signals).Where(s => s.time >= from && s.time < to).ToList())
            {
                signal.action();
            }
        }
    }
}

namespace UnityEngine.UI
{
    /// <summary>
    /// Empty in this stub: there is no text property, unlike Unity's Text.
    /// </summary>
    public class Text : Behaviour
    {
    }
}

namespace UnityEngine.Serialization
{
    public class FormerlySerializedAsAttribute : Attribute
    {
    }
}
