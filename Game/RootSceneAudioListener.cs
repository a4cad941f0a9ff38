/*
 * Keeps a persistent object that plays menu sound effects by name through one SoundPlayer, set up
 * on Awake with the Clock.OtherSounds effects.
 */
using UnityEngine;
using GameCore;

/*	This class will play requested sounds.

*/

public class RootSceneAudioListener : MonoBehaviour
{

	SoundPlayer HandleMenuSounds = new SoundPlayer ();

	void Awake(){
		DontDestroyOnLoad (gameObject);

		InitializeMenuSounds ();
	}

	void InitializeMenuSounds(){
		HandleMenuSounds.Init (gameObject, 1);
		HandleMenuSounds.AddMenuSfx (Clock.OtherSounds);
	}

	public void PlaySound(string SoundName){
		HandleMenuSounds.PlayMenuSound (SoundName);
	}
}
