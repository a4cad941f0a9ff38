using GameCore;
using UnityEngine;

public class EndState : AGameState
{
    public override Phase state
    {
        get { return Phase.End; }
    }

    public override void Enter()
    {
        if (display) display.DisplayEnd();
    }

    public override Phase Manage()
    {
        return base.Manage();
    }

    public override void Exit()
    {
    }
}
