/*
 * Describes one track: song metadata, store links, download state, and the beat-indexed dance keys
 * and cues parsed from its text file. Awake sets the starting download state and keeps the track
 * alive across scenes. OnEnable registers it with DownloadManager. Start builds the file path that
 * ReadTrackFile reads when given no buffer. Status and InstallProgress each update the other, so
 * the percentage matches the state.
 */
using UnityEngine;
using System;
using System.IO;
using GameCore;

/*	This class is the actual description of a track.
* 	There should be a prefab instance of it for each track of the game. */

public class TrackData : MonoBehaviour {
	
	public enum DownloadStatus
	{
		AVAILABLE = 0,
		DOWNLOADABLE = 1,
		INSTALLED = 2,
		/// <summary>
		/// The numbers don't follow the listing order: INSTALLING is 4 and PENDING is 3.
		/// </summary>
		INSTALLING = 4,
		PENDING = 3,
		MISSING = 5
	}
	
    public int ID;
	public int Version = 1;

	public string AnimName;

	float beatTime;
	public EDancer Dancer;

	public float RythmBPM;

	public string SongTitle;
	public string DanceType;
	public GameCore.TrackIntensity Intensity;
	public GameCore.ViewFlags Category;
	public EVenue DefaultVenue;
	public float LengthSec;

	string tracksFolder = "Assets/MellatroCore Assets/Tracks/";
	float playTime;
	public bool PreInstall;
	public string Preview;

	DownloadStatus status;
	int installProgress;
	public int BeatModuloFactor = 1;
	public string filename;
	public string iTunesLink;
	public string GooglePlayLink;
	public string AmazonLink;
	int nbKeyframes;

	GameCore.TrackEventKey[] partition;
	GameCore.CueEvent[] cues;

	public float BeatPeriod {
		// Seconds per beat: 120 BPM gives 0.5.
		get{ return 60/RythmBPM; }
	}

	public int NbKeyframes {
		get { return nbKeyframes; }
		protected set { nbKeyframes = value; }
	}

	public DownloadStatus Status {
		get { return status; }
		set { 
		    status = value;
		    // INSTALLING and MISSING leave the stored percentage untouched.
		    if ( status == DownloadStatus.INSTALLED || status == DownloadStatus.AVAILABLE )
		        installProgress = 100;
		    else if ( status == DownloadStatus.DOWNLOADABLE )
		        installProgress = 0;
		    else if ( status == DownloadStatus.PENDING)
                installProgress = 0;
		}
	}
	
	public int InstallProgress {
		get { return installProgress; }
		set { 
			// Preinstalled and not-yet-downloaded tracks ignore the value. Otherwise the value
			// picks the state: 42 gives INSTALLING at 42, 0 gives PENDING, and anything from 100
			// up gives INSTALLED at 100.
			if ( Status == DownloadStatus.AVAILABLE )
				installProgress = 100;
			else if ( Status == DownloadStatus.DOWNLOADABLE )
				installProgress = 0;
			else if ( value >= 100 )
			{
				installProgress = 100;
				Status = DownloadStatus.INSTALLED;
			}
			else if ( value == 0 )
			{
				installProgress = 0;
				Status = DownloadStatus.PENDING;
			}
			else
			{
				installProgress = value;
				Status = DownloadStatus.INSTALLING;
			}
		}
	}

	public GameCore.TrackEventKey[] Partition {
		get { return partition; }
		set { partition = value; }
	}
	
	public GameCore.CueEvent[] Cues {
		get { return cues; }
		set { cues = value; }
	}

	public string StoreLink {
		  get { return GooglePlayLink; } private set { }
	}
	
	void Awake() {
		// Needs a root object named Trackdatabase in the scene; otherwise GameObject.Find returns
		// null and the next line throws.
		GameObject go = GameObject.Find ("/Trackdatabase");
		DontDestroyOnLoad (go.gameObject);
		DontDestroyOnLoad(this.gameObject);

		if (PreInstall)
		{
			Status = DownloadStatus.AVAILABLE;		
		}
		else
			Status = DownloadStatus.DOWNLOADABLE;
	}
	
	void OnEnable() {
		Singleton<DownloadManager>.Instance.Register(this);
	}
	
