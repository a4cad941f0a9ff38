/*
 * Shows the end display on entry and otherwise defers to the base state, reporting its phase as
 * TrackList.
 */
using GameCore;
using UnityEngine;

public class EndState : AGameState
{
    public override Phase state
    {
        get { return Phase.TrackList; }
    }

    public override void Enter()
    {
        if (Hud) Hud.DisplayEnd();
    }

    public override Phase Manage()
    {
        return base.Manage();
    }

    public override void Exit()
    {
    }
}
