using UnityEngine;

public enum E_State
{
	ACTIVE,
	INACTIVE
}

/// <summary>
/// An element of the menu root shared by the pages (back button, header): MenuRoot makes it appear
/// or disappear after each page transition. It is ACTIVE while shown, and its object is inactive
/// while hidden.
/// </summary>
public abstract class RootElement : MonoBehaviour
{
	protected E_State m_CurrentState = E_State.INACTIVE;

	protected virtual void Awake()
	{
	}

	protected virtual void OnEnable()
	{
	}

	public void Appear()
	{
		gameObject.SetActive(true);
		m_CurrentState = E_State.ACTIVE;
		SpecificOnAppear();
	}

	public void Disappear()
	{
		m_CurrentState = E_State.INACTIVE;
		SpecificOnDisappear();
		gameObject.SetActive(false);
	}

	protected abstract void SpecificOnAppear();
	protected abstract void SpecificOnDisappear();
}
