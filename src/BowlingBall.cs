/*
 * Projectile thrown by a bowler tower. It first glides over rollStart and drops onto it, then
 * rolls straight toward rollEnd while spinning its mesh, and bursts into a splash explosion near
 * the end. Any ant it touches on the way takes a hit of power lives, credited to the bowler.
 */
using UnityEngine;

public class BowlingBall : MonoBehaviour
{
    public Vector3 rollStart;
    public Vector3 rollEnd;
    
    private bool startedRoll;
    public Map map;
    public float speed;
    
    float dist;
    public float rotateY;
    [SerializeField]
    private GameObject mesh;

    public TowerBowl bowler;

    float downVelocity;

    float rotateVal;

    public float splashRange = 1;

    public int power = 1;
    float destroyParticlesAfter = 0.1f;

    // Start is called before the first frame update
    void Start()
    {
        rotateVal = mesh.transform.eulerAngles.x;
        transform.eulerAngles = new Vector3(transform.eulerAngles.x, rotateY, transform.eulerAngles.z);
        // Physics may not tip the body, so the visible spin is applied to the child mesh instead.
        GetComponent<Rigidbody>().freezeRotation = true;
    }
    // Update is called once per frame
    void Update()
    {
        if (startedRoll)
        {
            rotateVal += speed * Time.deltaTime * 50f;
            Vector3 correctedRollEnd = new Vector3(rollEnd.x, rollStart.y, rollEnd.z);
            // Distance is measured from rollStart, not from the current spot, so travel runs at
            // 0.8 units per second whatever speed is; speed only drives the spin.
            transform.position = Vector3.MoveTowards(rollStart, correctedRollEnd, dist += Time.deltaTime * 0.8f);
            mesh.transform.eulerAngles = new Vector3(mesh.transform.eulerAngles.x, mesh.transform.eulerAngles.y, rotateVal);
            if (Vector3.Distance(transform.position,correctedRollEnd) < 0.5f)
            {
                explode();
            }
        }
        else
        {
            Vector3 correctedRollStart = new Vector3(rollStart.x, transform.position.y, rollStart.z);
            transform.position = Vector3.Lerp(transform.position, correctedRollStart, Time.deltaTime * speed * 3);
            if (Vector3.Distance(transform.position, correctedRollStart) < 0.15f)
            {
                // Once over the start point the ball falls with an acceleration of 4.8 and snaps
                // to rollStart when it reaches that height.
                downVelocity += Time.deltaTime * 4.8f;

                transform.position = new Vector3(rollStart.x, transform.position.y- downVelocity * Time.deltaTime, rollStart.z);
                if (transform.position.y <= rollStart.y)
                {
                    startedRoll = true;
					transform.position = rollStart;
				}
				
            }

		}
    }
	public void explode()
	{
		Destroy(mesh);
        // The splash carries half the power, rounded up, so power 3 gives 2.
        SplashExplosion.Create(transform.position, map, splashRange).SetTower(bowler, (int) Mathf.Ceil(power * 0.5f));
		Destroy(gameObject);
	}
	private void OnCollisionEnter(Collision collision)
	{
		Ant ant = collision.collider.gameObject.GetComponent<Ant>();
        if(ant != null)
        {
            ant.hit(new Ant.Mark(bowler, power));
        }
	}
}
