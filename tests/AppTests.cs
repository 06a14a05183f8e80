/*
 * These xUnit tests drive a Host with a text script of commands (wait, screen, click, key, drag,
 * pinch) read from a StringReader, and capture everything it prints in a StringWriter. Screens
 * cuts that output into one element per screen dump. Names, Line and X then pull out object names,
 * one object's line, or its x position. Each test checks the order of screens, the object tree and
 * logged messages after timed waits, so the wait lengths in a script decide which stage of an
 * animation a dump catches.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// The tests share the engine's static state, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class AppTests
{
    /// <summary>Runs the host on the commands and returns everything it printed.</summary>
    static string Run(string commands, string resourceFolder = null)
    {
        var output = new StringWriter();
        new Host(output, resourceFolder).Run(new StringReader(commands));
        return output.ToString();
    }

    /// <summary>The text of each "screen" command, in order.</summary>
    static string[] Screens(string output) => output.Split("UIWorld ").Skip(1).ToArray();

    /// <summary>The names of the screen's objects in order, joined by spaces.</summary>
    static string Names(string screen) => string.Join(" ", screen.Split('\n').Select(l => l.Trim().Split(' ')[0]));

    /// <summary>
    /// Takes the first number after "pos=(" and parses it with the invariant culture, so "135.21"
    /// reads the same in any locale. If the line has no pos, the group is empty and float.Parse
    /// throws.
    /// </summary>
    static float X(string line) => float.Parse(Regex.Match(line, @"pos=\(([-\d.]+)").Groups[1].Value, CultureInfo.InvariantCulture);

    /// <summary>
    /// The trailing space in the prefix stops "Btn1" from matching "Btn10". First returns the
    /// earliest match in tree order and throws if the name is absent.
    /// </summary>
    static string Line(string screen, string name) => screen.Split('\n').First(l => l.TrimStart().StartsWith(name + " "));

    [Fact]
    public void StartShowsTheMenuScaledToTheScreenAfterLoading()
    {
        // The third dump comes only 0.1 s after the second, so a different Mask line shows that
        // Mask is still changing after the menu appears.
        string output = Run("wait 0.5\nscreen\nwait 1\nscreen\nwait 0.1\nscreen");
        string[] screens = Screens(output);

        Assert.Contains("LoadingUI", screens[0]);
        Assert.DoesNotContain("FirstLevelUI", screens[0]);
        Assert.Contains("App Begin", output);
        Assert.DoesNotContain("LoadingUI", screens[1]);
        // Exactly six spaces before the name pin FirstLevelUI to one depth in the printed tree.
        Assert.Matches(@"\n {6}FirstLevelUI ", screens[1]);
        Assert.Contains("Btn1 pos=(0, 135.21) size=(450, 108.17)", screens[1]);
        Assert.NotEqual(Line(screens[1], "Mask"), Line(screens[2], "Mask"));
    }

    [Fact]
    public void AnEmptyDataFileStopsTheStart()
    {
        // The resources are copied to a fresh random temp folder, so blanking data.json never
        // touches the shared Resources, and the finally block removes the copy.
        string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        CopyFolder(Path.Combine(AppContext.BaseDirectory, "Resources"), folder);
        File.WriteAllText(Path.Combine(folder, "Datas", "data.json"), "");
        try
        {
            string output = Run("wait 1.5\nscreen", folder);

            // Removing carriage returns lets the two messages match as consecutive lines on either
            // line-ending style.
            Assert.Contains("Load Data Error!!\nData Error!", output.Replace("\r", ""));
            Assert.DoesNotContain("LoadingUI", output);
            Assert.DoesNotContain("FirstLevelUI", output);
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }

    static void CopyFolder(string from, string to)
    {
        // Files are copied with their relative paths, and each subfolder is created before its
        // first file. File.Copy without overwrite is fine because the target folder is new.
        foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
        {
            string target = Path.Combine(to, Path.GetRelativePath(from, file));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(file, target);
        }
    }

    [Fact]
    public void EscapeOnTheMenuQuits()
    {
        // After Escape, the screen command prints no UIWorld dump at all.
        string output = Run("wait 1.5\nkey Escape\nscreen");

        Assert.Contains("App Begin", output);
        Assert.DoesNotContain("UIWorld", output);
    }

    [Fact]
    public void ACategoryListsItsMovesWithStarsAndCloses()
    {
        string output = Run("wait 1.5\nclick Btn2\nwait 0.2\nscreen\nwait 0.3\nscreen\nclick Top/BtnBack\nwait 0.2\nscreen\nwait 0.3\nscreen");
        string[] screens = Screens(output);

        Assert.Contains("ClickBtn:1", output);
        Assert.Contains("list[0]= Warm-up", output);
        // At 0.2 s the list's x lies strictly between 1 and 719, so it is mid-slide. Once 0.5 s
        // have passed it sits at 0.
        Assert.InRange(X(Line(screens[0], "SeconeLevelUI")), 1, 719);
        Assert.Contains("Level2 SeconeLevelUI Top Title BtnBack ScrollView Content AnimitionItem Icon TxtTitle FloorStar Star1 Star1 Star2 "
            + "AnimitionItem Icon TxtTitle FloorStar Star1 Star2 Star2 Level3", Names(screens[1]));
        Assert.Equal(0, X(Line(screens[1], "SeconeLevelUI")));
        // The alternation captures either an ActionIcon digit or a quoted text. Only one group is
        // non-empty per match, so concatenating both gives that value, in screen order.
        Assert.Equal("\"Footwork\" 3 \"Box Step\" 4 \"Heel Toe\"",
            string.Join(" ", Regex.Matches(screens[1], @"ActionIcon/(\d)|text=("".*"")").Select(m => m.Groups[1].Value + m.Groups[2].Value)));
        Assert.Contains("ScrollView pos=(0, -50) size=(640, 1044)", screens[1]);
        Assert.Contains("SecondUI close!", output);
        Assert.InRange(X(Line(screens[2], "SeconeLevelUI")), 1, 719);
        Assert.DoesNotContain("SeconeLevelUI", screens[3]);
    }

    [Fact]
    public void AnOpenListBlocksOtherListsAndHelpAndEscapeClosesIt()
    {
        // Btn3 and BtnHelp are clicked while the first list is open. screens[0] must still show
        // one list and no help.
        string[] screens = Screens(Run("wait 1.5\nclick Btn2\nwait 0.5\nclick Btn3\nclick BtnHelp\nwait 0.5\nscreen\n"
            + "key Escape\nwait 0.5\nscreen\nclick Btn3\nwait 0.5\nscreen"));

        Assert.Single(Regex.Matches(screens[0], "SeconeLevelUI"));
        Assert.Contains("text=\"Footwork\"", screens[0]);
        Assert.DoesNotContain("HelpUI", screens[0]);
        Assert.DoesNotContain("SeconeLevelUI", screens[1]);
        Assert.Contains("FirstLevelUI", screens[1]);
        Assert.Contains("text=\"Spins\"", screens[2]);
    }

    [Fact]
    public void HelpLinksToTheStoreAndClosesByBackOrEscape()
    {
        // Btn1 is clicked while help is open and again after Escape, and neither click may open a
        // list. Only the click after BtnBack does.
        string output = Run("wait 1.5\nclick BtnHelp\nwait 0.3\nscreen\nclick BtnStore\nclick Btn1\nkey Escape\nscreen\n"
            + "click BtnHelp\nwait 0.3\nclick Top/BtnBack\nclick Btn1\nwait 0.5\nscreen");
        string[] screens = Screens(output);

        Assert.Matches(@"\n {6}HelpUI pos=\(0, 0\)", screens[0]);
        Assert.Contains("Click btnLink2StoreClick!\nOpenURL https://app.adjust.com/YOUR_TRACKER_TOKEN", output.Replace("\r", ""));
        Assert.DoesNotContain("HelpUI", screens[1]);
        Assert.DoesNotContain("SeconeLevelUI", screens[1]);
        Assert.DoesNotContain("HelpUI", screens[2]);
        Assert.Contains("text=\"Warm-up\"", screens[2]);
    }

    /// <summary>
    /// What a screen of a playing move shows: a banner, the clip's speed and whole second, or the
    /// replay button at the end.
    /// A time in (k, k + 1] counts as second k.
    /// </summary>
    static string Phase(string screen)
    {
        // Checks run in priority order: replay banner, then step banner, then clip, then
        // BtnReplay, otherwise "held". Example: time=0.03 speed=1 gives Ceiling 1 minus 1, so
        // "1@0", and time=1.0 also gives second 0.
        Match clip = Regex.Match(screen, @"time=([\d.]+) speed=([\d.]+)");
        Match step = Regex.Match(screen, @"ActionStep/(\d)");
        return screen.Contains("ReplayUI") ? "replay banner" : step.Success ? "step banner " + step.Groups[1]
            : clip.Success ? clip.Groups[2] + "@" + (Math.Ceiling(float.Parse(clip.Groups[1].Value, CultureInfo.InvariantCulture)) - 1)
            : screen.Contains("BtnReplay") ? "BtnReplay" : "held";
    }

    /// <summary>
    /// Opens the first category and its first move, ending with one screen dump, which becomes
    /// screens[0].
    /// </summary>
    const string OpenFirstMove = "wait 1.5\nclick Btn1\nwait 0.5\nclick AnimitionItem\nwait 0.5\nscreen\n";

    [Fact]
    public void AMovePlaysOnceThenStepByStepWithABannerBeforeEachStep()
    {
        // There are 171 dumps 0.1 s apart, covering about 17 s of playback after the guide is
        // dismissed.
        string[] screens = Screens(Run(OpenFirstMove + "click GuideUI\n" + string.Concat(Enumerable.Repeat("screen\nwait 0.1\n", 170)) + "screen"));

        Assert.Contains("Level3 PlayUI Top BtnBack Text", Names(screens[0]));
        Assert.Contains("text=\"Side Step\"", screens[0]);
        Assert.Contains("GuideUI", screens[0]);
        Assert.DoesNotContain("FirstLevelUI", screens[0]);
        Assert.DoesNotContain("SeconeLevelUI", screens[0]);
        Assert.Contains("World SphereSkyBox Character Focus Model", Names(screens[0]));
        Assert.DoesNotContain("clip=", screens[0]);
        Assert.DoesNotContain("GuideUI", screens[1]);
        Assert.Contains("clip=Clip1 time=0.03 speed=1", screens[1]);
        Assert.Contains("text=\"Slow\"", screens[1]);
        string[] phases = screens.Skip(1).Select(Phase).ToArray();
        // Only changes are kept, since a phase equal to the previous one is dropped. Three seconds
        // at speed 1 are followed by the replay banner, then each step at 0.5 preceded by its own
        // banner, and finally BtnReplay.
        Assert.Equal("1@0 1@1 1@2 replay banner step banner 1 0.5@0 step banner 2 0.5@1 step banner 3 0.5@2 BtnReplay",
            string.Join(" ", phases.Where((p, i) => i == 0 || p != phases[i - 1])));
        // The camera still moves between the last two dumps.
        Assert.NotEqual(Line(screens[^2], "WorldCamera"), Line(screens[^1], "WorldCamera"));
        Assert.DoesNotContain("BtnPlayOrPause", screens[^1]);
    }

    [Fact]
    public void ThePlayBarPausesChangesSpeedReplaysAndGoesBack()
    {
        string[] screens = Screens(Run(OpenFirstMove + "click GuideUI\nwait 0.5\nclick BtnPlayOrPause\nwait 0.5\nscreen\n"
            + "click BtnChangeSpeed\nscreen\nclick BtnPlayOrPause\nscreen\nclick BtnChangeSpeed\nscreen\nclick BtnChangeSpeed\nscreen\n"
            + "wait 16\nclick BtnReplay\nscreen\nwait 0.5\nscreen\nwait 6\nkey Escape\nscreen\nwait 0.2\nscreen\n"
            + "click AnimitionItem\nwait 2\nscreen"));

        // Dumps in order: 1 paused, 2 speed changed while paused, 3 resumed, 4 and 5 two more
        // speed toggles, 6 right after replay, 7 0.5 s later, 8 after Escape, 9 0.2 s later, 10
        // the move reopened.
        Assert.DoesNotContain("clip=", screens[1]);
        Assert.Contains("BtnPlayOrPause pos=(-100, -480) size=(120, 120) sprite=UI/Textures/play", screens[1]);
        Assert.Contains("text=\"Slow\"", screens[2]);
        // A time of 0.57 shows that the half second spent paused did not advance the clip.
        Assert.Contains("clip=Clip1 time=0.57 speed=1", screens[3]);
        Assert.Contains("sprite=UI/Textures/pause", screens[3]);
        Assert.Contains("speed=0.5", screens[4]);
        Assert.Contains("text=\"Fast\"", screens[4]);
        Assert.Contains("speed=1", screens[5]);
        Assert.Contains("text=\"Slow\"", screens[5]);

        Assert.Contains("clip=Clip1 time=0.03 speed=1", screens[6]);
        Assert.Contains("PlayUI Top BtnBack Text BtnPlayOrPause BtnChangeSpeed Text GameWorld", Names(screens[6]));
        // Unlike at the end of the earlier test, the camera line stays the same for the first 0.5
        // s after a replay.
        Assert.Equal(Line(screens[6], "WorldCamera"), Line(screens[7], "WorldCamera"));

        Assert.Contains("ActionStepUI", screens[8]);
        Assert.Contains("Level1 FirstLevelUI", Names(screens[8]));
        Assert.Contains("Level2 SeconeLevelUI", Names(screens[8]));
        Assert.DoesNotContain("PlayUI", screens[8]);
        Assert.Contains("World App", Names(screens[8]));
        Assert.DoesNotContain("TweenUI", screens[9]);
        Assert.DoesNotContain("GuideUI", screens[10]);
        // The reopened move runs at once without GuideUI, reaching time 2.03 after the 2 s wait.
        Assert.Contains("clip=Clip1 time=2.03 speed=1", screens[10]);
    }

    [Fact]
    public void ADragTurnsTheCameraAroundTheFocusAndAPinchZoomsWithinItsBounds()
    {
        string[] screens = Screens(Run(OpenFirstMove + "click GuideUI\ndrag 30\nscreen\npinch 100\nscreen\npinch 1000\nscreen\n"
            + "pinch -1000\nscreen\nkey Escape\nwait 0.2\nclick AnimitionItem\nscreen"));

        Assert.Contains("fov=65 world=(-2.6, 3.9, 6.6)", screens[0]);
        Assert.Contains("Focus pos=(0, 1.2, 0)", screens[0]);
        // (-2.6, 6.6) turned 30 degrees about the focus's vertical axis, looking at (0, 1.2, 0).
        Assert.Contains("fov=65 world=(1.05, 3.9, 7.02) forward=(-0.14, -0.36, -0.92)", screens[1]);
        // pinch 100 narrows fov by 10, from 65 to 55. pinch 1000 stops at 35 and pinch -1000 stops
        // at 85.
        Assert.Contains("fov=55 world=(1.05, 3.9, 7.02)", screens[2]);
        Assert.Contains("fov=35", screens[3]);
        Assert.Contains("fov=85", screens[4]);
        // Reopening the move restores the start fov and camera position.
        Assert.Contains("fov=65 world=(-2.6, 3.9, 6.6)", screens[5]);
    }
}
