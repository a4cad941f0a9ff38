/*
 * Plays a song's audio and turns its playback into game events. On load it pauses the audio and
 * parses the track file into the controller's TrackData. It takes the BPM from that data and
 * queues keyframe and cue events on a TrackEventPlayer. While the audio plays, Update derives the
 * beat from the audio time and raises the static OnBeat once per new beat. A coroutine started by
 * PlayTrack raises OnTrackEnd at the clip end, and a flag set by PauseTrack makes Update re-pause
 * audio that is playing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameCore;

public class Track : MellatroMonoBehaviour
{
    public delegate void TrackEndHandler();
    public delegate void BeatHandler(int beat);

    public static event TrackEndHandler OnTrackEnd;
    public static event BeatHandler OnBeat;

    /// <summary>
    /// When true, no TrackEventPlayer is looked up and an empty string is parsed instead of
    /// TrackFile.
    /// </summary>
    bool _fake = false;
    public TextAsset TrackFile;

    private int mCurrBeat;
    public int CurrBeat
    {
        get { return mCurrBeat; }
        protected set { mCurrBeat = value; }
    }

    private int mLastBeat;
    private float mBPM;
    public float BPM
    {
        get { return mBPM; }
        protected set { mBPM = value; }
    }

    public TrackEventPlayer AnnotPlayer;			// component that will play all events to their respective consumers (sfx, dancer, dancer cues & lighting)

    public float NiceBeforeSec;				// color correction param start before euphoria reached
    public float HotBeforeSec;				// color correction param start before euphoria reached
    public float MellatroBeforeSec;            // Performance Screen Display

    public float MellatroAfterSec;             // Performance Screen Still
    
    public float HotAfterSec;				// color correction param start after euphoria reached
    public float NiceAfterSec;              // color correction param start after euphoria reached

    float mTotalDuration;
    /// <summary>
    /// Set by PauseTrack and cleared by PlayTrack; while it is set, Update pauses any audio it
    /// finds playing.
    /// </summary>
    bool mPausedFromCode;

    private AudioSource lAudioSource = null;
    private void Awake()
    {
        // Copies the inspector timing offsets into TrackEventKey's static fields, so every
        // keyframe event shares the values of the last Track to wake.
        TrackEventKey.NiceBeforeSec = NiceBeforeSec;
        TrackEventKey.HotBeforeSec = HotBeforeSec;
        TrackEventKey.MellatroBeforeSec = MellatroBeforeSec;
        TrackEventKey.MellatroAfterSec = MellatroAfterSec;
        TrackEventKey.HotAfterSec = HotAfterSec;
        TrackEventKey.NiceAfterSec = NiceAfterSec;
        CurrBeat = 0;
        // -1 lets beat 0 raise OnBeat on the first update, since a beat is raised only when it
        // exceeds mLastBeat.
        mLastBeat = -1;
        mTotalDuration = 1.0f;
        lAudioSource = base.GetComponent<AudioSource>();
    }

    protected override void PreLoadStart()
    {
    }

    protected override void PostLoadStart()
    {
        // Audio stays paused until PlayTrack, and the static Bpm is set only after ReadTrackFile
        // has filled BPM.
        PauseTrack();
        if (!_fake)
        {
            AnnotPlayer = GameObject.Find("GameMode").GetComponent("TrackEventPlayer") as TrackEventPlayer;
        }
        ReadTrackFile();
        TrackEventBase.Bpm = BPM;
    }

    // ------------------------------------------------------
    public void StopTrack()
    {
        lAudioSource.time = 0.0f;
        lAudioSource.Stop();
        mLastBeat = -1;
        CurrBeat = 0;

        // A coroutine started by name must be stopped by the same name; left running, it could
        // raise OnTrackEnd for a stopped track.
        StopCoroutine("WaitTrackEnd");
    }

    // ------------------------------------------------------
    public void PlayTrack()
    {
        PlayTrack(true);
    }

    // ------------------------------------------------------
    public void PlayTrack(bool _listen)
    {
        lAudioSource.volume = GameCore.Singleton<GameCore.AudioSettings>.Instance.GetVolume(GameCore.SoundKind.MUSIC);
        lAudioSource.Play();
        if (_listen)
        {
            StartCoroutine("WaitTrackEnd");
        }

        mPausedFromCode = false;
    }

    // ------------------------------------------------------
    public void PauseTrack()
    {
        lAudioSource.Pause();

        StopCoroutine("WaitTrackEnd");
        mPausedFromCode = true;
    }

    // ------------------------------------------------------
    public void SeekTrack(float seek)
    {
        // Seeks closer than 0.05 s to the current time are ignored, and targets at or past the
        // clip length are dropped; at time 10.00, a seek to 10.03 does nothing.
        if (Mathf.Abs(lAudioSource.time - seek) > 0.05f)
        {
            if (seek < lAudioSource.clip.length)
                lAudioSource.time = seek;
        }
    }

    // ------------------------------------------------------
    private IEnumerator WaitTrackEnd()
    {
        // The first loop waits for playback to leave time zero; the second waits while the time is
        // strictly inside the clip, so reaching the end or dropping back to zero ends it.
        while (lAudioSource.time <= float.Epsilon)
        {
            yield return null;
        }

        while ((lAudioSource.clip != null) && (lAudioSource.time > float.Epsilon) && (lAudioSource.time < lAudioSource.clip.length - float.Epsilon))
        {
            yield return null;
        }

		if(lAudioSource.clip != null)
		{
            OnTrackEnd();
		}
	}

    // ------------------------------------------------------
    private void Update()
    {
        //No lo dejing fer l'update fins que el joc estigui ready
        if (!IsReady)
            return;

        if (lAudioSource.isPlaying)
        {
            if (mPausedFromCode)
                PauseTrack();
            else
                UpdateBeat();
        }
    }

    // ------------------------------------------------------
    private void UpdateBeat()
    {
        float currTime = lAudioSource.time;
        // Example: at 2.6 s and BPM 120, 2.6 × 120 / 60 = 5.2 truncates to beat 5. A frame that
        // jumps several beats raises only the latest one, and after a backward seek no beat fires
        // until the old maximum is passed.
        CurrBeat = (int)(currTime * BPM / 60.0f);

        if (CurrBeat > mLastBeat)
        {
            mLastBeat = CurrBeat;
            if (OnBeat != null)
                OnBeat(CurrBeat);
        }
    }

    // ------------------------------------------------------
    public void ReadTrackFileDynamic()
    {
        ReadTrackFileFromBeat(0, 0, true);
        mLastBeat = -1;
    }

    // ------------------------------------------------------s
    private void ReadTrackFile()
    {
        ReadTrackFileFromBeat(0, 0, false);
    }

    // ------------------------------------------------------
    private void ReadTrackFileFromBeat(int _beat, int _offset, bool _repeat)
    {
        int nbEvents = 0;
        int nbCues = 0;

        if (AnnotPlayer != null)
        {
            // Every read replaces the player's queued events, even when the method returns early
            // below.
            AnnotPlayer.ClearAllEvents();
        }

        TrackData track_data = GameCore.Singleton<GameCore.GameController>.Instance.GetTrackData();
        if (track_data == null)
        {
            return;
        }

        if (!_fake)
        {
            if (TrackFile == null)
                return;
            track_data.ReadTrackFile(TrackFile.text);
        }
        else {
            track_data.ReadTrackFile(string.Empty);
        }
        BPM = track_data.RythmBPM;

        // Read keyframe events
        if (AnnotPlayer != null)
        {
            if (track_data.Partition != null)
            {
                if (track_data.NbKeyframes > 0)
                {
                    // Beat counts are rounded to the nearest whole: LengthSec 30 with BeatPeriod
                    // 0.5 gives 60, and a 95 s clip gives nbMaxBeats 190.
                    int nbBeats = (int)(track_data.LengthSec / track_data.BeatPeriod + 0.5f);
                    int nbMaxBeats = (int)(lAudioSource.clip.length / track_data.BeatPeriod + 0.5f);

                    int initialOffset = _offset;
                    // Repeat mode tiles the keyframe pattern across the clip, shifting each pass
                    // by nbBeats beats until the shift wraps past the clip.
                    if (_repeat)
                    {
                        bool completed_clip = false;

                        do
                        {
                            int nb_keyframes = 0;
                            for (int i = _beat; nb_keyframes < track_data.NbKeyframes && i < track_data.Partition.Length; i++)
                            {
                                if (track_data.Partition[i] != null)
                                {
                                    TrackEventKey trackEventCopy = null;

                                    nb_keyframes++;
                                    // Shifted passes add copies that carry all three ids, so the
                                    // partition's own events keep their times; the unshifted pass
                                    // adds the partition entries themselves.
                                    if (_offset != 0)
                                    {
                                        trackEventCopy = new TrackEventKey(track_data.Partition[i].TrackEventTime, track_data.Partition[i].TrackEventId);
                                        trackEventCopy.TrackCounterEventId = track_data.Partition[i].TrackCounterEventId;
                                        trackEventCopy.TrackSecondaryEventId = track_data.Partition[i].TrackSecondaryEventId;
                                        trackEventCopy.TrackEventTime += _offset * track_data.BeatPeriod;
                                        // A shifted time beyond the clip length wraps to the start
                                        // and marks the clip as covered.
                                        if (trackEventCopy.TrackEventTime > lAudioSource.clip.length)
                                        {
                                            trackEventCopy.TrackEventTime -= lAudioSource.clip.length;
                                            completed_clip = true;
                                        }
                                    }
                                    else {
                                        trackEventCopy = track_data.Partition[i];
                                    }

                                    // Once the clip is covered, partition indexes above the
                                    // starting offset are no longer added, which ends this pass.
                                    if (completed_clip && i > initialOffset)
                                        break;

                                    AnnotPlayer.AddEvent(trackEventCopy);
                                    nbEvents++;
                                }
                            }
                            _offset += nbBeats;
                            // Example with 60 and 190: the shifts run 0, 60, 120 and 180, then 240
                            // exceeds 190, which ends the loop and leaves _offset at 50.
                            if (_offset > nbMaxBeats)
                            {
                                completed_clip = true;
                                _offset = _offset % nbMaxBeats;
                            }
                        } while (!completed_clip);
                    }
                    else {
                        int nb_keyframes = 0;
                        // Without repeat, the first NbKeyframes non-null entries from _beat are
                        // added once, unshifted.
                        for (int i = _beat; nb_keyframes < track_data.NbKeyframes && i < track_data.Partition.Length; i++)
                        {
                            if (track_data.Partition[i] != null)
                            {
                                TrackEventKey trackEventCopy = null;

                                nb_keyframes++;
                                trackEventCopy = track_data.Partition[i];

                                AnnotPlayer.AddEvent(trackEventCopy);
                                nbEvents++;
                            }
                        }
                    }
                }
            }
        }

        // Read cue events (dancer cues)
        if (track_data.Cues != null)
        {
            if (AnnotPlayer != null)
            {
                // Cues are added from index _beat to the end of the array, regardless of the
                // keyframe count or repeat mode.
                for (int i = _beat; i < track_data.Cues.Length; i++)
                {
                    CueEvent cue = track_data.Cues[i];
                    if (cue != null)
                    {
                        AnnotPlayer.AddEvent(cue);
                        nbCues++;
                    }
                }
            }
        }
    }
}
