/*
 * Projectile spawned from the "Laser" prefab that moves toward one tower at a fixed speed and
 * removes itself on arrival or when the tower is gone. Each arrival adds one to the tower's
 * laserHits, and the tower is destroyed on its eleventh hit.
 */
using UnityEngine;

public class DemonLaser : MonoBehaviour
{
    Tower target;
    float speed;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Covers a destroyed or deactivated target, so the projectile never chases a missing
        // tower.
        if (target == null || target.gameObject == null || !target.gameObject.activeSelf) {
            Destroy(gameObject);
            return;
        }
        transform.LookAt(target.transform);

        transform.position = Vector3.MoveTowards(transform.position, target.transform.position, speed * Time.deltaTime);
        if (Vector3.Distance(transform.position, target.transform.position) < 0.1f) {
            Destroy(gameObject);
            target.laserHits += 1;
            // Strictly greater than 10, so the eleventh arrival destroys the tower.
            if (target.laserHits > 10) {
                target.Destroy();
            }
        }
    }

    public static DemonLaser Create(Transform start, Tower target, float speed) {
        DemonLaser res = (Instantiate(Resources.Load<GameObject>("Laser"))as GameObject).GetComponent<DemonLaser>();
        res.target = target;
        res.transform.position = start.position;
        res.speed = speed;
        return res;
    }
}
