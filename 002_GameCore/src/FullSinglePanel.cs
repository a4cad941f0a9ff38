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
            SingleSongPanel.SetActive(Singleton<GameController>.Instance.GameType == Tier.SingleSong);
        }
        if (FullClassPanel)
        {
            FullClassPanel.SetActive(Singleton<GameController>.Instance.GameType == Tier.FullClass);
        }
	}
}
