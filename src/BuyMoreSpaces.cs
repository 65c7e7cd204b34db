/*
 * A tile two wide and one high for a MetroList that shows a label and runs a callback when
 * clicked; Get builds it from the MoreSpaces resource.
 */
using UnityEngine;
using System;

public class BuyMoreSpaces : MonoBehaviour, MetroList.Item
{
    Action click;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public int Height => 1;

    public int Width => 2;

    public RectTransform RectTransform => GetComponent<RectTransform>();

    public MonoBehaviour CoroutineHost => this;

    /// <summary>
    /// Assignments are ignored, and the tile keeps no reference to its list.
    /// </summary>
    public MetroList LastHost { set { } }

    public void InvokeOnClick()
    {
        // Runs the action stored by Get.
        click.Invoke();
    }
    public static BuyMoreSpaces Get(string text, Action onlick)
    {
        BuyMoreSpaces spaces = Instantiate(Resources.Load<GameObject>("MoreSpaces")).GetComponent<BuyMoreSpaces>();
        spaces.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = text;
        spaces.click = onlick;
        return spaces;
    }
}
