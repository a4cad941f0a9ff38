/*
 * Carousel over a fixed count of seven extras whose buttons need no per-element setup. Its only
 * behavior is fading the extra name. OnStateChanged plays the name's tweener forward when the
 * carousel becomes ACTIVE and backward when it leaves that state.
 */
using UnityEngine;

/// <summary>
/// Extra panel.
/// Displays extras and allows the user to pick one that is displayed "bigger" than others
/// </summary>
public class ExtraPanel : CarouselBase
{
	#region Public objects
	public UILocalize ExtraName;
    #endregion
	
	#region Tools
    /// <summary>
    /// Any UITweener on the ExtraName object; null if ExtraName is unset or has none.
    /// </summary>
    UITweener extraTweener;
    
    /// <summary>
    /// extra count
    /// </summary>
    int extraCount = 7;
    
    /// <summary>
    /// was the extra name active?
    /// </summary>
    bool wasActive = true;
    
	#endregion
	#region MonoBehaviour
	protected override void Awake()
	{
		base.Awake();
		if(ExtraName)
		{
			extraTweener = ExtraName.gameObject.GetComponent<UITweener>();
		}
	}
	
	protected override void OnEnable()
	{
		base.OnEnable();
	}
	#endregion
	
	#region CarouselBase implementation
	/// <summary>
	/// Initializes the element list.
	/// </summary>
	protected override void InitializeElementList()
	{
		// hardcoded extra count
		extraCount = 7;
	}
	
	/// <summary>
	/// Gets the number of elements.
	/// </summary>
	/// <returns>
	/// The element count.
	/// </returns>
	protected override int GetElementCount()
	{
		return extraCount;
    }
    
    /// <summary>
    /// Sets the button.
    /// </summary>
    /// <param name='ButtonIndex'>
    /// Button index.
    /// </param>
    /// <param name='CurrentElement'>
    /// Current element.
    /// </param>
    protected override void SetButton(int ButtonIndex, int CurrentElement)
    {
		// nothing to do
    }
    
    /// <summary>
    /// Raises the state changed event.
    /// </summary>
    protected override void OnStateChanged()
    {
        base.OnStateChanged();
        switch(carouselState)
        {
        case CarouselState.NORMAL:
            // wasActive makes each transition play once; since it starts true, the first ACTIVE
            // state plays nothing and the first other state plays the tweener backward.
            if(!wasActive)
            {
                if(ExtraName != null)
                {
                    // With no ExtraName, wasActive stays false, so later non-active states skip
                    // the backward play.
                    if(extraTweener)extraTweener.Play(true);
                    wasActive = true;
                }
                
            }
            break;
        default:
            if(wasActive)
            {
                if(extraTweener)extraTweener.Play(false);
                
                wasActive = false;
            }
            break;
        }
        
    }
    #endregion
} // class ExtraPanel
