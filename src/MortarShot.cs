/*
 * Moves a spinning mortar shell toward an ant along a falling arc and hits it on landing. Start
 * tags the chosen ant with a mark carrying the firing tower and the power. Each Update picks a new
 * target once the old one is gone, and destroys the shell if no ants remain. Horizontally the
 * shell closes a fraction of the gap each frame, faster while falling; vertically a velocity
 * starting at 10 loses 9.8 per second.
 */
using UnityEngine;
using System.Linq;

public class MortarShot : MonoBehaviour
{

    public Map map;

    public Ant target;

    private Ant.Mark mark;

    public int power = 1;

    public TowerMortar shotFrom;

    [SerializeField]
    private GameObject mesh;

    public float splashRange = .1f;

    private Vector3 startingPos;

    private float highYVal;

    private float startingVelocityY = 10f;
    private float velocityY = 4f;

    /// <summary>
    /// Per-frame spin in degrees on each axis, scaled in Start to a random value from 0 to 8.
    /// </summary>
    private float rotateValue = 8f;


    private float destroyParticlesAfter = .1f;

    // Start is called before the first frame update
    void Start()
    {
        mark = new Ant.Mark(shotFrom, power);
        
        findNewTarget();
        startingPos = transform.position;
        velocityY = startingVelocityY;
    
        rotateValue *= Random.value;

    }

    /// <summary>
    /// Takes the first ant in the tower's targeting order and adds this shell's mark to it. It
    /// returns false only when map.Ants is empty.
    /// </summary>
    private bool findNewTarget()
    {
        if (map.Ants.Count == 0)
        {
            return false;
        }

        target = shotFrom.getTargetedAntList()[0];

        target.Marks.Add(mark);

        return true;
    }



    // Update is called once per frame
    void Update()
    {

        if(target == null || target.transform == null || !target.Alive || !target.gameObject.activeSelf)
        {
            if (!findNewTarget())
            {
                Destroy(gameObject);
                return;
            }
        }
        
        Vector3 targetPos = target.transform.position;
        float initY = transform.position.y;

        highYVal = Mathf.Max(initY, highYVal);

      

        float distanceGone = Vector3.Distance(transform.position, target.transform.position) * .5f;

        transform.eulerAngles += new Vector3(rotateValue, rotateValue, rotateValue);

        // While the shell falls, the lerp factor grows with the falling speed: at velocityY -4 and
        // 60 fps it is about 0.013 + 0.033.
        if(velocityY > 0)
        {
            transform.position = Vector3.Lerp(transform.position, target.transform.position, Time.deltaTime * .8f);
        }
        else
        {
            transform.position = Vector3.Lerp(transform.position, target.transform.position, Time.deltaTime * .8f + Time.deltaTime * velocityY * -0.5f);
        }

        velocityY -= 9.8f * Time.deltaTime;

        // Height is rebuilt from this frame's starting height, overriding the y from the lerp. The
        // shell rises while velocityY is positive, for about one second, then drops.
        transform.position = new Vector3(transform.position.x, initY + velocityY * Time.deltaTime, transform.position.z);


        // Impact happens when the shell drops to or below the target's height. The direct hit uses
        // the power from the mark, and the splash gets half the power rounded up, for example 3
        // becomes 2.
        if(target.transform.position.y >= transform.position.y)
        {
            target.hit(mark);
            Destroy(mesh);
            transform.position = target.transform.position;

            SplashExplosion.Create(transform.position, map, splashRange).SetTower(shotFrom, (int)Mathf.Ceil(power * .5f));

            Destroy(gameObject);
        }
    
    }
}
