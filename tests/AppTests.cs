using System;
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

    static string Line(string screen, string name) => screen.Split('\n').First(l => l.TrimStart().StartsWith(name + " "));

    [Fact]
    public void StartShowsTheMenuScaledToTheScreenAfterLoading()
    {
        string output = Run("wait 0.5\nscreen\nwait 1\nscreen\nwait 0.1\nscreen");
        string[] screens = Screens(output);

        Assert.Contains("LoadingUI", screens[0]);
        Assert.DoesNotContain("FirstLevelUI", screens[0]);
        Assert.Contains("App Begin", output);
        Assert.DoesNotContain("LoadingUI", screens[1]);
        Assert.Matches(@"\n {6}FirstLevelUI ", screens[1]);
        Assert.Contains("Btn1 pos=(0, 135.21) size=(450, 108.17)", screens[1]);
        Assert.NotEqual(Line(screens[1], "Mask"), Line(screens[2], "Mask"));
    }

    [Fact]
    public void AnEmptyDataFileStopsTheStart()
    {
        string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        CopyFolder(Path.Combine(AppContext.BaseDirectory, "Resources"), folder);
        File.WriteAllText(Path.Combine(folder, "Datas", "data.json"), "");
        try
        {
            string output = Run("wait 1.5\nscreen", folder);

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
        string output = Run("wait 1.5\nkey Escape\nscreen");

        Assert.Contains("App Begin", output);
        Assert.DoesNotContain("UIWorld", output);
    }
}
