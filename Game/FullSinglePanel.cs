/*
 * When enabled, shows the single-song panel only in the SINGLE tier and the full-class panel only
 * in the Class tier, skipping any panel left unassigned.
 */
using UnityEngine;
using GameCore;

public class FullSinglePanel : MonoBehaviour
{
    public GameObject SingleSongPanel;
    public GameObject FullClassPanel;
	
	private void OnEnable()
	{
	    if(SingleSongPanel)
        {
            SingleSongPanel.SetActive(Singleton<GameController>.Instance.CurrentTier == Tier.SINGLE);
        }
        if (FullClassPanel)
        {
            FullClassPanel.SetActive(Singleton<GameController>.Instance.CurrentTier == Tier.Class);
        }
	}
}
