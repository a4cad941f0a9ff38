/*
 * Runs the scored part of a song. Enter subscribes to the track's end and beat events and to
 * euphoria level changes. It starts the track, the dancer animation and the HUD dancer cues named
 * by the track data, and resumes the detector; Exit undoes each of these. While playing, Manage
 * refreshes the detector on every call, each new beat reseeks the dancer to the audio time, and
 * euphoria changes switch camera and fog. Once the track ends, Manage returns Outro.
 */
using UnityEngine;

public class PlayState : AGameState
{
    private bool toManage;


    // ------------------------------------------------------
    public PlayState()
    {
    }


    // ------------------------------------------------------
    public override GameCore.Phase state
    {
        get
        {
            return GameCore.Phase.Score;
        }
    }

    // ------------------------------------------------------
    public void OnBeat(int beat)
    {
        // Track raises OnBeat once per new beat index, so the dancer is resynced to the music's
        // time at beat rate rather than every frame.
        if (GameCore.Singleton<GameCore.GameController>.Instance.GetDancer() != null)
        {
            GameCore.Singleton<GameCore.GameController>.Instance.GetDancer().SeekAnim(GameCore.Singleton<GameCore.GameController>.Instance.GetTrack().GetComponent<AudioSource>().time);
        }
    }


    // ------------------------------------------------------
    public override void Enter()
    {
        this.toManage = false;

        Track.OnTrackEnd += this.OnTrackEnd;
        // These events are static, so the handlers stay attached until Exit removes them.
        Track.OnBeat += this.OnBeat;
        GameCore.EuphoriaTracker.OnLevelChanged += this.OnEuphoryChange;

        // Keeps an active euphoria camera on entry instead of replacing it with the main camera.
        if (GameCore.Singleton<GameCore.CameraDirector>.Instance.CurrentCameraName != "CamEuphoria")
        {
            GameCore.Singleton<GameCore.CameraDirector>.Instance.PlayCamera("Main Camera");
        }

        if (GameCore.Singleton<GameCore.GameController>.Instance.GetTrack() != null)
        {
            GameCore.Singleton<GameCore.GameController>.Instance.GetTrack().PlayTrack();
        }

        if (GameCore.Singleton<GameCore.GameController>.Instance.GetDancer() != null)
        {
            GameCore.Singleton<GameCore.GameController>.Instance.GetDancer().PlayAnim(GameCore.Singleton<GameCore.GameController>.Instance.GetTrackData().AnimName);
        }

        if (this.Hud)
        {
            this.Hud.DisplayHUD();
            this.Hud.PlayDancerCuesAnim(GameCore.Singleton<GameCore.GameController>.Instance.GetTrackData().AnimName);
        }

        if (GameCore.Singleton<GameCore.GameController>.Instance.Detector != null)
        {
            GameCore.Singleton<GameCore.GameController>.Instance.Detector.Resume();
        }
    }


    // ------------------------------------------------------
    public override GameCore.Phase Manage()
    {
        if (this.toManage)
        {
            return GameCore.Phase.Outro;
        }

        if (GameCore.Singleton<GameCore.GameController>.Instance.Detector != null)
        {
            GameCore.Singleton<GameCore.GameController>.Instance.Detector.Refresh(true);
        }

        return base.Manage();
    }


    // ------------------------------------------------------
    public override void Exit()
    {
        if (GameCore.Singleton<GameCore.GameController>.Instance.Detector != null)
        {
            GameCore.Singleton<GameCore.GameController>.Instance.Detector.Suspend();
        }

        if (GameCore.Singleton<GameCore.GameController>.Instance.GetTrack() != null) GameCore.Singleton<GameCore.GameController>.Instance.GetTrack().PauseTrack();
        if (GameCore.Singleton<GameCore.GameController>.Instance.GetDancer() != null) GameCore.Singleton<GameCore.GameController>.Instance.GetDancer().PauseAnim();

        if (this.Hud)
        {
            this.Hud.PauseDancerCuesAnim();
        }

        Track.OnTrackEnd -= this.OnTrackEnd;
        Track.OnBeat -= this.OnBeat;
        GameCore.EuphoriaTracker.OnLevelChanged -= this.OnEuphoryChange;
    }


    private void OnTrackEnd()
    {
        this.toManage = true;
        // Records the played track and closes it in the session before the flag lets Manage return
        // Outro on its next call.
        GameCore.Singleton<GameCore.PlaylistProvider>.Instance.MarkTrackPlayed();
        GameCore.Singleton<GameCore.GameController>.Instance.Session.EndTrack();
    }




    private void OnEuphoryChange(GameCore.EuphoryLevel pEuphory, bool pIsUp)
    {
        if (pEuphory == GameCore.EuphoryLevel.EUPHORY)
        {
            // Fog and a flash are applied only on a rise into EUPHORY while fog is still off and a
            // HUD is present; otherwise only the camera switches.
            GameCore.Singleton<GameCore.CameraDirector>.Instance.PlayCamera("CamEuphoria", this.OnDummy);
            if (pIsUp)
            {
                if (!RenderSettings.fog)
                {
                    if (this.Hud)
                    {
                        this.Hud.DisplayFlash();
                        RenderSettings.fog = true;
                    }
                }
            }
        }
        else
        {
            if (pEuphory == GameCore.EuphoryLevel.HIGHEUPHORY && !pIsUp)
            {
                if (this.Hud)
                {
                    this.Hud.DisplayFlash();
                }
            }

            // Any level other than EUPHORY turns fog off and returns to the main camera, with a
            // flash only for HIGHEUPHORY reported with pIsUp false.
            RenderSettings.fog = false;

            GameCore.Singleton<GameCore.CameraDirector>.Instance.PlayCamera("Main Camera");
        }
    }

    private void OnDummy()
    {

    }

}
