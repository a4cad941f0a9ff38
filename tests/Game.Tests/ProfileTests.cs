/*
 * Checks that player profiles, with their history, objectives, medals and playlists, and track
 * download statuses survive a save and a read-back by a new service instance. The static helpers
 * build profiles, write them with TextFileWriter under the persistent data folder as profileN.sav
 * and profiles.sav, decode files back to text for comparison, and null a singleton's private
 * static field so the next Instance acts as a new run of the application. Each test builds state,
 * saves it, restarts the service concerned and asserts on what comes back. Most tests end by
 * checking that the host logged no errors.
 */
using System;
using System.IO;
using System.Reflection;
using GameCore;
using UnityEngine;
using Xunit;

namespace Game.Tests;

/// <summary>Profiles and save files, as the game writes them.</summary>
static class Profiles
{
    /// <summary>A metric profile (60 kg) with days of history: (days ago, minutes, kcal, score, technique).</summary>
    public static ChoreographyData Make(string name, params (int ago, int min, float kcal, float score, float tech)[] days)
    {
        ChoreographyData p = new ChoreographyData(name, Toggle.On, new DateTime(1990, 5, 17), 165f, 60f, true);
        // Clearing first makes History exactly the days passed in, in argument order, so a test
        // can index History[1] and get the second tuple.
        p.History.Clear();
        // Each tuple becomes one day dated that many days before today at 60 kg, with Moves fixed
        // at 10 and Sessions at 1; for example (9, 15, 90f, …) is a 15-minute, 90 kcal day nine
        // days ago.
        foreach (var d in days)
            p.History.Add(new ActivityStats(DateTime.Today.AddDays(-d.ago), 60f, true)
            { Duration = TimeSpan.FromMinutes(d.min), Calories = d.kcal, Score = d.score, TopTechniquePercentage = d.tech, Moves = 10, Sessions = 1 });
        return p;
    }

    /// <summary>
    /// Every save file these tests write or read sits under Application.persistentDataPath.
    /// </summary>
    public static string PathOf(string file) { return Path.Combine(Application.persistentDataPath, file); }

    public static void Save(string file, ISaveable data)
    {
        TextFileWriter writer = new TextFileWriter(PathOf(file));
        writer.Write(data);
        writer.Close();
    }

    public static void SaveInt(string file, int value)
    {
        TextFileWriter writer = new TextFileWriter(PathOf(file));
        writer.Write(value);
        writer.Close();
    }

    /// <summary>Profiles in their slots and the current slot as a previous run saved them; the provider then reads them.</summary>
    public static PlaylistProvider Saved(int current, params ChoreographyData[] slots)
    {
        // Slot i is written as profile{i}.sav; a null entry writes nothing and leaves a gap, as
        // slot 1 is when the slots are (ana, null, ben).
        for (int i = 0; i < slots.Length; i++)
            if (slots[i] != null)
                Save("profile" + i + ".sav", slots[i]);
        // profiles.sav holds only the current slot index; the provider is fetched after both
        // writes, so one created by this Instance call can find them.
        SaveInt("profiles.sav", current);
        return Singleton<PlaylistProvider>.Instance;
    }

    /// <summary>
    /// Save files are stored encoded; decoding a whole file to text lets a test compare a re-save
    /// with the first save.
    /// </summary>
    public static string Decoded(string file) { return ConfigCodec.Decode(File.ReadAllText(PathOf(file))); }

