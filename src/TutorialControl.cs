/*
 * Shows a tutorial screen automatically on the first launch, using a FirstTime player preference
 * to track this. Closing it plays an animation that shrinks, fades and slides the screen into the
 * info button while the button fades in. openScreen cancels any running close animation and
 * restores the screen's starting position, scale and colours.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TutorialControl : MonoBehaviour
{
    private bool isFirstTime;
    public GameObject tutScreen;
    public GameObject UIShadow;
    public Image infoBttn;
    public Image tutPanel;
    private Vector3 ogPos;
    // Start is called before the first frame update

    void Start()
    {
        ogPos = tutScreen.transform.position;
        // The preference is set to false right away, so later launches skip the automatic opening.
        if (PlayerPrefs.GetString("FirstTime", "true") == "true") {
            isFirstTime = true;
            PlayerPrefs.SetString("FirstTime", "false");
            openScreen();
        } else {
            isFirstTime = false;
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void closeScreen() {
        StartCoroutine(fadeTo(1));
    }

    public IEnumerator fadeTo(float time) {
        float timer = 0;
        float perc;
        // Runs until the screen is within 20 units of the button. perc is elapsed time divided by
        // time, so with time 1 the slide reaches the button after about one second.
        while (Vector3.Distance(tutScreen.transform.position, infoBttn.transform.position) > 20) {
            perc = timer / time;
            infoBttn.color = new Color(infoBttn.color.r, infoBttn.color.g, infoBttn.color.b, perc);
            tutPanel.color = tutPanel.color = new Color(tutPanel.color.r, tutPanel.color.g, tutPanel.color.b, 1 - perc);
            tutScreen.transform.localScale = new Vector3(1 - perc, 1 - perc, 1 - perc);
            tutScreen.transform.position = Vector3.MoveTowards(ogPos, infoBttn.transform.position, Vector3.Distance(ogPos, infoBttn.transform.position) * perc);
            yield return new WaitForEndOfFrame();
            // Unscaled time keeps the animation running even when the time scale is zero. Because
            // the increment follows the yield, the first frame uses perc 0.
            timer += Time.unscaledDeltaTime;
        }
        UIShadow.SetActive(false);
        tutScreen.SetActive(false);
    }

    public void openScreen() {
        // Stops a close animation still in progress, so it cannot hide the screen again after it
        // reopens.
        StopAllCoroutines();
        infoBttn.color = new Color(infoBttn.color.r, infoBttn.color.g, infoBttn.color.b, 0);
        tutPanel.color = tutPanel.color = new Color(tutPanel.color.r, tutPanel.color.g, tutPanel.color.b, 1);
        tutScreen.transform.position = ogPos;
        tutScreen.transform.localScale = new Vector3(1, 1, 1);
        tutScreen.SetActive(true);
        UIShadow.SetActive(true);
    }
}
