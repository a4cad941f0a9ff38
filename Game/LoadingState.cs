/*
 * Waits until loading finishes, then returns OutState. OutState is switched to Disclaimer when the
 * application was just initialized and the current user is registered. The initialized flag is
 * cleared on the first finished frame, so that switch is made only while the flag is set.
 */
using GameCore;
using UnityEngine;

public class LoadingState : AGameState
{
    public Phase OutState;
    
    public override Phase state
    {
        get { return Phase.Loading;}
    }
    
    public override void Enter()
    {
    }
    
    public override Phase Manage()
    {
        if (!LoadingMgr.IsLoadingInProgress)
        {
            if (Singleton<GameController>.Instance.applicationInitialized)
            {
                if(Singleton<PlaylistProvider>.Instance.GetCurrentUser().isRegistered)
                {
                    OutState = Phase.Disclaimer;
                }
            }
            Singleton<GameController>.Instance.applicationInitialized = false;
            return OutState;
        }
        return base.Manage();
    }
    
    public override void Exit()
    {
        
    }
}
