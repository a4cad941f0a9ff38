using UnityEngine;

public class CuesMgr : MonoBehaviour
{
	public void OnBeat(int beat) { throw new System.NotImplementedException(); }
	public void ShowCues(bool show) { throw new System.NotImplementedException(); }
	public void Pause(bool pause) { throw new System.NotImplementedException(); }
	public void PlayAnim(string name) { throw new System.NotImplementedException(); }
	public void PauseAnim() { throw new System.NotImplementedException(); }
}
