/*
 * End-to-end tests that play songs by stepping the engine host frame by frame. The scene content
 * is hand-built: OnLevelLoaded, registered on Host.LevelLoaded, fills each level as it loads. The
 * game loads "LoadingScreen", then "GameRoot", then a mode scene, a venue and a dancer. Track
 * bundles are encrypted zips that a test either writes to DataPath or serves over a loopback HTTP
 * listener. Dance and Device feeds stand in for the player, and a test launches a tier and waits
 * for phases with Until or Host.RunUntil. The constructor must clear static event handlers before
 * subscribing, because the levels, grades and beats lists it fills are compared in order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using GameCore;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Receiver of the calibration panel's "PlayMellatro" (its success animation in the scene).</summary>
    public class CalibrationFeedback : MonoBehaviour
    {
        /// <summary>
        /// Counts PlayMellatro messages. PassCalibration reads this count before acting, then waits
        /// for it to grow, so an earlier success cannot satisfy the wait.
        /// </summary>
        public int Played;
        void PlayMellatro() { Played++; }
    }

    /// <summary>A HUD widget animated by SpriteAnimation.</summary>
    public class Blink : SpriteAnimation
    {
        /// <summary>
        /// Incremented before it is used, so the first update sets "Frame1" and three steps give
        /// "Frame3". On an object without a UISprite, the sprite test expects it to stay 0.
        /// </summary>
        public int Frames;
        protected override void UpdateAnimation() { uiSprite.spriteName = "Frame" + ++Frames; }
    }

    public class PlayingTests : EngineTest
    {
        /// <summary>
        /// The states added to the GameMode_Single scene. The other modes pass their own lists, and
        /// BuildModeScene appends EndStates to whichever list it gets.
        /// </summary>
        static readonly Type[] SongStates = { typeof(DisclaimerState), typeof(CalibrationState), typeof(IntroState), typeof(PlayState), typeof(PauseState), typeof(OutroState) };
        static readonly Type[] EndStates = { typeof(NextSongState), typeof(ResultState), typeof(RatingState), typeof(RewardState), typeof(EndState), typeof(TrackEventPlayer) };

        /// <summary>
        /// Filled in order by the handlers that the constructor registers. xUnit creates a new
        /// instance for each test, so each test starts with these lists empty.
        /// </summary>
        readonly List<string> levels = new List<string>();
        readonly List<MoveGrade> grades = new List<MoveGrade>();
        readonly List<int> beats = new List<int>();
        /// <summary>
        /// Set by BuildModeScene each time a mode scene loads, so these point at the most recent
        /// scene's objects and stay null before one loads.
        /// </summary>
        HUDManager hud;
        GaugeFeedbackManager gauge;
        Renderer cueBody;
        /// <summary>
        /// Set only by Serve. Dispose closes it, which makes the serving task's pending
        /// GetContextAsync fail, and the task then returns from its catch.
        /// </summary>
        HttpListener server;

        public PlayingTests()
        {
            // Handlers of static events left by the objects of earlier tests.
            foreach (var e in new[] { (typeof(Track), "OnTrackEnd"), (typeof(Track), "OnBeat"), (typeof(TrackEventKey), "ActionTriggered"), (typeof(CueEvent), "CueActivated"),
                (typeof(MotionDetector), "MotionTypeChanged"), (typeof(EuphoriaTracker), "levelChanged"), (typeof(MessageBox), "OnMessageBoxResult") })
                e.Item1.GetField(e.Item2, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            // LoadingMgr's static loading flag is reset and any open message box is closed, so a
            // load or box left by an earlier test is not seen here.
            typeof(LoadingMgr).GetField("loadingStatus", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
            MessageBox.CloseMessageBox();
            // These lambdas capture this instance's lists, which is why the static events were
            // nulled first. grades receives each graded move in order, and beats receives each
            // beat number.
            TrackEventKey.ActionTriggered += (g, id, t) => grades.Add(g);
            Track.OnBeat += b => beats.Add(b);
            // OnLevelLoaded builds the objects each level needs as it loads.
            Host.LevelLoaded += OnLevelLoaded;
            Singleton<AppSettings>.Instance.Load();   // as the entry point does

            // The "Track" resource is a prefab whose AudioSource does not play on awake. Its
            // windows around a beat are 0.3 s for Nice, 0.2 s for Hot and 0.1 s for Mellatro.
            // ALateWindowWiderThanTheEarlyOneGradesToItsEnd loads this resource and changes it
            // before its song starts.
            GameObject prefab = Host.CreatePrefab("Track");
            prefab.AddComponent<AudioSource>().playOnAwake = false;
            Track track = prefab.AddComponent<Track>();
            track.NiceBeforeSec = track.NiceAfterSec = 0.3f;
            track.HotBeforeSec = track.HotAfterSec = 0.2f;
            track.MellatroBeforeSec = track.MellatroAfterSec = 0.1f;
            Host.AddResource("Track", prefab);
        }

        public override void Dispose()
        {
            // server is null unless the test called Serve.
            if (server != null)
                server.Close();
            base.Dispose();
        }

        static GameController Game { get { return Singleton<GameController>.Instance; } }
        /// <summary>
        /// Reads the phase from whichever GameMode is in the scene, and returns Phase.NONE while no
        /// mode scene is loaded, so waits on State can start during loading.
        /// </summary>
        static Phase State { get { GameMode mode = UnityEngine.Object.FindObjectOfType<GameMode>(); return mode ? mode.State : Phase.NONE; } }
        /// <summary>
        /// Dereferences Game.GetTrack() directly, so it fails while no track is loaded; Dance reads
        /// it only when GetTrack() returns a track.
        /// </summary>
        static AudioSource Music { get { return Game.GetTrack().GetComponent<AudioSource>(); } }
        static string Camera { get { return Singleton<CameraDirector>.Instance.CurrentCameraName; } }

        // ---- what the scenes hold ----

        void OnLevelLoaded(string level, bool additive)
        {
            // Records every level name in load order before building anything. Names that match no
            // branch, such as "MenuRoot", are only recorded.
            levels.Add(level);
            if (level == "LoadingScreen")
            {
                // The object stays inactive while its label and tip sprite are attached, so
                // LoadingMgr wakes up with both fields already set.
                GameObject go = new GameObject("LoadingMgr");
                go.SetActive(false);
                LoadingMgr mgr = go.AddComponent<LoadingMgr>();
                mgr.TipLabel = go.AddComponent<UILabel>();
                mgr.TipSprite = Child(go, "Tip").AddComponent<UISprite>();
                go.SetActive(true);
            }
            else if (level == "GameRoot")
                new GameObject("MainGameScript").AddComponent<MainGameScript>();
            else if (level == "GameMode_Single")
                BuildModeScene(typeof(SingleSongMode), Phase.CALIBRATION, SongStates);
            else if (level == "GameMode_LearnTheSteps")
                BuildModeScene(typeof(LearnTheStepsMode), Phase.CALIBRATION, typeof(CalibrationState), typeof(IntroState), typeof(LTSPlayState), typeof(PauseState));
            else if (level == "GameMode_Video")
                BuildModeScene(typeof(VideoSongMode), Phase.Intro, typeof(VideoIntroState), typeof(VideoPlayState), typeof(VideoOutroState));
            else if (level.StartsWith("Venue_"))
                BuildVenue();
            else if (level.StartsWith("Dancer_"))
                BuildDancer(level.Substring(7));
            else if (level == "LearnTheStepsAnims")
                DancerAnims("BetoC3", ((Steps[])Enum.GetValues(typeof(Steps))).SelectMany(s => new[] { s + "_Slow", s + "_Fast" }));
            else if (level.StartsWith("Track_Video_"))
            {
                // A video track's scene carries its own music: a Track whose clip lasts 3 seconds.
                // The video test plays it from Score through to Result.
                GameObject go = new GameObject("TrackVideo");
                go.AddComponent<AudioSource>().clip = Host.CreateAudioClip("Video", 3f);
                go.AddComponent<Track>();
            }
        }

        static GameObject Child(GameObject parent, string name, bool active = true)
        {
            // Passing active as false lets a caller attach components and set their fields before
            // any of them wake, as AddTrack and the gauge do.
            GameObject go = new GameObject(name);
            go.transform.parent = parent.transform;
            go.SetActive(active);
            return go;
        }

        static Animation Anim(GameObject go, string clip, float length)
        {
            // The animation does not start on its own. Its one created clip is both the default
            // clip and registered under its own name, so it can be looked up by name, as the pause
            // test does with "Fly".
            Animation anim = go.AddComponent<Animation>();
            anim.playAutomatically = false;
            anim.clip = Host.CreateClip(clip, length);
            anim.AddClip(anim.clip, clip);
            return anim;
        }

        static AudioSource Sound(GameObject go)
        {
            // The clip lasts 60 seconds and is named after the object, which is longer than any
            // song these tests play (at most 16 s).
            AudioSource source = go.AddComponent<AudioSource>();
            source.clip = Host.CreateAudioClip(go.name, 60f);
            return source;
        }

        void BuildModeScene(Type modeType, Phase afterLoading, params Type[] states)
        {
            // The mode object stays inactive until its entry LoadingState, that state's OutState
            // and all the states are in place. Only then does GameMode wake.
            GameObject go = new GameObject("GameMode");
            go.SetActive(false);
            GameMode mode = (GameMode)go.AddComponent(modeType);
            mode.EntryState = go.AddComponent<LoadingState>();
            ((LoadingState)mode.EntryState).OutState = afterLoading;
            // Every mode scene gets its own states followed by EndStates.
            foreach (Type t in states.Concat(EndStates))
            {
                // A type that is not an AGameState is still added as a component, with nothing
                // more set. Only the calibration, intro and score states are pausable, so Escape
                // and a system pause leave Outro and Result unchanged, as the pause test checks.
                AGameState state = go.AddComponent(t) as AGameState;
                if (state != null)
                    state.Pausable = state.state == Phase.CALIBRATION || state.state == Phase.Intro || state.state == Phase.Score;
            }
            go.SetActive(true);

            // The euphoria test finds ParticleFlash by name and expects it to be playing at full
            // euphoria.
            new GameObject("ParticleFlash").AddComponent<ParticleSystem>();
            GameObject score = new GameObject("SkeletonScore");
            score.AddComponent<SkeletonScore>().Gauge = Child(score, "Gauge").AddComponent<UIFilledSprite>();

            // Every public GameObject field of HUDManager gets a child of the same name. That is
            // why CalibrationPanel, HUDPanel and CuesPanel can be used just below, while the root
            // is still inactive.
            GameObject root = new GameObject("HUD") { tag = "HUDManager" };
            root.SetActive(false);
            hud = root.AddComponent<HUDManager>();
            foreach (FieldInfo f in typeof(HUDManager).GetFields().Where(f => f.FieldType == typeof(GameObject)))
                f.SetValue(hud, Child(root, f.Name));
            hud.CalibrationPanel.AddComponent<CalibrationFeedback>();
            // Five star sprites. The first song test reads each sprite name from its tenth
            // character on, as in "Up", "Half" and "Down".
            GameObject stars = Child(hud.HUDPanel, "StarDisplay");
            stars.AddComponent<StarDisplay>().Stars = Enumerable.Range(0, 5).Select(i => Child(stars, "Star" + i).AddComponent<UISprite>()).ToArray();
            GameObject cues = Child(hud.CuesPanel, "Cues");
            hud.CuesMgr = cues.AddComponent<CuesMgr>();
            GameObject cueDancer = Child(cues, "CueDancer");
            cueDancer.AddComponent<DancerCues>();
            // The cue dancer's body renderer, which the song test expects enabled in Score and
            // disabled by Outro. Its parent's Animation is read for the cue dancer's clip time.
            cueBody = Child(cueDancer, "Body").AddComponent<Renderer>();
            // The gauge starts inactive so that its four grade animations can be set through
            // reflection, one per field named after the grade plus "Animation", before
            // GaugeFeedbackManager wakes.
            GameObject gaugeObject = Child(hud.HUDPanel, "Gauge", false);
            gauge = gaugeObject.AddComponent<GaugeFeedbackManager>();
            foreach (string grade in new[] { "Missed", "Nice", "Hot", "Mellatro" })
                typeof(GaugeFeedbackManager).GetField(grade + "Animation").SetValue(gauge, Anim(Child(gaugeObject, grade), grade, 0.5f));
            gaugeObject.SetActive(true);
            GameObject lts = Child(hud.HUDPanel, "LTS");
            hud.HUDLTS = lts.AddComponent<HUDLTS>();
            // Every public UILocalize field of HUDLTS gets a child holding a UILabel and a
            // UILocalize. The learn-the-steps test reads DanceLabel's key, SpeedNameLabel's key
            // and StepLabel's label text.
            foreach (FieldInfo f in typeof(HUDLTS).GetFields().Where(f => f.FieldType == typeof(UILocalize)))
                f.SetValue(hud.HUDLTS, Child(lts, f.Name).AddComponent<UILabel>().gameObject.AddComponent<UILocalize>());
            hud.HUDLTS.StepFilling = Child(lts, "StepFilling").AddComponent<UIFilledSprite>();
            hud.HUDLTS.SpeedFilling = Child(lts, "SpeedFilling").AddComponent<UIFilledSprite>();
            hud.HUDLTS.NewStepBlockTweener = Child(lts, "StepBlock").AddComponent<TweenScale>();
            root.SetActive(true);
        }

        static void BuildVenue()
        {
            // The venue provides the main camera and the named cameras whose names the tests
            // compare with CurrentCameraName. The intro camera has a 1-second "Fly" clip.
            new GameObject("Main Camera").AddComponent<CameraDancer>();
            foreach (string cam in new[] { "CamEuphoria", "CamOutroPerfect", "CamOutroGood", "CamOutroOk", "CamOutroVenue" })
                new GameObject(cam);
            Anim(new GameObject("CamIntroVenue"), "Fly", 1f);
            GameObject venue = new GameObject("Venue");
            // One decor and one crowd object, so the euphoria test can see which of the two is
            // active. The fog colour is white, which the test finds in RenderSettings once Score
            // is reached.
            EuphoryVenue decor = venue.AddComponent<EuphoryVenue>();
            decor.Decors = new[] { Child(venue, "Decor") };
            decor.Dancers = new[] { Child(venue, "Crowd") };
            decor.FogColor = Color.white;
            // Three sounds named "Euphory1" to "Euphory3", and a firework with particles and a
            // sound. The euphoria test expects all of them playing at full euphoria.
            venue.AddComponent<EuphorySound>().Sounds = Enumerable.Range(1, 3).Select(i => Sound(Child(venue, "Euphory" + i))).ToArray();
            GameObject firework = Child(venue, "Firework");
            firework.AddComponent<ParticleSystem>();
            Sound(firework);
            firework.AddComponent<Firework>();
        }

        static void BuildDancer(string name)
        {
            // Hips sit 1 above the dancer's origin. The euphoria test reads the main camera's
            // height as 2 and then 1.4 while it follows these hips.
            GameObject dancer = new GameObject(name) { tag = "Dancer" };
            Child(dancer, "Hips").transform.localPosition = new Vector3(0f, 1f, 0f);
            Child(dancer, "Body").AddComponent<Renderer>();
            dancer.AddComponent<DancerMain>();
            new GameObject("BackDancer").AddComponent<DancerBack>();
            for (int i = 1; i <= 3; i++)
                new GameObject("CamIntro" + i);
            // The dancer's idle, three intro and three outro clips, each on its own object. The
            // song clip itself comes from the track bundle.
            DancerAnims(name, new[] { "Idles", "Intro1", "Intro2", "Intro3", "OutroOk", "OutroGood", "OutroPerfect" });
        }

        static void DancerAnims(string dancer, IEnumerable<string> clips)
        {
            // Each clip gets its own object named "dancer@clip" and tagged DancerAnimation. Idles
            // lasts 2 s and every other clip 1 s. For LearnTheStepsAnims, each Steps value X gives
            // X_Slow and X_Fast.
            foreach (string clip in clips)
                Anim(new GameObject(dancer + "@" + clip) { tag = "DancerAnimation" }, clip, clip == "Idles" ? 2f : 1f);
        }

        // ---- tracks and their bundles ----

        static TrackData AddTrack(int id, bool preInstalled = false)
        {
            // All track data live under one "Trackdatabase" root, created on first use. Each track
            // object stays inactive until ID, animation name and PreInstall are set.
            GameObject database = GameObject.Find("/Trackdatabase") ?? new GameObject("Trackdatabase");
            GameObject go = Child(database, "Track_" + id, false);
            TrackData track = go.AddComponent<TrackData>();
            track.ID = id;
            track.AnimName = "Song" + id;
            track.PreInstall = preInstalled;
            go.SetActive(true);
            return track;
        }

        static byte[] Zip(params (string name, byte[] data)[] entries)
        {
            // leaveOpen is true, so the MemoryStream is still usable after disposing the archive,
            // which is what writes the zip's central directory. ToArray then returns the complete
            // zip.
            MemoryStream ms = new MemoryStream();
            using (ZipArchive zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
                foreach (var e in entries)
                    using (Stream s = zip.CreateEntry(e.name).Open())
                        s.Write(e.data, 0, e.data.Length);
            return ms.ToArray();
        }

        /// <summary>A track bundle: encrypted, the song's dancer animation, its music (a WAV header, 1 kHz 8-bit) and track file.</summary>
        static byte[] Bundle(int id, float seconds, float bpm, string actions, string cues = "0:1", bool withTrackFile = true)
        {
            // Declared data size at 1000 bytes a second: an 8-second song gives 8000. The WAV
            // bytes hold only the header.
            int size = (int)(seconds * 1000);
            byte[] wav = Encoding.ASCII.GetBytes("RIFF....WAVEfmt ").Concat(new[] { 16, 0x10001, 1000, 1000, 0x80001 }.SelectMany(BitConverter.GetBytes))
                .Concat(Encoding.ASCII.GetBytes("data")).Concat(BitConverter.GetBytes(size)).ToArray();
            // A newline-separated text. For 8 s at 60 BPM it reads "Song", "8", "bpm", "60",
            // "kcal", "actions", the action list, "cues", the cue list. The trailing empty item
            // makes it end with a newline.
            string file = string.Join("\n", "Song", seconds, "bpm", bpm, "kcal", "actions", actions, "cues", cues, "");
            // The inner zip holds the dancer animation text "Song<id> <seconds>", the WAV and,
            // unless withTrackFile is false, the track text. It is encrypted with KeyStore and
            // stored as the single entry Track_<id>.bytes of an outer zip.
            var entries = new List<(string, byte[])> { ("BetoC3@Song" + id + ".anim", Encoding.UTF8.GetBytes("Song" + id + " " + seconds)), ("Track_Single_" + id + ".wav", wav) };
            if (withTrackFile)
                entries.Add(("Track_Single_" + id + ".txt", Encoding.UTF8.GetBytes(file)));
            return Zip(("Track_" + id + ".bytes", KeyStore.Encrypt(Zip(entries.ToArray()))));
        }

        string LocalBundle(int id)
        {
            // The bundle's file under DataPath. The failing-bundle test checks that this file is
            // deleted.
            return Path.Combine(DataPath, "Track_" + id + ".unity3d");
        }

        /// <summary>A downloaded song, launched as a single song.</summary>
        void PlaySong(int id, float seconds, float bpm, string actions, string cues = "0:1")
        {
            // Writes the bundle to its local path, registers the track as not pre-installed and
            // launches it as a single song.
            Directory.CreateDirectory(DataPath);
            File.WriteAllBytes(LocalBundle(id), Bundle(id, seconds, bpm, actions, cues));
            AddTrack(id);
            Game.SetTrack(id);
            Launch(Tier.SINGLE);
        }

        void Launch(Tier tier)
        {
            // Every launch goes through "GameRoot" by way of the loading screen, so each expected
            // level list starts with "LoadingScreen" and "GameRoot", followed by the tier's mode
            // scene.
            Game.CurrentTier = tier;
            LoadingMgr.LoadLevel("GameRoot");
        }

        /// <summary>Serves the files on 127.0.0.1 as the track content server.</summary>
        void Serve(Dictionary<string, byte[]> files)
        {
            // Binding port 0 makes the system pick a free loopback port. The probe is stopped
            // again so that HttpListener can take that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            // Host.Server points the game at this listener's address and port.
            Host.Server = "127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            HttpListener listener = server = new HttpListener();
            server.Prefixes.Add("http://" + Host.Server + "/");
            server.Start();
            // Each request is answered by the last segment of its path alone. Unknown names get a
            // 404 with an empty body. Keep-alive is off and each response is closed at once.
            System.Threading.Tasks.Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext c;
                    try { c = await listener.GetContextAsync(); } catch { return; }
                    byte[] body;
                    if (!files.TryGetValue(Path.GetFileName(c.Request.Url.AbsolutePath), out body))
                        c.Response.StatusCode = 404;
                    c.Response.KeepAlive = false;
                    c.Response.Close(body ?? new byte[0], false);
                }
            });
        }

        // ---- the player ----

        /// <summary>Runs frames with the player's body at x(track time) (null: standing still) until the condition holds.</summary>
        static bool Dance(Func<bool> until, Func<float, float?> bodyX, float width = 0.25f, Func<float, bool> handsUp = null)
        {
            // Runs at most 3000 frames. The return value rechecks the condition after the loop, so
            // false means it never held.
            for (int i = 0; i < 3000 && !until(); i++)
            {
                // Track time comes from the music once a track is loaded, and is 0 before. Hands
                // are at height 0.95 while handsUp holds, otherwise 0.4. For example, x = 0.5 puts
                // the points fed either side at 0.3 and 0.7. A width of 0.7, as in the pause test,
                // is what the test uses to stand too close.
                float t = Game.GetTrack() ? Music.time : 0f, x = bodyX(t) ?? 0.5f, y = handsUp != null && handsUp(t) ? 0.95f : 0.4f;
                Device._feedSkeleton(x, x, 0.7f, x - 0.2f, y, x + 0.2f, y, width);
                Host.Step();
            }
            return until();
        }

        static float? Sway(float t)
        {
            // Swings between 0.35 and 0.65 once per second of track time. For example, t = 0.25
            // gives 0.5 + 0.15 = 0.65, and t = 0.75 gives 0.35.
            return 0.5f + 0.15f * Mathf.Sin(t * 2f * Mathf.PI);
        }

        /// <summary>Hands above the head (or the skip button) until the panel shows its success, then Continue.</summary>
        void PassCalibration(bool skipButton = false)
        {
            Assert.True(Host.RunUntil(() => State == Phase.CALIBRATION, 60000));   // time for a download
            // Reads the count before acting, so the wait below needs a new PlayMellatro rather
            // than one left from an earlier calibration.
            int played = hud.CalibrationPanel.GetComponent<CalibrationFeedback>().Played;
            if (skipButton)
                Press("ShouldPassCalibration");
            else
                Device.Feed(0.3f, 0.9f, 0.7f, 0.9f);
            Assert.True(Host.RunUntil(() => hud.CalibrationPanel.GetComponent<CalibrationFeedback>().Played > played));
            // Continue leaves calibration. Each caller waits for the following phase itself.
            Press("TriggerContinue");
        }

        void ToScore()
        {
            PassCalibration();
            Until(Phase.Score);
        }

        void Press(KeyCode key)
        {
            // Steps one frame so the key is read before returning. A HUD button, by contrast,
            // sends its message with no frame stepped.
            Host.PressKey(key);
            Host.Step();
        }

        /// <summary>A HUD button: its message to the HUD manager.</summary>
        void Press(string button)
        {
            hud.SendMessage(button);
        }

        static void Until(Phase state)
        {
            // If the phase is not reached, the assertion message is the host log, one entry per
            // line.
            Assert.True(Host.RunUntil(() => State == state), string.Join("\n", Host.Log));
        }

        // ---- the jobs ----

        [Fact]
        public void ASongPlaysFromLoadingToEndWithHitsAndMisses()
        {
            // Naming the current user is what brings up the disclaimer. The pause test, without a
            // name, goes straight to calibration.
            Singleton<PlaylistProvider>.Instance.GetCurrentUser().Name = "Ana";
            // 8 seconds at 60 BPM, with moves on beats 1–3 and 5–7.
            PlaySong(7, 8f, 60f, "1:34,2:34,3:34,5:34,6:34,7:34", "0:1,7:0");
            Until(Phase.Disclaimer);
            Assert.True(MotionSkeleton.isActive() && Screen.sleepTimeout == SleepTimeout.NeverSleep);
            // The loading screen first, then the root, the single-song mode, the venue and the
            // dancer of this song.
            Assert.Equal(new[] { "LoadingScreen", "GameRoot", "GameMode_Single", "Venue_VIP", "Dancer_BetoC3" }, levels);
            Assert.True(hud.DisclaimerPanel.activeSelf);
            Press("TriggerContinue");
            PassCalibration();
            Renderer body = GameObject.Find("BetoC3/Body").GetComponent<Renderer>();
            Assert.False(body.enabled);
            Until(Phase.Intro);
            Assert.True(body.enabled);
            Assert.Equal("CamIntroVenue", Camera);
            Assert.True(Host.RunUntil(() => Camera == "CamIntro"));   // the dancer's intro camera, after the venue's
            Assert.Equal("Intro", Game.GetDancer().CurrentAnim);
            Animation back = GameObject.Find("BackDancer").GetComponent<Animation>();
            // The back dancer is idling and holds the song clip, but not the outro clips.
            Assert.True(back.IsPlaying("Idles") && back.GetClip("Song7") && !back.GetClip("OutroOk"));
            Until(Phase.Score);
            Assert.True(Music.isPlaying && cueBody.enabled);
            Assert.True(hud.HUDPanel.activeSelf && hud.PauseButtonPanel.activeSelf && !hud.CalibrationPanel.activeSelf);

            // The dancer follows the music, the cue dancer dances 4 beats ahead.
            Func<float, float?> player = t => t < 4f ? Sway(t) : null;
            // The player sways for the first 4 seconds and then stands still, so the moves on
            // beats 1–3 are graded Mellatro and those on 5–7 Miss. The record then holds 3 moves
            // and 3 misses.
            Assert.True(Dance(() => Music.time > 2.5f, player));
            // Precision 1 compares to one decimal place. The cue dancer's clip runs 4 s ahead,
            // which is 4 beats at 60 BPM.
            Assert.Equal(Music.time, Game.GetDancer().GetComponent<Animation>()["Song7"].time, 1);
            Assert.Equal(Music.time + 4f, cueBody.transform.parent.GetComponent<Animation>()["Song7"].time, 1);
            Assert.True(Dance(() => State == Phase.Outro, player));
            // Eight beats for 8 seconds at 60 BPM, numbered from 0, each reported once.
            Assert.Equal(Enumerable.Range(0, 8), beats);
            Assert.Equal(new[] { MoveGrade.Mellatro, MoveGrade.Mellatro, MoveGrade.Mellatro, MoveGrade.Miss, MoveGrade.Miss, MoveGrade.Miss }, grades);
            // With half the moves hit, the stars show two "Up", one "Half" and two "Down".
            Assert.Equal(new[] { "Up", "Up", "Half", "Down", "Down" }, hud.GetComponentsInChildren<StarDisplay>(true)[0].Stars.Select(x => x.spriteName.Substring(9)));
            // Only the gauge animations of grades that occurred were activated: Miss and Mellatro,
            // but not Hot.
            Assert.True(gauge.MissedAnimation.gameObject.activeSelf && gauge.MellatroAnimation.gameObject.activeSelf && !gauge.HotAnimation.gameObject.activeSelf);
            Assert.False(cueBody.enabled);
            SessionRecord record = Game.Session.Records.Single();
            Assert.Equal(new[] { 7, 3, 3 }, new[] { record.TrackId, record.Moves, record.Misses });
            Assert.InRange(record.PlayedSec, 7.9f, 8.1f);
            Assert.Equal(1, Singleton<PlaylistProvider>.Instance.GetCurrentUser().Playlist.Single(e => e.TrackId == 7).PlayCount);
            Assert.InRange(Singleton<PlaylistProvider>.Instance.GetCurrentUser().History.Last().Duration.TotalSeconds, 7.9, 8.1);   // the whole song counted
            // The outro camera follows the result: Good here with half the moves hit. The class
            // test expects Perfect when all of a song's moves are hit and Ok when none are.
            Assert.Equal("CamOutroGood", Camera);

            Until(Phase.Result);
            Assert.True(hud.ResultPanel.activeSelf);
            Assert.Equal("ResultScreen", hud.GetComponent<AudioSource>().clip.name);
            // Finishing a single song logs this analytics event; a class song logs
            // gp_song_inclass_complete instead.
            Assert.Contains("Analytics: gp_song_complete", Host.Log);
            Press("TriggerContinue");
            Until(Phase.TrackList);
            Assert.True(hud.EndPanel.activeSelf);

            // Restart: the same song, a fresh score, no disclaimer after the first game.
            Press("Restart");
            // Also waiting for a score of 0 shows that the restart cleared the previous song's
            // score.
            Assert.True(Host.RunUntil(() => State == Phase.CALIBRATION && Game.ScoreManager.ScorePercentage() == 0f));
            Assert.Equal(7, Game.GetTrackData().ID);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void PauseAndTooCloseGoThroughCalibrationBackToPlay()
        {
            // Eleven moves, one on each of beats 1–11, in a 12-second song at 60 BPM.
            PlaySong(3, 12f, 60f, string.Join(",", Enumerable.Range(1, 11).Select(b => b + ":34")));
            PassCalibration();   // an unregistered player sees no disclaimer

            // A pause in the intro freezes its camera; the intro starts over after calibration.
            Until(Phase.Intro);
            // Ten frames into the intro, so the venue camera's Fly clip has moved on before the
            // pause.
            Host.Step(10);
            Press(KeyCode.Escape);
            Assert.Equal(Phase.PAUSE, State);
            Assert.True(hud.PausePanel.activeSelf && !hud.HUDPanel.activeSelf && !hud.PauseButtonPanel.activeSelf);
            Assert.Equal("Pause", hud.GetComponent<AudioSource>().clip.name);
            AnimationState fly = GameObject.Find("CamIntroVenue").GetComponent<Animation>()["Fly"];
            float flown = fly.time;
            Host.Step(10);
            // Ten paused frames leave the Fly clip's time where it was.
            Assert.Equal(flown, fly.time);
            Press("Resume");
            // Resume goes back through calibration, passed here with the skip button. The intro
            // then starts over.
            PassCalibration(true);
            Until(Phase.Intro);
            Assert.True(Host.RunUntil(() => Camera == "CamIntro"));
            // Paused in the dancer's intro, it goes on after calibration and ends once, into the song.
            Press(KeyCode.Escape);
            Press("Resume");
            PassCalibration(true);
            Until(Phase.Intro);
            Assert.True(Host.RunUntil(() => !Game.GetDancer().GetComponent<Animation>().isPlaying));
            // Once the dancer's intro animation stops, one more frame is enough to reach Score.
            Host.Step();
            Assert.Equal(Phase.Score, State);

            Assert.True(Dance(() => State == Phase.Score && Music.time > 2f, Sway));
            // A system pause takes effect at once: the state is PAUSE, the song animation's speed
            // is 0, and the music time stays fixed over a second.
            Host.ApplicationPause(true);   // the system suspends the game
            Assert.Equal(Phase.PAUSE, State);
            Assert.Equal(0f, Game.GetDancer().GetComponent<Animation>()["Song3"].speed);
            float paused = Music.time;
            Host.RunFor(1f);
            Assert.Equal(paused, Music.time);
            // Escape from the pause leads to calibration, which is passed here with hands up.
            Host.PressKey(KeyCode.Escape);
            PassCalibration();
            Until(Phase.Score);
            Host.RunFor(0.5f);
            Assert.InRange(Music.time, paused + 0.4f, paused + 0.6f);   // the music goes on at once

            // The player steps too close to the camera: calibration, then back to the song.
            Assert.True(Dance(() => State == Phase.CALIBRATION, t => 0.5f, 0.7f));
            PassCalibration();
            Until(Phase.Score);

            // Neither the key nor the system pauses a state that is not pausable.
            Assert.True(Dance(() => State == Phase.Outro, Sway));
            Press(KeyCode.Escape);
            // Escape in Outro leaves the state unchanged, as does a system pause in Result below.
            Assert.Equal(Phase.Outro, State);
            Until(Phase.Result);
            Host.ApplicationPause(true);
            Host.Step();
            Assert.Equal(Phase.Result, State);
            // All 11 moves were hit, and each of the 12 beats was reported once and in order
            // despite the pauses and calibrations.
            Assert.Equal(11, grades.Count(g => g != MoveGrade.Miss));
            Assert.Equal(Enumerable.Range(0, 12), beats);
            Assert.Empty(Host.Errors);
        }

        // A class counts seconds; one from a calorie objective counts kcal (70 kg: 0.7 kcal a 6-second song).
        [Theory]
        [InlineData(Mode.FULL_CLASS, 10f, 6f)]
        [InlineData(Mode.CALORIES, 1f, 0.7f)]
        public void AClassPlaysItsSongsWhileTimeIsLeftThenRatingAndReward(Mode mode, float length, float afterOneSong)
        {
            // Both songs last 6 s at 120 BPM, with moves on beats 2, 4, 6 and 8. They are served
            // over HTTP and not written to DataPath.
            Serve(new Dictionary<string, byte[]> { { "Track_4.unity3d", Bundle(4, 6f, 120f, "2:34,4:34,6:34,8:34") }, { "Track_5.unity3d", Bundle(5, 6f, 120f, "2:34,4:34,6:34,8:34") } });
            AddTrack(4, true);
            AddTrack(5, true);
            ChoreographyData user = Singleton<PlaylistProvider>.Instance.GetCurrentUser();
            // The user's first two track IDs make the class play track 4 and then track 5.
            user.TrackIDs[0] = 4;
            user.TrackIDs[1] = 5;
            // A daily goal that the class completes, so Reward follows Rating.
            user.Goal = new DurationDanceMove(0.15f, ObjectivePeriod.DAILY);
            Game.StartGame();
            (Game.SelectedMode, Game.SessionLength) = (mode, length);
            // The length is 10 (seconds for FULL_CLASS) or 1 (kcal for CALORIES). After one
            // 6-second song, the elapsed count is 6 or 0.7, still below the length, so NextSong
            // follows. After the second song it is 12 or 1.4, past the length, so Result follows.
            Launch(Tier.Class);

            ToScore();
            Assert.Equal(4, Game.GetTrackData().ID);
            Assert.True(Dance(() => State == Phase.Outro, Sway));
            Assert.Equal("CamOutroPerfect", Camera);
            Until(Phase.NextSong);
            Assert.True(hud.NextSongPanel.activeSelf);
            Assert.Equal(afterOneSong, Game.ElapsedTime, 1);
            Press("TriggerContinue");

            ToScore();
            Assert.Equal(5, Game.GetTrackData().ID);
            // Standing still through the second song hits no move, so its record holds 0 moves and
            // the outro camera is CamOutroOk.
            Assert.True(Dance(() => State == Phase.Outro, t => null));
            Assert.Equal("CamOutroOk", Camera);
            Until(Phase.Result);
            Assert.Contains("Analytics: gp_song_inclass_complete", Host.Log);
            Assert.Equal(new[] { 4, 0 }, Game.Session.Records.Select(r => r.Moves));

            // Shared in a class, then the completed objective's reward.
            foreach (var next in new[] { (Phase.Rating, hud.RatingPanel), (Phase.Reward, hud.RewardPanel), (Phase.TrackList, hud.EndPanel) })
            {
                Press("TriggerContinue");
                Assert.True(Host.RunUntil(() => State == next.Item1));
                Assert.True(next.Item2.activeSelf);
            }
            // ChangeSong returns to MenuRoot with QuitGame set, capture stopped and the sleep
            // timeout no longer NeverSleep.
            Press("ChangeSong");
            Assert.True(Host.RunUntil(() => Application.loadedLevelName == "MenuRoot"));
            Assert.True(Singleton<SessionState>.Instance.QuitGame);
            Assert.False(MotionSkeleton.isActive() || Screen.sleepTimeout == SleepTimeout.NeverSleep);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void AFailingBundleIsRemovedWithOneBoxThenTheMenu()
        {
            // A bundle without its track file, then a file that holds no track bundle.
            foreach (byte[] bundle in new[] { Bundle(9, 6f, 60f, "1:34", "0:1", false), Zip(("Other.txt", new byte[1])) })
            {
                // Each pass clears levels and the log, so the single message box and the single
                // MenuRoot checks count this pass only.
                levels.Clear();
                Host.Log.Clear();
                AddTrack(9);
                File.WriteAllBytes(LocalBundle(9), bundle);
                Game.SetTrack(9);
                Launch(Tier.SINGLE);
                Assert.True(Host.RunUntil(() => MessageBox.Current != null));
                // Ten more frames show that no second box opens for the same failure.
                Host.Step(10);
                Assert.Equal("BUNDLE_LOADING_FAILED", MessageBox.Current.AssociatedMessage);
                Assert.Single(Host.Log, l => l.StartsWith("MessageBox"));
                // The unreadable bundle file is deleted and no track is left loaded.
                Assert.False(File.Exists(LocalBundle(9)));
                Assert.Null(Game.GetTrack());
                MessageBox.Answer(Status.OK);
                Assert.True(Host.RunUntil(() => Application.loadedLevelName == "MenuRoot"));
                // 200 more frames with MenuRoot loaded only once.
                Host.Step(200);
                Assert.Single(levels, "MenuRoot");
                Assert.Empty(Host.Errors);
            }
        }

        [Fact]
        public void LearnTheStepsGradesTheStepsCyclesThemAndTogglesSpeed()
        {
            AddTrack(101, true);
            Game.ResetDataToDefaults();
            Game.SetTrack(101);
            Launch(Tier.LEARNTHESTEPS);
            ToScore();
            // Learn-the-steps loads its step animations before the mode scene, and uses the NYN
            // venue.
            Assert.Equal(new[] { "LoadingScreen", "GameRoot", "LearnTheStepsAnims", "GameMode_LearnTheSteps", "Venue_NYN", "Dancer_BetoC3" }, levels);
            DancerBase dancer = Game.GetDancer();
            // The first step starts slow, with its tutorial track file and the shared
            // Tutorial_Salsa music.
            Assert.Equal(new[] { "Salsa_SideStep_Slow", "Tutorial_Salsa_SideStep_Slow", "Tutorial_Salsa" }, new[] { dancer.CurrentAnim, Game.GetTrack().TrackFile.name, Music.clip.name });

            // Side steps: left on beats 0 and 4, right on 2 and 6 (60 BPM); then standing still.
            Assert.True(Dance(() => Music.time > 15.5f, t => t < 7f ? 0.5f - 0.2f * Mathf.Sin(Mathf.PI * t / 2f) : (float?)null));
            // By 15.5 s eight steps are graded. Steps 2–4 are not misses, and the four steps
            // graded after the player stops, steps 5–8, are all misses.
            Assert.Equal(8, grades.Count);
            Assert.DoesNotContain(MoveGrade.Miss, grades.Skip(1).Take(3));
            Assert.Equal(Enumerable.Repeat(MoveGrade.Miss, 4), grades.Skip(4));

            Press("CycleSteps");
            Host.Step();
            // CycleSteps moves on to the next step, still slow, with its own tutorial track file
            // and a labelled step name.
            Assert.Equal(new[] { "Salsa_ForwardBack_Slow", "Tutorial_Salsa_ForwardBack_Slow" }, new[] { dancer.CurrentAnim, Game.GetTrack().TrackFile.name });
            Assert.Equal(new[] { "DANCE_SALSA", "DANCE_SALSA_FORWARDBACK" }, new[] { hud.HUDLTS.DanceLabel.key, hud.HUDLTS.StepLabel.GetComponent<UILabel>().text });
            Assert.Equal("TUT_SelectUp", hud.GetComponent<AudioSource>().clip.name);

            Press("ToggleSpeed");
            Host.Step();
            Assert.Equal(new[] { "Salsa_ForwardBack_Fast", "Tutorial_Salsa_ForwardBack_Fast" }, new[] { dancer.CurrentAnim, Game.GetTrack().TrackFile.name });
            Assert.Equal("HUD_LTS_SPEED_NORMAL", hud.HUDLTS.SpeedNameLabel.key);
            // The speed filling shows 1 on the frame of the toggle and 0 one frame later.
            Assert.Equal(1f, hud.HUDLTS.SpeedFilling.fillAmount);
            Host.Step();
            Assert.Equal(0f, hud.HUDLTS.SpeedFilling.fillAmount);

            // The 4-second pattern is tiled over the 16-second music, which starts over at its end.
            grades.Clear();
            Assert.True(Dance(() => Music.time > 15.5f, t => null));
            // Sixteen grades by 15.5 s, twice the slow pattern's eight. After the music restarts,
            // grading goes on with the 17th.
            Assert.Equal(16, grades.Count);
            Assert.True(Host.RunUntil(() => Music.time > 0.5f && Music.time < 1f));
            Assert.Equal(17, grades.Count);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void AVideoSongPlaysToItsEndThenSocialResultsAndQuit()
        {
            AddTrack(6);
            Game.SetTrack(6);
            Launch(Tier.VIDEO);
            // No bundle is written here; the Track_Video_6 scene holds the music.
            Until(Phase.Score);
            Assert.Equal(new[] { "LoadingScreen", "GameRoot", "GameMode_Video", "Track_Video_6" }, levels);
            Assert.True(hud.HUDPanel.activeSelf);
            Until(Phase.Result);
            Press("TriggerContinue");
            Until(Phase.TrackList);

            // Social post results are shown one box at a time.
            new GameObject("Twitter").AddComponent<MellatroTwitterEventListener>().SendMessage("twitterPostSucceeded");
            new GameObject("Facebook").AddComponent<MellatroFacebookEventListener>().SendMessage("facebookPostFailed", "offline");
            Assert.Equal("HUD_TWITTER_SUCCEED", MessageBox.Current.AssociatedMessage);
            MessageBox.Answer(Status.OK);
            Assert.Equal("HUD_FACEBOOK_FAILED", MessageBox.Current.AssociatedMessage);
            MessageBox.Answer(Status.OK);
            Assert.Null(MessageBox.Current);

            // QuitGame is set before Quit, and the test expects Quit to clear it.
            Singleton<SessionState>.Instance.QuitGame = true;
            Press("Quit");
            Assert.True(Host.RunUntil(() => Application.loadedLevelName == "MenuRoot"));
            Assert.False(Singleton<SessionState>.Instance.QuitGame);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void EuphoriaRisesWithHitStreaksAndFallsWithMissesAndTheVenueFollows()
        {
            // 16 s at 120 BPM: beat b falls at b/2 seconds, so moves run from 0.5 s to 12 s and
            // from 14 s to 15.5 s.
            PlaySong(8, 16f, 120f, string.Join(",", Enumerable.Range(1, 24).Concat(Enumerable.Range(28, 4)).Select(b => b + ":34")));
            ToScore();
            Transform camera = GameObject.Find("Main Camera").transform;
            Assert.Equal(2f, camera.position.y, 2);   // following the dancer's hips
            Assert.Equal(Color.white, RenderSettings.fogColor);
            var changes = new List<(EuphoryLevel, bool)>();
            EuphoriaTracker.OnLevelChanged += (level, up) => changes.Add((level, up));

            // Three rises reach EUPHORY, which brings the euphoria camera, fog, the flash, the
            // crowd in place of the decor, the venue sounds and the firework.
            Assert.True(Dance(() => changes.Count == 3, Sway));
            Assert.Equal(new[] { (EuphoryLevel.LOWEUPHORY, true), (EuphoryLevel.HIGHEUPHORY, true), (EuphoryLevel.EUPHORY, true) }, changes);
            Assert.Equal("CamEuphoria", Camera);
            Assert.True(RenderSettings.fog && GameObject.Find("ParticleFlash").GetComponent<ParticleSystem>().isPlaying);
            Assert.True(GameObject.Find("Venue/Crowd") && !GameObject.Find("Venue/Decor"));
            Assert.All(GameObject.Find("Venue").GetComponentsInChildren<AudioSource>(), a => Assert.True(a.isPlaying));
            Assert.True(GameObject.Find("Venue/Firework").GetComponent<ParticleSystem>().isPlaying);

            // Swaying stops just after the move at 12 s, so the later misses lower the level. The
            // fourth change is HIGHEUPHORY going down, which restores the main camera, the decor
            // and no fog.
            Assert.True(Dance(() => changes.Count == 4, t => t < 12.1f ? Sway(t) : null));
            Assert.Equal((EuphoryLevel.HIGHEUPHORY, false), changes[3]);
            Assert.Equal("Main Camera", Camera);
            Assert.False(RenderSettings.fog);
            Assert.True(GameObject.Find("Venue/Decor") && !GameObject.Find("Venue/Crowd"));
            Assert.Equal(1.4f, camera.position.y, 2);   // orbiting, closer to the hips
            Assert.True(Dance(() => State == Phase.Outro, t => null));
            // Standing still to the end brings only one further change, down to LOWEUPHORY.
            Assert.Equal(new[] { (EuphoryLevel.LOWEUPHORY, false) }, changes.Skip(4));
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void PosesAreGradedByTheirTimingWithinTheTracksWindows()
        {
            // Both hands up (action 18) on beats 2, 4, 6 and 8: on the beat, 0.15 s late, 0.25 s late, never.
            PlaySong(2, 10f, 60f, "2:18,4:18,6:18,8:18");
            ToScore();
            // Each raise lasts under 0.1 s of track time. With windows of 0.1, 0.2 and 0.3 s, 0.15
            // s late falls in Hot and 0.25 s late in Nice.
            Assert.True(Dance(() => State == Phase.Outro, t => null, 0.25f, t => (t >= 1.95f && t < 2.05f) || (t >= 4.1f && t < 4.18f) || (t >= 6.2f && t < 6.28f)));
            Assert.Equal(new[] { MoveGrade.Mellatro, MoveGrade.Hot, MoveGrade.Nice, MoveGrade.Miss }, grades);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void ALateWindowWiderThanTheEarlyOneGradesToItsEnd()
        {
            // Nice from 0.2 s before to 0.5 s after, Hot to 0.35 s after: 0.4 s late, 0.3 s late, 0.55 s late, on the beat.
            Track track = ((GameObject)Resources.Load("Track")).GetComponent<Track>();
            (track.NiceBeforeSec, track.NiceAfterSec, track.HotAfterSec) = (0.2f, 0.5f, 0.35f);
            PlaySong(2, 10f, 60f, "2:18,4:18,6:18,8:18");
            ToScore();
            // 0.4 s late is past Hot's 0.35 but within Nice's 0.5, so Nice. 0.26–0.34 s late is
            // within Hot. 0.55 s late is past Nice, so Miss. On the beat is Mellatro.
            Assert.True(Dance(() => State == Phase.Outro, t => null, 0.25f, t => (t >= 2.4f && t < 2.48f) || (t >= 4.26f && t < 4.34f) || (t >= 6.55f && t < 6.63f) || (t >= 7.95f && t < 8.05f)));
            Assert.Equal(new[] { MoveGrade.Nice, MoveGrade.Hot, MoveGrade.Miss, MoveGrade.Mellatro }, grades);
        }

        [Fact]
        public void SpriteAnimationsRunOnlyWithTheirSpriteAndGaugeEventsNeedNoReceiver()
        {
            Blink sprite = new GameObject("Blinking").AddComponent<UISprite>().gameObject.AddComponent<Blink>();
            // Bare has no UISprite, so its Frames stays 0.
            Blink bare = new GameObject("Bare").AddComponent<Blink>();
            Host.Step(3);
            Assert.Equal("Frame3", sprite.GetComponent<UISprite>().spriteName);
            Assert.Equal(0, bare.Frames);
            // AnimationFinished on a GaugeAnimationEvent whose parent holds no
            // GaugeFeedbackManager produces no error.
            Child(new GameObject("Gauge"), "Nice").AddComponent<GaugeAnimationEvent>().SendMessage("AnimationFinished");
            Assert.Empty(Host.Errors);
        }
    }
}
