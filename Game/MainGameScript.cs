/*
 * Root game script. Before loading, it initializes the GameController. It then loads the additive
 * scene for the current tier, keeps the screen awake and runs the motion skeleton while alive.
 * OnDestroy stops the skeleton and restores the screen timeout.
 */
using UnityEngine;
using System.Collections;
using GameCore;
using System.Collections.Generic;


public class MainGameScript : MellatroMonoBehaviour
{
    // Use this for initialization
    void Awake()
    {
        RequiresSubSceneLoad();
    }

    protected override void PreLoadStart()
    {
        Singleton<GameController>.Instance.Init();
    }

    protected override void PostLoadStart()
    {
        // The screen stays on during play. OnDestroy returns it to the system setting.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        MotionSkeleton.Start();
    }

    // Update is called once per frame
    void Update()
    {
        MotionSkeleton.Update();
    }

    void OnDestroy()
    {
        MotionSkeleton.Stop();

        Screen.sleepTimeout = SleepTimeout.SystemSetting;
    }

    protected override IEnumerator Load()
    {
        Tier _GameMode = Singleton<GameController>.Instance.CurrentTier;

        string Scene = string.Empty;

        switch (_GameMode)
        {
            case Tier.SINGLE:
                Scene = "GameMode_Single";
                break;
            // PARTY and Class reuse the single-player scene.
            case Tier.PARTY:
            case Tier.Class:
                Scene = "GameMode_Single";
                break;
            case Tier.LEARNTHESTEPS:
                Scene = "GameMode_LearnTheSteps";
                // Learn the steps first loads its animation scene additively, before the mode
                // scene.
                yield return Application.LoadLevelAdditiveAsync("LearnTheStepsAnims");
                break;
            case Tier.VIDEO:
                Scene = "GameMode_Video";
                break;
        }

        // A tier not listed leaves Scene empty when this load is requested.
        yield return Application.LoadLevelAdditiveAsync(Scene);
    }
}