	// Use this for initialization
	void Start () 
	{
		NbKeyframes = 0;
		// For ID 7 this is Track_7/Track_Single_7.txt under tracksFolder.
		filename = tracksFolder + "Track_" + ID + "/Track_Single_" + ID + ".txt";
	}

	public string GetTrackLocalPath() {
		return filename;
	}
	

	void OnUpdate() {
	}
	
	void OnDestroy() 
	{
	}
	
	public void UpdateStatus() {
	}


	public void ReadTrackFile()
	{
		// An empty buffer makes the overload open the file at filename instead of parsing a
		// string.
		ReadTrackFile (string.Empty);
	}
    
	public void ReadTrackFile(string buffer)
	{
		if( buffer == null )
			return;
		
		int maxsize = 10000;
		// Keys and cues are stored at their beat index, so a key beat of 10000 or more, or a cue
		// beat of 5000 or more, throws and ends the parse.
		Partition = new TrackEventKey[maxsize];
		Cues  = new CueEvent[maxsize/2];
		
		TextReader reader = null;
		// Any exception, such as a non-numeric field or an index past the arrays, silently ends
		// parsing and keeps what was read so far; finally closes the reader either way.
		try{
			
			if (buffer == string.Empty)
				reader = new StreamReader (filename);
			else
				reader = new StringReader (buffer);
				
			//Read file first lines:
			//Trash title:
			string text = reader.ReadLine();
			text = reader.ReadLine();
			// A header value that fails to parse keeps the previous LengthSec or RythmBPM.
			try {
				LengthSec = System.Single.Parse(text);
			} catch (Exception e) {}
			
			//Trash RythmBPM:
			text = reader.ReadLine();
			text = reader.ReadLine();
			try {
				RythmBPM = System.Single.Parse(text);
			} catch (Exception e) {}
			
			//Trash MaxCal:
			text = reader.ReadLine();
			
			
			//Find and go after "actions" line
			text = reader.ReadLine();
			// Everything between the header and the line "actions" is skipped; if that line never
			// appears, the loops below simply reach the end of input.
			while (text != "actions")
			{
				text = reader.ReadLine();
				if(text == null)
					break;
			}
			
			//Read actions
			NbKeyframes = 0;
			// The "cues" line itself is also split here but, having no colon, adds no key.
			while (text != "cues")
			{
				text = reader.ReadLine();
				if(text == null)
					break;
					
				string[] list = text.Split (',');
				foreach (string s in list) {
					if( s != null && s.Contains(":"))
					{
						string[] param = s.Split(':');
						int idx = System.Convert.ToInt32(param[0]);
						// Each entry is beat:event, optionally followed by evaluation duration,
						// counter event id and secondary event id. Times come from the header's
						// BPM, so at 120 BPM "8:3:2" builds event 3 at 4 seconds, stored at
						// Partition[8].
						TrackEventKey key = new TrackEventKey(idx * BeatPeriod, System.Convert.ToInt32(param[1]));
						Partition[idx] = key;
						if (param.Length>2) key.EvalDuration = System.Convert.ToInt32(param[2]);
						if (param.Length>3) key.TrackCounterEventId = System.Convert.ToInt32(param[3]);
						if (param.Length>4) key.TrackSecondaryEventId = System.Convert.ToInt32(param[4]);
						NbKeyframes++;
					}
				}
			}
			
			//Read cues
			int NbCues = 0;
			// Cue lines run until the first empty line or the end of input.
			while (text != string.Empty)
			{
				text = reader.ReadLine();
				if(text == null)
					break;
					
				string[] list = text.Split (',');
				foreach (string s in list) {
					if( s != null && s.Contains(":"))
					{
						string[] param = s.Split(':');
						int idx = System.Convert.ToInt32(param[0]);
						// Cue entries are beat:id, timed like keys and given BeatModuloFactor.
						CueEvent cue = new CueEvent(idx * BeatPeriod, System.Convert.ToInt32(param[1]), BeatModuloFactor);
						Cues[idx] = cue;
						NbCues++;
					}
				}
			}
			
		}catch(Exception e){
		}finally{
			if (reader != null)
				reader.Close();
		}
	}
}
