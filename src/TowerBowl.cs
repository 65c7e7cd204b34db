/*
 * Tower that rolls bowling balls down a straight runway toward the nearest tower point in line
 * with it, or toward the nearer end of the path. One second after it is placed it turns itself to
 * find room and computes the runway end; a tower with a saved rotation keeps that rotation instead
 * of turning. Fire spawns a ball whose speed, power and splash scale with the three upgrade
 * levels, and does nothing when rotateTower found no room.
 */
using UnityEngine;

public class TowerBowl : Tower
{

    private Upgrade speed;
    private Upgrade power;
    private Upgrade splash;

    private Vector3 endOfRunway;

    [SerializeField]
    private Transform spawn;
    [SerializeField]
    private Transform rollTo;

    public static string identifier = "TowerBowl";

    private bool spaceToThrowPineapple = true;


    public TowerBowl() { }

    /// <summary>
    /// 4 seconds between balls, 0.5 less per Speed level: 2 seconds at level 4.
    /// </summary>
    public override float FireRate
    {
        get
        {
            return 4 - (speed.current * .5f);
        }
    }

    public override void setAccentColor(Color color)
    {
        MeshRenderer rend = GetComponentInChildren<MeshRenderer>();
        rend.materials[0].color = color;
    }

    public override void OnStart()
    {
        speed = new Upgrade("Speed", 4, 0, new decimal[] { 50, 90, 165, 320 });
        power = new Upgrade("Power", 4, 0, new decimal[] { 50, 90, 165, 320 });
        splash = new Upgrade("Splash", 4, 0, new decimal[] { 50, 90, 165, 320 });
    }

    /// <summary>
    /// Counts down one second after start; the block below then sets it to -565, a value the check
    /// rejects, so the setup runs once.
    /// </summary>
    private float aliveLength = 1;

    public override void OnFrameUpdate()
    {
        aliveLength -= Time.deltaTime;
        if(aliveLength < 0 && aliveLength > -561)
        {
            aliveLength = -565;
            // A loaded tower keeps its saved rotation and only recomputes the runway end; a new
            // one turns until it finds room.
            if (preRotated)
            {
                calcEndOfRunWay();
            }
            else
            {
                rotateTower();
            }
            
            
            
            
        }
    }
    public override string getIdentifier()
    {
        return identifier;
    }

    /// <summary>
    /// Empty: the bowler offers no targeting modes.
    /// </summary>
    public override Target[] getTargetList()
    {
        return new Target[] { };
    }


    /// <summary>
    /// Turns 90 degrees and retries up to five more turns while the runway end lies within 0.7 of
    /// the tower. If four or more extra turns were needed, the tower is marked as having no room
    /// and Fire skips.
    /// </summary>
    public override void rotateTower()
    {
        base.rotateTower();
        calcEndOfRunWay();

        int tries = 0;
        while(Vector3.Distance(endOfRunway, transform.position) < .7f && tries < 5)
        {
            base.rotateTower();
            calcEndOfRunWay();
            tries++;
        }

        if(tries >= 4)
        {
            spaceToThrowPineapple = false;
        }
        else
        {
            spaceToThrowPineapple = true;
        }

    }

    public override bool AllowRotation
    {
        get
        {
            return true;
        }
    }


    public override void Fire()
    {
        if (!spaceToThrowPineapple) return;

        BowlingBall ball = Instantiate(Resources.Load<BowlingBall>("BowlingBall"));

        ball.bowler = this;
        // Per level from 0 to 4: speed 0.3 to 1.5, power 1 to 5, splash range 0.15 to 0.63.
        ball.speed = .3f + speed.current * .3f;

        // The roll starts under rollTo at the height of the map's start point and ends at
        // endOfRunway.
        ball.rollStart = new Vector3(rollTo.position.x, map.start.position.y, rollTo.position.z);
        ball.rollEnd = endOfRunway;
        ball.transform.position = spawn.position;
        ball.power = 1 + power.current;
        ball.splashRange = 0.15f + 0.12f * splash.current;
        ball.map = map;
        ball.rotateY = transform.eulerAngles.y;

    }


    /// <summary>
    /// Picks the axis along which spawn-to-rollTo moves most and the sign along it. Among the other
    /// tower points on that side that line up with the tower within 0.1 on the other axis, it keeps
    /// the nearest; Vector3.zero means no point found yet. For xDif -1 and zDif 0.2 it looks at
    /// points with smaller x.
    /// </summary>
    public void calcEndOfRunWay()
    {

        float xDif = rollTo.position.x - spawn.position.x;
        float zDif = rollTo.position.z - spawn.position.z;

        Vector3 wall = Vector3.zero;
        if (Mathf.Abs(xDif) > Mathf.Abs(zDif))
        {
            if (xDif < 0)
            {
                foreach (Map.TowerPoint tp in map.TowerPoints)
                {
                    if (tp.Tower != this)
                    {
                        if (tp.Transform.position.x < transform.position.x)
                        {

                            if (Mathf.Abs(tp.Transform.position.z - transform.position.z) < .1f)
                            {
                                if (wall == Vector3.zero || Vector3.Distance(wall, transform.position) > Vector3.Distance(tp.Transform.position, transform.position))
                                {
                                    wall = tp.Transform.position;
                                }
                            }

                        }
                    }
                }
            }
            else
            {
                foreach (Map.TowerPoint tp in map.TowerPoints)
                {
                    if (tp.Tower != this)
                    {
                        if (tp.Transform.position.x > transform.position.x)
                        {

                            if (Mathf.Abs(tp.Transform.position.z - transform.position.z) < .1f)
                            {
                                if (wall == Vector3.zero || Vector3.Distance(wall, transform.position) > Vector3.Distance(tp.Transform.position, transform.position))
                                {
                                    wall = tp.Transform.position;
                                }
                            }

                        }
                    }
                }
            }
        }
        else
        {
            if (zDif < 0)
            {
                foreach (Map.TowerPoint tp in map.TowerPoints)
                {
                    if (tp.Tower != this)
                    {
                        if (tp.Transform.position.z < transform.position.z)
                        {

                            if (Mathf.Abs(tp.Transform.position.x - transform.position.x) < .1f)
                            {
                                if (wall == Vector3.zero || Vector3.Distance(wall, transform.position) > Vector3.Distance(tp.Transform.position, transform.position))
                                {
                                    wall = tp.Transform.position;
                                }
                            }

                        }
                    }
                }
            }
            else
            {

                foreach (Map.TowerPoint tp in map.TowerPoints)
                {
                    if (tp.Tower != this)
                    {
                        if (tp.Transform.position.z > transform.position.z)
                        {

                            if (Mathf.Abs(tp.Transform.position.x - transform.position.x) < .1f)
                            {
                                if (wall == Vector3.zero || Vector3.Distance(wall, transform.position) > Vector3.Distance(tp.Transform.position, transform.position))
                                {
                                    wall = tp.Transform.position;
                                }
                            }

                        }
                    }
                }
            }
        }


        // With no tower point in line, the runway ends at whichever of the map's start or finish
        // is closer to the tower.
        if(wall == Vector3.zero)
        {
            if (Vector3.Distance(transform.position, map.start.position) < Vector3.Distance(transform.position, map.finish.position))
            {
                wall = map.start.position;
            }
            else
            {
                wall = map.finish.position;
            }
        }

        endOfRunway = wall;
     }

   


    public override Upgrade getUpgrade1()
    {
        return speed;
    }

    public override Upgrade getUpgrade2()
    {
        return power;
    }

    public override Upgrade getUpgrade3()
    {
        return splash;
    }
}
