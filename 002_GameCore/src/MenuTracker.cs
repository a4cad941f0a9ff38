using UnityEngine;

/// <summary>The menu's body tracker (disclaimer page).</summary>
public class MenuTracker : MonoBehaviour
{
	public void activate() { throw new System.NotImplementedException(); }
	public void desactivate() { throw new System.NotImplementedException(); }
	public void ForceNextCalibration() { throw new System.NotImplementedException(); }
	public void DesactivateAutoCalibration(bool flag = true) { throw new System.NotImplementedException(); }
}
