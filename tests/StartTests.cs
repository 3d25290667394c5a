/*
 * Checks start-up, Localization and Storage. The first test starts the game twice with one data
 * folder and compares the defaults written on the first run with a setting changed before the
 * second. The other two call Localization and Storage directly, with no game running.
 */
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>Job 1: start-up, through MainScene as the host builds it.</summary>
public class StartTests
{
    [Fact]
    public void StartUpReachesTheRouterWithFirstRunDefaultsKeptOnTheNextStart()
    {
        Play.Start("start");
        Assert.True(Play.InScene("RouterScene"));
        // The first run writes its defaults to Resources/data.json inside that player's data
        // folder.
        var file = Path.Combine(Play.Root, "start", "Resources", "data.json");
        var data = new JSONObject(File.ReadAllText(file));
        Assert.Equal("n", data["darkBoardThemeState"].str);
        Assert.Equal("y", data["soundEffectsState"].str);
        Assert.False(SoundManager.muteFX);

        // Saved before the restart, so the second start reads "n" and mutes sound effects.
        Storage.setdata("soundEffectsState", "n");
        Storage.save();
        Play.Start("start", wipe: false);
        Assert.True(Play.InScene("LoaderScene"));
        Assert.Equal("n", Storage.getdata("soundEffectsState"));
        Assert.True(SoundManager.muteFX);
        Play.Stop();
    }

    [Fact]
    public void LocalizationUsesTheSystemLanguageWithEnglishAsFallback()
    {
        // The German value must differ from the default pack's so that the assertion shows the
        // switch took effect.
        Localization.init();
        Localization.set("German");
        Assert.Equal(new JSONObject(Resources.Load<TextAsset>("Languages/de").text)["seconds"].str, Localization.get("seconds"));
        Assert.NotEqual(Localization.defaultpack["seconds"].str, Localization.get("seconds"));

        // A key missing from the current pack falls back to defaultpack, and a key missing from
        // both gives "".
        Localization.pack.RemoveField("warning");
        Assert.Equal(Localization.defaultpack["warning"].str, Localization.get("warning"));
        Assert.Equal("", Localization.get("no such key"));

        // Japanese has no pack here, and its value is the default one.
        Localization.set("Japanese");
        Assert.Equal(Localization.defaultpack["seconds"].str, Localization.get("seconds"));
    }

    [Fact]
    public void StorageKeepsWhatWasSavedAcrossARestart()
    {
        Directory.CreateDirectory(Play.Root);
        // A folder of its own, so this test does not touch a game player's data.
        System.Environment.SetEnvironmentVariable("BG_DATA", Path.Combine(Play.Root, "storage"));
        Storage.init();
        Storage.setdata("authkey", "abc");
        Storage.setdata("isdebug", "n");
        Storage.save();
        // Changes made after save are lost when init reads the file again, while saved ones
        // survive. Deleting and then saving removes authkey for good.
        Storage.deletedata("isdebug");
        Storage.setdata("unsaved", "x");
        Storage.init();
        Assert.Equal("abc", Storage.getdata("authkey"));
        Assert.Equal("n", Storage.getdata("isdebug"));
        Assert.Null(Storage.getdata("unsaved"));
        Storage.deletedata("authkey");
        Storage.save();
        Storage.init();
        Assert.Null(Storage.getdata("authkey"));
    }
}
