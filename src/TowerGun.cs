/*
 * A gun tower that, on each Fire, scans the targeted ant list for the first ant that is not yet
 * fully marked and is within range. It turns its pineapple part toward that ant about the vertical
 * axis only and launches one GunPelt at it. Each shot adds spin, which OnFrameUpdate applies to
 * the pineapple's z angle and then lets decay.
 */
using System.Collections.Generic;
using UnityEngine;

public class TowerGun : Tower
{
    public static string identifier = "TowerGun";
    private Upgrade speed;
    private Upgrade range;
    private Upgrade power;
    [SerializeField] private Transform pineapple;
    [SerializeField] private Transform projectileSpawn;
    private float rotateVal = 0;
    private float rotateSpeed = 0;
    /// <summary>
    /// E.g. 0.8 at speed level 0 and 0.35 at level 3.
    /// </summary>
    public override float FireRate => 0.8f - speed.current * 0.15f;

    public override void OnStart() {
        speed = new Tower.Upgrade("Speed", 4, 0, 50, 120, 205, 500);
        range = new Tower.Upgrade("Range", 4, 0, 50, 120, 185, 400);
        power = new Tower.Upgrade("Power", 4, 0, 50, 120, 185, 400);
    }

    public override void setAccentColor(Color color) {
        MeshRenderer mr = GetComponentInChildren<MeshRenderer>();
        mr.materials[0].color = color;
    }

    public override void OnFrameUpdate()
    {
        // Shrinks the spin by half its value per second, so it fades smoothly; Max keeps it from
        // going negative.
        rotateSpeed = Mathf.Max(0, rotateSpeed - Time.deltaTime * rotateSpeed * 0.5f);
        pineapple.transform.eulerAngles = new Vector3(pineapple.transform.eulerAngles.x, pineapple.transform.eulerAngles.y, rotateVal += rotateSpeed);
    }

    public override string getIdentifier() {
        return identifier;
    }

    public override void Fire() {
        List<Ant> ants = getTargetedAntList();
        foreach (Ant a in ants) {
            // Skips ants whose MarkedLives has reached Lives. The reach is 1.8 plus 0.25 per range
            // level, e.g. 2.55 at level 3.
            if (a.MarkedLives < a.Lives && Vector3.Distance(a.transform.position, transform.position) < 1.8f + range.current * 0.25f) {
                float x = pineapple.transform.eulerAngles.x;
                float z = pineapple.transform.eulerAngles.z;
                pineapple.LookAt(a.transform);
                // Restores the saved x and z angles so that only the yaw follows the ant.
                pineapple.transform.eulerAngles = new Vector3(x, pineapple.transform.eulerAngles.y, z);
                // The first argument grows by 0.8 per speed level. The second is (int)(1.5 ×
                // power) + 5, e.g. 4 + 5 = 9 at power level 3.
                GunPelt gp = GunPelt.Create(4 + speed.current * 0.8f, (int)(power.current * 1.5f) + 5, a, projectileSpawn.position);

                gp.shotFrom = this;
                rotateSpeed += 10;
                // Stops after one ant, so each Fire shoots at most once.
                break;
            }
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
