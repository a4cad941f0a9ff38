using System.Collections.Generic;
using UnityEngine;

namespace GameCore
{
    public sealed partial class TrackEventKey : TrackEventBase
    {
      
        private int evalDuration;
        private int trackCounterEventId;
        private int trackSecondaryEventId;

        // Ajusta el evento para que el evaluate dance se hagi cuantos beats antes del beat asignado a esta nota
        public static float NiceBeforeSec;				
        public static float HotBeforeSec;
        public static float MellatroBeforeSec;
        public static float MellatroAfterSec;
        public static float HotAfterSec;
        public static float NiceAfterSec;

		public delegate void ActionTriggeredHandler (MoveGrade _Score, int _ActionId, float _Time);
		public static  event ActionTriggeredHandler ActionTriggered;

        // ------------------------------------------------------
        public TrackEventKey(float beginTime, int eventId) : base(beginTime, eventId)
        {
            EvalDuration = 0;
        }
        
        public int EvalDuration { get { return evalDuration; } set { evalDuration = value; } }
        public int TrackCounterEventId { get { return trackCounterEventId; } set { trackCounterEventId = value; } }
        public int TrackSecondaryEventId { get { return trackSecondaryEventId; } set { trackSecondaryEventId = value; } }

        public override float HitTime
        {
            get { return TrackEventTime + NiceBeforeSec; }
        }

        // ------------------------------------------------------
        // Due once the Nice window it grades has ended, and not before HitTime.
        public override bool IsDue(float time)
        {
            return time >= Mathf.Max(HitTime, TrackEventTime + NiceAfterSec);
        }

        // ------------------------------------------------------
        // The grade is the best one the player reached in the Nice window around the beat: a detector sample
        // reaches a grade when its motion is strong enough for it (MotionDetector.Grades) and its time lies in
        // that grade's window (MellatroBefore/AfterSec inside HotBefore/AfterSec inside NiceBefore/AfterSec).
        public override void Evaluate(float time)
        {
            MoveGrade grade = MoveGrade.Miss;
            foreach (KeyValuePair<float, MoveGrade> sample in Singleton<GameController>.Instance.Detector.Grades(TrackEventId, EvalDuration, TrackEventTime - NiceBeforeSec, TrackEventTime + NiceAfterSec))
            {
                MoveGrade timing = WindowGrade(sample.Key - TrackEventTime);
                MoveGrade reached = sample.Value < timing ? sample.Value : timing;
                if (reached > grade)
                    grade = reached;
            }

            if (ActionTriggered != null)
                ActionTriggered(grade, TrackEventId, time);
        }

        // ------------------------------------------------------
        static MoveGrade WindowGrade(float offset)
        {
            if (offset >= -MellatroBeforeSec && offset <= MellatroAfterSec)
                return MoveGrade.Mellatro;
            if (offset >= -HotBeforeSec && offset <= HotAfterSec)
                return MoveGrade.Hot;
            if (offset >= -NiceBeforeSec && offset <= NiceAfterSec)
                return MoveGrade.Nice;
            return MoveGrade.Miss;
        }
    }
}
