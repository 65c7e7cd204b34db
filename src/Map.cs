/*
 * Runs one level of a tower-defense game, holding the money, wave counter, tower-slot tier and ant
 * list, and driving the shop, upgrade, pause, game-over and win popups. Start resets the static
 * flags, restores a saved run or grants the starting cash, applies colours and speed, then fades
 * in. Update alternates each frame between sorting ants and clearing the cached orderings,
 * dispatches the warrior or ends the game when an ant reaches the finish, and advances and saves
 * the wave once it is cleared. TowerPoint click handlers open the shop through buyTower or the
 * upgrade panel through openUpgradeView, and startWave spawns each wave's ants as a coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Map : MonoBehaviour
{

    /// <summary>
    /// Unlock flags are static, so they outlive scene loads; each one is set when its scene reaches
    /// wave 51 and is also written to PlayerPrefs.
    /// </summary>
    public static bool winterUnlocked;
    public static bool desertUnlocked;

    [SerializeField]
    public string sceneName;
    /// <summary>
    /// Kept sorted by distance travelled, furthest first, on every other frame by Update;
    /// reverseAnt and strongAnt are caches rebuilt from it on demand and emptied on the other
    /// frames.
    /// </summary>
    private List<Ant> ants = new List<Ant>();
    private List<Ant> reverseAnt = new List<Ant>();
    [SerializeField]
    private float antSpeedMult, antLifeMult;
    private List<Ant> strongAnt = new List<Ant>();
    /// <summary>
    /// Warrior dispatches left: one is spent when an ant reaches the finish, and each buyback adds
    /// one; when none are left and an ant reaches the finish, the game ends.
    /// </summary>
    private int dispatchPineappleWarrior = 1;
    [SerializeField]
    private TextMeshProUGUI moneyText;
    [SerializeField]
    private TextMeshProUGUI waveText;
    [SerializeField]
    private GameObject buyTowerView;
    [SerializeField]
    private GameObject UIshadow;
    [SerializeField]
    private GameObject rotateButton;
    [SerializeField]
    private GameObject targetBttn;
    [SerializeField]
    private GameObject pausedView;
    [SerializeField]
    private GameObject gameOverView;
    private List<MetroList.Item> towerCards = new List<MetroList.Item>();
    /// <summary>
    /// Tower cap for each tier, indexed by currentTowerSpaces; upgradeTowerSpaceCost at the same
    /// index is the price of reaching that tier, so tier 0 allows 5 towers and moving to tier 1
    /// costs 150 and allows 10.
    /// </summary>
    private int[] towerSpaces = new int[] { 5, 10, 15, 20, 25, 30 };
    [SerializeField]
    private GameObject nextWaveBttn;
    [SerializeField]
    private GameObject pineManImage;
    [SerializeField]
    private GameObject gameWon;

    [SerializeField]
    private RectTransform towerAddView;
    public ProgPointSys progPtSys;

    [Space]
    [SerializeField]
    private GameObject upgradeView;
    [SerializeField]
    private Image[] upgradeBox1, upgradeBox2, upgradeBox3;

    [SerializeField]
    private TextMeshProUGUI upgradeOne, upgradeTwo, upgradeThree, upgrade1Button, upgrade2Button, upgrade3Button, sellText, targetText, towerSpacePrice, towerSpaceCurrent, pineManText, towerDamage;
    [SerializeField]
    private Color upgradeColor, blankColor;

    [SerializeField]
    private GameObject up1Active, up2Active, up3Active;

    [SerializeField]
    private UnityEngine.UI.Image play1, play2, play3;

    [SerializeField]
    private UnityEngine.UI.Image fadeInOut, music;

    public CreditReel creditReel { get { return GetComponent<CreditReel>(); } }

    [SerializeField]
    public Color towerAccentColor, buttonAccent, panelAccent;

    [SerializeField]
    private int startingCash;

    [SerializeField]
    private UnityEngine.UI.Image[] panelColorAccented, buttonColorAccented;

    [SerializeField]
    private UnityEngine.Sprite musicOn, musicOff;

    public GameObject bossBar;
    public UnityEngine.UI.Image bossProg;

    private int gameSpeed = 0;

    private bool gameOver = false;

    public static bool spaceUnlocked = false;

    /// <summary>
    /// Writing this field directly skips the label refresh that the Money setter performs.
    /// </summary>
    public decimal money;

    public decimal Money
    {
        get
        {
            return money;
        }
        set
        {
            money = value;
            // The label shows the amount floored to whole units, so 1234.7 becomes 1234 and then
            // "$1.2k".
            moneyText.text = ConvertAmount((decimal)Mathf.Floor((float)money));
        }
    }
    /// <summary>
    /// One suffix per group of three digits above the first thousand, with index 0 for thousands.
    /// </summary>
    private static String[] moneySuffix = new String[] { "k", "M", "B", "T", "Qd", "Q", "S", "Sp", "O", "N", "D", "U" };
    [SerializeField]
    private Transform[] towerPointsTransforms;
    [SerializeField]
    public Transform start;
    [SerializeField]
    public Transform finish;
    public int waveNum = 1;
    private bool waveFinished = true;

    /// <summary>
    /// Counts the waves past 50, so at wave 53 this is 3, ant life gets antLifeMult + 0.3 and ant
    /// speed gets antSpeedMult + 0.15; before wave 51 both stay at their base values.
    /// </summary>
    public int EndlessWave { get { return Mathf.Max(waveNum - 50, 0); } }
    public float AntLifeMult { get { return antLifeMult + (((float)EndlessWave) * 0.1f); } }
    public float AntSpeedMult { get { return antSpeedMult + (((float)EndlessWave) * 0.05f); } }
    /// <summary>
    /// The next-wave button is hidden from startNextWave until Update shows it again after the wave
    /// is cleared.
    /// </summary>
    public bool WaveActive { get { return !nextWaveBttn.activeSelf; } }

    public List<Ant> Ants { get { return ants; } }

    /// <summary>
    /// Ants reversed, so the ants that have travelled least come first on frames after a sort; the
    /// list is rebuilt only when empty, and Update empties it every other frame, so it can lag the
    /// live list by up to a frame.
    /// </summary>
    public List<Ant> ReverseAntList
    {
        get
        {
            if (reverseAnt.Count == 0)
            {
                reverseAnt.AddRange(Ants);
                reverseAnt.Reverse();
            }
            return reverseAnt;
        }
    }

    /// <summary>
    /// Strongest ants first, ties broken by distance travelled, furthest first; for example levels
    /// 3 at distance 2, 3 at distance 5 and 1 give the order 3/5, 3/2, 1. It is cached and cleared
    /// the same way as the reverse list.
    /// </summary>
    public List<Ant> StrongAntList
    {
        get
        {
            if (strongAnt.Count == 0)
            {
                strongAnt.AddRange(Ants);
                strongAnt.Sort((a, b) =>
                {
                    if (a.StrengthLevel == b.StrengthLevel)
                    {
                        return a.GetDistanceTraveled().CompareTo(b.GetDistanceTraveled()) * -1;
                    }
                    return a.StrengthLevel.CompareTo(b.StrengthLevel) * -1;
                });
            }
            return strongAnt;
        }
    }

    /// <summary>
    /// The shadow overlay is active while any popup is open, and TowerPoint click handlers ignore
    /// clicks then.
    /// </summary>
    public bool UIOn { get { return UIshadow.activeSelf; } }

    private TowerPoint[] towerPoints;

    /// <summary>
    /// Built once on first access; each TowerPoint constructor adds a MouseListener to its
    /// transform, so the cache keeps those listeners from being added twice.
    /// </summary>
    public TowerPoint[] TowerPoints
    {
        get
        {
            if (towerPoints == null)
            {
                List<TowerPoint> towers = new List<TowerPoint>();
                foreach (Transform trans in towerPointsTransforms)
                {
                    towers.Add(new TowerPoint(trans, this));
                }
                towerPoints = towers.ToArray();
            }
            return towerPoints;
        }
    }

    private void Start()
    {
        if (TowerPoints == null) { };//generate the towerPoints
        // Tower.all and the warrior's and boss's flags are static and survive scene loads, so they
        // are reset before loaded towers register again.
        Tower.all.Clear();
        PineappleWarrior.PWAlive = DemonAnt.isAlive = DemonAnt.meshExisting = false;
        // A continued game restores money, wave, buybacks, dispatches, tier and towers from the
        // saved data; a new game adds startingCash through the setter so the label updates.
        if (MainMenuController.continuingGame)
        {
            loadData(MainMenuController.instanceData);
        }
        else
        {
            Money += startingCash;
        }
        // Needed after loading because a saved run can have no dispatches left, which must show
        // the buyback image and its price.
        updatePineappleMan();
        // gameSpeed starts at 0 here, so this sets Time.timeScale back to 1, which is global and
        // would otherwise keep a value such as 0 from pausing before a scene change.
        applyGameSpeed();
        foreach (Image image in buttonColorAccented)
        {
            image.color = buttonAccent;
        }
        foreach (Image image in panelColorAccented)
        {
            image.color = panelAccent;
        }
        waveText.text = "Wave " + waveNum;
        StartCoroutine(fadeIn(() => { }));
        // Update returns early until this flag is set.
        startFinished = true;
        // toggleAudio stores bool.ToString, which gives "True" or "False", hence the lowercase
        // comparison; with no stored value, music plays.
        if (PlayerPrefs.GetString("Music", "true").ToLower() == "true")
        {
            audio.Play();
        }
        else
        {
            music.sprite = musicOff;
        }
    }

    public bool GameOver { get { return gameOver; } set { gameOver = value; } }

    /// <summary>
    /// Looked up with GetComponent on every access.
    /// </summary>
    public AudioSource audio { get { return GetComponent<AudioSource>(); } }

    public void toggleAudio()
    {
        if (audio.isPlaying)
        {
            music.sprite = musicOff;
            audio.Stop();
        }
        else
        {
            music.sprite = musicOn;
            audio.Play();
        }
        // Saved after the toggle, so it records the new playing state.
        PlayerPrefs.SetString("Music", audio.isPlaying.ToString());
    }

    private void Update()
    {
        if (!startFinished) { return; }
        //sort ants
        if (sortFrame)
        {
            Ants.Sort((a, b) =>
            {
                return a.GetDistanceTraveled().CompareTo(b.GetDistanceTraveled()) * -1;
            });
        }
        else
        {
            reverseAnt.Clear();
            strongAnt.Clear();
        }
        sortFrame = !sortFrame;
        //see if pineapple man needs dispatched

        if (!PineappleWarrior.PWAlive)
        {
            foreach (Ant ant in Ants)
            {
                if (Vector3.Distance(ant.transform.position, finish.position) < 0.3f)
                {
                    if (dispatchPineappleWarrior > 0)
                    {
                        dispatchPineappleWarrior--;
                        PineappleWarrior.dispatch(finish.position, start.position, this);
                        updatePineappleMan();
                        // The break means at most one dispatch or game over happens per frame,
                        // however many ants are at the finish.
                        break;
                    }
                    else
                    {
                        //game over
                        gameOver = true;
                        UIshadow.SetActive(true);
                        gameOverView.SetActive(true);
                        MainMenuController.InstanceData.nullifyData();
                        break;
                    }
                }
            }
        }
        //start the fight when no ants on screen
        if (Ants.Count == 0 && waveFinished && !nextWaveBttn.activeSelf && !DemonAnt.meshExisting && !gameOver)
        {
            nextWaveBttn.SetActive(true);
            waveNum++;
            waveText.text = "Wave " + waveNum;

            // waveNum becomes 51 when wave 50 is cleared; the win popup opens and the next scene
            // in order is unlocked, while the shown next-wave button still allows endless waves
            // scaled by EndlessWave.
            if (waveNum == 51)
            {
                UIshadow.SetActive(true);
                gameWon.SetActive(true);
                if (sceneName == "Grassland") { winterUnlocked = true; PlayerPrefs.SetString("WinterlandU", winterUnlocked.ToString()); PlayerPrefs.Save(); }
                else if (sceneName == "Winterland") { desertUnlocked = true; PlayerPrefs.SetString("DesertlandU", desertUnlocked.ToString()); PlayerPrefs.Save(); }
                else if (sceneName == "Desertland") { spaceUnlocked = true; PlayerPrefs.SetString("SpacelandU", spaceUnlocked.ToString()); PlayerPrefs.Save(); }
                else if (sceneName == "Spaceland") { }
            }
            // The save comes after the increment, so the stored wave is the next one to play.
            saveData();
        }
    }

    /// <summary>
    /// Cycles 0, 1, 2 and back to 0.
    /// </summary>
    public void changeGameSpeed()
    {
        gameSpeed++;
        if (gameSpeed >= 3) { gameSpeed = 0; }
        applyGameSpeed();
    }

    /// <summary>
    /// play2 is opaque at speeds 1 and 2 and play3 only at speed 2, while play1 is not changed; the
    /// speed index picks a time scale of 1, 2.5 or 5.
    /// </summary>
    private void applyGameSpeed()
    {
        Color col = play3.color;
        col.a = gameSpeed < 2 ? 0.5f : 1f;
        play3.color = col;
        col = play2.color;
        col.a = gameSpeed < 1 ? 0.5f : 1f;
        play2.color = col;

        Time.timeScale = new float[] { 1f, 2.5f, 5f }[gameSpeed];
    }

    //Internal Control
    private bool startFinished = false, sortFrame = false;

    //Main Methods
    //Shop Methods
    private int currentTowerSpaces = 0;

    private MetroList metroList;

    /// <summary>
    /// When the tower count has reached the current cap, only a single "buy more spaces" item is
    /// returned; its action buys a tier and, if the cap is then above the count, closes and reopens
    /// the shop with the stored callback so the tower cards appear. Otherwise, cards are built once
    /// from the TowerData resource and reused.
    /// </summary>
    private List<MetroList.Item> TowerCards
    {
        get
        {
            #region Buy more spaces tower card
            if (towerSpaces[currentTowerSpaces] <= Tower.all.Count)
            {
                List <MetroList.Item> items = new List<MetroList.Item>();
                // The price in the label comes from towerSpacePrice, which buyTower sets before it
                // reads this property.
                items.Add(BuyMoreSpaces.Get("Buy More Tower Spaces\n(" + towerSpacePrice.text + ")", () =>
                {
                    buyMoreTowerSpaces();
                    if (towerSpaces[currentTowerSpaces] <= Tower.all.Count)
                    {
                        return;
                    }
                    closePopUpUI();
                    buyTower(lastOnBought);
                }));

                return items;
            }
            #endregion

            if (towerCards.Count == 0)
            {
                //generate towerCards
                foreach (TowerData.TowerEntry entry in Resources.Load<TowerData>("TowerData").towerEntries)
                {
                    TowerCard card = GameObject.Instantiate(Resources.Load<GameObject>("TowerCard")).GetComponent<TowerCard>();
                    card.cost.text = ConvertAmount((decimal)entry.cost);
                    card.title.text = entry.name;
                    card.image.sprite = entry.image;
                    card.tow = entry;
                    // In Spaceland the Pinebowler and Smash cards are left out of the cached list.
                    if (entry.name == "Pinebowler" || entry.name == "Smash")
                    {
                        if (sceneName == "Spaceland")
                        {
                            //don't add
                        } else
                        {
                            towerCards.Add(card);
                        }
                    } else
                    {
                        towerCards.Add(card);
                    }
                }
            }

            //I dislike having two pinebowlerss
            int counter = 0;
            // Counts placed towers whose recorded cost is 450; with more than one, the Smash card
            // is left out of the list returned for this opening only, and the cached list stays
            // whole.
            foreach (Tower tower in Tower.all){
                if(tower.cost == 450){
                    counter++;
                }
            }
            if(counter > 1){
                List <MetroList.Item> items = new List<MetroList.Item>();
                foreach (MetroList.Item item in towerCards){
                    if(((TowerCard)item).title.text != "Smash"){
                        items.Add(item);
                    }
                }
                return items;                
            }

            return towerCards;
        }
    }

    /// <summary>
    /// Resuming restores the time scale from gameSpeed before closing every popup, while pausing
    /// freezes time with a scale of 0.
    /// </summary>
    public void pause()
    {
        if (pausedView.activeSelf)
        {
            applyGameSpeed();
            closePopUpUI();
        }
        else
        {
            UIshadow.SetActive(true);
            pausedView.SetActive(true);
            Time.timeScale = 0f;
        }
    }

    public void goToMainmenu()
    {
        // The scene loads in the background, with activation held until the fade to black
        // completes.
        AsyncOperation ao = SceneManager.LoadSceneAsync("MainMenu");
        ao.allowSceneActivation = false;
        StartCoroutine(fadeOut(() =>
        {
            ao.allowSceneActivation = true;
        }));
    }

    public void restart()
    {
        // Reloads this same scene through the same fade-then-activate path.
        AsyncOperation ao = SceneManager.LoadSceneAsync(sceneName);
        ao.allowSceneActivation = false;
        StartCoroutine(fadeOut(() =>
        {
            ao.allowSceneActivation = true;
        }));
    }

    public int NumberOfTowerSpaces { get { return towerSpaces[currentTowerSpaces]; } }

    public void buyMoreTowerSpaces()
    {
        // Buys the next tier only if one exists and is affordable, with the price indexed by the
        // tier being bought; at tier 0 with 200 money, 150 is paid and the cap becomes 10.
        if (currentTowerSpaces < towerSpaces.Length - 1 && Money >= upgradeTowerSpaceCost[currentTowerSpaces + 1])
        {
            Money -= upgradeTowerSpaceCost[++currentTowerSpaces];
            // A count that is a multiple of 5, such as 5 at the old cap, closes and reopens the
            // shop so tower cards replace the buy item; otherwise only the labels are refreshed.
            if (Tower.all.Count % 5 == 0)
            {
                closePopUpUI();
                buyTower(lastOnBought);
            }
            else
            {
                towerSpaceCurrent.text = "Towers: " + Tower.all.Count + "/" + NumberOfTowerSpaces;
                towerSpacePrice.text = (currentTowerSpaces < towerSpaces.Length - 1) ? ConvertAmount(upgradeTowerSpaceCost[currentTowerSpaces + 1]) : "FULL";
            }
        }
    }
    /// <summary>
    /// Placement callback from the latest buyTower call, kept so the shop can be reopened after
    /// buying spaces.
    /// </summary>
    private Action<Tower> lastOnBought;

    private decimal[] upgradeTowerSpaceCost = new decimal[] { 0, 150, 600, 1200, 2000, 2500 };

    /// <summary>
    /// Opens the shop and refreshes its labels, creates the MetroList once, fills it from
    /// TowerCards, then wires each tower card to place its tower. A click succeeds only below the
    /// cap and with enough money: it pays, instantiates the prefab chosen by the card name, sets
    /// the accent colour and cost, passes the tower to onBought and closes the popup.
    /// </summary>
    public void buyTower(Action<Tower> onBought)
    {
        UIshadow.SetActive(true);
        buyTowerView.SetActive(true);
        lastOnBought = onBought;
        towerSpaceCurrent.text = "Towers: " + Tower.all.Count + "/" + NumberOfTowerSpaces;
        towerSpacePrice.text = (currentTowerSpaces < towerSpaces.Length - 1) ? ConvertAmount(upgradeTowerSpaceCost[currentTowerSpaces + 1]) : "FULL";

        CanvasScaler thingy = FindObjectOfType<CanvasScaler>();
        //generate tower metroList
        if (metroList == null)
        {
            metroList = new MetroList(6, 0f, towerAddView);
        }
        metroList.RefreshList(TowerCards);
        //create on click events
        foreach (MetroList.Item item in TowerCards)
        {
            if (item as TowerCard != null)
            {
                TowerCard card = item as TowerCard;
                card.onClickAction = () =>
                {
                    if ((Tower.all.Count < NumberOfTowerSpaces) && (decimal)card.tow.cost <= Money)
                    {
                        Money -= (decimal)card.tow.cost;
                        Tower tower = null;
                        if (card.tow.name == "Mortar")
                        {
                            tower = GameObject.Instantiate(Resources.Load<GameObject>("TowerMortar")).GetComponent<TowerMortar>();
                        }
                        else if (card.tow.name == "Juicer")
                        {
                            tower = GameObject.Instantiate(Resources.Load<GameObject>("TowerFire")).GetComponent<TowerFire>();
                        }
                        else if (card.tow.name == "Pinigun")
                        {
                            tower = GameObject.Instantiate(Resources.Load<GameObject>("TowerGun")).GetComponent<TowerGun>();
                        }
                        else if (card.tow.name == "Pinehose")
                        {
                            tower = GameObject.Instantiate(Resources.Load<GameObject>("TowerHose")).GetComponent<TowerHose>();
                        }
                        else if (card.tow.name == "Pinebowler")
                        {
                            tower = GameObject.Instantiate(Resources.Load<GameObject>("TowerBowl")).GetComponent<TowerBowl>();
                        }
                        else if (card.tow.name == "Smash")
                        {
                            tower = GameObject.Instantiate(Resources.Load<GameObject>("TowerSmash")).GetComponent<TowerSmash>();
                        }
                        else
                        {
                            throw new NotSupportedException();
                        }
                        tower.setAccentColor(towerAccentColor);
                        // The recorded cost is what the 450-cost count in TowerCards reads.
                        tower.cost = (decimal)card.tow.cost;
                        onBought.Invoke(tower);
                        closePopUpUI();
                    }
                };
            }
        }
    }

    /// <summary>
    /// Returns at the maximum level; otherwise it charges costs[current] if affordable and raises
    /// the level, so with current 1 and max 3 it pays costs[1] and reaches 2. The view is reopened
    /// either way to refresh it, and the next two methods do the same for the other upgrade tracks.
    /// </summary>
    public void upgrade1Click()
    {
        if (currentlyUpgrading.getUpgrade1().current == currentlyUpgrading.getUpgrade1().max)
        {
            return;
        }
        decimal cost = currentlyUpgrading.getUpgrade1().costs[currentlyUpgrading.getUpgrade1().current];
        if (Money >= cost)
        {
            Money -= cost;
            currentlyUpgrading.getUpgrade1().current++;
        }
        openUpgradeView(currentlyUpgrading);
    }

    public void upgrade2Click()
    {
        if (currentlyUpgrading.getUpgrade2().current == currentlyUpgrading.getUpgrade2().max)
        {
            return;
        }
        decimal cost = currentlyUpgrading.getUpgrade2().costs[currentlyUpgrading.getUpgrade2().current];
        if (Money >= cost)
        {
            Money -= cost;
            currentlyUpgrading.getUpgrade2().current++;
        }
        openUpgradeView(currentlyUpgrading);
    }

    public void upgrade3Click()
    {
        if (currentlyUpgrading.getUpgrade3().current == currentlyUpgrading.getUpgrade3().max)
        {
            return;
        }
        decimal cost = currentlyUpgrading.getUpgrade3().costs[currentlyUpgrading.getUpgrade3().current];
        if (Money >= cost)
        {
            Money -= cost;
            currentlyUpgrading.getUpgrade3().current++;
        }
        openUpgradeView(currentlyUpgrading);
    }

    /// <summary>
    /// Moves to the target after the current one in the tower's list, wrapping at the end: with [A,
    /// B, C] and C current, the loop ends with got set and A is chosen. A target missing from the
    /// list is left unchanged.
    /// </summary>
    public void targetClick()
    {
        //move through list of targets
        bool got = false;
        foreach (Tower.Target target in currentlyUpgrading.getTargetList())
        {
            if (got)
            { //ont the next element
                currentlyUpgrading.target = target;
                got = false;
                break;
            }
            if (target == currentlyUpgrading.target)
            {
                got = true;
            }
        }
        if (got)
        { //the last element was the current one
            currentlyUpgrading.target = currentlyUpgrading.getTargetList()[0];
        }
        targetText.text = currentlyUpgrading.target + "";
    }

    public void rotateClick()
    {
        currentlyUpgrading.rotateTower();
    }

    /// <summary>
    /// Selling is refused while the demon ant is alive, matching the "Sell Unavailable" label in
    /// the upgrade view.
    /// </summary>
    public void sellTower()
    {
        //make sure demon ant isn't alive
        if (!DemonAnt.isAlive)
        {
            Money += currentlyUpgrading.getSellPrice();
            currentlyUpgrading.Destroy();
            closePopUpUI();
        }
    }

    //Upgrade Tower
    private Tower currentlyUpgrading;

    /// <summary>
    /// Fills the upgrade popup for the given tower and remembers it for the click handlers. For
    /// each upgrade track, box i is shown when i &lt;= max and filled when i &lt;= current, so with
    /// max 3 boxes 0 to 3 are shown and box 0 is filled even at level 0; the button shows "MAX" or
    /// costs[current].
    /// </summary>
    public void openUpgradeView(Tower tower)
    {
        currentlyUpgrading = tower;
        upgradeView.SetActive(true);
        UIshadow.SetActive(true);

        Tower.Upgrade up1 = tower.getUpgrade1();
        Tower.Upgrade up2 = tower.getUpgrade2();
        Tower.Upgrade up3 = tower.getUpgrade3();

        sellText.text = DemonAnt.isAlive ? "Sell Unavailable" : "Sell: " + ConvertAmount(tower.getSellPrice());
        towerDamage.text = "Damage Dealt: " + tower.damageDoneToAnts;

        rotateButton.SetActive(tower.AllowRotation);
        targetBttn.SetActive(tower.getTargetList().Length > 1);
        targetText.text = currentlyUpgrading.target + "";

        if (up1 != null)
        {
            up1Active.SetActive(true);
            upgradeOne.text = up1.name;
            for (int i = 0; i < upgradeBox1.Length; i++)
            {
                upgradeBox1[i].gameObject.SetActive(i <= up1.max);
                upgradeBox1[i].color = (i <= up1.current) ? upgradeColor : blankColor;
            }
            upgrade1Button.text = (up1.max == up1.current) ? "MAX" : ConvertAmount(up1.costs[up1.current]);
        }
        else
        {
            up1Active.SetActive(false);
        }

        if (up2 != null)
        {
            up2Active.SetActive(true);
            upgradeTwo.text = up2.name;
            for (int i = 0; i < upgradeBox2.Length; i++)
            {
                upgradeBox2[i].gameObject.SetActive(i <= up2.max);
                upgradeBox2[i].color = (i <= up2.current) ? upgradeColor : blankColor;
            }
            upgrade2Button.text = (up2.max == up2.current) ? "MAX" : ConvertAmount(up2.costs[up2.current]);
        }
        else
        {
            up2Active.SetActive(false);
        }

        if (up3 != null)
        {
            up3Active.SetActive(true);
            upgradeThree.text = up3.name;
            for (int i = 0; i < upgradeBox3.Length; i++)
            {
                upgradeBox3[i].gameObject.SetActive(i <= up3.max);
                upgradeBox3[i].color = (i <= up3.current) ? upgradeColor : blankColor;
            }
            upgrade3Button.text = (up3.max == up3.current) ? "MAX" : ConvertAmount(up3.costs[up3.current]);
        }
        else
        {
            up3Active.SetActive(false);
        }
    }

    /// <summary>
    /// Number of buybacks so far; buyback n costs 500 * n.
    /// </summary>
    private int buyBackCount = 0;

    /// <summary>
    /// Starts only once the previous spawn has finished and no ants remain; hiding the button is
    /// what WaveActive and the wave-end check in Update read.
    /// </summary>
    public void startNextWave()
    {
        if (waveFinished && Ants.Count == 0)
        {
            nextWaveBttn.SetActive(false);
            StartCoroutine(startWave());
        }
    }

    public void PineappleManBuyBack()
    {
        // The price grows with each buyback, 500 for the first and 1000 for the second, and each
        // one adds a dispatch.
        if (Money >= 500 * (buyBackCount + 1))
        {
            Money -= 500 * (++buyBackCount);
            dispatchPineappleWarrior++;
            updatePineappleMan();
        }
    }

    /// <summary>
    /// The buyback image appears only when no dispatch is left, priced for the next buyback.
    /// </summary>
    public void updatePineappleMan()
    {
        if (dispatchPineappleWarrior == 0)
        {
            pineManImage.SetActive(true);
            pineManText.text = ConvertAmount(500 * (buyBackCount + 1));
        }
        else
        {
            pineManImage.SetActive(false);
        }
    }

    /// <summary>
    /// Closes every popup at once, including game over and win.
    /// </summary>
    public void closePopUpUI()
    {
        UIshadow.SetActive(false);
        buyTowerView.SetActive(false);
        upgradeView.SetActive(false);
        gameOverView.SetActive(false);
        pausedView.SetActive(false);
        gameWon.SetActive(false);
    }

    //Internal Logic
    public static string ConvertAmount(decimal amount)
    {
        string sign = "$";
        // The invariant culture keeps "." as the decimal separator that the search below looks for.
        string num = amount.ToString(System.Globalization.CultureInfo.InvariantCulture);
        if (num.IndexOf("-") == 0)
        {
            sign = "-" + sign;
            num = num.Substring(1);
        }
        int i = num.IndexOf(".");
        if (i == -1) { i = num.Length; }
        if (i < 4)
        {
            return sign + num.Substring(0, Mathf.Min(num.Length, i + 3));
        }
        int abc123 = ((i - 1) / 3) - 1, thousand = i - 3 - (abc123 * 3);
        string dec = num[thousand] + "";
        if (dec == "0")
        {
            return sign + num.Substring(0, thousand) + moneySuffix[abc123];
        }
        return sign + num.Substring(0, thousand) + "." + dec + moneySuffix[abc123];
    }

    /// <summary>
    /// Spawns the wave repeatSelf times over its bursts, each burst placing count ants of its level
    /// at the start, waiting interval between them. Levels 2 to 6 and 10 have their own prefabs,
    /// and any other level uses AntOne. WaitForSeconds runs on scaled time, so higher game speeds
    /// shorten the gaps. waveFinished is set only at the end, which holds back the wave-end check
    /// in Update until then.
    /// </summary>
    private IEnumerator startWave()
    {
        waveFinished = false;
        Wave wave = Wave.getWave(waveNum);
        for (int i = 0; i < wave.repeatSelf; i++)
        {
            foreach (Wave.AntBurst burst in wave.bursts)
            {
                for (int j = 0; j < burst.count; j++)
                {
                    Ant ant = null;
                    if (burst.antLevel == 6)
                    {
                        ant = GameObject.Instantiate(Resources.Load<GameObject>("AntSix")).GetComponent<AntSix>();
                    }
                    else if (burst.antLevel == 5)
                    {
                        ant = GameObject.Instantiate(Resources.Load<GameObject>("AntFive")).GetComponent<AntFive>();
                    }
                    else if (burst.antLevel == 4)
                    {
                        ant = GameObject.Instantiate(Resources.Load<GameObject>("AntFour")).GetComponent<AntFour>();
                    }
                    else if (burst.antLevel == 3)
                    {
                        ant = GameObject.Instantiate(Resources.Load<GameObject>("AntThree")).GetComponent<AntThree>();
                    }
                    else if (burst.antLevel == 2)
                    {
                        ant = GameObject.Instantiate(Resources.Load<GameObject>("AntTwo")).GetComponent<AntTwo>();
                    }
                    else if (burst.antLevel == 10)
                    {
                        ant = GameObject.Instantiate(Resources.Load<GameObject>("DemonAnt")).GetComponent<DemonAnt>();
                    }
                    else
                    {
                        ant = GameObject.Instantiate(Resources.Load<GameObject>("AntOne")).GetComponent<AntOne>();
                    }
                    ant.Nav.Warp(start.position);
                    ant.map = this;
                    yield return new WaitForSeconds(burst.interval);
                }
            }
        }
        yield return null;
        waveFinished = true;
    }

    /// <summary>
    /// Fades the black overlay from opaque to clear over duration, using unscaled time so it also
    /// runs while paused; it then hides the overlay and calls onComplete.
    /// </summary>
    public IEnumerator fadeIn(Action onComplete, float duration = 1f)
    {
        fadeInOut.gameObject.SetActive(true);
        float val = 0f;
        while (val < duration)
        {
            val += Time.unscaledDeltaTime;
            fadeInOut.color = new Color(0, 0, 0, 1f - (val / duration));
            yield return new WaitForEndOfFrame();
        }
        fadeInOut.gameObject.SetActive(false);
        onComplete();
        yield return null;
    }

    /// <summary>
    /// Fades the overlay to opaque and leaves it up, so the callback can activate the next scene
    /// behind the black screen.
    /// </summary>
    public IEnumerator fadeOut(Action onComplete, float duration = 1f)
    {
        fadeInOut.gameObject.SetActive(true);
        float val = 0f;
        while (val < duration)
        {
            val += Time.unscaledDeltaTime;
            fadeInOut.color = new Color(0, 0, 0, (val / duration));
            yield return new WaitForEndOfFrame();
        }
        onComplete();
        yield return null;
    }

    //save game data method
    public void saveData()
    {
        // Snapshots the scene, money, buybacks, wave, dispatches left, tier index and all towers
        // into saved instance data.
        new MainMenuController.InstanceData(sceneName, Money, buyBackCount, waveNum, dispatchPineappleWarrior, currentTowerSpaces, Tower.all).save();
    }

    public void loadData(MainMenuController.InstanceData data)
    {
        // Set through the setter so the money label refreshes.
        Money = data.money;
        buyBackCount = data.pineAppBuy;
        waveNum = data.wave;
        dispatchPineappleWarrior = data.hasPineAppManCount;
        currentTowerSpaces = data.towerSpaces;
        // Each non-empty segment between SPLIT_TOW separators describes one tower, which
        // Tower.parseFromSaveStuff rebuilds.
        foreach (string line in data.towerData.Split(new string[] { MainMenuController.InstanceData.SPLIT_TOW }, StringSplitOptions.RemoveEmptyEntries))
        {
            Tower.parseFromSaveStuff(this, line);
        }
    }

    //makes it easier to build towers
    public class TowerPoint
    {
        private Transform transform;
        /// <summary>
        /// Null while the point is free.
        /// </summary>
        private Tower tower;
        private Map map;
        /// <summary>
        /// Adds a MouseListener to the point's object. A click is ignored while a popup is open; on
        /// a free point it opens the shop with a callback that places the bought tower here, and on
        /// an occupied point it opens that tower's upgrade view.
        /// </summary>
        public TowerPoint(Transform transform, Map map)
        {
            this.map = map;
            this.transform = transform;

            //add the mouse listener component
            MouseListener m = transform.gameObject.AddComponent(typeof(MouseListener)).GetComponent<MouseListener>();
            m.map = map;
            m.onClick = () =>
            {
                if (map.UIOn) { return; }
                if (isFree)
                {
                    //first add tower
                    map.buyTower((tow) =>
                    {
                        setTower(tow);
                    });
                }
                else
                {
                    map.openUpgradeView(tower);
                }
            };
        }

        /// <summary>
        /// Adds Mouse listening code for easy use
        /// </summary>
        private class MouseListener : MonoBehaviour
        {
            public Action onClick;
            bool hovered;
            public Map map;
            private Color m_MouseOverColor = Color.blue;

            //Detect if the Cursor starts to pass over the GameObject
            void OnMouseEnter()
            {
                // Hover is recorded only when the pointer isn't over a UI element.
                if (!EventSystem.current.IsPointerOverGameObject())
                {
                    hovered = true;
                }
            }

            //Detect when Cursor leaves the GameObject
            void OnMouseExit()
            {
                hovered = false;
            }

            /// <summary>
            /// In the default camera mode, a click fires on release over the same collider, and
            /// only when the pointer isn't over a UI element.
            /// </summary>
            private void OnMouseUpAsButton()
            {
                if (onClick != null)
                {
                    if (!FindObjectOfType<CameraMover>().modeTop)
                    {
                        if (!EventSystem.current.IsPointerOverGameObject())
                        {
                            onClick.Invoke();
                        }
                    }
                }
            }

            /// <summary>
            /// In top camera mode, a click fires on press instead, gated by the map's popup state.
            /// </summary>
            private void OnMouseDown()
            {
                if (FindObjectOfType<CameraMover>().modeTop)
                {
                    if (!map.UIOn)
                    {
                        onClick.Invoke();
                    }
                }
            }
        }

        public Transform Transform { get { return transform; } }

        public bool isFree { get { return tower == null; } }

        public Tower Tower { get { return tower; } set { tower = value; } }

        /// <summary>
        /// Positions the tower at this point and links it back to the map and to this point as its
        /// home.
        /// </summary>
        public void setTower(Tower tow)
        {
            tower = tow;
            tower.setPos(transform);
            tower.map = map;
            tower.home = this;
        }
    }
}
