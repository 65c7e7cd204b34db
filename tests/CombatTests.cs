/*
 * Plays scripted rounds on a map and checks what each tower does to ants, how killed ants pay and
 * split, when the pineapple warrior comes and when the game is lost, what the demon ant does on
 * each map, and how the credit reel runs. Each test loads a map with Play.OnMap or the Fight
 * helper, drives it with scripts of tap, click, wait and touch steps, and moves time on with wait
 * or Play.Until. It then reads lives, positions, money, damage tallies and which objects are open.
 * Money and waveNum are set on the map before the scripted purchase and the wave start.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Towers firing, ants, the pineapple warrior, the demon ant and the credit reel.</summary>
public class CombatTests
{
    /// <summary>A tower bought on Point4 (beside the path), its upgrade buttons pressed, then the wave started.</summary>
    static T Fight<T>(string card, string buttons = "", int wave = 1) where T : Tower
    {
        // Each call starts again from Play.OnMap, so a second Fight in the same test works on a
        // new map with new ants.
        Map map = Play.OnMap();
        map.Money = 5000;
        map.waveNum = wave;
        // The script taps Point4 to open the shop and buys the card's tower. It waits 3 seconds so
        // the dropped tower has landed before Point4 is tapped again for its upgrade view. Then it
        // runs the buttons steps, closes that view and starts the wave.
        Play.Do("tap Point4\nclick " + card + " InvokeOnClick\nwait 3\ntap Point4\n" + buttons + "\nclick Map closePopUpUI\nclick Map startNextWave");
        return Play.Find<T>();
    }

    /// <summary>
    /// Twenty is the number of ants wave 1 sends, so this counts kills only on a first wave. There
    /// every ant has one life, so kills also equal damage done.
    /// </summary>
    static int Kills(Map map) { return 20 - map.Ants.Count; }

    /// <summary>The third upgrade (Splash on the Mortar and the Pinebowler) bought to its top level.</summary>
    static readonly string fullSplash = string.Concat(Enumerable.Repeat("click Map upgrade3Click\n", 4));

    [Fact]
    public void PinigunTurnsAndFiresPeltsThatHitTheFirstAntInRange()
    {
        TowerGun gun = Fight<TowerGun>("Pinigun");
        Play.Do("wait 12.5");
        GunPelt pelt = Play.All<GunPelt>().Single();
        // The ant struck is taken as the first one in map order within 1.8 of the gun, and it
        // should carry exactly one mark from that single shot.
        Ant first = Play.Find<Map>().Ants.First(a => Vector3.Distance(a.transform.position, gun.transform.position) < 1.8f);
        Assert.Single(first.Marks);
        // A yaw other than zero on the Pineapple child shows the gun has turned to aim.
        Assert.NotEqual(0f, Play.Find<Transform>("Pineapple").eulerAngles.y);
        Play.Do("wait 30");
        Assert.InRange(gun.damageDoneToAnts, 5, 20);
    }

    [Fact]
    public void JuicerBurnsEveryAntInItsRadiusHalfASecondAfterEachShot()
    {
        TowerFire juicer = Fight<TowerFire>("Juicer");
        Map map = Play.Find<Map>();
        ParticleSystem flame = Play.Find<ParticleSystem>("Flame1");
        Play.Until(() => juicer.damageDoneToAnts > 0);
        Assert.Equal(40f, flame.emission.rateOverTime.constantMax);
        Assert.True(juicer.damageDoneToAnts > 1);
        // Until returns on the first burn, so these checks see a single shot. A tally above one
        // means several ants in the radius were hit together, and with one-life ants each point of
        // damage is a kill.
        Assert.Equal(juicer.damageDoneToAnts, Kills(map));
        Play.Do("wait 40");
        // Forty seconds later the flame's emission rate is back to zero.
        Assert.Equal(0f, flame.emission.rateOverTime.constantMax);
    }

    [Fact]
    public void PinehoseHitsTheFirstAntAndTheAntsNearItsLine()
    {
        TowerHose hose = Fight<TowerHose>("Pinehose");
        Play.Until(() => hose.damageDoneToAnts > 0);
        Assert.Equal(150f, Play.Find<ParticleSystem>("Spray").emission.rateOverTime.constantMax);
        Play.Do("wait 40");
        Assert.True(hose.damageDoneToAnts > 1);

        // The first ant straight below the tower (the same x) still gives the line the further ants are hit along.
        hose = Fight<TowerHose>("Pinehose");
        Play.Do("wait 2");
        Map map = Play.Find<Map>();
        Ant below = map.Ants[0], beyond = map.Ants[1];
        // Both ants share the tower's x, so the line from the tower to the first ant has no x
        // part. beyond lies 0.3 further along z on that same line.
        below.transform.position = new Vector3(hose.transform.position.x, 0, 0);
        beyond.transform.position = new Vector3(hose.transform.position.x, 0, -0.3f);
        // Fire is called directly, so the outcome depends only on the positions set above and not
        // on when the tower would fire by itself.
        hose.Fire();
        Assert.False(beyond.Alive);
    }

    [Fact]
    public void MortarShellArcsOntoTheFirstAntAndSplashesTheAntsBesideIt()
    {
        TowerMortar mortar = Fight<TowerMortar>("Mortar", fullSplash, 5);
        Map map = Play.Find<Map>();
        Play.Do("wait 0.2");
        MortarShot shell = Play.All<MortarShot>().Single();
        Ant target = map.Ants[0];
        Assert.True(shell.transform.position.y > 0.5f);
        Assert.Same(shell.target, target);
        // Unity's == treats a destroyed object as null, so this waits until the shell has been
        // destroyed on landing.
        Play.Until(() => shell == null);
        Assert.Single(Play.All<SplashExplosion>());
        // One frame at 60 per second lets the splash apply before lives are read. The target ends
        // on 2 because it takes both the direct 2 and the splash 1: 5 − 2 − 1.
        Play.Do("wait 0.0166667");
        // Five lives each: the direct hit takes 2, the splash 1 from every ant within 0.63.
        Assert.Equal(2, target.Lives);
        Assert.Contains(map.Ants, a => a != target && a.Lives == 4);
        // The lives lost across all ants equal the mortar's tally, so the direct hit and the
        // splash are both credited to it.
        Assert.Equal(map.Ants.Sum(a => 5 - a.Lives), mortar.damageDoneToAnts);
    }

    [Fact]
    public void PinebowlerRollsItsBallDownTheRunwayThroughTheAntsAndSplashes()
    {
        TowerBowl bowler = Fight<TowerBowl>("Pinebowler", "click Map rotateClick\n" + fullSplash);
        Play.Do("wait 1.2");
        BowlingBall ball = Play.All<BowlingBall>().Single();
        // rotateClick turned the bowler before Splash was bought, and the ball's rollEnd is
        // Point12's position.
        Assert.Equal(Play.Find<Transform>("Point12").position, ball.rollEnd);
        Play.Do("wait 20");
        Assert.True(bowler.damageDoneToAnts > 0);
        Play.Until(() => Play.All<BowlingBall>().Length == 0);
        // The splash reaches 0.63 at Splash level 4: an ant 0.5 away is hit and credited, one 0.7 away is not.
        Vector3 splash = Play.All<SplashExplosion>().Single().transform.position;
        Map map = Play.Find<Map>();
        Ant near = map.Ants[0], far = map.Ants[1];
        // The two ants sit either side of the 0.63 reach, 0.5 and 0.7 along x from the splash
        // centre.
        near.transform.position = splash + new Vector3(0.5f, 0, 0);
        far.transform.position = splash + new Vector3(0.7f, 0, 0);
        // The tally is taken before the frame, so any rise comes from this splash alone.
        int damage = bowler.damageDoneToAnts;
        Play.Do("wait 0.0166667");
        Assert.False(near.Alive);
        Assert.True(far.Alive);
        Assert.True(bowler.damageDoneToAnts > damage);
    }

    [Fact]
    public void SmashSwingsItsHammerOntoTheAntsAtItsFront()
    {
        TowerSmash smash = Fight<TowerSmash>("Smash", "click Map rotateClick");
        Assert.Equal(180f, smash.transform.eulerAngles.y);
        Play.Do("wait 1.5");
        Assert.NotEqual(0f, Play.Find<Transform>("Hammer").eulerAngles.x);
        Play.Do("wait 40");
        Assert.True(smash.damageDoneToAnts > 0);
    }

    [Fact]
    public void KilledAntsPayTheirRewardAndSplitIntoSmallerAntsWhereTheyStood()
    {
        Map map = Play.OnMap();
        map.waveNum = 40;
        Play.Do("click Map startNextWave\nwait 2");
        Ant four = Play.Find<AntFour>();
        Assert.Equal(2340, four.Lives);
        (string child, int count, int lives, decimal reward)[] splits =
        {
            ("AntThree", 6, 330, 112m), ("AntFive", 5, 18, 36m), ("AntTwo", 3, 10, 2m), ("AntOne", 1, 1, 0.3m),
        };
        // Each round kills the current ant with a Mark equal to its lives and checks that the
        // reward is paid at once. One frame later it counts the children by clone name, checks
        // their lives, and checks that each starts within 0.1 past the parent's distance. The
        // first child becomes the next parent. The chain runs AntFour, six AntThree, five AntFive,
        // three AntTwo and one AntOne, and those parents pay 112, 36, 2 and 0.3 in turn.
        foreach ((string child, int count, int lives, decimal reward) in splits)
        {
            decimal money = map.money;
            float along = four.GetDistanceTraveled();
            four.hit(new Ant.Mark(four.Lives));
            Assert.Equal(money + reward, map.money);
            // The reward is checked before this wait, but the children appear only after the
            // frame.
            Play.Do("wait 0.0166667");
            Ant[] children = Play.All<Ant>().Where(a => a.name == child + "(Clone)").ToArray();
            Assert.Equal(count, children.Length);
            Assert.All(children, a => Assert.Equal(lives, a.Lives));
            Assert.All(children, a => Assert.InRange(a.GetDistanceTraveled(), along, along + 0.1f));
            four = children[0];
        }

        map = Play.OnMap();
        map.waveNum = 17;
        Play.Do("click Map startNextWave\nwait 0.1");
        Ant six = Play.Find<AntSix>();
        six.hit(new Ant.Mark(six.Lives));
        Assert.Equal(Color.red, Play.All<SplashExplosion>().Single().GetComponent<ParticleSystem>().colorOverLifetime.color);

        map = Play.OnMap();
        // At wave 60 an AntFive has 46 lives and a speed of 0.7 × 1.5 = 1.05, compared to four
        // places.
        map.waveNum = 60;
        Play.Do("click Map startNextWave\nwait 0.1");
        Ant five = Play.Find<AntFive>();
        Assert.Equal(46, five.Lives);
        Assert.Equal(0.7f * 1.5f, five.Nav.speed, 4);
        // Killing the AntFive and then one of its AntTwo, a frame apart, leaves an AntOne behind.
        five.hit(new Ant.Mark(five.Lives));
        Play.Do("wait 0.0166667");
        Ant two = Play.Find<AntTwo>();
        two.hit(new Ant.Mark(two.Lives));
        Play.Do("wait 0.0166667");
        // The life multiplier is 2 at wave 60, so the AntOne left behind has 2 lives.
        Assert.Equal(2, Play.Find<AntOne>().Lives);

        // An ant made by Instantiate alone, with no warp first, still finds its agent and joins the map.
        AntOne fresh = GameObject.Instantiate(Resources.Load<GameObject>("AntOne")).GetComponent<AntOne>();
        // Only map is set before the frame, and that is enough for the ant to appear in map.Ants.
        fresh.map = map;
        Play.Do("wait 0.0166667");
        Assert.Contains(fresh, map.Ants);
    }

    [Fact]
    public void AntAtTheFinishSendsTheWarriorThenEndsTheGameUnlessOneIsBoughtBack()
    {
        Map map = Play.OnMap();
        map.Money = 2000;
        Play.Do("tap Point8\nclick Pinigun InvokeOnClick\nclick Map startNextWave");
        Play.Until(() => PineappleWarrior.PWAlive);
        PineappleWarrior warrior = Play.Find<PineappleWarrior>();
        Assert.InRange(warrior.transform.position.x, 8f, 9f);
        Assert.True(Play.Open("PineMan"));
        Assert.Equal("$500", Play.Text("PineManPrice"));
        // Within 13 seconds the warrior has cleared every ant and gone.
        Play.Do("wait 13");
        Assert.Null(Play.Find<PineappleWarrior>());
        Assert.Empty(map.Ants);

        Play.Do("click Map startNextWave");
        Play.Until(() => map.GameOver);
        Assert.True(Play.Open("GameOverView"));
        // The loss overwrites the saved run with NULL.
        Assert.Equal("NULL", PlayerPrefs.GetString("ContGameData"));
        Play.Do("wait 1");
        // The gun's tally stops changing after the loss, so towers no longer fire.
        int damage = Play.Find<TowerGun>().damageDoneToAnts;
        Play.Do("wait 2");
        Assert.Equal(damage, Play.Find<TowerGun>().damageDoneToAnts);
        // A warrior bought back after the loss clears the field, but the lost run stays wiped.
        Play.Do("click Map PineappleManBuyBack\nwait 30");
        Assert.Empty(map.Ants);
        Assert.Equal("NULL", PlayerPrefs.GetString("ContGameData"));

        map = Play.OnMap();
        map.Money = 2000;
        Play.Do("click Map startNextWave\nwait 31");
        // Each buy-back takes its price at once, 500 the first time and 1000 the second, and
        // closes the PineMan panel.
        foreach (decimal price in new[] { 500m, 1000m })
        {
            decimal before = map.money;
            Play.Do("click Map PineappleManBuyBack");
            Assert.Equal(before - price, map.money);
            Assert.False(Play.Open("PineMan"));
        }
    }

    [Fact]
    public void DemonAntSmashesTowersSpraysAntsGrabsTheWarriorAndDiesWalkingBack()
    {
        Map map = Play.OnMap();
        map.Money = 1000;
        map.waveNum = 50;
        Play.Do("tap Point2\nclick Pinigun InvokeOnClick\nclick Map startNextWave\nwait 1");
        DemonAnt demon = Play.Find<DemonAnt>();
        Assert.True(Play.Open("BossBar"));
        // A hit of 1000 leaves the boss bar at three quarters.
        demon.hit(new Ant.Mark(1000));
        Assert.Equal(0.75f, map.bossProg.fillAmount);
        Play.Do("wait 4.5");
        Assert.Equal(3, Play.All<AntFive>().Length);
        Play.Do("wait 22");
        Assert.Empty(Tower.all);
        Assert.Null(Play.Find<TowerGun>());
        Play.Until(() => Play.Find<PineappleWarrior>() != null);
        PineappleWarrior warrior = Play.Find<PineappleWarrior>();
        Play.Until(() => warrior.transform.parent != null);
        Play.Do("wait 2");
        Assert.True(warrior == null);

        decimal money = map.money;
        // The killing hit clears isAlive, closes BossBar and drops the demon from map.Ants at
        // once, yet the object remains to walk back and fall.
        demon.hit(new Ant.Mark(demon.Lives));
        Assert.False(DemonAnt.isAlive || Play.Open("BossBar"));
        Assert.DoesNotContain(demon, map.Ants);
        Vector3 deathPlace = demon.transform.position;
        Play.Do("wait 1");
        Assert.True(demon.transform.position.x < deathPlace.x);
        Play.Until(() => demon.GetComponent<Animation>().clip == "Fall_To_Knees");
        Play.Do("wait 3.1");
        Assert.True(demon == null);
        Assert.True(map.money >= money + 5000);
    }

    [Fact]
    public void DemonAntColoursAndReachFollowTheMap()
    {
        foreach ((string scene, Color colour, bool longReach) in new[] { ("Winterland", new Color(0.1f, 0.8f, 1), false), ("Desertland", new Color(1, 1, 0.1f), true) })
        {
            Map map = Play.OnMap(scene);
            map.waveNum = 50;
            Play.Do("tap Point2\nclick Pinigun InvokeOnClick\nclick Map startNextWave\nwait 1");
            DemonAnt demon = Play.Find<DemonAnt>();
            Assert.Equal(colour, demon.GetComponentInChildren<SkinnedMeshRenderer>().materials[1].color);
            Transform hand = Play.Find<Transform>("HandL"), tower = Play.Find<TowerGun>().transform;
            Play.Until(() => Vector3.Distance(hand.position, tower.position) < 1.5f);
            Play.Do("wait 0.0166667");
            Assert.Equal(longReach, demon.GetComponent<Animation>().clip == "StrikeL");
        }
    }

    [Fact]
    public void SpacelandDemonFiresLasersThatFellATowerAtItsEleventhHitAndRunsTheCredits()
    {
        Map map = Play.OnMap("Spaceland");
        map.waveNum = 50;
        Play.Do("tap Point2\nclick Pinigun InvokeOnClick\nclick Map startNextWave\nwait 1");
        DemonAnt demon = Play.Find<DemonAnt>();
        TowerGun gun = Play.Find<TowerGun>();
        int hits = 0;
        // laserHits is copied on every step while the gun exists, so hits keeps the last count
        // seen before the gun is destroyed.
        Play.Until(() =>
        {
            if (gun != null) hits = gun.laserHits;
            return gun == null;
        });
        // That last count is 10, so the eleventh hit fells the gun.
        Assert.Equal(10, hits);
        Assert.Empty(Tower.all);

        decimal money = map.money;
        demon.hit(new Ant.Mark(demon.Lives));
        Play.Until(() => Play.Open("Credits"));
        Assert.False(demon == null);
        Play.Do("wait 10.1");
        Assert.False(Play.Open("Credits"));
        Assert.True(demon == null);
        Assert.True(map.money >= money + 5000);
    }

    [Fact]
    public void CreditReelScrollsFadesItsBackgroundAndCloses()
    {
        Play.OnMap();
        RectTransform mover = Play.Find<RectTransform>("CreditsMover");
        Image background = Play.Find<Image>("CreditsBackground");
        Play.Do("click Map start\nwait 0.2");
        Assert.True(Play.Open("Credits"));
        // After 0.2 seconds the mover sits between −460 and −453 and the background alpha between
        // 0.2 and 0.3. By 9 seconds the alpha is about 0.5, and by 10.1 seconds the reel has
        // closed.
        Assert.InRange(mover.anchoredPosition.y, -460f, -453f);
        Assert.InRange(background.color.a, 0.2f, 0.3f);
        Play.Do("wait 8.8");
        Assert.InRange(background.color.a, 0.45f, 0.55f);
        Play.Do("wait 1.1");
        Assert.False(Play.Open("Credits"));

        // Closing the reel after one second also stops the mover, so its y no longer changes.
        Play.Do("click Map start\nwait 1\nclick Map close");
        float y = mover.anchoredPosition.y;
        Play.Do("wait 1");
        Assert.False(Play.Open("Credits"));
        Assert.Equal(y, mover.anchoredPosition.y);
    }
}
