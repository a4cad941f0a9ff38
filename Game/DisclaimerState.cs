/*
 * Shows the disclaimer with the skeleton score and high preview, then waits for the HUD's
 * Continue. After that it moves to calibration unless the current tier is PARTY, which goes to
 * MemberChange instead.
 */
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
        if (Hud) Hud.DisplayDisclaimer();
        if (Singleton<GameController>.Instance.skeletonScore != null) Singleton<GameController>.Instance.skeletonScore.ShowScore();

        MotionSkeleton.EnableHighPreview(true);
    }

    public override Phase Manage()
    {
        // Read fresh each frame, so the flag only mirrors the HUD's current Continue state.
        _disclaimerSkipped = Hud.Continue;


        if (_disclaimerSkipped)
        {
			if (Singleton<GameController>.Instance.CurrentTier != Tier.PARTY)
                return Phase.CALIBRATION;
            return Phase.MemberChange;
        }

        if (Singleton<GameController>.Instance.skeletonScore != null) Singleton<GameController>.Instance.skeletonScore.DisplayScore(false);
        return base.Manage();
    }

    public override void Exit()
    {
        if (Singleton<GameController>.Instance.skeletonScore != null) Singleton<GameController>.Instance.skeletonScore.ResetSkeletonScore();
    }
}
