/*
 * Scrolls a credits panel upward from startLoc to endLoc at speed units per second. Its background
 * fades in over the first 8% of the travel and out over the last 20%. start shows the reel and
 * begins the scroll, and close hides it and stops it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CreditReel : MonoBehaviour
{
    [SerializeField]
    private float startLoc;
    [SerializeField]
    private float endLoc;
    [SerializeField]
    private float speed;
    [SerializeField]
    private Image background;
    [SerializeField]
    private RectTransform mover;
    [SerializeField]
    public GameObject reel;

    public void start()
    {
        reel.SetActive(true);
        StartCoroutine(creditReel());
    }

    public IEnumerator creditReel()
    {
        mover.anchoredPosition = new Vector2(mover.anchoredPosition.x, startLoc);
        // The loop ends only if speed is positive and endLoc lies above startLoc.
        while (mover.anchoredPosition.y < endLoc)
        {
            mover.anchoredPosition = new Vector2(mover.anchoredPosition.x, mover.anchoredPosition.y + speed * Time.deltaTime);
            if ((mover.anchoredPosition.y - startLoc) / (endLoc - startLoc) < 0.08f)
            {
                // At 4% of the way the alpha is 0.5, at 90% it is 1 - 0.1/0.2 = 0.5, and between
                // 8% and 80% it keeps its last value.
                background.color = new Color(background.color.r, background.color.g, background.color.b, (mover.anchoredPosition.y - startLoc) / (endLoc - startLoc) / 0.08f);
            }
            else if((mover.anchoredPosition.y - startLoc) / (endLoc - startLoc) > 0.8f)
            {
                background.color = new Color(background.color.r, background.color.g, background.color.b, 1-((mover.anchoredPosition.y - startLoc) / (endLoc - startLoc)-0.8f)/0.2f);
            }
            yield return new WaitForEndOfFrame();
        }
        close();
    }

    public void close()
    {
        reel.SetActive(false);
        StopAllCoroutines();
    }
}
