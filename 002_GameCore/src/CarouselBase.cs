using UnityEngine;

public abstract class CarouselBase : BasePanel
{
	public enum CarouselState
	{
		NORMAL,
		MOVING,
		LOCKED
	}

	protected CarouselButton[] Buttons;
	protected CarouselState carouselState;
	protected bool firstReveal;
	protected int SelectedButtonIndex;

	protected MenuRoot MenuRoot
	{
		get { return menuRoot; }
	}

	protected abstract void InitializeElementList();
	protected abstract int GetElementCount();
	protected abstract void SetButton(int ButtonIndex, int CurrentElement);

	protected virtual void OnStateChanged()
	{
	}

	protected virtual void UpdateMenu(int SelectedElement)
	{
		throw new System.NotImplementedException();
	}

	protected void StopCarousel()
	{
		throw new System.NotImplementedException();
	}
}
