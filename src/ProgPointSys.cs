/*
 * Numbers the path points in array order and stores on each the path length from the first point;
 * points 3 and 4 units apart give 0, 3 and 7. nextPoint returns the following point, or the last
 * point itself.
 */
using UnityEngine;

public class ProgPointSys : MonoBehaviour
{

    [SerializeField]
    private ProgPoint[] points;


    public ProgPoint[] Points { get { return points; } }

    // Start is called before the first frame update
    void Start()
    {

        float totalDistance = 0;

        for (int i = 0; i < points.Length; i++)
        {
            points[i].index = i;
            if (i > 0)
            {

                totalDistance += Vector3.Distance(points[i-1].pos, points[i].pos);
                points[i].distanceTo = totalDistance;


            }
        }

    }

    // Update is called once per frame
    void Update()
    {
        
    }


    public ProgPoint nextPoint(ProgPoint fromP)
    {
        if(fromP.index == points.Length - 1)
        {
            return fromP;
        }
        else
        {
            return points[fromP.index + 1];
        }
    }

}
