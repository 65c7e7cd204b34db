/*
 * Boss ant that, while alive, destroys towers it reaches, grabs a nearby pineapple warrior, and
 * releases three ants from alternating feet on a timer. The `animating` flag is shared by all of
 * this: a strike coroutine sets it, OnFrameUpdate returns early while it is set, and the coroutine
 * clears it at the end. On Spaceland it also shoots laser projectiles at towers near laserPoint
 * whenever the laser cooldown has elapsed. Death happens in two stages. OnDeath clears isAlive and
 * removes the ant from map.Ants, then OnFrameUpdate walks it back to the previous progress point
 * before DeathAnim plays and calls base.OnDeath.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DemonAnt : Ant
{
    [SerializeField]
    private Animator animtor;
    [SerializeField]
    private Animation anim;
    [SerializeField]
    private Transform handL;
    [SerializeField]
    private Transform handR;
    [SerializeField]
    private Transform PineW;
    [SerializeField]
    private Transform footL;
    [SerializeField]
    private Transform footR;
    [SerializeField]
    private Transform laserPoint;
    private bool animating;

    /// <summary>
    /// Cooldown is 0.1 s, and lastLaserFire starts at 3 so the first shot has no wait.
    /// </summary>
    float laserCoolDown = 0.1f;
    float lastLaserFire = 3f;

    bool laserModeOn;
    bool waitingToKillPWA;
    bool rightFootSpray = true;

    public static bool isAlive = false;
    public static bool meshExisting;


    /// <summary>
    /// Sprays happen every 7 s. The timer starts at 2, so the first spray comes about 5 s after
    /// spawning. Each strike also resets it to 2.
    /// </summary>
    float sprayAntsEvery = 7f;
    float currentSprayTime = 2f;
    public override void OnStart()
    {
        base.OnStart();
        isAlive = true;
        map.bossBar.SetActive(true);
        meshExisting = true;

        // Cancels the map's speed multiplier everywhere except Spaceland. For example, a nav speed
        // of 2 with a multiplier of 2 gives 1.
        if(map.sceneName != "Spaceland")
            nav.speed = nav.speed / map.AntSpeedMult;
            
        if (map.sceneName == "Winterland")
        {
            // Material slot 1 is recoloured per scene. Spaceland recolours slots 0, 1, 3 and 4 and
            // sets blend shape 0 to full weight.
            GetComponentInChildren<SkinnedMeshRenderer>().materials[1].color = new Color(0.1f, 0.8f, 1);
        }else if (map.sceneName == "Desertland")
        {
            GetComponentInChildren<SkinnedMeshRenderer>().materials[1].color = new Color(1, 1, 0.1f);

        }
        else if (map.sceneName == "Spaceland")
        {
            SkinnedMeshRenderer mesh = GetComponentInChildren<SkinnedMeshRenderer>();
            mesh.materials[0].color = new Color(0f, 1f, 0);
            mesh.materials[1].color = new Color(0f, 1f, 0);
            mesh.materials[3].color = new Color(1, 1, 1f);
            mesh.materials[4].color = new Color(1, 0.1f, 0.1f);
            mesh.SetBlendShapeWeight(0,100);
            laserModeOn = true;
        }
    }

    public override int StartingLives {
        get {
            // Scales with the map's life multiplier and is truncated by the int cast. For example,
            // a multiplier of 1.5 gives 6000.
            return (int)(4000 * map.AntLifeMult);
        }
    }
    public override decimal MoneyValue
    {
        get
        {
            return (decimal)5000;
        }
    }

    public override float Speed
    {
        get
        {
            return base.Speed;
        }

        set
        {
            base.Speed = value;
        }
    }

    public override int StrengthLevel
    {
        get
        {
            return 10;
        }
    }

    public override void OnFrameUpdate()
    {
        // After OnDeath the nav agent is gone, so the body is moved by hand at 0.3 units/s toward
        // the previous progress point, or toward map.start at index 0. Once it is within 0.3,
        // DeathAnim starts. The animating check keeps it from starting again every frame.
        if (!isAlive) {
            Debug.Log(Vector3.Distance(transform.position, progPoint.index == 0 ? map.start.transform.position : map.progPtSys.Points[progPoint.index-1].transform.position));
            if (Vector3.Distance(transform.position, (progPoint.index == 0 ? map.start.transform.position : map.progPtSys.Points[progPoint.index-1].transform.position)) > 0.3f) {
                transform.position = Vector3.MoveTowards(transform.position, (progPoint.index == 0 ? map.start.transform.position : map.progPtSys.Points[progPoint.index-1].transform.position), 0.3f*Time.deltaTime);
            } else if (!animating) {
                Debug.Log("Playing Death Anim");
                animating = true;
                StartCoroutine(DeathAnim());
            }
            return;
        }
        // Triggers when the warrior is within 1 unit and still has a nav agent. If a strike is
        // already running, waitingToKillPWA keeps the warrior halted and retries every frame until
        // animating clears.
        if (waitingToKillPWA || (PineappleWarrior.PWAlive && Vector3.Distance(transform.position,  PineappleWarrior.pineWarriorAlive.transform.position) < 1f && PineappleWarrior.pineWarriorAlive.nav != null)) {
            PineappleWarrior.pineWarriorAlive.nav.isStopped = true;
            if (animating) {
                waitingToKillPWA = true;
            } else {
                waitingToKillPWA = false;
                animating = true;
                StartCoroutine(Strike(PineappleWarrior.pineWarriorAlive));
            }
        }
        if (animating) {
            return;
        }
        // Accumulates only while not animating, so the cooldown pauses during strikes.
        lastLaserFire += Time.deltaTime;

        // Only the first qualifying tower in Tower.all order is acted on. The break limits it to
        // one laser shot or one strike per frame.
        for (int i = 0; i < Tower.all.Count; i++)
        {
            if(laserModeOn && lastLaserFire >= laserCoolDown) {
                if (Vector3.Distance(Tower.all[i].transform.position, laserPoint.position) < 2f) {
                    fireLaser(Tower.all[i]);
                    lastLaserFire = 0f;
                    break;
                }
            }
            else {

                // Reach is 1.5 on Desertland and 0.8 elsewhere. The right hand is checked before
                // the left.
                if (Vector3.Distance(Tower.all[i].transform.position, handR.position) < (map.sceneName == "Desertland" ? 1.5f : 0.8f))
                {
                    animating = true;
                    StartCoroutine(Strike("StrikeR", Tower.all[i]));
                    break;
                }
                else if (Vector3.Distance(Tower.all[i].transform.position, handL.position) < (map.sceneName == "Desertland" ? 1.5f : 0.8f))
                {
                    animating = true;
                    StartCoroutine(Strike("StrikeL", Tower.all[i]));
                    break;
                }
            }
        }
        currentSprayTime += Time.deltaTime;
        // Alternates feet: right, left, right, and so on, with one spray every 7 s.
        if (currentSprayTime > sprayAntsEvery) {
            SprayAnts(rightFootSpray ? footR.position : footL.position);
            rightFootSpray = !rightFootSpray;
            currentSprayTime = 0f;
        }

    }
    /// <summary>
    /// Waits 3 s for Fall_To_Knees, then bursts and clears meshExisting. On Spaceland it waits
    /// until the credit reel object goes inactive before base.OnDeath runs.
    /// </summary>
    public IEnumerator DeathAnim() {
        anim.Play("Fall_To_Knees");
        yield return new WaitForSeconds(3f);
        SplashExplosion.Create(transform.position, map, 0f, 0.25f).setColor(Color.red);
        meshExisting = false;
        if (map.sceneName == "Spaceland") {
            map.creditReel.start();
            while (map.creditReel.reel.activeSelf) {
                yield return new WaitForEndOfFrame();
            }
        }
        base.OnDeath();

    }
    /// <summary>
    /// Each call spawns three AntFive ants from Resources and hands them to BirthTo at loc.
    /// </summary>
    public void SprayAnts(Vector3 loc) {
        Debug.Log("Spraying Ants!");
        for (int i = 0; i < 3; i++) {
            Ant acting = (Instantiate(Resources.Load<GameObject>("AntFive")) as GameObject).GetComponent<AntFive>();
            BirthTo(acting, loc);
        }
    }

    public override bool isDemonAnt
    {
        get
        {
            return true;
        }
    }

    public void fireLaser(Tower tower) {
        DemonLaser.Create(laserPoint, tower, 1f);
    }
    /// <summary>
    /// Halts the nav agent and plays the strike clip. After 1.65 s it bursts and destroys the
    /// tower, and after another 0.1 s it resumes Run and clears animating so OnFrameUpdate can act
    /// again.
    /// </summary>
    public IEnumerator Strike(string anima, Tower tower)
    {
        animtor.speed = 1f;
        nav.isStopped = true;
        anim.Stop();
        anim.PlayQueued(anima);
        yield return new WaitForSeconds(1.65f);

        SplashExplosion.Create(tower.transform.position, map, 0f, 1f);


        tower.Destroy();
        yield return new WaitForSeconds(0.1f);

        anim.Stop();
        anim.PlayQueued("Run");
        animating = false;
        nav.isStopped = false;

        animtor.speed = 1f;
        currentSprayTime = 2f;
        

    }
    /// <summary>
    /// Disables the warrior's attack and nav agent and parents it to PineW at the left hand, so
    /// StrikeL carries it until it is destroyed 1.65 s later.
    /// </summary>
    public IEnumerator Strike(PineappleWarrior pwa)
    {
        animtor.speed = 1f;
        nav.isStopped = true;
        anim.Stop();
        anim.PlayQueued("StrikeL");
        pwa.canAttack = false;
        pwa.KillNavMeshAgent();
        pwa.transform.position = handL.transform.position;
        pwa.transform.SetParent(PineW);
        pwa.transform.eulerAngles = new Vector3(-72, 69, 114);

        yield return new WaitForSeconds(1.65f);

        SplashExplosion.Create(pwa.transform.position, map, 0f, 1f);

        pwa.Destroy();
        yield return new WaitForSeconds(0.1f);

        anim.Stop();
        anim.PlayQueued("Run");
        animating = false;
        nav.isStopped = false;
        animtor.speed = 1f;
        currentSprayTime = 2f;
    }

    public override void hit(Ant.Mark associatedMark)
    {
        // Hits arriving at zero lives are ignored, so base.hit does not repeat death handling.
        if (Lives <= 0) {
            return;
        }
        base.hit(associatedMark);
        // Boss bar shows the remaining fraction. For example, 2000 of 4000 lives gives 0.5.
        map.bossProg.fillAmount = (float)Lives / (float)StartingLives;
    }

    /// <summary>
    /// Destroying nav switches OnFrameUpdate to its manual death walk. StopAllCoroutines cancels
    /// any strike mid-way, so animating is reset here or DeathAnim could never start.
    /// </summary>
    public override void OnDeath()
    {
        isAlive = false;
        map.bossBar.SetActive(false);
        Destroy(nav);
        StopAllCoroutines();
        anim.Stop();
        animating = false;
        anim.Play("Fall_Backwards");
        map.Ants.Remove(this);
        // A stopped Strike coroutine can no longer destroy the warrior, so a warrior left without
        // a nav agent is destroyed here.
        if (PineappleWarrior.pineWarriorAlive != null && PineappleWarrior.pineWarriorAlive.nav == null) {
            PineappleWarrior.pineWarriorAlive.Destroy();
        }
    }
}
