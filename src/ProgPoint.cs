using UnityEngine;

public class ProgPoint : MonoBehaviour
{

    /// <summary>
    /// Index in the path and the cumulative path length up to this point, both set by ProgPointSys.
    /// </summary>
    public int index;
    public float distanceTo;
    
    public Vector3 pos { get { return transform.position; } }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
