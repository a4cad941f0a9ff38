using UnityEngine;
using System.Collections;
using GameCore;

/// <summary>
/// A page showing a row of elements on its CarouselButton children (the slots, in hierarchy order),
/// the selected element on the centre slot (Buttons.Length / 2). A click on a side slot, or the
/// messages NextElement / PreviousElement, turn the row: the state is MOVING for the page's
/// transition time, then the row shows the new selection and is NORMAL again. With at least as many
/// elements as slots the row wraps around; with fewer, the slots past either end get indices out of
/// range, which the subclass leaves empty.
/// </summary>
public abstract class CarouselBase : BasePanel
{
	public enum CarouselState
	{
		NORMAL,
		MOVING,
		LOCKED
	}

	protected CarouselButton[] Buttons;
	protected bool firstReveal;
	protected int SelectedButtonIndex;

	CarouselState currentState;
	bool turning;

	/// <summary>NORMAL at rest, MOVING while turning, LOCKED while the page has a box open (clicks are ignored); every change calls OnStateChanged.</summary>
	protected CarouselState carouselState
	{
		get { return currentState; }
		set
		{
			if (currentState == value)
				return;
			currentState = value;
			OnStateChanged();
		}
	}

	protected MenuRoot MenuRoot
	{
		get { return menuRoot; }
	}

	protected abstract void InitializeElementList();
	protected abstract int GetElementCount();
	protected abstract void SetButton(int ButtonIndex, int CurrentElement);

	protected override void Awake()
	{
		base.Awake();
		Buttons = GetComponentsInChildren<CarouselButton>(true);
		for (int i = 0; i < Buttons.Length; i++)
		{
			Buttons[i].Carousel = this;
			Buttons[i].Slot = i;
		}
	}

	protected override void OnEnable()
	{
		InitializeElementList();
		turning = false;
		carouselState = CarouselState.MOVING;
		firstReveal = true;
		UpdateMenu(SelectedButtonIndex);
		carouselState = CarouselState.NORMAL; // the first rest is reported as every later one
		base.OnEnable();
	}

	protected override void ForwardTweenFinished(UITweener tween)
	{
		firstReveal = false;
		base.ForwardTweenFinished(tween);
	}

	protected virtual void OnStateChanged()
	{
	}

	/// <summary>Shows the element (clamped to the list) on the centre slot and its neighbours on the others.</summary>
	protected virtual void UpdateMenu(int SelectedElement)
	{
		int count = GetElementCount();
		SelectedButtonIndex = Mathf.Clamp(SelectedElement, 0, Mathf.Max(count - 1, 0));
		if (Buttons == null)
			return;
		int centre = Buttons.Length / 2;
		for (int slot = 0; slot < Buttons.Length; slot++)
		{
			int element = SelectedButtonIndex + slot - centre;
			if (count >= Buttons.Length)
				element = (element % count + count) % count;
			SetButton(slot, element);
		}
	}

	protected void StopCarousel()
	{
		if (turning)
		{
			StopCoroutine("FinishTurn");
			turning = false;
			UpdateMenu(SelectedButtonIndex);
		}
		carouselState = CarouselState.NORMAL;
	}

	internal bool IsCentredAtRest(int slot)
	{
		return carouselState == CarouselState.NORMAL && slot == Buttons.Length / 2;
	}

	/// <summary>Brings the element shown on the slot to the centre.</summary>
	internal void TurnTo(int slot)
	{
		Turn(slot - Buttons.Length / 2);
	}

	void NextElement()
	{
		Turn(1);
	}

	void PreviousElement()
	{
		Turn(-1);
	}

	void Turn(int offset)
	{
		if (carouselState != CarouselState.NORMAL || offset == 0)
			return;
		int count = GetElementCount();
		int target = SelectedButtonIndex + offset;
		if (count >= Buttons.Length)
			target = (target % count + count) % count;
		else if (target < 0 || target >= count)
			return;

		turning = true;
		carouselState = CarouselState.MOVING;
		if (menuRoot != null)
			menuRoot.PlaySound("CarouselNavigate");
		StartCoroutine("FinishTurn", target);
	}

	IEnumerator FinishTurn(int target)
	{
		yield return new WaitForSeconds(Singleton<SessionState>.Instance.TransitionDuration);
		turning = false;
		UpdateMenu(target);
		carouselState = CarouselState.NORMAL;
	}
}
