/*
 * Base component for one game phase: it reports its Phase, receives Enter and Exit calls, and
 * Manage returns the next Phase, which by default stays the same.
 */
using GameCore;
using UnityEngine;

public abstract class AGameState : MonoBehaviour
{
    public bool Pausable;

    public abstract Phase state { get; }

    public abstract void Enter();

    public abstract void Exit();

    protected HUDManager Hud
    {
        get
        {
            return GameObject.FindGameObjectWithTag("HUDManager").GetComponent<HUDManager>();
        }
        private set
        {
        }
    }

    public virtual Phase Manage()
    {
        return state;
    }
}
