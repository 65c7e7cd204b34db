/*
 * Tests run the built example as its own dotnet process, type commands into its standard input and
 * check what it prints. Session sends the whole script at once, then reads the output until the
 * program exits. NewFolder gives each run an empty working directory, so saved files from other
 * runs cannot leak in. The save test runs two sessions in one folder, so the second starts from
 * what the first wrote.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.Json;
using Xunit;

/// <summary>The example started as a player starts it: a program reading typed commands.</summary>
public class StartTests
{
    /// <summary>Runs the example in the folder with the commands typed in, and returns what it prints.</summary>
    static string Session(string folder, string commands)
    {
        // Swapping the extension makes dotnet get the path of the Host assembly's .dll.
        ProcessStartInfo start = new ProcessStartInfo("dotnet", Path.ChangeExtension(typeof(Host).Assembly.Location, ".dll"))
        {
            // Saved files such as PlayerPrefs.json are written here, so the folder decides which
            // save is seen.
            WorkingDirectory = folder,
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
        };
        using (Process p = Process.Start(start))
        {
            p.StandardInput.Write(commands);
            // Closing input marks the end of the script, so the program gets no further commands
            // and can exit.
            p.StandardInput.Close();
            // Reading all output before WaitForExit keeps a full output pipe from blocking the
            // child while the test waits.
            string output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return output;
        }
    }

    static string NewFolder()
    {
        string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(folder);
        return folder;
    }

    [Fact]
    public void FirstWaveOfGrasslandIsPlayedFromTheMenu()
    {
        string output = Session(NewFolder(), "show\nclick MainMenu openMapSelection\nwait 2\nclick Tutorial closeScreen\nwait 2\n"
            + "tap Point4\nclick Pinigun InvokeOnClick\nclick Map startNextWave\nwait 3\nshow\nwait 57\ntap Point4\nshow\nquit\n");
        // Every show prints "scene ", so shows[0] is the text before the first show and shows[1]
        // belongs to the first show.
        string[] shows = output.Split("scene ");
        Assert.StartsWith("MainMenu", shows[1]);
        Assert.Contains("ant AntOne(Clone) lives 1 at (-7.", shows[2]);
        Assert.Contains("tower TowerGun(Clone) at (-0.40, 0.00, 0.80)", shows[2]);
        Assert.Contains("Wave: Wave 2", shows[3]);
        Assert.DoesNotContain("Money: $550", shows[3]);
        Assert.DoesNotContain("Damage: Damage Dealt: 0", shows[3]);
        Assert.Contains("Damage: Damage Dealt: ", shows[3]);
    }

    [Fact]
    public void SavedRunIsContinuedAfterTheProgramStartsAgain()
    {
        string folder = NewFolder();
        Session(folder, "click MainMenu openMapSelection\nwait 2\nclick Tutorial closeScreen\nwait 2\n"
            + "tap Point4\nclick Pinigun InvokeOnClick\ntap Point2\nclick Pinebowler InvokeOnClick\nwait 2\n"
            + "tap Point4\nclick Map upgrade1Click\nclick Map upgrade1Click\nclick Map targetClick\nclick Map closePopUpUI\n"
            + "tap Point2\nclick Map rotateClick\nclick Map closePopUpUI\nclick Map startNextWave\nwait 60\nquit\n");
        string output = Session(folder, "click MainMenu continueGame\nwait 1.5\nshow\ninspect Map\ninspect TowerGun(Clone)\ninspect TowerBowl(Clone)\nquit\n");
        // The saved fields are joined by "{}", and index 3 holds waveNum, which is 2 after one
        // wave.
        string[] saved = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(Path.Combine(folder, "PlayerPrefs.json")))["ContGameData"].Split("{}");
        Assert.Contains("scene Grassland", output);
        Assert.Equal("2", saved[3]);
        // Each inspected field must print on its own line, indented four spaces, with the same
        // value the save holds.
        foreach ((string field, int i) in new[] { ("money", 1), ("buyBackCount", 2), ("waveNum", 3), ("dispatchPineappleWarrior", 4), ("currentTowerSpaces", 5) })
            Assert.Contains("    " + field + " = " + saved[i] + "\n", output);
        // The two upgrade1Click presses in the first session must leave speed at level 2 of 4.
        Assert.Contains("speed = {name=\"Speed\", max=4, current=2", output);
        Assert.Contains("target = LAST", output);
        Assert.Contains("TowerBowl(Clone) at (-2.00, 0.", output);
        Assert.Contains("turned (0.00, 180.00, 0.00)", output);
    }
}
