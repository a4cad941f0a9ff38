using UnityEngine;

public enum E_State
{
	ACTIVE,
	INACTIVE
}

public abstract class RootElement : MonoBehaviour
{
	protected E_State m_CurrentState = E_State.INACTIVE;

	protected virtual void Awake()
	{
	}

	protected virtual void OnEnable()
	{
	}

	protected abstract void SpecificOnAppear();
	protected abstract void SpecificOnDisappear();
}
