using UnityEngine;

public class MenuButton : MonoBehaviour
{
	public string MessageToSend;
	public bool Inactive;

	public void SetLabel(string text) { throw new System.NotImplementedException(); }
	public void SetSprite(string spriteName) { throw new System.NotImplementedException(); }
	public void CheckState() { throw new System.NotImplementedException(); }
}
