/*
 * Plays the audio previews of a pack's tracks one after another in a loop, showing the previous,
 * current and next titles. SetProductID picks the pack and rewinds to the first track. Each track
 * change loads the current preview clip from Resources and sets two flags that Update polls.
 * _needToLaunchForPreview starts the clip once it is ready. _goto advances to the next track once
 * the clip has stopped. While _goto is false, Update stops any playing sound, which is how
 * StopPreview and a pack change silence it.
 */
using UnityEngine;
using System.Collections.Generic;
using GameCore;

public class ShopSoundPreview : MonoBehaviour
{

	private Package _currentAlbum = null;

	private int _currentTrackIndex = 0;
	
	private int _sizeAlbum;

	public UILabel CurrentSong = null;

	public UILabel PreviousSong = null;

	public UILabel NextSong = null;

	private AudioSource _currentSoundSource = null;
	
	private bool _goto = false;

	private bool _needToLaunchForPreview = false;
	
	private List<UITweener> _songChangeMovement = new List<UITweener>();
	
    private void Awake()
    {
		gameObject.AddComponent<AudioSource>();
		_currentSoundSource = GetComponent<AudioSource>();
		if (_currentSoundSource)
		{
			_currentSoundSource.bypassEffects = true;
			_currentSoundSource.loop = false;
			_currentSoundSource.playOnAwake = false;
		}
    }
	
	void Start ()
	{
		InitializeTweeners();
	}
	
	private void OnEnable()
	{
		SetSongsInformation();
	}

	// Update is called once per frame
	void Update ()
	{
		// After starting the clip, Update returns at once, so the advance check below cannot see a
		// not-yet-playing clip in the same frame.
		if (_needToLaunchForPreview)
		{
			if (_currentSoundSource.clip != null)
			{
				if (_currentSoundSource.clip.isReadyToPlay)
				{
					if (!_currentSoundSource.isPlaying)
					{
						AudioUtility.setSourceAudioSettings(_currentSoundSource, SoundKind.Preview);
						_currentSoundSource.Play();
						
						_needToLaunchForPreview = false;
						return;
					}
				}
			}
		}
		
		if (_goto)
		{
			if (_currentSoundSource.clip != null)
			{
				if (_currentSoundSource.clip.isReadyToPlay)
				{
					if (!_currentSoundSource.isPlaying)
					{
						// A ready clip that is no longer playing has finished, so the preview
						// moves to the next track.
						GoToNextSong();
						return;
					}
				}
			}
		}

		if (!_goto)
		{
			if (_currentSoundSource.isPlaying)
			{
				_currentSoundSource.Stop();
			}
		}
	}
	
	public void SetProductID(string ProductID)
	{
		// Clearing _goto silences the old clip. LaunchSongPreview sets it again only if the new
		// current track has a preview.
		_goto = false;
		
		if (ProductID != null && Singleton<StoreManager>.Instance.Packages.ContainsKey(ProductID))
		{
			_currentAlbum = Singleton<StoreManager>.Instance.Packages[ProductID];
			_sizeAlbum = _currentAlbum.Tracks.Count;
		}
		else
		{
			_currentAlbum = null;
			_sizeAlbum = 0;
		}

		_currentTrackIndex = 0;
		SetSongsInformation();
	}
	
	private void GoToNextSong()
	{
		if (_currentAlbum)
		{
			if (_sizeAlbum > 0)
			{
				_currentTrackIndex++;
				// Wraps around: with 3 tracks, index 2 becomes 3, then 0.
				if (_currentTrackIndex >= _sizeAlbum) _currentTrackIndex = 0;
				SetSongsInformation();
				
				PlayNextSongTweeners();
			}
		}
	}
	
	private void InitializeTweeners()
	{
		_songChangeMovement.Clear();
		
		UITweener[] tweeners = GetComponentsInChildren<UITweener>();
		for (int iCurrentTweener = 0; iCurrentTweener < tweeners.Length; iCurrentTweener++)
		{
			if (tweeners[iCurrentTweener].tweenGroup == 9)
			{
				tweeners[iCurrentTweener].enabled = false;
				_songChangeMovement.Add(tweeners[iCurrentTweener]);
			}
		}
	}
	
	private void PlayNextSongTweeners()
	{
		for (int iTweener = 0; iTweener < _songChangeMovement.Count; iTweener++)
		{
			// Reset comes before Play so the change animation restarts from its start on every
			// track change.
			_songChangeMovement[iTweener].Reset();
			_songChangeMovement[iTweener].Play(true);
		}
	}
	
	private void SetSongsInformation()
	{
		int previousIndex = _currentTrackIndex - 1;
		int nextIndex = _currentTrackIndex + 1;
		
		// With 5 tracks and current index 0, previous -1 becomes 4 and next becomes 1. With an
		// empty album both become 0.
		LoopInTracks(ref previousIndex);
		LoopInTracks(ref nextIndex);
		
		SetSongText(PreviousSong, previousIndex);
		SetSongText(CurrentSong, _currentTrackIndex);
		SetSongText(NextSong, nextIndex);
		
		LaunchSongPreview();
	}
	
	private void LoopInTracks(ref int TrackIndex)
	{
		if (_sizeAlbum > 0)
		{
			if (TrackIndex >= _sizeAlbum)
			{
				TrackIndex = 0;
			}
			else if (TrackIndex < 0)
			{
				TrackIndex = _sizeAlbum - 1;
			}
		}
		else
		{
			TrackIndex = 0;
		}
	}
	
	private void SetSongText(UILabel TrackLabel, int TrackIndex)
	{
		if (TrackLabel)
		{
			if (_currentAlbum)
			{
				TrackData currentTrack = _currentAlbum.Tracks[TrackIndex];
				if (currentTrack)
				{
					TrackLabel.text = currentTrack.SongTitle + " - " + currentTrack.DanceType;
				}
				else
				{
					TrackLabel.text = "Missing Track data";
				}
			}
		}
	}
	
	private void LaunchSongPreview()
	{
		if (_currentAlbum)
		{
			TrackData currentTrack = _currentAlbum.Tracks[_currentTrackIndex];
			if (currentTrack)
			{
				if (_currentSoundSource != null && currentTrack.Preview != null)
				{
					if (currentTrack.Preview.Length > 0)
					{
						if (_currentSoundSource.clip != null)
						{
							// The previous clip is unloaded before the next is loaded, so only one
							// preview clip is held at a time.
							Resources.UnloadAsset(_currentSoundSource.clip);
							_currentSoundSource.clip = null;
						}
	
						AudioClip previewClip = (AudioClip)Resources.Load(currentTrack.Preview);
						// If loading fails, the clip stays null. Update waits on a non-null clip,
						// so nothing plays and the preview never advances.
						if (previewClip)
						{
							_currentSoundSource.clip = previewClip;
						}
						
						_goto = true;
						_needToLaunchForPreview = true;
					}
				}
			}
		}
	}

	public void StopPreview()
	{
		if (_currentSoundSource)
		{
			if (_currentSoundSource.isPlaying)
			{
				_currentSoundSource.Stop();
			}
			_goto = false;
			_needToLaunchForPreview = false;
		}
	}
}
