using UnityEngine;
using System.Collections.Generic;
using GameCore;

/// <summary>
/// Runs the menu scene: the pages (BasePanel objects, registered by name in their Awake), the back
/// stack, the elements shared by the pages (back button, header, title), the menu music and the
/// menu sounds.
/// </summary>
public class MenuRoot : MonoBehaviour
{
	public enum MenuMode
	{
		PLAY,
		FULL_CLASS,
		COACH_CLASS,
		PROGRESS_TRACKER
	}

	const string SongPage = "MenuSongSelection";
	const string ClassStartPage = "MenuInstantClassStarting";

	public MenuMode CurrentMenuMode;
	public EVenue SelectedVenue = EVenue.None;
	public EVenue CurrentTrackVenue = EVenue.None;
	public bool ObjectiveJustCreated;
	public MenuTracker Tracker;

	/// <summary>The page shown when the menu starts.</summary>
	public string FirstPage = "MenuMain";
	public BackButton BackButton;
	public CommonInfoPanel CommonInfo;
	public UILocalize Title;
	public AudioClip MenuMusic;
	public AudioClip GameMusic;

	Dictionary<string, GameObject> pages = new Dictionary<string, GameObject>();
	Stack<GameObject> backStack = new Stack<GameObject>();
	GameObject currentPage;
	GameObject nextPage;
	bool canNavigate;
	bool needToCheckTracks = true;
	AudioSource musicSource;
	AudioSource previewSource;
	bool previewing;
	bool musicMuted;
	SoundPlayer sounds = new SoundPlayer();

	public bool CanNavigate { get { return canNavigate; } }

	/// <summary>True once per menu visit: the song page offers to download the new tracks only on its first check.</summary>
	public bool NeedToCheckTracks
	{
		get
		{
			bool need = needToCheckTracks;
			needToCheckTracks = false;
			return need;
		}
		set { needToCheckTracks = value; }
	}

	void Awake()
	{
		if (Tracker == null)
			Tracker = gameObject.AddComponent<MenuTracker>();

		musicSource = gameObject.AddComponent<AudioSource>();
		musicSource.playOnAwake = false;
		musicSource.loop = true;
		previewSource = gameObject.AddComponent<AudioSource>();
		previewSource.playOnAwake = false;

		sounds.Init(gameObject, 2);
		sounds.AddMenuSfx(Clock.MenuSounds);
		sounds.AddMenuSfx(Clock.OtherSounds);
	}

	void Start()
	{
		GameObject first = FindPage(FirstPage);
		currentPage = first;
		// Back from a game through "change song": the song page opens over the main menu, on the last song.
		if (Singleton<SessionState>.Instance.QuitGame)
		{
			Singleton<SessionState>.Instance.QuitGame = false;
			Singleton<SessionState>.Instance.ReturnToLastTrack = true;
			GameObject songPage = FindPage(SongPage);
			if (songPage != null)
			{
				currentPage = songPage;
				if (first != null && first.GetComponent<BasePanel>().StaysInStack)
					backStack.Push(first);
			}
		}
		if (currentPage == null)
			Debug.LogError("MenuRoot: no page named " + FirstPage);

		// Every page was enabled when the scene was built: the shown one starts afresh, its fade too.
		foreach (GameObject page in pages.Values)
		{
			page.GetComponent<BasePanel>().ForwardTweener.enabled = false;
			page.SetActive(false);
		}
		previewSource.Stop();
		previewing = false;
		if (currentPage != null)
			currentPage.SetActive(true);

		// The shared elements show once the first page has appeared.
		if (BackButton != null)
			BackButton.Disappear();
		if (CommonInfo != null)
			CommonInfo.Disappear();
	}

	public void AddMenuPageObject(GameObject page)
	{
		pages[page.name] = page;
	}

	GameObject FindPage(string pageName)
	{
		GameObject page;
		pages.TryGetValue(pageName, out page);
		return page;
	}

	#region Navigation messages
	// Sent by the current page as it starts fading out.
	void GoToNextPage(string pageName)
	{
		nextPage = FindPage(pageName);
		if (nextPage == null)
		{
			// The page fades back in.
			Debug.LogError("MenuRoot: no page named " + pageName);
			nextPage = currentPage;
		}
		else if (currentPage != null && currentPage.GetComponent<BasePanel>().StaysInStack)
		{
			backStack.Push(currentPage);
		}
		canNavigate = false;
	}

