/*
 * Main menu: fades in from black and runs a crossfading slideshow of images from unlocked maps. It
 * lets the player step through unlocked maps and loads the chosen scene behind a fade-out.
 * loadMapData reads unlock and continue flags from PlayerPrefs, so Start calls it before building
 * the image list. The nested InstanceData packs a saved game into one delimited PlayerPrefs string
 * and unpacks it again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class MainMenuController : MonoBehaviour {

    [SerializeField] Image fadeInOut;
    public static string[] maps = { "Grassland", "Winterland", "Desertland", "Spaceland" };
    [SerializeField] Image mapSelected;
    [SerializeField] GameObject UIShadow;
    [SerializeField] GameObject mapSelectionScreen;
    [SerializeField] GameObject continueButton;
    [SerializeField] GameObject prevButton;
    [SerializeField] GameObject nextButton;
    [SerializeField] Image[] grasslandImages;
    [SerializeField] Image[] winterlandImages;
    [SerializeField] Image[] desertlandImages;
    [SerializeField] Image[] spacelandImages;
    [SerializeField] Sprite grassland;
    [SerializeField] Sprite winterland;
    [SerializeField] Sprite desertland;
    [SerializeField] Sprite spaceland;
    [SerializeField] TextMeshProUGUI mapSelectedText;
    int selectedMap = 0;
    int currentlyShowing = 0;
    int switchingTo = 0;
    List<Image> imagesShow;

    /// <summary>
    /// Setter stores the image's index via IndexOf, so the image assigned must already be in
    /// imagesShow.
    /// </summary>
    public Image CurrentlyShowing {
        get { return imagesShow[currentlyShowing]; }
        set { currentlyShowing = imagesShow.IndexOf(value); }
    }
    public Image SwitchingTo {
        // Next image with wraparound. For example, with 3 images and index 2, it returns index 0.
        get { return (currentlyShowing + 1 == imagesShow.Count) ? imagesShow[0] : imagesShow[currentlyShowing + 1]; }
    }
    bool timeHeld;
    /// <summary>
    /// Each image is held 4 s, then crossfaded over 1 s. Both timers use unscaled time.
    /// </summary>
    const float timeImageHeld = 4f;
    const float timeImageSwitch = 1f;
    float currentSwitchTime = 0f;
    float currentHeldTime = 0f;
        
    void Start() {

            imagesShow = new List<Image>();
            loadMapData();

            // Resets timeScale, which persists across scenes, because fadeIn advances with scaled
            // deltaTime and would stall at 0.
            Time.timeScale = 1f;

            StartCoroutine(fadeIn(() => { }));

            imagesShow.AddRange(grasslandImages);
            if (Map.winterUnlocked) 
                imagesShow.AddRange(winterlandImages);
            if (Map.desertUnlocked) 
                imagesShow.AddRange(desertlandImages);
            if (Map.spaceUnlocked) 
                imagesShow.AddRange(spacelandImages);

            Shuffle(imagesShow);

            // Every image starts hidden, and only the first one in shuffled order is shown.
            foreach(Image[] imgs in new Image[][] {grasslandImages, winterlandImages, desertlandImages, spacelandImages}) 
                foreach(Image i in imgs)
                    i.gameObject.SetActive(false);

            CurrentlyShowing.gameObject.SetActive(true);
    }

    void Update() {

                 // With a single image there is nothing to cycle.
                 if (imagesShow.Count > 1) {

            currentHeldTime += Time.unscaledDeltaTime;
            if (currentHeldTime < timeImageHeld)
                return;

            // The incoming image is activated once, on the first crossfade frame.
            if (currentSwitchTime == 0) 
                SwitchingTo.gameObject.SetActive(true);
            
            currentSwitchTime += Time.unscaledDeltaTime;
            if (currentSwitchTime < timeImageSwitch) {
                // Opposite alphas. For example, at 0.25 s the current image is at 0.75 and the
                // incoming one at 0.25.
                CurrentlyShowing.color = new Color(1, 1, 1, 1 - (currentSwitchTime / timeImageSwitch));
                SwitchingTo.color = new Color(1, 1, 1, currentSwitchTime / timeImageSwitch);
            } else {
                // Hides the finished image, advances the index, and restarts the hold timer.
                CurrentlyShowing.gameObject.SetActive(false);

                CurrentlyShowing = SwitchingTo;
                currentHeldTime = 0;
                currentSwitchTime = 0;
            }
                 }
    }
    /// <summary>
    /// Fisher-Yates shuffle: k runs from 0 to n inclusive, so an element may also stay where it is.
    /// </summary>
    public static void Shuffle(IList<Image> list) {
        int n = list.Count;
        while (n > 1) {
            n--;
            int k = Random.Range(0, n + 1);
            Image value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
    }

    public void closePopUpUI() {
        UIShadow.SetActive(false);
        mapSelectionScreen.SetActive(false);
    }
    public void openMapSelection() {

        // Without Winterland only Grassland exists, so the menu skips selection and plays
        // selectedMap 0 directly.
        if (Map.winterUnlocked) {
            mapSelectionScreen.SetActive(true);
            UIShadow.SetActive(true);
        } else  {
            continuingGame = false;
            Play();  
        }
    }
    /// <summary>
    /// Advances, then shows the next button only if the following map is unlocked. On the last map
    /// the button is hidden, which keeps selectedMap within maps.
    /// </summary>
    public void nextMap() {
        prevButton.SetActive(true);
        selectedMap++;
        mapSelectedText.text = maps[selectedMap];

        if (selectedMap == 0) {
            mapSelected.sprite = grassland;
            nextButton.SetActive(Map.winterUnlocked);
        } else if (selectedMap == 1) {
            mapSelected.sprite = winterland;
            nextButton.SetActive(Map.desertUnlocked);
        } else if (selectedMap == 2) {
            mapSelected.sprite = desertland;
            nextButton.SetActive(Map.spaceUnlocked);
        } else if (selectedMap == 3) {
            mapSelected.sprite = spaceland;
            nextButton.SetActive(false);
        }
    }
    /// <summary>
    /// Back button is hidden on reaching index 0, which keeps selectedMap from going negative.
    /// </summary>
    public void prevMap() {

        nextButton.SetActive(true);
        selectedMap--;
        mapSelectedText.text = maps[selectedMap];

        if (selectedMap == 0) {
            mapSelected.sprite = grassland;
            prevButton.SetActive(false);
        } else if (selectedMap == 1) {
            mapSelected.sprite = winterland;
        } else if (selectedMap == 2) {
            mapSelected.sprite = desertland;
        } else if (selectedMap == 3) {
            mapSelected.sprite = spaceland;
        }
    }
    public void Play() {
        continuingGame = false;
        Play(maps[selectedMap]);
    }
    /// <summary>
    /// The scene loads in the background but stays unactivated until fadeOut completes and its
    /// callback allows activation.
    /// </summary>
    public void Play(string scene) {
        AsyncOperation ao = SceneManager.LoadSceneAsync(scene);
        ao.allowSceneActivation = false;
        StartCoroutine(fadeOut(() => { ao.allowSceneActivation = true; }));
    }
    /// <summary>
    /// Alpha drops from 1 to 0 over duration, e.g. 0.5 at half time. The overlay is then hidden so
    /// it stops covering the menu.
    /// </summary>
    public IEnumerator fadeIn(System.Action onComplete, float duration = 1) {
        fadeInOut.gameObject.SetActive(true);
        float currentTime = 0;
        while (currentTime < duration) {
            currentTime += Time.deltaTime;
            fadeInOut.color = new Color(0, 0, 0, 1 - (currentTime / duration));
            yield return new WaitForEndOfFrame();
        }
        fadeInOut.gameObject.SetActive(false);
        onComplete();
        yield return null;
    }
    /// <summary>
    /// Leaves the overlay active and opaque, since the scene switch follows.
    /// </summary>
    public IEnumerator fadeOut(System.Action onComplete, float duration = 1) {
        fadeInOut.gameObject.SetActive(true);
        float currentTime = 0;
        while (currentTime < duration) {
            currentTime += Time.deltaTime;
            fadeInOut.color = new Color(0, 0, 0, currentTime / duration);
            yield return new WaitForEndOfFrame();
        }
        onComplete();
        yield return null;
    }

    /// <summary>
    /// Static so the choice outlives the scene load.
    /// </summary>
    public static bool continuingGame = false;

    public static InstanceData instanceData;
    /// <summary>
    /// instanceData is loaded only when ContGame is true, which is also what shows this button.
    /// </summary>
    public void continueGame() {
        continuingGame = true;
        Play(instanceData.map);
    }
    public void loadMapData() {
        // Missing keys default to the string "False", which bool.Parse reads as false.
        Map.winterUnlocked = bool.Parse(PlayerPrefs.GetString("WinterlandU", false + ""));
        Map.desertUnlocked = bool.Parse(PlayerPrefs.GetString("DesertlandU", false + ""));
        Map.spaceUnlocked = bool.Parse(PlayerPrefs.GetString("SpacelandU", false + ""));
        continueButton.SetActive(bool.Parse(PlayerPrefs.GetString("ContGame", false + "")));
        if (continueButton.activeSelf)
        instanceData = InstanceData.load();
    }
    /*
        Used to save instance of current map to PlayerPrefs.
     */
    public class InstanceData {
        public static string SPLIT = "{}";
        public static string SPLIT_TOW = "{*}";
        public string map;
        public decimal money;
        public int pineAppBuy;
        public int wave;
        public int hasPineAppManCount;
        public string towerData;
        public int towerSpaces;
        public InstanceData(string map, decimal money, int pineAppBuy, int wave, int hasPineAppManCount, int towerSpaces, List<Tower> towers) {
            this.map = map;
            this.money = money;
            this.pineAppBuy = pineAppBuy;
            this.wave = wave;
            this.towerSpaces = towerSpaces;
            this.hasPineAppManCount = hasPineAppManCount;
            towerData = string.Empty;
            foreach (Tower tow in towers)
                towerData += tow.getSaveStuff() + (tow == towers[towers.Count-1] ? string.Empty : SPLIT_TOW);
        }
        public InstanceData(string map, decimal money, int pineAppBuy, int wave, int hasPineAppManCount, int towerSpaces, string towerData) {
            this.map = map;
            this.money = money;
            this.pineAppBuy = pineAppBuy;
            this.wave = wave;
            this.hasPineAppManCount = hasPineAppManCount;
            this.towerSpaces = towerSpaces;
            this.towerData = towerData;
        }
        public void save() {
            // Field order here must match the indices in load.
            PlayerPrefs.SetString("ContGameData", map + SPLIT + money + SPLIT + pineAppBuy + SPLIT + wave + SPLIT + hasPineAppManCount + SPLIT + towerSpaces + SPLIT + towerData);
            PlayerPrefs.SetString("ContGame", true.ToString());
            PlayerPrefs.Save();
        }
        public static InstanceData load() {
            // "NULL" is the no-save sentinel, and load throws on it.
            string data = PlayerPrefs.GetString("ContGameData", "NULL");
            if (data == "NULL")
                throw new NotSupportedException();
            string[] dat = data.Split(new string[] { SPLIT }, System.StringSplitOptions.None);
            // Parses the seven fields in save order, with towerData kept as the raw tower string.
            return new InstanceData(dat[0], decimal.Parse(dat[1]), int.Parse(dat[2]), int.Parse(dat[3]), int.Parse(dat[4]), int.Parse(dat[5]), dat[6]);
        }
        /// <summary>
        /// Writes the sentinel and sets ContGame to false, so the next menu start hides the
        /// continue button and skips loading.
        /// </summary>
        public static void nullifyData() {
            PlayerPrefs.SetString("ContGameData", "NULL");
            PlayerPrefs.SetString("ContGame", false.ToString());
            PlayerPrefs.Save();
        }
    }
}
