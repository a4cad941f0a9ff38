/*
 * Runs a state machine over the AGameState components on the same object. Before loading, each
 * component is registered under its Phase. After loading, EntryState is entered. Each Update asks
 * the current state's Manage for the next Phase. The State setter performs the Exit/Enter handoff
 * and remembers the phase left, which pause and calibration use to pick a return target.
 */
using GameCore;
using UnityEngine;

/// <summary> 
///  Manage game mode states.
/// </summary>
public abstract class GameMode : MellatroMonoBehaviour
{
    private Phase _StateOut;
    
    public AGameState EntryState;

    public abstract Tier gameMode {get;}

	private Phase _state = Phase.NONE;
    /// <summary>
    /// Indexed by the integer value of Phase. It holds at most one component per phase.
    /// </summary>
    protected AGameState[] States = new AGameState[14];

	public Phase State
    {
        get
        {
            return _state;
        }
        protected set
        {
            // Assigning the current value does nothing. Otherwise the old state exits, is recorded
            // as _StateOut, and the new one enters.
            if (value != _state)
            {
                if( _state != Phase.NONE )
                {
                    if (GetCurrentState() != null)
                        GetCurrentState().Exit();
               }

                _StateOut = _state;
                _state = value;

                if (GetCurrentState() != null)
                    GetCurrentState().Enter();
            }
        }
    }

    // Use this for initialization
    private void Awake()
    {
        RequiresSubSceneLoad();
    }

    protected override void PreLoadStart()
    {
		AGameState[] states = GetComponents<AGameState>();

        foreach (AGameState st in states)
        {
            // If two components report the same Phase, the first one found is kept.
            if (null == States[(int)st.state])
            {
                States[(int)st.state] = st;
            }
        }
    }

    protected override void PostLoadStart()
    {
        _StateOut = Phase.NONE;

        State = EntryState.state;
    }

    // Update is called once per frame
    protected virtual void Update()
    {
        if (!IsReady || GetCurrentState() == null)
            return;

        Phase oldState = State;
        Phase newState = GetCurrentState().Manage();

        // If Manage already changed State itself, its returned phase is ignored so that transition
        // is not overwritten.
        if(oldState == State)
            State = newState;
    }

    public void PauseGame()
    {
        if(GetCurrentState()!=null)
            if (GetCurrentState().Pausable)
                State = Phase.PAUSE;
    }

	public void GoToCalibration()
	{
        if (State != Phase.CALIBRATION)
        {
            if (GetCurrentState() != null && GetCurrentState().Pausable)
            {
                State = Phase.CALIBRATION;

                // _StateOut now holds the phase just left. Calibration returns there unless that
                // phase was calibration or results.
                if (_StateOut != Phase.CALIBRATION
                    && _StateOut != Phase.Result)
                {
                    ((CalibrationState)States[(int)Phase.CALIBRATION]).SetOutState(_StateOut);
                }
            }
        }
	}

    public void ResumeGame()
    {
        if (State == Phase.PAUSE)
        {
            // _StateOut is the phase that was paused. Resuming always goes through calibration,
            // which is pointed back at that phase unless it was calibration, results or quit.
            if (_StateOut != Phase.CALIBRATION
                    && _StateOut != Phase.Result
                        && _StateOut != Phase.QUIT)
            {
                ((CalibrationState)States[(int)Phase.CALIBRATION]).SetOutState(_StateOut);
            }

            State = Phase.CALIBRATION;
        }
    }

    protected AGameState GetCurrentState()
    {
        // Returns null before any phase is entered, or when no component is registered for the
        // phase.
        if (_state == Phase.NONE)
            return null;

        return States[(int)_state];
    }
}
