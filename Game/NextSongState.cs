/*
 * Decides after each song whether a class session goes on. Enter adds the finished song to the
 * controller's ElapsedTime in the unit of the selected mode. It then offers a next song only in
 * the Class tier while ElapsedTime is still below SessionLength. Manage goes straight to Result,
 * logging a completion event by tier, when no next song is offered; otherwise it waits for the
 * HUD's Continue and reloads the GameRoot scene.
 */
using UnityEngine;

public class NextSongState : AGameState
{
    private bool displayNext;

    // ------------------------------------------------------
    public NextSongState()
    {
    }

    // ------------------------------------------------------
    public override GameCore.Phase state
    {
        get
        {
            return GameCore.Phase.NextSong;
        }
    }

    // ------------------------------------------------------
    public override void Enter()
    {
        TrackData currData = GameCore.Singleton<GameCore.GameController>.Instance.GetTrackData();

        if (currData)
        {
            if (GameCore.Singleton<GameCore.GameController>.Instance.CurrentTier == GameCore.Tier.Class)
            {
                // Left and Right add the track's full length, calorie mode adds the calories burnt
                // over the seconds actually played, and other modes add the played seconds.
                if (GameCore.Singleton<GameCore.GameController>.Instance.SelectedMode == GameCore.Mode.Left ||
                    GameCore.Singleton<GameCore.GameController>.Instance.SelectedMode == GameCore.Mode.Right)
                {
                    GameCore.Singleton<GameCore.GameController>.Instance.ElapsedTime += currData.LengthSec;
                }
                else if (GameCore.Singleton<GameCore.GameController>.Instance.SelectedMode == GameCore.Mode.CALORIES) // SessionLength holds kcal
                {
                    GameCore.Singleton<GameCore.GameController>.Instance.ElapsedTime += GameCore.Singleton<GameCore.PlaylistProvider>.Instance.BurntCalories(GameCore.Singleton<GameCore.GameController>.Instance.Session.GetPlayedSec());
                }
                else
                {
                    GameCore.Singleton<GameCore.GameController>.Instance.ElapsedTime += GameCore.Singleton<GameCore.GameController>.Instance.Session.GetPlayedSec();
                }
            }
        }

        // Reset on each entry so the choice from an earlier visit never carries over.
        this.displayNext = false;

        // Example: SessionLength 1800 with ElapsedTime 1620 + 200 = 1820 fails the test, so
        // displayNext stays false and the session ends in Result.
        if (GameCore.Singleton<GameCore.GameController>.Instance.CurrentTier == GameCore.Tier.Class && GameCore.Singleton<GameCore.GameController>.Instance.ElapsedTime < GameCore.Singleton<GameCore.GameController>.Instance.SessionLength)
        {
            this.displayNext = true;

            if (this.Hud)
            {
                this.Hud.DisplayNextSong();
            }
        }
    }

    // ------------------------------------------------------
    public override GameCore.Phase Manage()
    {
        if ((this.Hud != null && this.Hud.Continue) || !this.displayNext)
        {
            if (!this.displayNext)
            {
                if (GameCore.Singleton<GameCore.GameController>.Instance.CurrentTier == GameCore.Tier.SINGLE)
                {
                    GameCore.Singleton<GameCore.Analytics>.Instance.LogEvent("gp_song_complete");
                }
                else if (GameCore.Singleton<GameCore.GameController>.Instance.CurrentTier == GameCore.Tier.Class)
                {
                    GameCore.Singleton<GameCore.Analytics>.Instance.LogEvent("gp_song_inclass_complete");
                }

                return GameCore.Phase.Result;
            }

            // The phase returned in this frame still comes from base.Manage() after the load is
            // requested.
            LoadingMgr.LoadLevel("GameRoot");
        }

        return base.Manage();

    }

    // ------------------------------------------------------
    public override void Exit()
    {

    }
}