	// Sent when the old page's fade-out ends.
	void LoadNextPage()
	{
		if (nextPage == null)
			return;
		GameObject oldPage = currentPage;
		currentPage = nextPage;
		nextPage = null;
		if (oldPage != null)
			oldPage.SetActive(false);
		currentPage.SetActive(true);
	}

	// Sent when the shown page's fade-in ends.
	void TransitionFinished()
	{
		canNavigate = true;
		if (currentPage == null)
			return;
		BasePanel page = currentPage.GetComponent<BasePanel>();

		if (BackButton != null)
		{
			if (page.NeedBackButton)
			{
				BackButton.Appear();
				BackButton.SetLocKey(page.BackButtonLocKey);
			}
			else
			{
				BackButton.Disappear();
			}
		}

		if (CommonInfo != null)
		{
			CommonInfo.SetNeedObjective(page.DisplayObjectiveShortcut);
			if (page.NeedCommonInfo)
				CommonInfo.Appear();
			else
				CommonInfo.Disappear();
		}

		if (Title != null)
		{
			Title.key = page.TitleLocKey;
			Title.gameObject.SetActive(!string.IsNullOrEmpty(page.TitleLocKey));
			if (Title.gameObject.activeSelf)
				Title.Localize();
		}

		ApplyPageMusic();
	}

	void GoBack()
	{
		if (currentPage == null)
			return;
		BasePanel page = currentPage.GetComponent<BasePanel>();
		// The page shows something of its own (a web view): the back press closes that.
		if (!page.CanGoBack)
		{
			page.ClickedBack();
			return;
		}
		if (!canNavigate || backStack.Count == 0)
			return;

		nextPage = backStack.Pop();
		canNavigate = false;
		PlaySound("GoBack");
		currentPage.SendMessage("GoBack");
	}

	void LaunchGame()
	{
		GameController game = Singleton<GameController>.Instance;
		game.StartGame();
		if (currentPage != null && currentPage.name == ClassStartPage)
			game.CurrentTier = Tier.Class;
		LoadingMgr.LoadLevel("GameRoot");
	}
	#endregion

	#region Sound
	public void PlaySound(string key)
	{
		sounds.PlayMenuSound(key);
	}

	public void LaunchGameJingle()
	{
		sounds.PlayMenuSound("LaunchGame");
	}

	/// <summary>Plays the track's preview in place of the menu music; <paramref name="preview"/> repeats it while it stays selected.</summary>
	public void PlayMusic(int trackId, bool preview)
	{
		previewSource.Stop();
		musicSource.Stop();
		previewing = true;

		TrackData track = Singleton<DownloadManager>.Instance.GetTrack(trackId);
		if (!track || string.IsNullOrEmpty(track.Preview))
			return;
		AudioClip clip = Resources.Load(track.Preview) as AudioClip;
		if (clip == null)
			return;
		previewSource.clip = clip;
		previewSource.loop = preview;
		AudioUtility.setSourceAudioSettings(previewSource, SoundKind.Preview);
		previewSource.Play();
	}

	/// <summary>Stops the preview; the page's music plays again.</summary>
	public void StopMusic()
	{
		previewSource.Stop();
		previewing = false;
		ApplyPageMusic();
	}

	public void MuteMusic(bool mute)
	{
		musicMuted = mute;
		AudioUtility.setSourceAudioSettings(musicSource, SoundKind.MUSIC);
		if (musicMuted)
			musicSource.mute = true;
	}

	void ApplyPageMusic()
	{
		if (currentPage == null)
			return;
		AudioClip clip = null;
		switch (currentPage.GetComponent<BasePanel>().NeedBackgroundMusic)
		{
			case BasePanel.MusicOption.Menu:
				clip = MenuMusic;
				break;
			case BasePanel.MusicOption.Game:
				clip = GameMusic;
				break;
		}
		if (clip == null)
		{
			musicSource.Stop();
			return;
		}
		if (previewing || (musicSource.clip == clip && musicSource.isPlaying))
			return;
		musicSource.clip = clip;
		AudioUtility.setSourceAudioSettings(musicSource, SoundKind.MUSIC);
		if (musicMuted)
			musicSource.mute = true;
		musicSource.Play();
	}
	#endregion
}
