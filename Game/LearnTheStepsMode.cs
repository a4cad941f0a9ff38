/*
 * Game mode for learning steps. It loads a fixed venue scene, the Track prefab and a fixed dancer
 * scene, then hands off to the play state. After the base entry state starts, it resets the camera
 * director to the "Main Camera".
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameCore;
using System;

public class LearnTheStepsMode : GameMode
{
    public override Tier gameMode
    {
        get
        {
            return Tier.LEARNTHESTEPS;
        }
    }

    protected override void PreLoadStart()
    {
        base.PreLoadStart();
    }

    protected override void PostLoadStart()
    {
        base.PostLoadStart();

        Singleton<CameraDirector>.Instance.ForgetCameras();

        Singleton<CameraDirector>.Instance.SelectCamera("Main Camera", false);
    }

    protected override IEnumerator Load()
    {
        Singleton<GameController>.Instance.Venue = EVenue.NYN;
        // Scene names join a prefix with the enum name, for example "Venue_NYN".
        string venue = "Venue_" + Singleton<GameController>.Instance.Venue;
        yield return Application.LoadLevelAdditiveAsync(venue);

        UnityEngine.Object.Instantiate(Resources.Load("Track"));

        // Dancer
        Singleton<GameController>.Instance.Dancer = EDancer.BetoC3;
        string dancer = "Dancer_" + Singleton<GameController>.Instance.Dancer;
        yield return Application.LoadLevelAdditiveAsync(dancer);

        // Assumes the component registered for Phase.Score is an LTSPlayState. It is told to load
        // only after both scenes and the track exist.
        LTSPlayState pState = (LTSPlayState)States[(int)Phase.Score];
        pState.OnLoad();
    }
}
