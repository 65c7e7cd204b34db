/*
 * Pellet from a TowerGun that travels to an ant. Its damage is registered ahead of time as a Mark
 * on the target. Create places it, and shotFrom is read in Start, so it has to be assigned before
 * the pellet's first frame.
 */
using UnityEngine;

public class GunPelt : MonoBehaviour
{
    float speed;
    int power;

    Ant target;
    Vector3 origin;
    float distanceTraveled;
    Ant.Mark mark;
    public TowerGun shotFrom;
    // Start is called before the first frame update
    void Start()
    {
        // The mark is added to the target on spawn and passed to hit on arrival, so in-flight
        // damage is visible on the ant beforehand.
        mark = new Ant.Mark(shotFrom, power);
        target.Marks.Add(mark);
    }

    // Update is called once per frame
    void Update()
    {
        if (target.Alive) {
            distanceTraveled += Time.deltaTime * speed;
            // Compares the distance travelled against the current origin-to-target distance, so a
            // moving target is hit once the pellet has covered that gap.
            if (distanceTraveled > Vector3.Distance(origin, target.transform.position)) {
                target.hit(mark);
                Destroy(gameObject);
            } else {
                // Recomputed from the fixed origin each frame rather than stepped. For example,
                // speed 10 after 0.3 s places it 3 units from origin toward the target's current
                // position.
                transform.position = Vector3.MoveTowards(origin, target.transform.position, distanceTraveled);
            }
        } else {
            // A dead target discards the pellet without calling hit.
            Destroy(gameObject);
        }
    }

    public static GunPelt Create(float speed, int power, Ant target, Vector3 origin) {
        GunPelt rtn = (Instantiate(Resources.Load<GameObject>("GunPelt")) as GameObject).GetComponent<GunPelt>();
        rtn.speed = speed;
        rtn.power = power;
        rtn.target = target;
        rtn.origin = origin;
        rtn.transform.position = origin;
        rtn.transform.LookAt(target.transform);
    
        return rtn;
    }
}
