/*
 * A flame tower that, on each Fire, finds every ant collider inside a sphere and schedules a
 * delayed hit on each one. The sphere's radius grows with the range upgrade. Fire also resets the
 * fireOn timer. OnFrameUpdate advances that timer every frame and keeps the particle emitters on
 * while it is at most 1, so flames show for about one second after the last Fire that found an
 * ant.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TowerFire : Tower
{
    public static string identifier = "TowerFire";
    [SerializeField] private ParticleSystem[] fireBoys;
    [SerializeField] private float emitSpeed;
    private bool fireBoysOn;
    /// <summary>
    /// Starts at 1 so the flames stay off until the first Fire that finds an ant.
    /// </summary>
    private float fireOn = 1;
    private Upgrade speed;
    /// <summary>
    /// Falls by 0.2 per speed level, e.g. 2 at level 0 and 1.4 at level 3.
    /// </summary>
    public override float FireRate => 2 - speed.current * 0.2f;
    private Upgrade range;
    private Upgrade power;

    public override void OnStart() {
        speed = new Tower.Upgrade("Speed", 4, 0, 50, 90, 165, 320);
        range = new Tower.Upgrade("Range", 4, 0, 50, 90, 165, 320);
        power = new Tower.Upgrade("Power", 4, 0, 50, 90, 165, 320);
    }

    public override Target[] getTargetList() {
        return new Target[] {};
    }

    public override void setAccentColor(Color color) {
        MeshRenderer mr = GetComponentInChildren<MeshRenderer>();
        mr.materials[0].color = color;
    }

    public void setFire(bool turnedOn) {
        
        if (turnedOn != fireBoysOn) {
            fireBoysOn = turnedOn;
        }
        foreach (ParticleSystem fb in fireBoys) {
            // EmissionModule is a struct handle; setting rateOverTime on this local copy still
            // changes the particle system.
            ParticleSystem.EmissionModule emission = fb.emission;
            emission.rateOverTime = new ParticleSystem.MinMaxCurve(turnedOn ? emitSpeed : 0);
        }
    }

    public override void OnFrameUpdate()
    {
        fireOn += Time.deltaTime;
        if (fireOn > 1) {
            setFire(false);
        } else {
            setFire(true);
        }
    }

    public override string getIdentifier() {
        return identifier;
    }

    public override void Fire() {
        // The radius is 1 plus 0.1 per range level, e.g. 1.3 at level 3.
        foreach (Collider c in Physics.OverlapSphere(transform.position, 1 + 0.10f * range.current)) {
            if (c.gameObject.GetComponent<Ant>() != null) {
                Ant ant = c.gameObject.GetComponent<Ant>();
                StartCoroutine(killAntWithFire(ant));
                fireOn = 0;
            }
        }
    }

    private IEnumerator killAntWithFire(Ant ant) {
        yield return new WaitForSeconds(0.5f);
        // The ant may have died during the half-second wait, so it is hit only if still alive.
        // With power level 3 the mark value is 1 + ceil(1.5) = 3.
        if (ant.Alive) {
            ant.hit(new Ant.Mark(this, 1 + (int)Mathf.Ceil(power.current * 0.5f)));
        }
    }

    public override Upgrade getUpgrade1() {
        return speed;
    }

    public override Upgrade getUpgrade2() {
        return range;
    }

    public override Upgrade getUpgrade3() {
        return power;
    }
}
