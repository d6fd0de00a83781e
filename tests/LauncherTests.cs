using SyneLix;
using UnityEngine;
using UnityEngine.UI;

public class LauncherTests
{
    /// <summary>
    /// The gray button's text when an optional update is offered; finding it means the update panel
    /// is open with Skip available.
    /// </summary>
    private const string Skip = "grayButtonText: Skip, Start The App";

    [Theory]
    [InlineData(0, "local-version-token", "1.3.0", true)]
    [InlineData(1, "local-version-token", "1.3.0", true)]
    [InlineData(0, "local-version-token", "1.3", false)]
    [InlineData(0, "another-token", "1.3.0", false)]
    public void VersionCheckOpensTheUpdateOnlyForAnAnsweredVersionWithTwoDots(int type, string token, string version, bool opens)
    {
        using var run = new Run();
        Run.Install("1.0.0");
        Run.Release(version);
        run.Start($"{{\"_type\": {type}, \"_stageUrl\": \"{Run.Settings().ServerUrl.TrimEnd('/')}\", " +
                  $"\"_localVersionToken\": \"{token}\", \"_stageVersionToken\": \"{token}\"}}");

        // With a wrong token the server answers 401, and "1.3" has one dot; in those rows the
        // panel must stay hidden for 3 seconds and the launcher must not quit.
        Assert.Equal(opens, Run.Shows(Skip, 3));
        Assert.False(PlayerLoop.Quitting);
    }

    [Theory]
    [InlineData("1.2.0", "1.2.0")]
    [InlineData("2.0.0", "1.5.0")]
    public void UpToDateStartsTheGameAndQuits(string installed, string server)
    {
        using var run = new Run();
        Run.Install(installed);
        Run.Release(server);
        run.Start();

        // Covers an equal version and an installed version newer than the server's; neither offers
        // an update.
        Assert.Equal(installed, Run.Started());
    }

    [Fact]
    public void FirstLaunchDownloadsByItselfWhereTheGameIsStartedAndStoresTheVersion()
    {
        using var run = new Run();
        Run.Release("1.2.0");
        run.Start();

        // No game is installed, so the download starts without a click and ends on Launch.
        Assert.True(Run.Shows("greenButtonText: Launch"));
        Assert.Contains("success", PlayerLoop.Screen);
        Assert.True(File.Exists(Path.Combine(Run.Game, "DalmeVan.exe")));
        Assert.Equal("1.2.0", new Repository().LauncherData.AppVersion);
    }

    [Fact]
    public void UpdateShowsTheSizeDownloadsWithProgressAndLaunchesTheNewGame()
    {
        using var run = new Run();
        Run.Install("1.0.0");
        Run.Release("1.3.0", megabytes: 2);
        run.Start();
        Assert.True(Run.Shows("appSize: 2MB"));

        Run.Click("greenButton");
        var full = false;
        // The flag keeps any frame that showed 100%, because that text may be gone by the time
        // Launch appears.
        PlayerLoop.RunUntil(() => (full |= PlayerLoop.Screen.Contains("progressPercent: 100%"))
                                  && PlayerLoop.Screen.Contains("greenButtonText: Launch"), 10);
        Assert.True(full);
        Assert.Equal("1.3.0", new Repository().LauncherData.AppVersion);

        Run.Click("greenButton");
        Assert.Equal("1.3.0", Run.Started());
    }

    [Fact]
    public void SkipStartsTheInstalledGameUnlessTheUpdateIsForced()
    {
        // The using block ends this run before the second one starts in a new home.
        using (var forced = new Run())
        {
            Run.Install("1.0.0");
            Run.Release("1.3.0", force: true);
            forced.Start();
            Assert.True(Run.Shows("greenButtonText: Update"));
            Assert.DoesNotContain("grayButton", PlayerLoop.Screen);
        }

        using var run = new Run();
        Run.Install("1.0.0");
        Run.Release("1.3.0");
        run.Start();
        Assert.True(Run.Shows(Skip));

        Run.Click("grayButton");
        Assert.Equal("1.0.0", Run.Started());
    }

    [Theory]
    [InlineData("grayButton")]
    [InlineData("closeButton")]
    public void CancelAbortsTheDownloadAndOffersUpdateAndSkipAgain(string cancel)
    {
        using var run = new Run();
        Run.Install("1.0.0");
        Run.Release("1.3.0");
        run.Start();
        Assert.True(Run.Shows(Skip));

        Run.Click("greenButton");
        Run.Click(cancel);
        // One second lets the cancel take effect; the close button also hides the panel, so the
        // main button has to reopen it.
        PlayerLoop.RunUntil(() => false, 1);
        if (cancel == "closeButton") Run.Click("button");

        Assert.True(Run.Shows(Skip, 1));
        Assert.Contains("greenButtonText: Update", PlayerLoop.Screen);
        Assert.DoesNotContain("success", PlayerLoop.Screen);

        Run.Click("grayButton");
        Assert.Equal("1.0.0", Run.Started());
    }

