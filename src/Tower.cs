/*
 * Base for placed towers: it tracks every live tower in a static list, fires on a timer during
 * active waves, prices sales, and saves or loads towers as text. Start registers the tower, calls
 * OnStart so the subclass creates its Upgrade objects, and only then applies upgrade levels loaded
 * from a save. Update slides the tower onto its point, runs Fire each time the timer passes
 * FireRate, then calls OnFrameUpdate. getTargetedAntList maps the Target setting to one of the
 * map's ant lists.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public abstract class Tower : MonoBehaviour
{

    public enum Target
    {
        STRONG,
        FIRST,
        LAST
    }


    /// <summary>
    /// An upgrade track; costs[n - 1] is the price of level n.
    /// </summary>
    public class Upgrade
    {
        public string name;
        public int max;
        public int current;

        public decimal[] costs;

        public Upgrade(string name, int max, int current, params decimal[] costs)
        {
            this.name = name; this.max = max; this.current = current; this.costs = costs;
        }


    }

    public Map.TowerPoint home;

    public Map map;

    public static List<Tower> all = new List<Tower>();

    protected Vector3 pos;

    protected bool preRotated;

    public decimal cost = 0;

    public int damageDoneToAnts;

    public int laserHits;

    /// <summary>
    /// Upgrade levels read from a save and applied in Start after OnStart has created the upgrades;
    /// they are 0 for towers that were not loaded.
    /// </summary>
    private int up1C;
    private int up2C;
    private int up3C;

    protected static string SPLITTER = "<>";

    public Target target = Target.FIRST;

    // Start is called before the first frame update
    void Start()
    {
        all.Add(this);


        OnStart();

        if (getUpgrade1() != null)
        {
            getUpgrade1().current = up1C;
        }

        if (getUpgrade2() != null)
        {
            getUpgrade2().current = up2C;
        }

        if (getUpgrade3() != null)
        {
            getUpgrade3().current = up3C;
        }

    }


    

    protected Tower() { }


    /// <summary>
    /// Nine fields joined by &lt;&gt;: tower point index, identifier, damage, cost, target, three
    /// upgrade levels and y rotation, e.g.
    /// 4&lt;&gt;TowerBowl&lt;&gt;120&lt;&gt;75&lt;&gt;FIRST&lt;&gt;1&lt;&gt;0&lt;&gt;2&lt;&gt;90.
    /// </summary>
    public virtual string getSaveStuff()
    {
        return map.TowerPoints.ToList().IndexOf(home) + SPLITTER + getIdentifier() + SPLITTER + damageDoneToAnts + SPLITTER
            + cost + SPLITTER + target + SPLITTER + (getUpgrade1() == null ? "0" : getUpgrade1().current + "") + SPLITTER
            + (getUpgrade2() == null ? "0" : getUpgrade2().current + "") + SPLITTER + (getUpgrade3() == null ? "0" : getUpgrade3().current + "") + SPLITTER + transform.eulerAngles.y;
    }


    public static Tower parseFromSaveStuff(Map map, string saveStuff)
    {
        Tower tw = null;
        string[] split = saveStuff.Split(new string[] { SPLITTER }, System.StringSplitOptions.RemoveEmptyEntries);
        if (split[1] == TowerMortar.identifier)
        {
            tw = Instantiate(Resources.Load<GameObject>("TowerMortar")).GetComponent<TowerMortar>();
        }else if (split[1] == TowerFire.identifier)
        {
            tw = Instantiate(Resources.Load<GameObject>("TowerFire")).GetComponent<TowerFire>();
        }else if (split[1] == TowerGun.identifier)
        {
            tw = Instantiate(Resources.Load<GameObject>("TowerGun")).GetComponent<TowerGun>();
        }else if (split[1] == TowerHose.identifier)
        {
            tw = Instantiate(Resources.Load<GameObject>("TowerHose")).GetComponent<TowerHose>();
        }
        else if(split[1] == TowerBowl.identifier)
        {
            tw = Instantiate(Resources.Load<GameObject>("TowerBowl")).GetComponent<TowerBowl>();
        }
        else if(split[1] == TowerSmash.identifier)
        {
            tw = Instantiate(Resources.Load<GameObject>("TowerSmash")).GetComponent<TowerSmash>();
        }
        else
        {
            throw new System.NotSupportedException("'" + split[1] + "' is not an acceptable Tower Identifier");
        }


        tw.setAccentColor(map.towerAccentColor);


        // Field order matches getSaveStuff: damage is at index 2 and cost at index 3.
        tw.cost = decimal.Parse(split[3]);
        tw.damageDoneToAnts = int.Parse(split[2]);
        // Any target text other than FIRST or LAST becomes STRONG.
        tw.target = split[4] == Target.FIRST + "" ? Target.FIRST : split[4] == Target.LAST + "" ? Target.LAST : Target.STRONG;
        tw.map = map;

        tw.up1C = int.Parse(split[5]);
        tw.up2C = int.Parse(split[6]);
        tw.up3C = int.Parse(split[7]);

        // Marks the rotation as loaded; TowerBowl then keeps it instead of turning itself.
        tw.preRotated = true;

        map.TowerPoints[int.Parse(split[0])].setTower(tw);

        // The saved y rotation is truncated to whole degrees.
        tw.transform.eulerAngles = new Vector3(tw.transform.eulerAngles.x, (int)float.Parse(split[8]), tw.transform.eulerAngles.z);

        return tw;
    }

    public virtual void rotateTower()
    {
        transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y + 90, transform.eulerAngles.z);
    }

    public virtual bool AllowRotation
    {
        get
        {
            return false;
        }
    }

    public abstract float FireRate { get; }


    private float time = 0;
    // Update is called once per frame
    void Update()
    {
        // setPos places the tower at height 10, so this slides it down onto its point over several
        // frames.
        if(transform.position != pos)
        {
            transform.position = Vector3.Lerp(transform.position, pos, Time.deltaTime * 5);
        }

        // The timer keeps counting between waves, so a tower whose timer already passed FireRate
        // fires on the first frame of the next wave. Resetting to 0 drops any leftover time.
        time += Time.deltaTime;
        if(time > FireRate && !map.GameOver && map.WaveActive)
        {
            time = 0;
            Fire();
        }

        OnFrameUpdate();
    }

    /// <summary>
    /// Adds only the price of each track's current level, then applies a discount of 2% per wave,
    /// floored at 60%. Cost 100 plus a level 2 upgrade costing 90 gives 190, which sells for 152 at
    /// wave 10.
    /// </summary>
    public decimal getSellPrice()
    {
        decimal cost = this.cost;

        if(getUpgrade1() != null && getUpgrade1().current > 0)
        {
            cost += getUpgrade1().costs[getUpgrade1().current - 1];
        }

        if (getUpgrade2() != null && getUpgrade2().current > 0)
        {
            cost += getUpgrade2().costs[getUpgrade2().current - 1];
        }

        if (getUpgrade3() != null && getUpgrade3().current > 0)
        {
            cost += getUpgrade3().costs[getUpgrade3().current - 1];
        }

       


        return cost * (decimal)Mathf.Max(1f - map.waveNum * .02f, .6f);
    }


    /// <summary>
    /// Also frees the tower point by clearing home.Tower.
    /// </summary>
    public void Destroy()
    {
        all.Remove(this);

        Destroy(gameObject);

        home.Tower = null;
    }

    public abstract void OnFrameUpdate();

    public abstract void OnStart();

    public abstract void Fire();


    public abstract string getIdentifier();

    public abstract void setAccentColor(Color color);

    public virtual Target[] getTargetList()
    {
        return new Target[] { Target.FIRST, Target.LAST, Target.STRONG};
    }


    public List<Ant> getTargetedAntList()
    {
        if (target == Target.FIRST)
        {
            return map.Ants;
        }
        else if (target == Target.LAST)
        {
            return map.ReverseAntList;
        }
        else if (target == Target.STRONG)
        {
            return map.StrongAntList;
        }
        else return map.Ants;

    }

    public abstract Upgrade getUpgrade1();

    public abstract Upgrade getUpgrade2();

    public abstract Upgrade getUpgrade3();

    public void setPos(Transform trans)
    {
        pos = trans.position;

        transform.position = new Vector3(pos.x, 10, pos.z);
    }

}
