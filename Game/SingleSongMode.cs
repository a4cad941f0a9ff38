/*
 * Loads a single-song session: Load additively loads the venue scene, builds the track, then loads
 * the dancer scene. BuildTrack fetches the song's local bundle and decrypts its track asset into a
 * second bundle. From that bundle it instantiates the dancer animation and a Track prefab fed with
 * the annotation text and audio clip. A missing bundle, asset or animation removes the local
 * bundle, shows a message box and, once it is dismissed, loads the menu level.
 */
using UnityEngine;
using System.Collections;

using GameCore;

public class SingleSongMode : GameMode
{
	AssetBundle _bundle;
	/// <summary>
	/// Assigning a new bundle, or null, first unloads the held one together with its loaded
	/// objects.
	/// </summary>
	AssetBundle _trackBundle
	{
		get
		{
			return _bundle;
		}

		set
		{
			if(_bundle != null)
				_bundle.Unload(true);

			_bundle = value;
		}
	}
	
	public override Tier gameMode { get { return Tier.SINGLE; } }
	
	
	protected override void PreLoadStart()
	{
		base.PreLoadStart();
		string name = Singleton<GameController>.Instance.GetTrackData().SongTitle;
	}

	protected override void PostLoadStart()
	{
		base.PostLoadStart();
		Singleton<CameraDirector>.Instance.OnLoadingEnd();
		// Falls back to the main camera when the venue camera cannot play.
		if(!Singleton<CameraDirector>.Instance.PlayCamera("CamIntroVenue", false))
			Singleton<CameraDirector>.Instance.PlayCamera("Main Camera", false);
	}

	/**
	 * Loader 
	 **/ 
	protected override IEnumerator Load()
	{
		// Loading Bundle_Venue
		EVenue venue = Singleton<GameController>.Instance.Venue;
		string VenueBundle = "Venue_"+venue.ToString();
		AsyncOperation LevelLoaderASync = Application.LoadLevelAdditiveAsync(VenueBundle);
		yield return LevelLoaderASync;
		
		// The track is built between the two scene loads, so the dancer scene loads only after
		// BuildTrack finishes.
		yield return StartCoroutine(BuildTrack(Singleton<GameController>.Instance.GetTrackData().ID));
		
		EDancer dancer = Singleton<GameController>.Instance.Dancer;
		string DancerBundle = "Dancer_"+dancer.ToString();
		LevelLoaderASync = Application.LoadLevelAdditiveAsync(DancerBundle);
		yield return LevelLoaderASync;
	}
	
	protected IEnumerator GetTrackBundle(int id)
	{
		_trackBundle = null;
		
		string path = Singleton<DownloadManager>.Instance.GetLocalBundlePath(id);
		// An empty path means no local bundle for this id, which leads back to the menu.
		if(path != string.Empty)
		{
			if(!path.Contains("://"))
				path = "file://" + path;
			
			if(path.Contains("file://"))
			{
				WWW bundle = new WWW(path);
				yield return bundle;
				if(bundle.error == null)
					_trackBundle = bundle.assetBundle;
			}
			else
			{
				yield return StartCoroutine(Singleton<BundleLoader>.Instance.GetBundle(path, id));
				_trackBundle = Singleton<BundleLoader>.Instance.bundle;
			}
			
			// Also covers a failed WWW read, which leaves the bundle null.
			if(!_trackBundle)
			{
				GoBackToMenu(id);
				yield break;
			}
			
			TextAsset trackAsset = (TextAsset)_trackBundle.Load("Track_" + id, typeof(TextAsset));
			if(trackAsset == null)
			{
				_trackBundle = null;
				GoBackToMenu(id);
				yield break;
			}
			
			// The decrypted bytes are loaded as a second bundle; assigning it through the setter
			// unloads the outer bundle that held the encrypted asset.
			byte [] newBinaries = KeyStore.Decrypt( trackAsset.bytes );
				
			// Create Bundle from decrypted file
			AssetBundleCreateRequest getAssetBundleCreateRequest = AssetBundle.CreateFromMemory(newBinaries);
			yield return getAssetBundleCreateRequest;
			_trackBundle = getAssetBundleCreateRequest.assetBundle;
			if(!_trackBundle)
				GoBackToMenu(id);
		}
		else
			GoBackToMenu(id);
	}
	
	protected virtual IEnumerator BuildTrack(int id)
	{
		yield return StartCoroutine(GetTrackBundle(id));
		
		if(null != _trackBundle)
		{
			string animName = Singleton<GameController>.Instance.GetCurrentDancerName();
			animName+="@"+Singleton<GameController>.Instance.GetTrackData().AnimName;
			
			Object animation = null;
			// Any exception while loading or instantiating the animation sends the player back to
			// the menu.
			try
			{
				animation = _trackBundle.Load( animName );
				GameObject animationObj = (GameObject)Instantiate(animation);
				animationObj.tag = "DancerAnimation";
			}
			catch(System.Exception)
			{
				GoBackToMenu(id);
				yield break;
			}
			
			// The annotation and the audio share one asset name and are told apart by type.
			AssetBundleRequest getAnnotation = _trackBundle.LoadAsync("Track_Single_"+id, typeof(TextAsset));
			yield return getAnnotation;
			
			TextAsset annotationFile = getAnnotation.asset as TextAsset;
			if(annotationFile == null)
			{
				GoBackToMenu(id);
				yield break;
			}
			
			// Audio is now loaded in bundle
			AssetBundleRequest getAudio = _trackBundle.LoadAsync("Track_Single_"+id, typeof(AudioClip));
			yield return getAudio;
			
			AudioClip audioFile = getAudio.asset as AudioClip;
			if(audioFile == null)
			{
				GoBackToMenu(id);
				yield break;
			}
			
			GameObject newTrack = (GameObject)Instantiate(Resources.Load("Track"));
	
			newTrack.GetComponent<AudioSource>().clip = audioFile;
			newTrack.GetComponent<AudioSource>().time = 0;
			
			Track track = newTrack.GetComponent("Track") as Track;			
			track.TrackFile = annotationFile;
		
			// Unload(false) releases the bundle's files but keeps the annotation and clip already
			// loaded.
			_trackBundle.Unload(false);
		}
	}

	private void GoBackToMenu(int id)
	{
		Singleton<DownloadManager>.Instance.RemoveInLocalBundle(id);
		MessageBoxData messageContent = new MessageBoxData
			{
				ButtonState = Kind.OK,
				AssociatedMessage = "BUNDLE_LOADING_FAILED"
			};
		// The handler removes itself when called, so each failure's message box leads to one menu
		// load.
		MessageBox.OnMessageBoxResult += OnLoadFailMessageBox;
        MessageBox.DisplayMessageBox(messageContent);
	}
	
	private void OnLoadFailMessageBox(Status Result)
	{
		MessageBox.OnMessageBoxResult -= OnLoadFailMessageBox;
		LoadingMgr.LoadLevel("MenuRoot");
	}
}
