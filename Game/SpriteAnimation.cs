using UnityEngine;

public abstract class SpriteAnimation : MonoBehaviour
{
	protected UISprite uiSprite = null;
	
	// Use this for initialization
	void Start ()
	{
		uiSprite = GetComponent<UISprite>();
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Only update animation if a sprite is attached
		if(uiSprite != null)
		{
			UpdateAnimation();
		}
	}
	
	protected abstract void UpdateAnimation();
}
