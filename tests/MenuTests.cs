/*
 * Checks the main menu and the moves between scenes. It covers which background images crossfade,
 * when Continue shows, how map picking and Play load a map, continuing a saved run, winning at
 * wave 51, and the fade before a restart or a main-menu load. Saved state is passed to Play.Fresh
 * as PlayerPrefs pairs such as WinterlandU, ContGame and ContGameData. Results are read from open
 * objects, labels, the active scene and Map fields.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The main menu and the run's flow between scenes.</summary>
public class MenuTests
{
    static readonly string[] backgrounds = { "Grassland1", "Grassland2", "Winterland1", "Winterland2", "Desertland1", "Desertland2", "Spaceland1", "Spaceland2" };

    /// <summary>The backgrounds shown over some seconds, a frame at a time.</summary>
    static HashSet<string> Shown(float seconds)
    {
        HashSet<string> shown = new HashSet<string>();
        // Each pass moves one frame at 60 per second and adds whichever backgrounds are open, so
        // both images of a crossfade are counted.
        for (int i = 0; i < seconds * 60; i++)
        {
            Play.Do("wait 0.0166667");
            shown.UnionWith(backgrounds.Where(Play.Open));
        }
        return shown;
    }

    [Fact]
    public void MenuShowsUnlockedMapsImagesInACrossfadeAndContinueOnlyForASavedRun()
    {
        Play.Fresh("MainMenu");
        Assert.Equal(new[] { "Grassland1", "Grassland2" }, Shown(16).OrderBy(n => n));
        Assert.False(Play.Open("Continue"));
        HashSet<string> first = new HashSet<string>();
        // Across 24 fresh loads the first image shown is not always the same, and both Grassland
        // images turn up.
        for (int i = 0; i < 24; i++)
        {
            Play.Fresh("MainMenu");
            first.UnionWith(backgrounds.Where(Play.Open));
        }
        Assert.Equal(2, first.Count);

        Play.Fresh("MainMenu", ("WinterlandU", "True"), ("ContGame", "True"), ("ContGameData", "Grassland{}650{}0{}3{}1{}0{}"));
        Assert.True(Play.Open("Continue"));
        Play.Do("wait 4.5");
        // At 4.5 seconds two images overlap mid-fade, with alphas between 0.3 and 0.7 that add up
        // to about 1.
        Image[] fading = backgrounds.Where(Play.Open).Select(n => Play.Find<Image>(n)).ToArray();
        Assert.Equal(2, fading.Length);
        Assert.InRange(fading.Sum(i => i.color.a), 0.95f, 1.05f);
        Assert.All(fading, i => Assert.InRange(i.color.a, 0.3f, 0.7f));
        Assert.Equal(backgrounds.Take(4), Shown(16).OrderBy(n => n));
    }

    [Fact]
    public void PlayStartsGrasslandWhileWinterlandIsLockedElseThePickedMap()
    {
        Play.Fresh("MainMenu");
        // With Winterland locked, openMapSelection skips the picker and loads Grassland once the
        // fade ends, between 0.5 and 1.1 seconds.
        Play.Do("click MainMenu openMapSelection\nwait 0.5");
        Assert.False(Play.Open("MapSelection"));
        Play.Do("wait 0.6");
        Assert.Equal("Grassland", SceneManager.ActiveScene);

        Play.Fresh("MainMenu", ("WinterlandU", "True"));
        // Next hides on the last unlocked map and Prev on the first.
        Play.Do("click MainMenu openMapSelection\nclick MainMenu nextMap");
        Assert.Equal("Winterland", Play.Text("MapName"));
        Assert.Equal("Winterland", Play.Find<Image>("MapPicture").sprite.name);
        Assert.False(Play.Open("Next"));
        Play.Do("click MainMenu prevMap");
        Assert.Equal("Grassland", Play.Text("MapName"));
        Assert.False(Play.Open("Prev"));
        Play.Do("click MainMenu nextMap\nclick MainMenu Play\nwait 0.5");
        Assert.Equal("MainMenu", SceneManager.ActiveScene);
        Play.Do("wait 0.6");
        Assert.Equal("Winterland", Play.Find<Map>().sceneName);
    }

    [Fact]
    public void RunSavedWithNoTowersIsContinued()
    {
        Map map = Play.OnMap();
        Play.Do("click Map startNextWave\nwait 60");
        decimal money = map.money;
        Play.Do("click Map goToMainmenu\nwait 1.1\nclick MainMenu continueGame\nwait 1.1");
        map = Play.Find<Map>();
        Assert.Equal("Grassland", map.sceneName);
        Assert.Equal(money, map.money);
        Assert.Equal(2, map.waveNum);
        Assert.Equal("Wave 2", Play.Text("Wave"));
    }

    [Fact]
    public void ReachingWave51WinsAndUnlocksTheNextMap()
    {
        string[] maps = MainMenuController.maps;
        string[] unlocks = { "WinterlandU", "DesertlandU", "SpacelandU" };
        for (int i = 0; i < 3; i++)
        {
            // Field 3 of the {}-separated save is the wave, here 50, so the next wave brings the
            // demon. (i > 0) + "" gives "True" or "False", so Winterland counts as unlocked from
            // the second map on.
            Play.Fresh("MainMenu", ("FirstTime", "false"), ("ContGame", "True"), ("ContGameData", maps[i] + "{}650{}0{}50{}1{}0{}"), (unlocks[0], (i > 0) + ""));
            Play.Do("wait 0.1\nclick MainMenu continueGame\nwait 1.1\nclick Map startNextWave\nwait 1");
            Ant demon = Play.Find<DemonAnt>();
            demon.hit(new Ant.Mark(demon.Lives));
            Play.Do("wait 20");
            Assert.True(Play.Open("GameWonView"));
            Assert.Equal("Wave 51", Play.Text("Wave"));
            Assert.Equal("True", PlayerPrefs.GetString(unlocks[i]));
            Play.Do("click Map goToMainmenu\nwait 1.1\nclick MainMenu openMapSelection\nwait 1.1");
            Assert.True(Play.Open("MapSelection"));
        }
    }

    [Fact]
    public void MainMenuAndRestartLoadAfterTheFadeAlsoWhilePausedAndStartClean()
    {
        Map map = Play.OnMap();
        // After restart is pressed while paused, the old map and its tower stay for half a second
        // under a darkening Fade. Then a new map starts with $650, no towers and time back at 1.
        Play.Do("tap Point1\nclick Pinigun InvokeOnClick\nwait 0.1\nclick Map pause\nclick Map restart\nwait 0.5");
        Assert.Single(Tower.all);
        Assert.True(Play.Find<Image>("Fade").color.a > 0.4f);
        Play.Do("wait 0.6");
        Assert.NotSame(map, Play.Find<Map>());
        Assert.Empty(Tower.all);
        Assert.Equal("$650", Play.Text("Money"));
        Assert.Equal(1f, Time.timeScale);
        // After a restart during a wave, the new wave 1 still runs to its end and brings back
        // NextWave.
        Play.Do("click Map startNextWave\nwait 32\nclick Map restart\nwait 1.1\nclick Map startNextWave\nwait 45");
        Assert.True(Play.Open("NextWave"));
        Play.Do("click Map pause\nclick Map goToMainmenu\nwait 1.1");
        Assert.Equal("MainMenu", SceneManager.ActiveScene);
    }
}
