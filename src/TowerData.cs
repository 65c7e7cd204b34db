using UnityEngine;

/// <summary>
/// Editor asset that lists each buildable tower with its name, cost and icon.
/// </summary>
[CreateAssetMenu(fileName = "TowerData", menuName = "Data/Tower", order = 10)]
public class TowerData : ScriptableObject
{

    [System.Serializable]
    public class TowerEntry
    {

        public string name;
        public int cost;
        public Sprite image;

    }

    public TowerEntry[] towerEntries;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
