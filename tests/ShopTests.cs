/*
 * Checks the map from its opening through waves and the shop: starting cash, labels and music, and
 * how a wave walks its ants, orders them and saves. It also covers buying towers and more spaces,
 * upgrades and their prices, the target and rotation buttons, selling, pause and speed, and the
 * money label format. Each test loads a map, drives taps and clicks by script, and reads money,
 * Tower.all, labels and open views after each step. So each money figure checked follows from the
 * purchases made earlier in the same test.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The map's start, waves, shop and tower handling.</summary>
public class ShopTests
{
    [Fact]
    public void MapStartsWithCashWaveLabelAccentsFadeAndRememberedMusic()
    {
        Play.Fresh("Winterland", ("FirstTime", "false"));
        Map map = Play.Find<Map>();
        Assert.Equal("$650", Play.Text("Money"));
        Assert.Equal("Wave 1", Play.Text("Wave"));
        Assert.Equal(map.buttonAccent, Play.Find<Image>("NextWave").color);
        Assert.Equal(map.panelAccent, Play.Find<Image>("UpgradeView").color);
        // The map opens under a nearly opaque Fade that is gone within a second, and music plays
        // unless the Music preference is False.
        Assert.True(Play.Find<Image>("Fade").color.a > 0.9f);
        Play.Do("wait 1");
        Assert.False(Play.Open("Fade"));
        Assert.True(map.audio.isPlaying);

        Play.Fresh("Grassland", ("Music", "False"));
        Assert.False(Play.Find<Map>().audio.isPlaying);
        Assert.Equal("MusicOff", Play.Find<Image>("Music").sprite.name);
    }

    [Fact]
    public void NextWaveWalksItsAntsFromStartToFinishThenBringsTheButtonBackAndSaves()
    {
        Map map = Play.OnMap();
        Play.Do("click Map startNextWave\nwait 6.5");
        Assert.False(Play.Open("NextWave"));
        Assert.Equal(20, map.Ants.Count);
        Assert.All(map.Ants, a => Assert.IsType<AntOne>(a));
        float[] along = map.Ants.Select(a => a.GetDistanceTraveled()).ToArray();
        // Ants are kept ordered by distance traveled, furthest first, and after 6.5 seconds the
        // leader is 3.7 to 4 along.
        Assert.Equal(along.OrderByDescending(d => d), along);
        Assert.InRange(along[0], 3.7f, 4f);
        Assert.Equal(Enumerable.Reverse(map.Ants), map.ReverseAntList);
        // ReverseAntList is Ants backwards. With only AntOne on the map, StrongAntList starts with
        // the same leader.
        Assert.Same(map.Ants[0], map.StrongAntList[0]);
        Play.Do("wait 24");
        Assert.True(PineappleWarrior.PWAlive);
        Play.Do("wait 15");
        Assert.True(Play.Open("NextWave"));
        Assert.Equal("Wave 2", Play.Text("Wave"));
        // The save is split on {}, and field 3 holds the wave now reached, 2.
        Assert.Equal("2", PlayerPrefs.GetString("ContGameData").Split("{}")[3]);

        // Wave 60 repeats its bursts twice: 30 of level 5, 6 of level 4 and 4 of level 3. Wave 75
        // is a single burst of level 10.
        Wave endless = Wave.getWave(60);
        Assert.Equal(2, endless.repeatSelf);
        Assert.Equal(new[] { (5, 30), (4, 6), (3, 4) }, endless.bursts.Select(b => (b.antLevel, b.count)));
        Assert.Equal(10, Assert.Single(Wave.getWave(75).bursts).antLevel);
    }

    [Fact]
    public void TappingAFreePointBuysTheCardsTowerOnlyWithMoneyAndSpace()
    {
        Map map = Play.OnMap();
        Play.Do("tap Point1");
        Assert.Equal(new[] { "Mortar", "Juicer", "Pinigun", "Pinehose", "Pinebowler", "Smash" }, Play.Listed());
        // The Pinigun costs 100, taking 650 to 550, and buying closes BuyView.
        Play.Do("click Pinigun InvokeOnClick\nwait 0.02");
        Assert.False(Play.Open("BuyView"));
        Assert.Equal(550m, map.money);
        TowerGun gun = Play.Find<TowerGun>();
        // The tower appears above height 9 and within three seconds stands at (−2.8, 0, 0.8),
        // tinted with the map's tower accent.
        Assert.True(gun.transform.position.y > 9);
        Play.Do("wait 3");
        Assert.Equal(new Vector3(-2.8f, 0, 0.8f), gun.transform.position);
        Assert.Equal(map.towerAccentColor, gun.GetComponentInChildren<MeshRenderer>().materials[0].color);

        Play.Do("tap Point2\nclick Smash InvokeOnClick\ntap Point3\nclick Mortar InvokeOnClick");
        Assert.Equal(100m, map.money);
        Assert.True(Play.Open("BuyView"));

        map.Money = 1000;
        // BuyView is still open at Point3, so the Mortar was not bought, and the Smash took 450 of
        // the 550. The Pinigun click buys at Point3, then at Point4 and Point5, for 5 towers and
        // 1000 − 300 = 700. At Point6 the sixth buy is refused.
        Play.Do("click Pinigun InvokeOnClick\ntap Point4\nclick Pinigun InvokeOnClick\ntap Point5\nclick Pinigun InvokeOnClick\nwait 0.1\ntap Point6");
        Assert.Equal(5, Tower.all.Count);
        Play.Do("click Pinigun InvokeOnClick\nwait 0.1");
        Assert.Equal(5, Tower.all.Count);
        Assert.Equal(700m, map.money);

        // Spaceland offers only the first four cards.
        Play.OnMap("Spaceland");
        Play.Do("tap Point1");
        Assert.Equal(new[] { "Mortar", "Juicer", "Pinigun", "Pinehose" }, Play.Listed());
    }

    [Fact]
    public void MoreTowerSpacesAreBoughtTierByTierUntilFull()
    {
        Map map = Play.OnMap();
        Play.Do(string.Concat(Enumerable.Range(1, 5).Select(i => "tap Point" + i + "\nclick Pinigun InvokeOnClick\n")) + "wait 0.1\ntap Point6");
        // With all five spaces used, Point6 lists only the $150 card for more spaces.
        Assert.Equal(new[] { "Buy More Tower Spaces\n($150)" }, Play.Listed());
        map.Money = 100;
        Play.Do("click MoreSpaces(Clone) InvokeOnClick");
        Assert.Equal(5, map.NumberOfTowerSpaces);
        Assert.Equal(100m, map.money);

        map.Money = 10000;
        Play.Do("click MoreSpaces(Clone) InvokeOnClick");
        Assert.Equal(10, map.NumberOfTowerSpaces);
        Assert.Equal(9850m, map.money);
        Assert.Equal(6, Play.Listed().Length);
        // Later tiers cost 600, 1200, 2000 and 2500, for 5 spaces each, up to 30. That takes 9850
        // − 6300 = 3550, and once the label reads FULL a further click costs nothing.
        foreach ((decimal price, int spaces) in new[] { (600m, 15), (1200m, 20), (2000m, 25), (2500m, 30) })
        {
            decimal before = map.money;
            Play.Do("click Map buyMoreTowerSpaces");
            Assert.Equal(before - price, map.money);
            Assert.Equal(spaces, map.NumberOfTowerSpaces);
        }
        Assert.Equal("FULL", Play.Text("SpacePrice"));
        Play.Do("click Map buyMoreTowerSpaces");
        Assert.Equal(3550m, map.money);
    }

    static Color Box(int upgrade, int level) { return Play.Find<Image>("Upgrade" + upgrade + "Box" + level).color; }

    [Fact]
    public void UpgradeViewShowsLevelsAndPricesAndAnUpgradeCostsItsPrice()
    {
        Map map = Play.OnMap();
        Play.Do("tap Point1\nclick Pinigun InvokeOnClick\nwait 0.1\ntap Point1");
        Assert.True(Play.Open("UpgradeView"));
        Assert.Equal(new[] { "Speed", "Range", "Power" }, new[] { 1, 2, 3 }.Select(i => Play.Text("Upgrade" + i + "Name")));
        Assert.Equal("$50", Play.Text("Upgrade1Price"));
        // $98.00 is 98% of the 100 the Pinigun cost at wave 1.
        Assert.Equal("Sell: $98.00", Play.Text("Sell"));
        Assert.Equal("Damage Dealt: 0", Play.Text("Damage"));
        Assert.True(Play.Open("Upgrade1Box5"));
        Play.Do("click Map upgrade1Click");
        Assert.Equal(500m, map.money);
        Assert.Equal("$120", Play.Text("Upgrade1Price"));
        // After one level, Box 2 matches Box 1 and differs from Box 3.
        Assert.NotEqual(Box(1, 3), Box(1, 2));
        Assert.Equal(Box(1, 1), Box(1, 2));

        map.Money = 10;
        Play.Do("click Map upgrade2Click");
        Assert.Equal(10m, map.money);
        Assert.Equal("$50", Play.Text("Upgrade2Price"));

        map.Money = 2000;
        // Three more levels cost 825 in all, from 2000 to 1175. At MAX a further click charges
        // nothing.
        Play.Do("click Map upgrade1Click\nclick Map upgrade1Click\nclick Map upgrade1Click");
        Assert.Equal("MAX", Play.Text("Upgrade1Price"));
        Play.Do("click Map upgrade1Click");
        Assert.Equal(1175m, map.money);

        Play.Do("click Map closePopUpUI\ntap Point2\nclick Smash InvokeOnClick\nwait 0.1\ntap Point2");
        // The Smash's second upgrade starts at $20, and the Smash has no third upgrade.
        Assert.Equal("$20", Play.Text("Upgrade2Price"));
        Assert.False(Play.Open("Upgrade3"));
    }

    [Fact]
    public void TargetCyclesAndRotationTurnsToAFreeFrontOrRunway()
    {
        Map map = Play.OnMap();
        map.Money = 2000;
        Play.Do("tap Point1\nclick Pinigun InvokeOnClick\nwait 0.1\ntap Point1");
        Assert.True(Play.Open("Target"));
        Assert.False(Play.Open("Rotate"));
        Assert.Equal("FIRST", Play.Text("TargetText"));
        // targetClick cycles FIRST, LAST, STRONG and back to FIRST, and the gun's target follows
        // the label.
        foreach (string target in new[] { "LAST", "STRONG", "FIRST" })
        {
            Play.Do("click Map targetClick");
            Assert.Equal(target, Play.Text("TargetText"));
            Assert.Equal(target, Play.Find<TowerGun>().target.ToString());
        }
        Play.Do("click Map closePopUpUI\ntap Point5\nclick Juicer InvokeOnClick\nwait 0.1\ntap Point5");
        Assert.False(Play.Open("Target"));

        // The smash on Point2 turns once as it lands; on the ground it turns to the path, and from
        // there past its neighbour Point1 to face away from it.
        Play.Do("click Map closePopUpUI\ntap Point2\nclick Smash InvokeOnClick\nwait 3\ntap Point2");
        Transform smash = Play.Find<TowerSmash>().transform;
        // Landed at 90, the smash goes to 180 and then straight to 0, never 270. The Pinebowler on
        // Point11 turns from 90 to 180.
        Assert.Equal(90f, smash.eulerAngles.y);
        Assert.True(Play.Open("Rotate"));
        Play.Do("click Map rotateClick");
        Assert.Equal(180f, smash.eulerAngles.y);
        Play.Do("click Map rotateClick");
        Assert.Equal(0f, smash.eulerAngles.y);

        Play.Do("click Map closePopUpUI\ntap Point11\nclick Pinebowler InvokeOnClick\nwait 1.1\ntap Point11");
        Transform bowler = Play.Find<TowerBowl>().transform;
        Assert.Equal(90f, bowler.eulerAngles.y);
        Play.Do("click Map rotateClick");
        Assert.Equal(180f, bowler.eulerAngles.y);
    }

    [Fact]
    public void SellingRefundsTheLastPricesPaidLessTwoPercentAWaveAndFreesThePoint()
    {
        Map map = Play.OnMap();
        // Buying for 100 and two Speed levels for 50 and 120 leaves 380. The sale shows $215.60,
        // which is 98% of 220.
        Play.Do("tap Point1\nclick Pinigun InvokeOnClick\nwait 0.1\ntap Point1\nclick Map upgrade1Click\nclick Map upgrade1Click");
        Assert.Equal("Sell: $215.60", Play.Text("Sell"));
        Play.Do("click Map sellTower\nwait 0.1");
        Assert.Equal(380m + 215.6m, map.money);
        Assert.False(Play.Open("UpgradeView"));
        Assert.Empty(Tower.all);
        Assert.Null(Play.Find<TowerGun>());

        Play.Do("tap Point1\nclick Pinigun InvokeOnClick\nwait 0.1");
        // At wave 30 the same plain Pinigun sells for 60.
        map.waveNum = 30;
        decimal before = map.money;
        Play.Do("tap Point1\nclick Map sellTower");
        Assert.Equal(before + 60m, map.money);

        Play.Do("tap Point1\nclick Pinigun InvokeOnClick\nwait 0.1");
        // With DemonAnt.isAlive set, the button reads Sell Unavailable and selling changes neither
        // money nor Tower.all.
        DemonAnt.isAlive = true;
        before = map.money;
        Play.Do("tap Point1\nclick Map sellTower\nwait 0.1");
        Assert.Equal("Sell Unavailable", Play.Text("Sell"));
        Assert.Equal(before, map.money);
        Assert.Single(Tower.all);
    }

    [Fact]
    public void PauseStopsTimeAndSpeedAndMusicButtonsCycle()
    {
        Map map = Play.OnMap();
        Image play2 = Play.Find<Image>("Play2"), play3 = Play.Find<Image>("Play3");
        Play.Do("click Map changeGameSpeed");
        // changeGameSpeed cycles 1, 2.5, 5 and back to 1. Play2 and Play3 show alphas (1, 0.5),
        // (1, 1) and (0.5, 0.5) for those steps. Pause sets time to 0, and unpausing restores 2.5.
        Assert.Equal((2.5f, 1f, 0.5f), (Time.timeScale, play2.color.a, play3.color.a));
        Play.Do("click Map pause");
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Play.Open("PausedView") && Play.Open("Shadow"));
        Play.Do("click Map pause");
        Assert.Equal(2.5f, Time.timeScale);
        Assert.False(Play.Open("PausedView") || Play.Open("Shadow"));
        Play.Do("click Map changeGameSpeed");
        Assert.Equal((5f, 1f, 1f), (Time.timeScale, play2.color.a, play3.color.a));
        Play.Do("click Map changeGameSpeed");
        Assert.Equal((1f, 0.5f, 0.5f), (Time.timeScale, play2.color.a, play3.color.a));

        // Music turned off stays off on the restarted map until it is toggled back, which also
        // swaps the sprite to MusicOn.
        Play.Do("click Map toggleAudio");
        Assert.False(map.audio.isPlaying);
        Assert.Equal("MusicOff", Play.Find<Image>("Music").sprite.name);
        Play.Do("click Map restart\nwait 1.1");
        Assert.False(Play.Find<Map>().audio.isPlaying);
        Play.Do("click Map toggleAudio");
        Assert.True(Play.Find<Map>().audio.isPlaying);
        Assert.Equal("MusicOn", Play.Find<Image>("Music").sprite.name);
    }

    [Fact]
    public void MoneyLabelShortensLargeAmounts()
    {
        // Below 1000 the label keeps up to two decimals, cut rather than rounded (999.456 →
        // $999.45), and shows none when the amount is whole. From 1000 up it shows one decimal
        // with k or M, dropped when it is 0. A minus goes before the $.
        Assert.Equal("$999.45", Map.ConvertAmount(999.456m));
        Assert.Equal("$5", Map.ConvertAmount(5));
        Assert.Equal("$1k", Map.ConvertAmount(1000));
        Assert.Equal("$1.2k", Map.ConvertAmount(1234));
        Assert.Equal("$12.3k", Map.ConvertAmount(12345));
        Assert.Equal("$1.2M", Map.ConvertAmount(1234567));
        Assert.Equal("-$1.5k", Map.ConvertAmount(-1500));
        Assert.Equal("-$7.25", Map.ConvertAmount(-7.25m));
    }
}
