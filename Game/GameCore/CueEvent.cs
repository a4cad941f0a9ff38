/*
 * A track event that fires a set number of beats before its own time and tells CueActivated
 * listeners whether the dancer cues are shown.
 */
using UnityEngine;

namespace GameCore
{
    public sealed partial class CueEvent : TrackEventBase
    {
        private int mNbBeatsDifficultyAdj = 5;

        public delegate void CueActivatedHandler(bool _active);
        public static event CueActivatedHandler CueActivated;


        // ------------------------------------------------------
        public CueEvent(float beginTime, int eventId, int nbMarks) : base(beginTime, eventId)
        {   
            // Five beats per mark, so the default of 5 is always replaced: 2 marks give 10 beats.
            mNbBeatsDifficultyAdj = (1 * nbMarks) + (4 * nbMarks);
        }

        public override float HitTime
        {
            // Each beat lasts 60 / Bpm seconds: 5 beats at 120 bpm put the hit 2.5 s before the
            // event time.
            get { return TrackEventTime - (mNbBeatsDifficultyAdj * 60f / Bpm); }
        }

        // ------------------------------------------------------
        public override bool IsDue(float time)
        {
            return time >= HitTime;
        }

        // ------------------------------------------------------
        // A cue entry with a non-zero id shows the dancer cues, one with id 0 hides them.
        public override void Evaluate(float time)
        {
            if (CueActivated != null)
                CueActivated(TrackEventId != 0);
        }

    }
}
