/*
 * Abstract base for timed track events: each carries a start time and an id set by the
 * constructor, while subclasses define when the event hits, when it is due and how it is evaluated
 * at a given time.
 */
using UnityEngine;

namespace GameCore
{
    public abstract class TrackEventBase
    {
        private float trackEventTime;
        private int trackEventId;

        /// <summary>
        /// Shared by every event; Track assigns it after reading its track file.
        /// </summary>
        public static float Bpm;


        // ------------------------------------------------------
        public float TrackEventTime
        {
            get { return trackEventTime; }
            set { trackEventTime = value; }
        }

        // ------------------------------------------------------
        public int TrackEventId
        {
            get { return trackEventId; }
            set { trackEventId = value; }
        }

        public abstract float HitTime
        {
            get;
        }

        public abstract void Evaluate(float time);
        public abstract bool IsDue(float time);

        // ------------------------------------------------------
        protected TrackEventBase(float beginTime, int eventId)
        {
            this.TrackEventTime = beginTime;
            this.TrackEventId = eventId;
        }
    }
}
