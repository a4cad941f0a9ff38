/*
 * Scrolls a credit label upward and reports when it reaches the end. TextStyle bundles a scale, a
 * padding and a font resource path, and loads the font on first access. SetItem applies text,
 * scale and font and starts scrolling. Update then moves the label by Speed units per second until
 * its local y reaches EndOffset, stops, and raises OnLabelEnd once.
 */
using UnityEngine;
using GameCore;

namespace GameCore
{
	/// <summary>
	/// Information related to a credit item.
	/// </summary>
	public struct TextStyle
	{
		public float Scale;
		public float Padding;
		private GameObject obj;
		private string keyFont;
		public string ResourcePath
		{
			get 
			{
				return keyFont;
			}
			set 
			{
				keyFont = value;
			}
		}

		public UIFont Font
		{
			get
			{
				// The loaded object is cached only in this struct copy, so each TextStyle passed
				// by value loads again.
				if(obj == null)
				{
					obj = Resources.Load(keyFont) as GameObject;
				}
				
				// Null if the resource is missing or has no UIFont.
				if(obj != null) return obj.GetComponent<UIFont>();
	            
				return null;
			}
		}
	}
}

/// <summary>
/// EndLabel
/// Label that scrolls along an axis and that generates events
/// </summary>
public class CreditsScrollingLabel : MonoBehaviour
{
	/// <summary>
	/// Speed of the scroll
	/// </summary>
	public float Speed = 5f;
	
	/// <summary>
	/// Position where we consider the event "OnEnd" on
	/// </summary>
	public float EndOffset = 200f;
	
	#region Tools
	
	UILabel label;
	bool scrolling = false;
    
	#endregion
	#region Monobehaviour managment
	
	void Awake()
	{
		label = GetComponent<UILabel>();
	}

	void Update()
	{
		// Example: with Speed 5, a label starting at y=0 needs 40 seconds to reach the default
		// EndOffset of 200.
		if(scrolling)
		{
			// retrieve transform
			Vector3 pos = transform.localPosition;
			
			// apply displacement
			pos.y += Time.deltaTime*Speed;
			
			// apply to transform
			transform.localPosition = pos;
			
			// check event 
			if(pos.y >= EndOffset)
			{
				// Cleared before raising the event so a handler can call SetItem to start the
				// label again.
				scrolling = false;			
				// generate event
				if(OnLabelEnd != null)
				{
					OnLabelEnd(this);
				}
			}
		}
	}
	#endregion
	#region Control
	public void SetItem(string Text,TextStyle Desc)
	{
		if(label)
		{
			label.text = Text;
			label.transform.localScale = new Vector3(Desc.Scale,Desc.Scale,1);
			label.font = Desc.Font;
			// Scrolling starts only if a UILabel was found on this object.
			scrolling = true;
		}
	}
	
	public void Reset()
	{
		// Stops the label where it is without raising OnLabelEnd.
		scrolling = false;
	}
	
	/// <summary>
	/// Gets a value indicating whether this <see cref="CreditsScrollingLabel"/> is updating.
	/// </summary>
    /// <value><c>true</c> if updating; otherwise, <c>false</c>.</value>
	public bool Updating
	{
		get {return scrolling;} private set{}
	}
	#endregion
	
	#region EVENT
	/// <summary>
	/// Behavior on label end.
	/// </summary>
	public delegate void LabelEndHandler(CreditsScrollingLabel Label);
	public event LabelEndHandler OnLabelEnd; 
	#endregion
} // class CreditsScrollingLabel
