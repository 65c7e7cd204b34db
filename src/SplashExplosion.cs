/*
 * Plays a particle burst at a position and, when it starts, hits every ant within range once.
 * Create instantiates the prefab and sets the map, range and duration, and SetTower adds the
 * credited tower and power; both run before Unity calls Start. Without SetTower, power stays 0, so
 * ants in range still get a zero-power mark with no tower.
 */
using System.Collections.Generic;
using UnityEngine;

public class SplashExplosion : MonoBehaviour
{

    private int power;

    private float range;

    private float duration;

    private Map map;

    [SerializeField]
    private ParticleSystem explosion;

    private Tower tower;


    // Start is called before the first frame update
    void Start()
    {
        if (power >= 0)
        {
            
            // Ants are collected first and hit afterwards, so map.Ants is not being enumerated
            // while the hits run.
            List<Ant> hit = new List<Ant>();
            foreach (Ant a in map.Ants)
            {


                if (Vector3.Distance(a.transform.position, transform.position) < range)
                {
                    hit.Add(a);
                }

            }

            foreach (Ant a in hit)
            {
                a.hit(new Ant.Mark(tower, power));
            }
        }


    }

    public SplashExplosion setColor(Color color)
    {
        ParticleSystem.ColorOverLifetimeModule colorModule = explosion.colorOverLifetime;
        colorModule.color = color;

        return this;
    }



    public SplashExplosion SetTower(Tower tower, int power)
    {
        this.tower = tower;
        this.power = power;

        return this;
    }

    public static SplashExplosion Create(Vector3 pos, Map map, float range = 0, float duration = .25f)
    {
        SplashExplosion inst = Instantiate(Resources.Load<GameObject>("SplashExplosion")).GetComponent<SplashExplosion>();

        inst.map = map;

        inst.range = range;

        inst.duration = duration;

        inst.transform.position = pos;

        return inst;
    }

    // Update is called once per frame
    void Update()
    {
        duration -= Time.deltaTime;
        if(duration < 0)
        {
            

            // After duration runs out, emission stops, and the object lives on until 1.5 times the
            // longest particle lifetime has passed: 0.25 s plus 1.5 s for a 1 s lifetime.
            if (explosion.main.startLifetime.constantMax * 1.5f < Mathf.Abs(duration))
            {
                Destroy(gameObject);
            }
            else
            {
                var emission = explosion.emission;
                emission.rateOverTime = 0;
            }
        }

    }
}
