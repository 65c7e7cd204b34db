/*
 * Drives a single pineapple warrior that walks a NavMesh path and strikes every ant near it.
 * dispatch loads the prefab, warps its agent to the start, sets the destination and map, and
 * records the instance in two static fields. Each Update, when no strike is running and attacking
 * is allowed, every ant within 1.5 units is hit and a strike animation starts. The warrior removes
 * itself once it is within 1 unit of the end point.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class PineappleWarrior : MonoBehaviour
{

    /// <summary>
    /// Set by dispatch and cleared by Destroy; a second dispatch overwrites it rather than checking
    /// it.
    /// </summary>
    public static bool PWAlive;

    [SerializeField]
    private SkinnedMeshRenderer mesh;

    [SerializeField]
    public NavMeshAgent nav;

    private Map map;

    private Vector3 destination;

    private bool isStriking;

    private Vector3 end;

    public bool canAttack = true;


    // Start is called before the first frame update
    void Start()
    {
    
    }

    // Update is called once per frame
    void Update()
    {
        if (!isStriking && canAttack)
        {
            

            bool inRange = false;
            // Iterates a copy, so changes to map.Ants during the hits do not disturb the loop.
            foreach (Ant a in map.Ants.ToArray())
            {
                if(Vector3.Distance(a.transform.position, transform.position) < 1.5f)
                {
                    inRange = true;
                    // Range 0 with the default power means this explosion hits no ants; it only
                    // plays the effect.
                    SplashExplosion.Create(a.transform.position, map, 0, 0.25f);
                    if (!a.isDemonAnt)
                    {
                        // A regular ant gets a mark whose power equals its remaining Lives.
                        a.hit(new Ant.Mark(a.Lives));
                    }
                    else
                    {
                        // Demon ants take about 3000 damage per second while the warrior is in
                        // range: no hit lands mid-strike, so each hit deals one 0.2 s strike's worth.
                        a.hit(new Ant.Mark((int)(3000 * 0.2f)));
                    }
                }

            }

            if (inRange)
            {
                StartCoroutine(Strike());
            }
            
        }

        if(Vector3.Distance(transform.position, end) < 1f)
        {
            Destroy();
        }
    }

    public void Destroy()
    {
        Destroy(gameObject);

        pineWarriorAlive = null;
        PWAlive = false;
    }

    public void SetDestination(Vector3 des)
    {
        destination = des;
        nav.SetDestination(des);
    }

    public void KillNavMeshAgent()
    {
        Destroy(nav);
    }

    IEnumerator Strike()
    {
        if(isStriking)
        {
            yield return null;
            yield break;
        }

        float progress = 0;
        isStriking = true;
        // progress rises by 1000 per second, so the strike lasts about 0.2 s; the blend shape
        // weight climbs to 100 by the midpoint and falls back toward 0.
        while(progress < 200)
        {
            progress += Time.deltaTime * 1000;
            if (progress < 200)
            {
                mesh.SetBlendShapeWeight(0, (progress <= 100) ? progress : 200 - progress);
            }
            yield return new WaitForEndOfFrame();
        }
        isStriking = false;

    }


    public static PineappleWarrior pineWarriorAlive = null;

    /**
     * Dispatched Pinapple Warrior Instance to Location
     */
    public static void dispatch(Vector3 start, Vector3 end, Map map)
    {
        PineappleWarrior inst = Instantiate(Resources.Load<GameObject>("PineappleWarrior")).GetComponent<PineappleWarrior>();
        inst.nav.Warp(start);
        inst.SetDestination(end);
        inst.map = map;
        inst.end = end;
        PWAlive = true;
        pineWarriorAlive = inst;
    }
}
