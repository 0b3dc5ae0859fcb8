/*
 * Keeps one manager object alive across scene loads. It holds the current fight's blades, the
 * player's money and tournament progress, and stores progress in PlayerPrefs. StartGame keeps one
 * arena, gives every blade its own spawn waypoint, and after a short delay builds each blade by
 * nesting body, spinner, collider and element prefabs under a base prefab. It then initialises the
 * camera and skill controllers. Arcade and tournament setup fill mBlades with the workshop's
 * selected blade plus one opponent before StartGame runs. Ads are requested in Start unless noAds
 * is set.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Firebase.Messaging;
using GoogleMobileAds.Api;
using UnityEngine.UI;
using Photon;

public class GameManager : MonoBehaviour {

	/// <summary>
	/// Singleton reference set in Awake by the first instance; any later copy destroys itself
	/// there.
	/// </summary>
	public static GameManager instance;
    /// <summary>
    /// Index of the child under the "Arenas" object that ArenaSpawn keeps active; every other child
    /// is destroyed.
    /// </summary>
    public int Arena = 2;

    public int enemiesCreated = 0;
    /// <summary>
    /// Number of enemy blades BladeConfig creates. The player and every enemy each need one of only
    /// four distinct waypoints, so this must stay at most 3 for the waypoint loop to finish.
    /// </summary>
    public int Enemys = 3;
    /// <summary>
    /// CreateBlade always uses element 6 as the base object that the part prefabs are nested into.
    /// </summary>
    public Transform[] BladePrefabs;
    /// <summary>
    /// Blades for the next fight. In arcade and tournament mode the player's selected blade is at
    /// index 0 and the opponent at index 1.
    /// </summary>
    public List<Blade> mBlades = new List<Blade>();
    /// <summary>
    /// The part lists are indexed by a Blade's spinner, collider and body values, so those values
    /// must be valid indices here.
    /// </summary>
    public List<GameObject> mSpinners = new List<GameObject>();
    public List<GameObject> mColliders = new List<GameObject>();
    public List<GameObject> mBodys = new List<GameObject>();
    public List<GameObject> mElements = new List<GameObject>();

    /// <summary>
    /// Seven tournament opponents in bracket order. Indices 1-2, 3-4 and 5-6 form the pairs that
    /// SetupTournamentNextFight resolves at random in the first round.
    /// </summary>
    public List<Blade> mTournamentBlades = new List<Blade>();

    public int money;
    public Transform _Arena;
    public bool arenaType;

    /// <summary>
    /// Built by GetAccelerationOffset from five accelerometer samples summed and scaled by 0.1. For
    /// example, five readings of (0,-1,0) give (0,-0.5,0).
    /// </summary>
    public Vector3 accelerationOffSet = Vector3.zero;

    public bool nextFight;

    /// <summary>
    /// When true, no ad objects are ever created, so every ad call in this class is guarded by this
    /// flag.
    /// </summary>
    public bool noAds;

    public bool EndFight;

    /// <summary>
    /// Values 0, 1 and 2 select the round in SetupTournamentNextFight; 3 closes the tournament and
    /// pays the reward.
    /// </summary>
    public int tournamentVictories;

    private BannerView bannerView;
    private InterstitialAd intAd;

    public bool pause;

	// Use this for initialization
	void Awake () {
		// Only the first instance is kept across scene loads; a duplicate loaded with a later
		// scene is destroyed.
		if(instance == null){
			DontDestroyOnLoad (this.gameObject);
			instance = this;
            // Defaults are written only when no "Money" key exists yet, so saved progress is never
            // overwritten.
            if (!PlayerPrefs.HasKey("Money"))
            {
                SetBasicValues();
            }

            // Calibration runs only for the surviving instance; five samples are taken 0.1 s
            // apart.
            StartCoroutine(GetAccelerationOffset());
		}else if(instance != this){
			Destroy (this.gameObject);
		}
	}

    public void Start() {
        // bannerView and intAd are created only here, so with noAds they stay null and must not be
        // used.
        if (!noAds) {
            RequestBanner();
            RequestInterstitial();
        }
        AndroidGameManager.Instance.Authenticate ();

        // The handlers are attached to static Firebase messaging events, so they fire for this
        // object regardless of scene.
        FirebaseMessaging.TokenReceived += OnTokenReceived;
        FirebaseMessaging.MessageReceived += OnMessageReceived;


    }

    IEnumerator GetAccelerationOffset() {

        yield return new WaitForSeconds(0.1f);
        accelerationOffSet += Input.acceleration;
        yield return new WaitForSeconds(0.1f);
        accelerationOffSet += Input.acceleration;
        yield return new WaitForSeconds(0.1f);
        accelerationOffSet += Input.acceleration;
        yield return new WaitForSeconds(0.1f);
        accelerationOffSet += Input.acceleration;
        yield return new WaitForSeconds(0.1f);
        accelerationOffSet += Input.acceleration;

        accelerationOffSet *= 0.1f;

    }

    public void OnTokenReceived(object sender, TokenReceivedEventArgs token){
        Debug.Log("Received Registration Token: " + token.Token);
    }

    public void UnlockButtons() {
        // Both buttons are found by position: the fifth and sixth children of the Canvas's first
        // child, so reordering that hierarchy breaks this.
        Button b1 = GameObject.Find("Canvas").transform.GetChild(0).GetChild(4).GetComponent<Button>();
        b1.interactable = true;
        Button b2 = GameObject.Find("Canvas").transform.GetChild(0).GetChild(5).GetComponent<Button>();
        b2.interactable = true;
    }

    public void OnMessageReceived(object sender, MessageReceivedEventArgs e) {

        FirebaseNotification notification = e.Message.Notification;
        if (notification != null) {

        }
        if (e.Message.From.Length > 0 &&
            e.Message.Data.Count > 0) {
            foreach (KeyValuePair<string, string> iter in e.Message.Data) {
            }
        }

    }

    public void StartGame() {
        EndFight = false;
        ArenaSpawn();
        // An empty list means a fresh random setup. Otherwise the preset blades from arcade or
        // tournament setup are kept and only their waypoints are re-rolled.
        if (mBlades.Count == 0)
        {
            BladeConfig();
        }
        else {
            BladeConfigWaypoint();
        }
                
        // Spawning waits 0.05 s. Unity's Destroy takes effect after the current frame, so the
        // arenas removed by ArenaSpawn are gone before blades appear.
        StartCoroutine(Phase2());
        
    }

    IEnumerator Phase2() {
        yield return new WaitForSeconds(0.05f);
        BladeSpawn();
        // These controllers are initialised after BladeSpawn because SkillController.Init looks up
        // the spawned blades under "Blades".
        Camera.main.GetComponent<CameraController>().Init();
        Camera.main.GetComponent<SkillController>().Init();
    }

    public void ArcadePreload() {
        if (!noAds) {
            bannerView.Show();
        }
        BladeWorkshop BW = GameObject.Find("Canvas").transform.Find("Arcade").GetComponent<BladeWorkshop>();
        Blade b = BW.mBlades[BW.select];
        mBlades.Clear();
        mBlades.Add(b);

        // The saved arena is clamped to 0–7 to pick the opponent; for example, a saved 9 selects
        // enemy index 7.
        int arena = Mathf.Clamp(PlayerPrefs.GetInt("Arena"), 0, 7);
        Blade e = Camera.main.GetComponent<EnemyList>().mEnemyBlades[arena];
        mBlades.Add(e);
        // arenaType is true for arcade fights; TournamentPreload sets it to false.
        arenaType = true;
       
    }

    public void SetupTournament() {
        List<Blade> tempList = Camera.main.GetComponent<EnemyList>().mEnemyBlades;

        // Draws random enemies until seven distinct ones are held, so the enemy list needs at
        // least seven different entries for the loop to end.
        while(mTournamentBlades.Count < 7) {
            int rnd = Random.Range(0, tempList.Count);
            if (!mTournamentBlades.Contains(tempList[rnd]))
            {
                mTournamentBlades.Add(tempList[rnd]);
            }
        }
        foreach (Blade bb in mTournamentBlades) {
            Debug.Log(bb.name);
        }
        ShowTournament();
    }

    public void OnClickMultiplayer() {

        GameInfo.gGameMode = GameInfo.GameMode.PvPMode;
        SceneManager.LoadScene("Loading");
    }

    public void ShowTournament() {
        Transform canvas = GameObject.Find("Canvas").transform;
        canvas.Find("Arcade").gameObject.SetActive(false);
        Transform tourney = canvas.Find("Tournament");
        tourney.gameObject.SetActive(true);
        int index = 0;

        // Canvas child 3 is expected to carry the BladeWorkshop whose selected blade is the
        // player.
        BladeWorkshop BW = GameObject.Find("Canvas").transform.GetChild(3).GetComponent<BladeWorkshop>();
        Debug.Log(tourney.GetChild(0));
        Debug.Log(BW);
        tourney.GetChild(0).GetComponent<Text>().text = BW.mBlades[BW.select].name;
        tourney.GetChild(0).GetComponent<Text>().color = Color.green;

        // Child 0 shows the player in green. Children 1–7 show mTournamentBlades[0..6], red when
        // eliminated and black otherwise. Children beyond the eighth are left untouched.
        foreach (Transform child in tourney) {
            if (index < 8) {
                if (index != 0)
                {   
                    Text t = child.GetComponent<Text>();
                    t.text = mTournamentBlades[index - 1].name;
                    if (mTournamentBlades[index - 1].eliminated)
                    {
                        t.color = Color.red;
                    }
                    else {
                        t.color = Color.black;
                    }
                    
                }
                index += 1;
            }
        }
        // After a third victory the tournament is closed straight from the bracket view.
        if (tournamentVictories == 3) {
            FinishTournament();
        }
    }

    public void SetupTournamentNextFight() {
        if (!noAds) {
            bannerView.Show();
        }
        // In round one the player meets mTournamentBlades[0], and one blade of each other pair
        // drops out. For example, a roll of 1 in the first draw eliminates index 2.
        if (tournamentVictories == 0)
        {
            TournamentPreload(mTournamentBlades[0]);
            int rnd = Random.Range(0, 2);
            mTournamentBlades[1 + rnd].eliminated = true;
            rnd = Random.Range(0, 2);
            mTournamentBlades[3 + rnd].eliminated = true;
            rnd = Random.Range(0, 2);
            mTournamentBlades[5 + rnd].eliminated = true;

           
        }
        else if (tournamentVictories == 1) {
            // Three blades remain after round one. The player meets the first and one of the other
            // two is eliminated, e.g. a roll of 0 removes tempList[1].
            List<Blade> tempList = new List<Blade>();
            foreach (Blade bb in mTournamentBlades) {
                if (!bb.eliminated) {
                    tempList.Add(bb);
                }
            }
            TournamentPreload(tempList[0]);
            int rnd = Random.Range(0, 2);
            tempList[1 + rnd].eliminated = true;
            
        }
        else if (tournamentVictories == 2) {
               
                // When the rounds run in order, exactly one blade is still uneliminated at this
                // point, so the loop preloads only that final opponent.
                foreach (Blade bb in mTournamentBlades)
                {
                    if (!bb.eliminated)
                    {
                        TournamentPreload(bb);
                    }
                }
        }
        
    }

    public void ShowBanner(bool b) {

        Debug.Log(Time.time);

        // The flag is inverted: true hides the banner, false shows it. With noAds there is no
        // banner to show or hide.
        if (!noAds) {
            if (!b)
            {
                bannerView.Show();
            }
            else
            {
                bannerView.Hide();
            }
        }
    }

    public void TournamentPreload(Blade opponent) {
        // The player's blade is the workshop's currently selected one, and it replaces whatever
        // mBlades held before.
        BladeWorkshop BW = GameObject.Find("Canvas").transform.GetChild(3).GetComponent<BladeWorkshop>();
        Blade b = BW.mBlades[BW.select];
        Debug.Log(BW.mBlades[BW.select].spinner);
        mBlades.Clear();
        mBlades.Add(b);
        
        // The opponent is marked eliminated when the fight is set up, so it shows red in the
        // bracket and is left out of later rounds' remaining lists.
        opponent.eliminated = true;
        mBlades.Add(opponent);

        arenaType = false;
    }

    public void FinishTournament() {
        mTournamentBlades.Clear();
        arenaType = true;
        Transform canvas = GameObject.Find("Canvas").transform;
        
        canvas.Find("Tournament").gameObject.SetActive(false);

        // The 1500 reward and the saved tournament-win count apply only after three victories; any
        // other count just clears the bracket.
        if (tournamentVictories == 3) {
            ChangeMoney(1500);
            PlayerPrefs.SetInt("TourVictory", PlayerPrefs.GetInt("TourVictory") + 1);
        }

        tournamentVictories = 0;
    }

    void BladeConfig(){
        List<int> sortedWaypoints = new List<int>();

        // The player's blade gets fixed parts (collider 4, spinner 1, body 2), a random type 0–5
        // and a random waypoint 0–3.
        Blade b = new Blade();
        b.type = Random.Range(0, 6);
        b.waypoint = Random.Range(0, 4);
        b.player = true;
		b.collider = 4;
		b.spinner = 1;
		b.body = 2;
        sortedWaypoints.Add(b.waypoint);
        mBlades.Add(b);

        while (enemiesCreated != Enemys)
        {
            Blade e = new Blade();
            e.type = Random.Range(0, 6);
            e.waypoint = Random.Range(0, 4);

            // Rerolls until the waypoint is not taken by the player or an earlier enemy.
            while (sortedWaypoints.Contains(e.waypoint))
            {
                e.waypoint = Random.Range(0, 4);
            }
            enemiesCreated++;
            mBlades.Add(e);
            sortedWaypoints.Add(e.waypoint);
        }
    }

    void BladeConfigWaypoint() {

        List<int> sortedWaypoints = new List<int>();
       
        // Each blade in order gets a random waypoint 0–3 not used by an earlier blade, so at most
        // four blades can be placed.
        foreach (Blade b in mBlades) {
            b.waypoint = Random.Range(0, 4);
            while (sortedWaypoints.Contains(b.waypoint))
            {
                b.waypoint = Random.Range(0, 4);
            }
            sortedWaypoints.Add(b.waypoint);
        }
    }

    void BladeSpawn(){
        foreach(Blade b in mBlades){
            // Both branches build the blade the same way; the player branch also sets the
            // controller's player flag before Init runs.
            if (!b.player)
            {
                Transform tempb = CreateBlade(b);
                tempb.parent = GameObject.Find("Blades").transform;

                Vector3 pos = tempb.localPosition;
                // Height is set in local space after parenting under "Blades", so every blade
                // starts 1 unit above that parent.
                pos.y = 1f;
                tempb.localPosition = pos;
                tempb.GetComponent<BladeController>().Init();
            }
            else {
                Transform tempb = CreateBlade(b);
                tempb.GetComponent<BladeController>().player = true;
                tempb.parent = GameObject.Find("Blades").transform;

                Vector3 pos = tempb.localPosition;
                pos.y = 1f;
                tempb.localPosition = pos;
                tempb.GetComponent<BladeController>().Init();
            }

            
        }
    }

    public Transform CreateBlade(Blade b){
		// Every part spawns at the blade's waypoint, taken from the first child of the active
		// arena's first child.
		Transform temp = Instantiate (BladePrefabs[6], _Arena.GetChild(0).GetChild(b.waypoint).position, transform.rotation) as Transform;
		GameObject tempBod = Instantiate (mBodys [b.body], _Arena.GetChild (0).GetChild (b.waypoint).position, mBodys [b.body].transform.rotation) as GameObject;
		GameObject tempSpi = Instantiate (mSpinners [b.spinner], _Arena.GetChild (0).GetChild (b.waypoint).position, mSpinners [b.spinner].transform.rotation) as GameObject;
		GameObject tempCol = Instantiate (mColliders [b.collider], _Arena.GetChild (0).GetChild (b.waypoint).position, mColliders [b.collider].transform.rotation) as GameObject;
		GameObject tempEle = Instantiate (mElements [b.collider], _Arena.GetChild (0).GetChild (b.waypoint).position, mElements [0].transform.rotation) as GameObject;
		// Nesting chain: base child 1, then body, then the body's child 0, then spinner, then the
		// spinner's child 0, then collider, then the collider's child 0, then element. Each part
		// prefab must have that child.
		tempBod.transform.parent = temp.GetChild (1);
	    tempBod.transform.localPosition = new Vector3 (0, 0.72f, 0);
		tempSpi.transform.parent = tempBod.transform.GetChild (0);
	    tempSpi.transform.localPosition = Vector3.zero;
		tempCol.transform.parent = tempSpi.transform.GetChild (0);
	    tempCol.transform.localPosition =  Vector3.zero;
		tempEle.transform.parent = tempCol.transform.GetChild (0);
	    tempEle.transform.localPosition =  Vector3.zero;

        // Stats come from the body, spinner and collider parts; the element part is not included.
        temp.GetComponent<BladeController>().SetStats(tempBod.GetComponent<PartStats>(), tempSpi.GetComponent<PartStats>(), tempCol.GetComponent<PartStats>());

        if (b.player)
        {
            // The player blade is named "Player". Fireballs record their owner's name in
            // SkillController, so that name is what identifies the player's fireballs.
            temp.name = "Player";
        }
        return temp;                          
    }

    /// <summary>
    /// Builds the same part stack without a base object or stats, placed under t, and returns t
    /// itself.
    /// </summary>
    public Transform CreateBladeDummy(Blade b, Transform t) {
        GameObject tempBod = Instantiate(mBodys[b.body], Vector3.zero, mBodys[b.body].transform.rotation) as GameObject;
        GameObject tempSpi = Instantiate(mSpinners[b.spinner], Vector3.zero, mSpinners[b.spinner].transform.rotation) as GameObject;
        GameObject tempCol = Instantiate(mColliders[b.collider], Vector3.zero, mColliders[b.collider].transform.rotation) as GameObject;
        GameObject tempEle = Instantiate(mElements[b.collider], Vector3.zero, mElements[0].transform.rotation) as GameObject;
        tempBod.transform.parent = t;
        tempBod.transform.localPosition = new Vector3(0, 0.72f, 0);
        tempSpi.transform.parent = tempBod.transform.GetChild(0);
        tempSpi.transform.localPosition = Vector3.zero;
        tempCol.transform.parent = tempSpi.transform.GetChild(0);
        tempCol.transform.localPosition = Vector3.zero;
        tempEle.transform.parent = tempCol.transform.GetChild(0);
        tempEle.transform.localPosition = Vector3.zero;

        return t;
    }

    void ArenaSpawn(){
        Transform arenas = GameObject.Find("Arenas").transform;
        int i = 0;
        // Children are counted in order, so Arena = 2 keeps the third child. If Arena is out of
        // range, _Arena is not assigned here.
        foreach (Transform arena in arenas)
        {
            if (i == Arena)
            {
                arena.gameObject.SetActive(true);
                _Arena = arena;
            }
            else {
                Destroy(arena.gameObject);
            }
            i++;
        }
    }

    void SetBasicValues() {
        // Blade keys are "Blade" plus a letter plus a slot number: c is collider, b is body, s is
        // spinner and o is purchased. Slot 0 starts owned, and slot n starts with collider n.
        PlayerPrefs.SetInt("Money", 300);
        PlayerPrefs.SetInt("Bladec0", 0);
        PlayerPrefs.SetInt("Bladeb0", 0);
        PlayerPrefs.SetInt("Blades0", 0);
        PlayerPrefs.SetInt("Bladeo0", 1);

        PlayerPrefs.SetInt("Bladec1", 1);
        PlayerPrefs.SetInt("Bladeb1", 0);
        PlayerPrefs.SetInt("Blades1", 0);
        PlayerPrefs.SetInt("Bladeo1", 0);

        PlayerPrefs.SetInt("Bladec2", 2);
        PlayerPrefs.SetInt("Bladeb2", 0);
        PlayerPrefs.SetInt("Blades2", 0);
        PlayerPrefs.SetInt("Bladeo2", 0);

        PlayerPrefs.SetInt("Bladec3", 3);
        PlayerPrefs.SetInt("Bladeb3", 0);
        PlayerPrefs.SetInt("Blades3", 0);
        PlayerPrefs.SetInt("Bladeo3", 0);

        PlayerPrefs.SetInt("Bladec4", 4);
        PlayerPrefs.SetInt("Bladeb4", 0);
        PlayerPrefs.SetInt("Blades4", 0);
        PlayerPrefs.SetInt("Bladeo4", 0);

        PlayerPrefs.SetInt("Bladec5", 5);
        PlayerPrefs.SetInt("Bladeb5", 0);
        PlayerPrefs.SetInt("Blades5", 0);
        PlayerPrefs.SetInt("Bladeo5", 0);

        PlayerPrefs.SetInt("Arena", 0);
        PlayerPrefs.SetInt("ArenaVictory", 0);
        PlayerPrefs.SetInt("TourVictory", 0);
        PlayerPrefs.SetInt("TourTries", 0);

        // Only the first map starts purchased.
        PlayerPrefs.SetInt("Map1", 1);
        PlayerPrefs.SetInt("Map2", 0);
        PlayerPrefs.SetInt("Map3", 0);
        PlayerPrefs.SetInt("Map4", 0);
        PlayerPrefs.SetInt("Map5", 0);

    }

    public void ApplySavedValues() {
        BladeWorkshop BW = GameObject.Find("Canvas").transform.Find("Arcade").GetComponent<BladeWorkshop>();
        BW.gameObject.SetActive(false);
        money = PlayerPrefs.GetInt("Money");
        BW.mMoney.text = money.ToString();

        // p sums the six purchased flags, so with flags stored as 0 or 1, p == 6 means every blade
        // is owned.
        int p = ApplyBladeValues(BW.mBlades[0], 0);
        p += ApplyBladeValues(BW.mBlades[1], 1);
        p += ApplyBladeValues(BW.mBlades[2], 2);
        p += ApplyBladeValues(BW.mBlades[3], 3);
        p += ApplyBladeValues(BW.mBlades[4], 4);
        p += ApplyBladeValues(BW.mBlades[5], 5);

        if (p == 6)
        {
            AndroidGameManager.Instance.UnlockAchievement(GameIds.Achiev1);
        }

        // These checks use exact equality, so each achievement unlocks only when the saved count
        // equals the value at the moment this runs.
        if (PlayerPrefs.GetInt("ArenaVictory") == 20) {
            AndroidGameManager.Instance.UnlockAchievement(GameIds.Achiev3);
        }

        if (PlayerPrefs.GetInt("TourVictory") == 5) {
            AndroidGameManager.Instance.UnlockAchievement(GameIds.Achiev4);
        }

        if (PlayerPrefs.GetInt("TourVictory") == 1) {
            AndroidGameManager.Instance.UnlockAchievement(GameIds.Achiev5);
        }

        ApplyMapValues();
    }

    /// <summary>
    /// Copies the saved parts into the blade and returns its purchased flag for the caller's count.
    /// </summary>
    int ApplyBladeValues(Blade b, int i) {
        b.collider = PlayerPrefs.GetInt("Bladec" + i);
        b.body = PlayerPrefs.GetInt("Bladeb" + i);
        b.spinner = PlayerPrefs.GetInt("Blades" + i);
        b.purchased = PlayerPrefs.GetInt("Bladeo" + i);
        return b.purchased;
    }

    void ApplyMapValues() {
        MapController MC = GameObject.Find("Canvas").transform.Find("Map").GetComponent<MapController>();
        MC.mMoney.text = money.ToString();
        MC.purchasedMaps[0] = PlayerPrefs.GetInt("Map1");
        MC.purchasedMaps[1] = PlayerPrefs.GetInt("Map2");
        MC.purchasedMaps[2] = PlayerPrefs.GetInt("Map3");
        MC.purchasedMaps[3] = PlayerPrefs.GetInt("Map4");
        MC.purchasedMaps[4] = PlayerPrefs.GetInt("Map5");
        int ownedMaps = 0;
        // Summing the 0/1 flags counts owned maps; 5 means all of them.
        foreach (int i in MC.purchasedMaps) {
            ownedMaps += i;
        }

        if (ownedMaps == 5) {
            AndroidGameManager.Instance.UnlockAchievement(GameIds.Achiev2);
        }
    }

    /// <summary>
    /// Only body, spinner and purchased are written; the collider key is not written here.
    /// </summary>
    public void SaveBladevalues(Blade b, int i) {
        PlayerPrefs.SetInt("Bladeb" + i, b.body);
        PlayerPrefs.SetInt("Blades" + i, b.spinner);
        PlayerPrefs.SetInt("Bladeo" + i, b.purchased);
    }

    public void SaveMapValue(int purchased, int map) {
        // map is the zero-based map index. For example, map 0 writes "Map1".
        PlayerPrefs.SetInt("Map" + (map + 1), purchased);
    }

    public void ChangeMoney(int i) {
        // A negative amount spends money. The balance is saved before the UI update, so it is
        // stored even when the labels can't be reached.
        money += i;
        PlayerPrefs.SetInt("Money", money);
		// Canvas, Arcade or Map may be absent in the current scene; any exception from these
		// lookups is swallowed.
		try{
		        GameObject.Find("Canvas").transform.Find("Arcade").GetComponent<BladeWorkshop>().mMoney.text = money.ToString();
		        GameObject.Find("Canvas").transform.Find("Map").GetComponent<MapController>().mMoney.text = money.ToString();
		}catch{
		
		}

    }

    public void ShowIntertitial() {
        if (!noAds) {
            intAd.Show();
        }
    }

    private void RequestBanner() {
        string adUnitId = GameIds.AdmobBanner;
        bannerView = new BannerView(adUnitId, AdSize.Banner, AdPosition.Bottom);
        AdRequest request = new AdRequest.Builder().AddTestDevice(AdRequest.TestDeviceSimulator).AddTestDevice("YOUR_TEST_DEVICE_ID").Build();
        bannerView.LoadAd(request);
        // The banner loads hidden. ArcadePreload, SetupTournamentNextFight and ShowBanner(false)
        // make it visible.
        bannerView.Hide();
    }

    private void RequestInterstitial() {
        string adUnitId = GameIds.Admob2;
        intAd = new InterstitialAd(adUnitId);
        // The close handler is attached to each new ad, since HandleInterstitialClosed replaces
        // intAd every time.
        intAd.OnAdClosed += HandleInterstitialClosed;
        AdRequest request = new AdRequest.Builder().AddTestDevice("YOUR_TEST_DEVICE_ID").Build();
        intAd.LoadAd(request);
    }

    public void HandleInterstitialClosed(object sender, System.EventArgs args) {
        // An interstitial is shown once, so the closed one is destroyed and a new one is requested
        // after each close so the next call has an ad ready.
        intAd.Destroy();
        RequestInterstitial();
    }


}
