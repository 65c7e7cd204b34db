/*
 * A mortar tower whose Fire spawns a MortarShot, loaded from the MortarShot resource, at the
 * tower's position. It passes the shot the map, a power value and a splash range, all derived from
 * the upgrades; it never picks a target itself. Its three upgrades are speed, power and splash, in
 * that order.
 */
using UnityEngine;

public class TowerMortar : Tower
{
    public static string identifier = "TowerMortar";
    private Upgrade speed;
    private Upgrade power;
    private Upgrade splash;

    public override float FireRate => 1.3f - 0.25f * speed.current;

    public override void OnStart() {
        speed = new Tower.Upgrade("Speed", 4, 0, 50, 90, 165, 320);
        power = new Tower.Upgrade("Power", 4, 0, 50, 90, 165, 320);
        splash = new Tower.Upgrade("Splash", 4, 0, 50, 90, 165, 320);
    }

    public override void OnFrameUpdate() {}

    public override void setAccentColor(Color color) {
        MeshRenderer mr = GetComponentInChildren<MeshRenderer>();
        // The accent colour goes on the second material of the first child mesh.
        mr.materials[1].color = color;
    }

    public override void Fire() {
        MortarShot ms = Instantiate(Resources.Load<MortarShot>("MortarShot"));
        ms.transform.position = pos;
        ms.map = map;
        // E.g. power level 3 gives 2 + (int)4.2 = 6, and splash level 3 gives 0.15 + 0.36 = 0.51.
        ms.power = 2 + (int)(power.current * 1.4f);
        ms.splashRange = 0.15f + 0.12f * splash.current;
        ms.shotFrom = this;
        
    }

    public override string getIdentifier() {
        return identifier;
    }

    public override Upgrade getUpgrade1() {
        return speed;
    }

    public override Upgrade getUpgrade2() {
        return power;
    }

    public override Upgrade getUpgrade3() {
        return splash;
    }
}
