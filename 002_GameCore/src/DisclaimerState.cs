using GameCore;
using UnityEngine;

public class DisclaimerState : AGameState
{
    private bool _disclaimerSkipped;

    public override Phase state
    {
        get { return Phase.Disclaimer; }
    }

    public override void Enter()
    {
        _disclaimerSkipped = false;
        if (display) display.DisplayDisclaimer();
        if (Singleton<GameController>.instance.skeletonScore != null) Singleton<GameController>.instance.skeletonScore.ShowScore();

        MotionSkeleton.EnableHighPreview(true);
    }

    public override Phase Manage()
    {
        _disclaimerSkipped = display.Continue;


        if (_disclaimerSkipped)
        {
			if (Singleton<GameController>.instance.gameMode != Tier.dancecontest)
                return Phase.Calibration;
            return Phase.MemberChange;
        }

        if (Singleton<GameController>.instance.skeletonScore != null) Singleton<GameController>.instance.skeletonScore.DisplayScore(false);
        return base.Manage();
    }

    public override void Exit()
    {
        if (Singleton<GameController>.instance.skeletonScore != null) Singleton<GameController>.instance.skeletonScore.ResetSkeletonScore();
    }
}