    /// <summary>A new run of the application for this service.</summary>
    public static void Restart<T>() where T : Singleton<T>
    {
        // Sets the private static field instanceField to null through reflection; the tests then
        // treat the next Singleton<T>.Instance as a new instance that reads the save files again.
        typeof(Singleton<T>).GetField("instanceField", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
    }

    public static TrackData Track(int id, bool preInstall = false)
    {
        // The Trackdatabase root object is created only if none exists yet.
        if (GameObject.Find("/Trackdatabase") == null)
            new GameObject("Trackdatabase");
        GameObject go = new GameObject("Track_" + id);
        // The object stays inactive while ID and PreInstall are set, so whatever TrackData does
        // when it is enabled already sees them; the tests read Status after SetActive(true).
        go.SetActive(false);
        TrackData track = go.AddComponent<TrackData>();
        track.ID = id;
        track.PreInstall = preInstall;
        go.SetActive(true);
        return track;
    }
}

public class ProfileTests : EngineTest
{
    [Fact]
    public void TwoProfilesAreReadBackEqualByANewProvider()
    {
        // Ana's days are 0, 1 and 9 days ago, so History[1] is the 40-minute day and History[2] is
        // the day nine days ago, which the later asserts read back.
        ChoreographyData ana = Profiles.Make("Ana", (0, 25, 150f, 300f, 0.8f), (1, 40, 240f, 500f, 0.9f), (9, 15, 90f, 120f, 0.5f));
        ana.Goal = new DurationDanceMove(90f, ObjectivePeriod.WEEKLY);
        ana.Goal.Refresh(ana.History);
        // This one played track is expected to have unlocked SilverStar, which must then survive
        // the save.
        ana.Awards.OnTrackPlayed(4f, 0.92f, EVenue.LAR, true, true, false);
        ana.Playlist.Add(new PlaylistEntry { TrackId = 7, PlayCount = 3, Score = 4.5f });
        ana.TrackIDs[1] = 9;
        ana.SocialSharingActivated = ana.MusicEnabled = false;
        // The name holds a backslash, an n, a space and quotes, so the round trip also checks that
        // such characters come back unchanged.
        ChoreographyData ben = Profiles.Make("Ben\\n \"B\"");
        ben.Goal = new AmountDanceMove(700f, ObjectivePeriod.MONTHLY);
        ben.UsesMetric = false;
        // Slots are 0 Ana, 1 empty and 2 Ben, with slot 2 current; the decoded texts are captured
        // at once to compare with the re-saves below.
        PlaylistProvider provider = Profiles.Saved(2, ana, null, ben);
        string anaText = Profiles.Decoded("profile0.sav"), benText = Profiles.Decoded("profile2.sav");

        ChoreographyData user = provider.GetCurrentUser();
        // NbProfiles is 2 although slot 2 is in use: the empty slot 1 is not counted.
        Assert.Equal((2, "Ben\\n \"B\""), (PlaylistProvider.NbProfiles, user.Name));
        // The AmountDanceMove goal comes back as a CALORIES objective with its monthly period and
        // its target of 700.
        Assert.Equal((Mode.CALORIES, ObjectivePeriod.MONTHLY, 700f), (user.Goal.Kind, user.Goal.Length, user.Goal.Target));
        // Saving Ben again must reproduce the first file text exactly, so reading loses nothing
        // that writing keeps.
        provider.UpdateUser();
        Assert.Equal(benText, Profiles.Decoded("profile2.sav"));
        // Switching slots makes the provider return Ana, with her history still in the order it
        // was saved.
        provider.CurrentProfileIdx = 0;
        user = provider.GetCurrentUser();
        Assert.Equal((TimeSpan.FromMinutes(40), DateTime.Today.AddDays(-9)), (user.History[1].Duration, user.History[2].Date));
        Assert.Equal((90f, true, 9, 4.5f, false), (user.Goal.Target, user.Awards.IsAchievementUnlocked(Achievement.SilverStar), user.TrackIDs[1], user.Playlist[0].Score, user.SocialSharingActivated));
        provider.UpdateUser();
        Assert.Equal(anaText, Profiles.Decoded("profile0.sav"));
        // After switching to slot 0 and saving, profiles.sav holds that index.
        Assert.Equal("save 1\n0\nend", Profiles.Decoded("profiles.sav"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void MissingOrUnreadableProfileFilesLeaveTheirSlotsEmpty()
    {
        // No save at all: a guest in slot 0, written by the first save.
        PlaylistProvider provider = Singleton<PlaylistProvider>.Instance;
        // With no save at all the provider starts with one unregistered profile in slot 0, and
        // profile0.sav appears only once UpdateUser saves.
        Assert.Equal((1, 0, false), (PlaylistProvider.NbProfiles, provider.CurrentProfileIdx, provider.GetCurrentUser().isRegistered));
        Assert.False(File.Exists(Profiles.PathOf("profile0.sav")));
        provider.UpdateUser();
        Assert.True(File.Exists(Profiles.PathOf("profile0.sav")));

        // Slot 0 is no save file, slot 1 (the current one) a save file cut short, slot 4 a good one.
        File.WriteAllText(Profiles.PathOf("profile0.sav"), "not a save file");
        // profile1.sav holds a lone integer, a file too short to be a profile.
        Profiles.SaveInt("profile1.sav", 3);
        // After the restart the next provider reads every slot afresh; Saved writes Cid into slot
        // 4 and sets current to 1.
        Profiles.Restart<PlaylistProvider>();
        provider = Profiles.Saved(1, null, null, null, null, Profiles.Make("Cid"));
        // The unreadable slot 0 and the truncated slot 1 are dropped, so only Cid counts and the
        // current index moves from 1 to Cid's slot 4, with no error logged.
        Assert.Equal((1, 4, "Cid"), (PlaylistProvider.NbProfiles, provider.CurrentProfileIdx, provider.GetCurrentUser().Name));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void DownloadStatusesAreReadBackByTheNextRun()
    {
        // Tracks 1 to 5 get these statuses in order.
        TrackData.DownloadStatus[] set = { TrackData.DownloadStatus.INSTALLED, TrackData.DownloadStatus.PENDING, TrackData.DownloadStatus.INSTALLED, TrackData.DownloadStatus.MISSING, TrackData.DownloadStatus.INSTALLED };
        for (int i = 0; i < set.Length; i++)
            Profiles.Track(i + 1).Status = set[i];
        // Bundle files are created for tracks 1 and 5; RemoveInLocalBundle(5) then takes track 5's
        // away, so only track 1 has a file at the restart.
        File.WriteAllBytes(Profiles.PathOf("Track_1.unity3d"), new byte[1]);
        File.WriteAllBytes(Profiles.PathOf("Track_5.unity3d"), new byte[1]);
        Singleton<DownloadManager>.Instance.RemoveInLocalBundle(5);
        // Next run: a download cut short and an installed bundle that is gone are to download again.
        Profiles.Restart<DownloadManager>();
        TrackData.DownloadStatus[] read = new TrackData.DownloadStatus[6];
        // Six tracks are rebuilt and only track 6 is pre-installed.
        for (int i = 0; i < 6; i++)
            read[i] = Profiles.Track(i + 1, i == 5).Status;
        // Traced: 1 stays INSTALLED because its file is there, 2 was PENDING and becomes
        // DOWNLOADABLE, 3 was INSTALLED without a file and becomes DOWNLOADABLE, 4 stays MISSING,
        // 5 lost its file and becomes DOWNLOADABLE, and the new pre-installed 6 is AVAILABLE.
        Assert.Equal(new[] { TrackData.DownloadStatus.INSTALLED, TrackData.DownloadStatus.DOWNLOADABLE, TrackData.DownloadStatus.DOWNLOADABLE,
            TrackData.DownloadStatus.MISSING, TrackData.DownloadStatus.DOWNLOADABLE, TrackData.DownloadStatus.AVAILABLE }, read);

        Assert.Empty(Host.Errors);
    }

    /// <summary>A song played to its end, as PlayState records it.</summary>
    static void PlaySong(float sec, int moves, int misses, int points)
    {
        // The track is marked played for the current profile between StartTrack and EndTrack,
        // while the current record holds the given seconds, moves, misses and points.
        GameController game = Singleton<GameController>.Instance;
        game.Session.StartTrack(7);
        SessionRecord record = game.Session.CurrentRecord;
        (record.PlayedSec, record.Moves, record.Misses, record.Points) = (sec, moves, misses, points);
        Singleton<PlaylistProvider>.Instance.MarkTrackPlayed();
        game.Session.EndTrack();
    }

    [Fact]
    public void ASongIsRecordedOnTheCurrentUsersDayObjectiveAndMedals()
    {
        // Ana has 10 minutes today and 30 minutes two days ago; Ben's only day is five days ago,
        // and its weight is raised to 90 so that Ben's calories below use 90 rather than 60.
        ChoreographyData ana = Profiles.Make("Ana", (0, 10, 50f, 100f, 0.5f), (2, 30, 200f, 300f, 0.6f)), ben = Profiles.Make("Ben", (5, 20, 100f, 200f, 0.5f));
        ana.Goal = new DurationDanceMove(30f, ObjectivePeriod.DAILY);
        ben.History[0].RawWeight = 90f;
        PlaylistProvider provider = Profiles.Saved(0, ana, ben);
        Profiles.Track(7);
        GameController game = Singleton<GameController>.Instance;
        game.SetTrack(7);
        game.CurrentTier = Tier.Class;

        ChoreographyData user = provider.GetCurrentUser();
        // Only today's 10 minutes count toward the daily 30-minute goal, so completion is 10/30.
        Assert.Equal(10f / 30f, user.Goal.Completion(), 4);
        PlaySong(600f, 30, 0, 90);
        ActivityStats today = user.GetStatisticsData(DateTime.Today);
        // 600 s adds 10 minutes to today's 10, giving 20; calories add 6 × 60 × 600 / 3600 = 60 to
        // the earlier 50, giving 110.
        Assert.Equal((TimeSpan.FromMinutes(20), 50f + 6f * 60f * 600f / 3600f), (today.Duration, today.Calories));
        // Moves 10 + 30 = 40, score 100 + 90 = 190, sessions 1 + 1 = 2, and technique is 1 after a
        // song with 0 misses out of 30 moves.
        Assert.Equal((40, 190f, 2, 1f), (today.Moves, today.Score, today.Sessions, today.TopTechniquePercentage));
        // Progress is 20 of the 30 minutes, which leaves 10.
        Assert.Equal((20f, 10f, false), (user.Goal.Progress, user.Goal.Remaining(), user.Goal.IsReached));
        Assert.True(user.Awards.IsAchievementUnlocked(Achievement.GoldStar) && user.Awards.IsAchievementUnlocked(Achievement.MellatroMaster) && user.Awards.IsFeatured);
        PlaySong(600f, 20, 10, 45);
        // A second 10 minutes reaches exactly 30, so the goal is reached with completion 1;
        // IsFeatured is false after this song with misses.
        Assert.Equal((30f, true, 1f, false), (user.Goal.Progress, user.Goal.IsReached, user.Goal.Completion(), user.Awards.IsFeatured));
        // Both plays of track 7 land in one playlist entry, which counts 2 plays.
        Assert.Equal((2, 5f), (user.Playlist[0].PlayCount, user.Playlist[0].Score));

        // The other profile gets a day of its own, at its last weight; without a user nothing is recorded.
        provider.CurrentProfileIdx = 1;
        PlaySong(1200f, 10, 0, 20);
        ActivityStats benToday = provider.GetCurrentUser().GetStatisticsData(DateTime.Today);
        // Ben's day uses his last recorded weight: 6 × 90 × 1200 / 3600 = 360.
        Assert.Equal(6f * 90f * 1200f / 3600f, benToday.Calories, 3);
        // With index -1 there is no current user, so this song changes neither profile: Ben stays
        // at 1 session and Ana's day stays at 1 + 1 + 1 = 3.
        provider.CurrentProfileIdx = -1;
        PlaySong(600f, 10, 0, 30);
        Assert.Equal((1, 3), (benToday.Sessions, today.Sessions));

        // The restarted provider reads the saves back: the current slot is still 1, and Ana's 30
        // minutes today and her reached goal were kept.
        Profiles.Restart<PlaylistProvider>();
        provider = Singleton<PlaylistProvider>.Instance;
        Assert.Equal(1, provider.CurrentProfileIdx);
        provider.CurrentProfileIdx = 0;
        Assert.Equal((TimeSpan.FromMinutes(30), true), (provider.GetCurrentUser().GetStatisticsData(DateTime.Today).Duration, provider.GetCurrentUser().Goal.IsReached));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void MedalsUnlockByTheirRules()
    {
        AchievementManager awards = new AchievementManager();
        Func<Achievement, bool> unlocked = awards.IsAchievementUnlocked;
        int current = 0, of = 0;
        // After the first track BronzeStar is unlocked but SilverStar is not; IsActionDone is
        // false for the star and true for TotalDancer, whose progress reads 1 of 10.
        awards.OnTrackPlayed(3f, 0.6f, EVenue.NYN, true, false, false);
        Assert.True(unlocked(Achievement.BronzeStar) && !unlocked(Achievement.SilverStar) && awards.IsFeatured);
        Assert.False(awards.IsActionDone(Achievement.BronzeStar, ref current, ref of));
        Assert.True(awards.IsActionDone(Achievement.TotalDancer, ref current, ref of));
        Assert.Equal((1, 10), (current, of));
        // Each venue counts once, no venue not at all.
        foreach (EVenue venue in new[] { EVenue.NYN, EVenue.None, EVenue.MYP, EVenue.LAR })
            awards.OnTrackPlayed(2f, 0.5f, venue, false, true, false);
        Assert.False(unlocked(Achievement.WorldTraveler) || awards.IsFeatured);
        awards.OnTrackPlayed(2.5f, 0.9f, EVenue.VIP, false, true, true);
        Assert.True(unlocked(Achievement.WorldTraveler) && unlocked(Achievement.BronzeClass) && unlocked(Achievement.MellatroPro) && unlocked(Achievement.MellatroHeat));
        Assert.False(unlocked(Achievement.MellatroMaster) || unlocked(Achievement.TotalDancer) || unlocked(Achievement.MellatroFan));
        // Ten tracks in all, 1 + 4 + 1 + 4, which gives MellatroLover's progress of 10 of 50.
        for (int i = 0; i < 4; i++)
            awards.OnTrackPlayed(1f, 0.1f, EVenue.VIP, true, false, false);
        Assert.True(unlocked(Achievement.MellatroFan) && awards.IsActionDone(Achievement.MellatroLover, ref current, ref of));
        Assert.Equal((10, 50), (current, of));
    }

    [Fact]
    public void AnObjectiveCountsTheDaysOfItsPeriod()
    {
        ChoreographyData user = Profiles.Make("Ana", (0, 20, 100f, 0f, 0f), (3, 30, 150f, 0f, 0f), (8, 45, 300f, 0f, 0f));
        // The week window, from six days ago to tomorrow, holds the days 0 and 3 days ago: 20 + 30
        // = 50 minutes, or 50/60, with 10 minutes left.
        DanceMove week = new DurationDanceMove(60f, ObjectivePeriod.WEEKLY) { StartDate = DateTime.Today.AddDays(-6), Deadline = DateTime.Today.AddDays(1) };
        // The daily goal's window also holds those two days: 100 + 150 = 250 kcal, which reaches
        // 200.
        DanceMove day = new AmountDanceMove(200f, ObjectivePeriod.DAILY) { StartDate = DateTime.Today.AddDays(-5), Deadline = DateTime.Today.AddDays(1) };
        week.Refresh(user.History);
        day.Refresh(user.History);
        Assert.Equal((50f, 50f / 60f, 10f, 250f, true), (week.Progress, week.Completion(), week.Remaining(), day.Progress, day.IsReached));

        // Past its deadline, an objective moves to the current day, week or month.
        day.Deadline = week.Deadline = DateTime.Today;
        day.Refresh(user.History);
        week.Target = 15f;
        week.Refresh(user.History);
        Assert.Equal((DateTime.Today, 100f, false), (day.StartDate, day.Progress, day.IsReached));
        // The week moves to a seven-day window that starts on a Monday and holds today.
        Assert.Equal((DayOfWeek.Monday, 7.0), (week.StartDate.DayOfWeek, (week.Deadline - week.StartDate).TotalDays));
        Assert.True(week.StartDate <= DateTime.Today && DateTime.Today < week.Deadline);
        // Today's 20 minutes alone pass the target of 15, and completion reads 1 with 0 remaining.
        Assert.Equal((true, 1f, 0f), (week.IsReached, week.Completion(), week.Remaining()));
        DanceMove month = new AmountDanceMove(500f, ObjectivePeriod.MONTHLY) { StartDate = DateTime.Today.AddMonths(-2), Deadline = DateTime.Today.AddDays(-1) };
        // A monthly goal whose deadline has passed moves to the first of the current month and
        // ends one month later.
        month.Refresh(user.History);
        Assert.Equal((new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1), month.StartDate.AddMonths(1)), (month.StartDate, month.Deadline));
    }
}
