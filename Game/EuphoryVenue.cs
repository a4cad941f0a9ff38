/*
 * Switches venue content by euphoria level. Start shows the decors, hides the extra dancers and
 * applies the fog settings.
 */
using UnityEngine;
using GameCore;

public class EuphoryVenue : MonoBehaviour 
{
	public GameObject[] Decors;
	public GameObject[] Dancers;
	public Color FogColor;
	public Vector2 FogStartEnd;

	// Use this for initialization
	void Start()
	{
		EuphoriaTracker.OnLevelChanged += EuphoryChange;

		foreach(GameObject g in Decors)
		{
            g.SetActive(true);
		}

        foreach (GameObject g in Dancers)
        {
            g.SetActive(false);
        }

		RenderSettings.fogColor = FogColor;
		RenderSettings.fogStartDistance = FogStartEnd.x;
		RenderSettings.fogEndDistance = FogStartEnd.y;

    }

	void OnDestroy()
	{
		EuphoriaTracker.OnLevelChanged -= EuphoryChange;
	}

	void EuphoryChange(EuphoryLevel pLevel, bool pUp)
	{
		// At EUPHORY the decors hide and the dancers show. At any other level it is the reverse.
		// Unassigned entries are skipped through the caught exception.
		for (int i = 0; i < Decors.Length; ++i){
			try{
				Decors[i].SetActive( pLevel != EuphoryLevel.EUPHORY);
			}catch (UnassignedReferenceException){}
		}

        for (int i = 0; i < Dancers.Length; ++i)
        {
			try{
            	Dancers[i].SetActive( pLevel == EuphoryLevel.EUPHORY );
			}catch (UnassignedReferenceException){}
        }
	}
}
