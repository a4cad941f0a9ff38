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

		public delegate void ActionTriggeredHandler (Source _Score, int _ActionId, float _Time);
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
    }
}
