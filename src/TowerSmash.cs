/*
 * A tower that swings a part down onto the spot in front of it and hits every ant near that spot.
 * Shortly after it appears, it rotates once unless it was already rotated. It keeps turning until
 * its front point is clear of all map tower points, and it records the matching yaw for the swing.
 * Fire starts the Smash coroutine only when that space is clear and no swing is running. The
 * coroutine accelerates the part down to rotateTo, applies the hit, then raises the part back to
 * baseRotate before clearing the smashing flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TowerSmash : Tower
{
    public static string identifier = "TowerSmash";
    private Upgrade speed;
    private Upgrade power;
    [SerializeField] private GameObject toRotate;
    [SerializeField] private float baseRotate = 0;
    [SerializeField] private float rotateTo = 0;
    [SerializeField] private Transform front;
    private bool smashing = false;
    private float rotateVal = 0;

    /// <summary>
    /// At speed level 2 the base of 3 is divided by map.AntSpeedMult, so a higher multiplier gives
    /// a smaller value.
    /// </summary>
    public override float FireRate => (4 - speed.current * 0.5f) / map.AntSpeedMult;

    public override bool AllowRotation => true;

    public override void OnStart() {
        speed = new Tower.Upgrade("Speed", 4, 0, 50, 90, 165, 320);
        power = new Tower.Upgrade("Power", 4, 0, 20, 100, 400, 850);
        rotateVal = baseRotate;
    }

    private bool spaceToSmash = true;

    public override void setAccentColor(Color color) {
        MeshRenderer[] mr = GetComponentsInChildren<MeshRenderer>();
        mr[0].materials[0].color = color;
        mr[1].materials[0].color = color;
    }

    private float aliveLength = 0.4f;
    private float rotateY = 270;

    public override void OnFrameUpdate()
    {
        aliveLength -= Time.deltaTime;
        // aliveLength counts down from 0.4. Once it drops below zero it is parked at -565, outside
        // the (-561, 0) window, so the automatic rotation runs only once.
        if (aliveLength < 0 && aliveLength > -561 && !preRotated) {
            aliveLength = -565;
            rotateTower();
        }
    }

    public override string getIdentifier() {
        return identifier;
    }

    public override void rotateTower()
    {
        base.rotateTower();
        if (rotateY >= 360) {
            rotateY = 0;
        }
        // Up to four more turns are tried. If the front point is within 0.1 of any tower point,
        // the tower turns again. If all four are blocked, spaceToSmash stays false and Fire does
        // nothing.
        for (int i = 0; i < 4; i ++) {
            spaceToSmash = true;
            foreach (Map.TowerPoint tp in map.TowerPoints) {
                if (Vector3.Distance(front.position, tp.Transform.position) < 0.1f) {
                    spaceToSmash = false;
                }
            }
            if (spaceToSmash == true) {
                rotateY = transform.eulerAngles.y - 90;
                return;
            } else {
                base.rotateTower();
            }
        }
        rotateY = transform.eulerAngles.y - 90;
    }

    public override Target[] getTargetList() {
        return new Target[] {};
    }

    public override void Fire() {
        if (!spaceToSmash) {
            return;
        }
        if (!smashing) {
            StartCoroutine(Smash());
        }
    }

    private IEnumerator Smash() {
        // Both the starting swing speed and its acceleration grow with the speed level, e.g. 75
        // and 80 at level 3.
        float velo = 30 + 15 * speed.current;
        float acceleration = 20 * (speed.current + 1);
        smashing = true;
        while(Mathf.Abs(rotateVal - rotateTo) > 0.1f) {
            float rotate;
            velo = rotate = velo + acceleration * Time.deltaTime;
            // The angle only moves down, and Max stops it at rotateTo, which ends the loop.
            rotateVal = rotate = Mathf.Max(rotateVal - rotate * Time.deltaTime, rotateTo);

            toRotate.transform.eulerAngles = new Vector3(rotate, rotateY, 0);
            yield return new WaitForEndOfFrame();
        }

        // Iterates over a copy, so changes to map.Ants during a hit don't disturb the loop.
        foreach (Ant a in map.Ants.ToArray()) {
            if (Vector3.Distance(a.transform.position, front.transform.position) < 0.3f) {
                // The value grows steeply with power: (int)4.75^(level + 1) gives 4, 22, 107 and
                // 509 for levels 0 to 3.
                a.hit(new Ant.Mark(this, (int)Mathf.Pow(4.75f, power.current + 1)));
            }
        }

        while(Mathf.Abs(rotateVal - baseRotate) > 0.1f) {
            float rotate;
            // Rises back at 25 degrees per second per (speed level + 1), stopping at baseRotate.
            rotateVal = rotate = Mathf.Min(rotateVal + 25 * (speed.current + 1) * Time.deltaTime,  baseRotate);
            toRotate.transform.eulerAngles = new Vector3(rotate, rotateY, 0);
            yield return new WaitForEndOfFrame();
        }

        smashing = false;
    }

    public override Upgrade getUpgrade1() {
        return speed;
    }

    public override Upgrade getUpgrade2() {
        return power;
    }

    public override Upgrade getUpgrade3() {
        // This tower has only two upgrades.
        return null;
    }
}
