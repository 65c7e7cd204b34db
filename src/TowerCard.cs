/*
 * Card shown as a MetroList item with a tower's title, cost and image; it runs a stored click
 * action and rescales itself when given a host.
 */
using UnityEngine;  
using UnityEngine.Events;  
using UnityEngine.UI;  
using TMPro;  

public class TowerCard : MonoBehaviour, MetroList.Item
{
    public TextMeshProUGUI title;
    public TextMeshProUGUI cost;
    public Image image;
    public TowerData.TowerEntry tow;
    public System.Action onClickAction;
    private MetroList lastHost;

    public int Height { get { return 1; } }
    public int Width { get { return 3; } }

    private void Start() { }

    public RectTransform RectTransform => GetComponent<RectTransform>();
    public MonoBehaviour CoroutineHost { get { return this; } }

    public void InvokeOnClick() { onClickAction.Invoke(); }
    public MetroList LastHost { set { lastHost = value;
            // The width is read before sizeDelta is reset, so it still holds the host's layout.
            // For example, a width of 600 gives a scale of 2, and the 300 by 100 card is scaled up
            // to match.
            var scaleFactor = RectTransform.rect.width / 300f;
            RectTransform.sizeDelta = new Vector2(300, 100);
            transform.localScale = new Vector3(scaleFactor, scaleFactor, 1);
    } }

    public static Vector3 setScale = new Vector3(1, 1, 1);
}