    [Theory]
    [InlineData("1.4.0", false)]
    [InlineData("1.6.0", true)]
    public void FailedDownloadShowsTryAgainWhichRetries(string version, bool corruptArchive)
    {
        using var run = new Run();
        Run.Install("1.0.0");
        // With no folder the download host gives 404 for 1.4.0; for 1.6.0 it sends the "not a zip"
        // file as it is.
        Run.Release(version, folder: false);
        var archive = Path.Combine(Environment.GetEnvironmentVariable("SERVER_DATA"), version);
        if (corruptArchive) File.WriteAllText(archive, "not a zip");
        run.Start();
        Assert.True(Run.Shows(Skip));

        Run.Click("greenButton");
        Assert.True(Run.Shows("greenButtonText: Try Again"));
        Assert.Contains("fail", PlayerLoop.Screen);
        Assert.NotEqual(version, new Repository().LauncherData.AppVersion);

        // Clears the file so that Release can create a real game folder, letting Try Again
        // succeed.
        File.Delete(archive);
        Run.Release(version);
        Run.Click("greenButton");
        Assert.True(Run.Shows("greenButtonText: Launch"));
    }

    [Fact]
    public void MainViewShowsTheInstalledVersionAndOpensThePanelWhileItIsClosed()
    {
        using var run = new Run();
        Run.Install("1.0.0");
        Run.Release("1.3.0");
        run.Start();
        // The main button cannot be pressed while the panel is open.
        Assert.True(Run.Shows("[button] (cannot be pressed)"));
        Assert.Contains("versionText: Version 1.0.0", PlayerLoop.Screen);
        Assert.Contains("description: Out now.", PlayerLoop.Screen);
        Assert.DoesNotContain("loadingView", PlayerLoop.Screen);

        Run.Click("closeButton");
        Assert.True(PlayerLoop.RunUntil(() => !PlayerLoop.Screen.Contains(Skip), 2));
        Assert.DoesNotContain("(cannot be pressed)", PlayerLoop.Screen);

        Run.Click("button");
        Assert.True(Run.Shows(Skip));
    }

    [Theory]
    [InlineData(3, 590)]
    [InlineData(12, 760)]
    public void ReleaseNotesGrowThePanelByTheirHeightLessThirtyUpTo760(int lines, float height)
    {
        using var run = new Run();
        Run.Install("1.0.0");
        // At the stub's forty units a line, 3 lines measure 120, so 590 is 500 plus 120 less 30;
        // 12 lines would reach 950 and stop at 760.
        Run.Release("1.3.0", notes: string.Join("\n", Enumerable.Repeat("Fixes.", lines)));
        run.Start();
        var panel = GameObject.Find("panel").GetComponent<RectTransform>();
        Assert.True(Run.Shows(Skip));

        Run.Click("whatNewButton");

        // Polls, because the panel may reach its height over several frames.
        Assert.True(PlayerLoop.RunUntil(() => panel.sizeDelta.y == height, 2));
    }

    [Fact]
    public void StoredDataAndResourcesReadBack()
    {
        using var run = new Run();
        Run.Install("1.2.3");

        Assert.Equal("1.2.3", new Repository().LauncherData.AppVersion);
        Assert.Equal("local-version-token", Helpers.LoadData<Dictionary<string, object>>("Assets/Resources/ServerConfig.json")["_localVersionToken"]);
        // The parsed number is a boxed long, so only 0L matches it.
        Assert.Equal(0L, new Repository().ReadResource<Dictionary<string, object>>("ServerConfig")["_type"]);
        Assert.Equal(ServerConfig.Type.Stage, "stage".ToEnum(ServerConfig.Type.Local));
        // An empty string falls back to the given default.
        Assert.Equal(ServerConfig.Type.Local, "".ToEnum(ServerConfig.Type.Local));
    }

    [Fact]
    public void LogoTakesANewColourEachCycleUntilDisabled()
    {
        using var run = new Run();
        run.Start();
        var logo = GameObject.Find("Logo").GetComponent<Logo>();
        var curve = Scene.Field<Image>(logo, "_animatableCurve");
        var colours = new HashSet<Color>();

        PlayerLoop.RunUntil(() =>
        {
            colours.Add(curve.color);
            return false;
        }, 2.25);
        Assert.Equal(3, colours.Count);

        // After disabling, the fill must stay where it was.
        logo.enabled = false;
        var fill = curve.fillAmount;
        PlayerLoop.RunUntil(() => false, 0.3);
        Assert.Equal(fill, curve.fillAmount);
    }
}
