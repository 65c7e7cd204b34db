using UnityEngine;

/// <summary>
/// Hose tower: sprays the first ant that can still take damage, then hits any further ants that lie
/// close to the line from the tower through that ant.
/// </summary>
public class TowerHose : Tower
{
    public static string identifier = "TowerHose";
    
    private Upgrade speed;
    private Upgrade range;
    private Upgrade power;

    public override float FireRate => 2 - speed.current * 0.3f;
    /// <summary>
    /// Range is also used for the line-hit width and for particle lifetime, so changing it changes
    /// both.
    /// </summary>
    public float Range => 1.2f + range.current * 0.22f;
    [SerializeField] ParticleSystem emitter;
    private bool fireBoysOn;
    private float fireOn = 1;

    public override void OnStart() {
        speed = new Tower.Upgrade("Speed", 4, 0, 65, 200, 340, 600);
        range = new Tower.Upgrade("Range", 4, 0, 80, 275, 500, 800);
        power = new Tower.Upgrade("Power", 4, 0, 50, 130, 280, 500);
    }

    public override void setAccentColor(Color color) {
        MeshRenderer mr = GetComponentInChildren<MeshRenderer>();
        mr.materials[0].color = color;
    }

    public override string getIdentifier() {
        return identifier;
    }

    public override void Fire() {
        float a = 0;
        float b = 0;
        float c = 0;
        bool firstAnt = false;

        foreach (Ant ant in getTargetedAntList().ToArray()) {
            if (ant.MarkedLives < ant.Lives && Vector3.Distance(ant.transform.position, transform.position) < Range) {
                if (!firstAnt) {
                    float x = transform.eulerAngles.x;
                    float z = transform.eulerAngles.z;
                    transform.LookAt(ant.transform);
                    transform.transform.eulerAngles = new Vector3(x, transform.eulerAngles.y, z);

                    // Direction of the spray from the tower through the first ant in the x-z
                    // plane, and its squared length.
                    a = ant.transform.position.x - transform.position.x;
                    b = ant.transform.position.z - transform.position.z;
                    c = a * a + b * b;

                    ant.hit(new Ant.Mark(this, 1 + (int)Mathf.Ceil(power.current * 0.8f)));
                    firstAnt = true;
                    fireOn = 0;

                } else {
                    // How far along the spray the perpendicular through this ant meets it, in
                    // units of the direction; that point is the nearest on the spray line.
                    float d = ((ant.transform.position.x - transform.position.x) * a + (ant.transform.position.z - transform.position.z) * b) / c;
                    float x = transform.position.x + a * d; // x value
                    float y = transform.position.z + b * d; // y value

                    // Only ants within 15% of Range of the spray line are hit, and only in front
                    // of the tower (d not negative).
                    if (d >= 0 && Vector2.Distance(new Vector2(x, y), new Vector2(ant.transform.position.x, ant.transform.position.z)) < Range * 0.15f) {
                        ant.hit(new Ant.Mark(this, 1 + (int)Mathf.Ceil(power.current * 0.8f)));
                    }
                }
            }
        }
    }

    public void setFire(bool turnedOn) {
        
        if (turnedOn != fireBoysOn) {
            fireBoysOn = turnedOn;
        }
        ParticleSystem.EmissionModule emission = emitter.emission;
        emission.rateOverTime = new ParticleSystem.MinMaxCurve(turnedOn ? 150 : 0);
        ParticleSystem.MainModule main = emitter.main;
        // Longer particle lifetime for longer range keeps the visible spray roughly matching the
        // reach.
        main.startLifetime = new ParticleSystem.MinMaxCurve(Range * 0.8f);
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
