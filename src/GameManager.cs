/*
 * Runs the match loop of an arena game inside a Unity scene. It loads a level (index 0 to 4)
 * additively and spawns up to six numbered player slots plus extra special characters. It places
 * players by team or in a circle, runs them into the arena and counts down. It then watches who is
 * still standing, scores each round on the level scoreboard, and either starts the next round or
 * ends the match. Other components reach the shared state (Characters, teamMode, roundEnded,
 * starting, currentLevel) through the static gameManager field. Control passes through chained
 * coroutines that poll the transaction manager's midway and finished points. A static Replay
 * record lets a reloaded scene rebuild the last match.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using RenderHeads.Media.AVProVideo;


public class GameManager : MonoBehaviour {
    public enum GameMode { Menu, Match, Challenge, Custom }
    public enum Language { NONE = -1, eng, deu, fra, esp, rus, dan }
    public enum ContorllerType { XBOX360, XBOXONE, PS3, PS4, WIIU1, WIIU2, MOUSEKEYBOARD}
    /// <summary>
    /// Assigned in Awake, so other scripts can reach the active instance through this field once
    /// Awake has run.
    /// </summary>
    public static GameManager gameManager;

    public string versionString = "";    

    //Bury all public variables
    public float version;
    [Header("")] 
    public bool allowDebugControls;
    public bool AIdebugMode;
    public Language language;
    public GameObject playerPrefab;    
    public GameObject playerPublicPrefab;
    /// <summary>
    /// The replay field below is static, so it keeps its value when RestartToMain reloads the
    /// scene. Start and Update check it to decide between showing the menu and replaying the last
    /// match.
    /// </summary>
    [Header("")] 
    public static GameManager.Replay replay;
    public GameMode gameMode;
    public Level currentLevel;      
    /// <summary>
    /// These three lists hold the 1-based playerIndex values of the players in teams 0, 1 and 2.
    /// DivideTeams rebuilds them, and ShuffleTeamPosition reorders them before placing players.
    /// </summary>
    public List<int> team1;
    public List<int> team2;
    public List<int> team3;
    /// <summary>
    /// Built in HandleCoundDown as three lists, one per team. InstantiatePlayerHazard treats each
    /// list as a rotating queue that decides which teammate gets the crosshair back after a shot.
    /// </summary>
    public List<List<PlayerMove>> teamShooter;
    [Header("")]
    //Score options        
    public bool musicOn = true;        
    public bool effectsOn = true;    
    public bool textOn = true;
    public bool hazardsOn = true;
    public bool teamMode = true;
    public int teams = 3; //set at divideTeams, used by levelOptions to check number of teams
    public bool getControllerColors = true;

    public ContorllerType controllerType = ContorllerType.PS3;
    public int pointsToWin = 5;
    public List<LevelOptions> levels = new List<LevelOptions>();
    [SerializeField]
    public int currentLevelInt = -1;    
    /// <summary>
    /// Start pads this list to six null entries, so slot i-1 holds the player spawned with number
    /// i. Most loops skip null entries rather than relying on the list being full.
    /// </summary>
    public List<PlayerMove> Characters = new List<PlayerMove>();
    public List<PlayerMove> CharactersSpecial = new List<PlayerMove>();

    [Header("Match Options")]
    public bool ballKills = true;    

    //Counter
    private int coundDown = 3;
    [HideInInspector]
    public int round;    
    [HideInInspector]
    public bool starting = true;
    [HideInInspector]
    public bool roundEnded = true;
    public bool gameWon;
    public bool demoMode;
    public float matchStartTime;

    //Player instances
    public List<GameObject> hazardSpawnerObjs = new List<GameObject>();
    /// <summary>
    /// Set by RunIn and cleared by ResetRunin. StartCountDown starts the countdown only while this
    /// is true; otherwise it sends players in first.
    /// </summary>
    bool runIn = false;
    /// <summary>
    /// Set once RestartToMain begins the scene fade. From then on Update keeps time scale at 1 and
    /// ignores further demo-mode exits.
    /// </summary>
    bool calledFade = false;    
    public bool moveToStartPos = false;
    /// <summary>
    /// Lets Update start a pending replay on the first frame. Update runs after every Start, so the
    /// level load begun in Start is already in place.
    /// </summary>
    bool firstFrame = true;
    public Vector3 windFactor = new Vector3(0f, 0f, 0f);
    public bool lastNutHit = true;
    float TEST_ANGLE = 90f;
    public List<AutoAimObj> AutoAimObjects = new List<AutoAimObj>();
    public List<PushableObj> PushableObjects = new List<PushableObj>();

    //sound
    AudioSource GameInstanceHitSound;
    public SoundScript s_countdown;
    public SoundScript s_start;
    public SoundScript s_HintFadeOut;

    //Scoreboard stuff
    public TextManager textmanager;
    public BloodManager bloodmanager;
    public BallManager ballmanager;
    public SlowMotionManager slowMotionManager;
    public DialogManager dialogManager;
    public GameTipManager gameTipManager;
    public ChallengeManager challengeManager;    
    public StoryManager storyManager;
    public TransactionManager transactionManager;    
    public Text3DManager text3DManager;
    public AnnouncerScript announcer;
    public MusicManager musicManager;
    public DialogCharacters dialogCharacters;
    public StatisticsManager statisticsManager;
    public PlayerPublic playerPublic;
    public AIDifficultyManager aidifficultyManager;
    public WorldMap worldMap;
    public AudioListener audioListener;
    public GameObject musicManagerPrefab;

    [HideInInspector]
    public Texture2D playerCircle;
    [HideInInspector]
    public Texture2D playerCircleFull;
    [HideInInspector]
    public Texture2D blackFade;

    [Header("Objects")]
    public bool paused;
    public bool debugMenu;
    public GameObject apexPathObj;
    public GameObject AIMOVETO;
    [HideInInspector] public PlayerMove lastDead;

    //Story variables
    public bool inStoryMode = false;
    public bool singlePlayer = false;
    public PlayerMove singlePlayerPlayer;
    public GameObject singlePlayerIndicator;
    [Header("")]
    public OptionsVideo optionsVideo;
    /// <summary>
    /// 0 or 1: the Characters slot currently under human control in single-player story mode.
    /// ChangeSinglePlayer flips it, and SinglePlayerShuffle puts that slot's player first in team
    /// 1.
    /// </summary>
    int singlePlayerInt = 0;

    //3D DATA
    public Transform levelColliders;
    public int currentGameProgression;
    bool debugGodMode;
    bool debugBallCannon;
    public bool randomLevel;    

    //Alpha shader for multiwrite
    public Shader alphaShader;

    /// <summary>
    /// The path is opened with looping on, so the clip repeats until StopVideo is called.
    /// </summary>
    public void PlayVideo(string s) {        
        mediaPlayer.m_Loop = true;
        mediaPlayer.m_VideoPath = s;
        mediaPlayer.OpenVideoFromFile();
    }
    public void StopVideo() {
        mediaPlayer.Stop();
    }


    /// <summary>
    /// Reuses a MusicManager already in the scene, for example one from an earlier scene, and
    /// instantiates the prefab only when none is found.
    /// </summary>
    void Awake() {
        gameManager = this;
        musicManager = FindObjectOfType(typeof(MusicManager)) as MusicManager;
        if (musicManager == null) {
            musicManager = (Instantiate(musicManagerPrefab, Vector3.zero, Quaternion.identity) as GameObject).GetComponent<MusicManager>();
        }
        alphaShader = Shader.Find("Priritix/AlphaVertexLitZ");                
    }

    /// <summary>
    /// Draws the debug panel at the right edge of the screen with immediate-mode GUI. Each button
    /// is 30 pixels high, and buttonoffset grows by 33 per row, so rows stack with a 3 pixel gap.
    /// Rows that appear conditionally, such as the dual-camera focus buttons, push every later row
    /// down.
    /// </summary>
    void OnGUI() {
        if (debugMenu) {
            GUI.Label(new Rect(Screen.width - 175, 10, 100, 50), "Priritix! Debug\n" + storyDifficulty);
            int buttonoffset = 60;            
            if (GUI.Button(new Rect(Screen.width - 175, buttonoffset, 150, 30), "Text on " + textOn.ToString())) { textOn = !textOn; }
            buttonoffset += 33;
            if (GUI.Button(new Rect(Screen.width - 175, buttonoffset, 150, 30), "Events on " + hazardsOn.ToString())) { hazardsOn = !hazardsOn; }
            buttonoffset += 33;
            if (GUI.Button(new Rect(Screen.width - 175, buttonoffset, 150, 30), "Music on " + musicOn.ToString()) && musicManager) { musicOn = !musicOn; musicManager.ToggleMute(); }
            buttonoffset += 33;
            if (GUI.Button(new Rect(Screen.width - 175, buttonoffset, 150, 30), "SloMo on " + slowMotionManager.canSlow.ToString())) { slowMotionManager.canSlow = !slowMotionManager.canSlow; }
            buttonoffset += 33;
            // Turning AI debug on shows the AI target object, the path grid and each player's path
            // display. It also disables the text camera and the camera's slerp; turning it off
            // reverses all of these.
            if (GUI.Button(new Rect(Screen.width - 175, buttonoffset, 150, 30), "AI Debug on " + AIdebugMode.ToString())) {
                AIdebugMode = !AIdebugMode;
                AIMOVETO.SetActive(AIdebugMode);
                CameraScript.cameraScript.TextCamera.enabled = !AIdebugMode;
                CameraScript.cameraScript.slerp = !AIdebugMode;
                if (apexPathObj) {
                    apexPathObj.GetComponent<Apex.Debugging.GridVisualizer>().drawAlways = AIdebugMode;
                }


                for (int i = 0; i < Characters.Count; i++) {
                    if (Characters[i]) {
                        Characters[i].AIscript.playerApex.ShowApex(AIdebugMode);
                    }
                }
            }
            buttonoffset += 33;
            if (GUI.Button(new Rect(Screen.width - 175, buttonoffset, 150, 30), "Dualscreen on " + CameraScript.cameraScript.dualCameraOn.ToString())) {
                CameraScript.cameraScript.ToggleDualCamera();
            }
            buttonoffset += 33;
            if (CameraScript.cameraScript.dualCameraOn) {
                // Runs one step past the last character so the final row is a button that clears
                // the dual camera's target. Empty slots get no button, so focus labels keep their
                // slot number, for example P3 when slot 2 is filled.
                for (int i = 0; i < Characters.Count + 1; i++) {
                    if (i == Characters.Count) {
                        if (GUI.Button(new Rect(Screen.width - 125, buttonoffset, 100, 30), "Focus NONE")) {
                            CameraScript.cameraScript.dualCamera.GetComponent<MovieScript>().target = null;
                        }
                        buttonoffset += 33;

                    }
                    else if (Characters[i]) {
                        if (GUI.Button(new Rect(Screen.width - 125, buttonoffset, 100, 30), "Focus P" + (i + 1))) {
                            CameraScript.cameraScript.dualCamera.GetComponent<MovieScript>().target = Characters[i].transform;
                        }
                        buttonoffset += 33;
                    }
                }            
            }
            if (GUI.Button(new Rect(Screen.width - 175, buttonoffset, 150, 30), "Reset Story + Unlocks")) {
                MenuManager.menuManager.RestStoryProgression();
            }
            buttonoffset += 33;
            if (GUI.Button(new Rect(Screen.width - 175, buttonoffset , 150, 30), "Reset Achievements")) {
                AchievementManager.achievementManager.ResetArchivements();
            }
            buttonoffset += 33;
            if (GUI.Button(new Rect(Screen.width - 175, buttonoffset, 150, 30), "Show Achievements")) {
                AchievementManager.achievementManager.debugShowAchievements = !AchievementManager.achievementManager.debugShowAchievements;
            }

            buttonoffset += 33;
            if (GUI.Button(new Rect(Screen.width - 175, buttonoffset, 150, 30), "Unlock all Characters")) {
                for (int i = 0; i < MenuManager.menuManager.gameProgression.unlocks.Count; i++) {
                    MenuManager.menuManager.gameProgression.unlocks[i] = true;
                }
            }

            buttonoffset += 33;
            if (GUI.Button(new Rect(Screen.width - 175, buttonoffset, 150, 30), "Unlock all Slot1")) {
                // Covers the first 12 entries of slot 0's locked and played lists, so those lists
                // must hold at least 12 entries.
                for (int i = 0; i < 12; i++) {
                    MenuManager.menuManager.gameProgression.slots[0].locked[i] = false;
                    MenuManager.menuManager.gameProgression.slots[0].played[i] = true;
                }
            }

            buttonoffset += 33;
            buttonoffset += 33;
            if (GUI.Button(new Rect(Screen.width - 175, buttonoffset, 150, 30), "Force Draw")) {
                // Kills every standing player at once. With nobody left alive, HandleAliveAndRound
                // and EndRound count zero survivors and the round ends as a tie.
                for (int i = 0; i < Characters.Count; i++) {
                    if (Characters[i] && !Characters[i].ragdoll) {
                        Characters[i].playerShoot.Die(Characters[i], null, true, PlayerMove.KillSound.NONE);
                    }
                }
            }

            buttonoffset += 33;
            if (GUI.Button(new Rect(Screen.width - 175, buttonoffset, 150, 30), "TEMP show credits")) {
                transactionManager.ShowCredits();
            }

            buttonoffset += 66;
            if (GUI.Button(new Rect(Screen.width - 175, buttonoffset, 150, 30), "IDDQD " + debugGodMode)) {
                debugGodMode = !debugGodMode;
                // Affects slots 0 and 1 only. It toggles story invulnerability and story triggers,
                // and adds or removes an accessory as a visual marker.
                for (int i = 0; i < 2; i++) {
                    if (Characters[i]) {
                        Characters[i].storyInvulnerable = debugGodMode;
                        Characters[i].storyTriggerOff = debugGodMode;
                        if (debugGodMode) {
                            Characters[i].animatorObj.GetComponent<PlayerVisuals>().AddAccessory(25, true, false);
                        }
                        else {
                            Characters[i].animatorObj.GetComponent<PlayerVisuals>().RemoveAccesory();
                        }
                    }
                }
            }

            buttonoffset += 33;
            if (GUI.Button(new Rect(Screen.width - 175, buttonoffset, 150, 30), "IDDKFA " + debugBallCannon)) {
                debugBallCannon = !debugBallCannon;
                for (int i = 0; i < 2; i++) {
                    if (Characters[i]) {
                        Characters[i].playerShoot.ballCannon = debugBallCannon;
                    }
                }
            }

            buttonoffset += 33;
            if (challengeManager.IsChallengeInProgress()) {
                if (GUI.Button(new Rect(Screen.width - 175, buttonoffset , 150, 30), "Skip Challenge")) {
                    challengeManager.SkipChallenge();
                }
            }
            buttonoffset += 33;
        }
    }

    /// <summary>
    /// The world map uses a short shadow distance of 10, while levels use 70.
    /// </summary>
    public void SetShadowDistance(bool worldMap) {        
        if (worldMap) {
            QualitySettings.shadowDistance = 10f;
        }
        else {
            QualitySettings.shadowDistance = 70f;
        }
    }
    
    //Awake on level change
    void Start() {
        // Creates the ScreenShots preference with 0 on first run, so later reads of that key find
        // a value.
        if (!PlayerPrefs.HasKey("ScreenShots")) {
            PlayerPrefs.SetInt("ScreenShots", 0);
        }

        //Prevent instance conflict from last game
        Box.boxes = new List<Box>();
        // Static fields keep their contents across scene loads, so these registries are replaced
        // with empty lists here.
        Slippery.activeSlippery = new List<Slippery>();
        PathAvoid.pathAvoidList = new List<PathAvoid>();
        PathAvoid.pathJumpFrom = new List<PathAvoid>();
        PlayerEventAI.playerEvents = new List<PlayerEventAI>();

        for (int i = 0; i < 6; i++) {
            Characters.Add(null);
        }

        // Resets time scale and fixed step to their defaults, because a slow-motion effect or a
        // pause may have changed them before the scene was reloaded.
        GameInstanceHitSound = transform.FindChild("GameInstanceHitSound").GetComponent<AudioSource>();
        Time.timeScale = 1;
        Time.fixedDeltaTime = 0.02f; //Make sure there is no wierdness in the physics

        if (musicManager) {
            musicManager.ResetPitch();
            // A non-null replay means this scene was reloaded to replay a match. In that case the
            // menu music and the random startup level are skipped, and Update's first frame runs
            // ReplayMatch instead.
            if (replay == null) {
                musicManager.PlayMenuMusic();
            }
        }

        if (replay == null) {
            // Random.Range with int bounds excludes the upper bound, so the startup level is 0, 1
            // or 2.
            StartCoroutine(ChangeLevel(UnityEngine.Random.Range(0, 3), true));
        }
        #region online testing
        PriritixAndroidHandler.instance.SignIn();
        #endregion
    }

    /// <summary>
    /// Works out the next level, unloads the current one, loads the new scene additively, and then
    /// enables it. With newLevel -1 it advances by one and wraps after 4. For example,
    /// currentLevelInt 4 gives 5, which becomes 0 and loads scene index 3. If the target equals the
    /// loaded level it returns at once. The coroutine finishes only after currentLevel has been
    /// assigned a non-null level, which this method does not do itself.
    /// </summary>
    public IEnumerator ChangeLevel(int newLevel = -1, bool startUp = false) {
        int nextLevel = currentLevelInt + 1;
        if (newLevel != -1) {
            nextLevel = newLevel;
        }        

               
        if (nextLevel > 4) {
            nextLevel = 0;
        }
        
        if (nextLevel == currentLevelInt && currentLevel != null) {
            yield break;
        }
        currentLevelInt = nextLevel;

        if (currentLevel) {
            currentLevel.DisableLevel();
            Destroy(currentLevel.gameObject);            
        }
        // The yields give the Destroy call time to take effect before unused assets are unloaded
        // and the garbage collector runs, so the old level's memory can be reclaimed before the
        // new scene loads.
        yield return 0;
        Resources.UnloadUnusedAssets();
        yield return 0;
        yield return 0;
        System.GC.Collect();

        currentLevel = null;

        Application.backgroundLoadingPriority = ThreadPriority.Low;
        // Level index n maps to build scene n + 3.
        AsyncOperation async = Application.LoadLevelAdditiveAsync(nextLevel + 3);

        // Polls each frame until currentLevel becomes non-null. Everything after this point,
        // including hazards and crosshairs, depends on the new level object.
        while (currentLevel == null) {
            yield return 0;
        }

        yield return 0;
        yield return 0;
        System.GC.Collect();
        currentLevel.EnableLevel();
        // Level 2 is cast to Level_Beach here, and only at startup are its close surfboards
        // removed.
        if (currentLevelInt == 2 && startUp) {
            (currentLevel as Level_Beach).RemoveCloseSurfBoards();
        }


        
        UpdateCrosshairAndHazards();
    }

    /// <summary>
    /// Rebuilds the match stored in replay. It sets team mode and the random-level flag, loads the
    /// saved level, and respawns each recorded slot with its AI flag, team, character and
    /// difficulty. It then hides the menu, waits for any running transition to end, and starts a
    /// match to the saved points total.
    /// </summary>
    IEnumerator ReplayMatch() {
        SetTeamMode(replay.teamMode);        
        randomLevel = replay.randomLevel; //LAST because: randomLevel overwrites currentLevel
        yield return StartCoroutine(ChangeLevel(replay.level, false));

        if (gameManager.challengeManager.currentChallenge == null) {
            AchievementManager.achievementManager.StartOnLevel(replay.level);
        }


        for (int i = 0; i < replay.playerTeams.Count; i++) {
            // SetReplay writes -2 for empty slots, so only slots that held a player are respawned,
            // and each keeps its original slot number i + 1.
            if (replay.playerTeams[i] > -2) {
                SpawnPlayer(i + 1, replay.playerAI[i], replay.playerTeams[i], replay.playerCharacter[i], replay.playerAIDifficulty[i]);
            }
        }

        yield return new WaitForFixedUpdate();
        MenuManager.menuManager.SetBlurOffAfter();
        MenuManager.menuManager.SetMenuManager(false);

        while (transactionManager.isTransactionInProgress()) {
            yield return 0;
        }
        PlayPriritix(replay.pointsToWin);
    }

    /// <summary>
    /// Resets each player's crosshair position, then switches each level hazard on or off from the
    /// match options for this level. Those option lists are indexed first by level and then by
    /// hazard, so they must hold an entry for every hazard of the current level.
    /// </summary>
    void UpdateCrosshairAndHazards() {
        for (int i = 0; i < Characters.Count; i++) {
            if (Characters[i]) {
                Characters[i].crossHair.GetComponent<CrosshairScript>().SetCrossHairPos();
            }
        }
        for (int i = 0; i < currentLevel.levelHazards.Count; i++) {
            currentLevel.levelHazards[i].enabled = Options.currentMatchOptions.levelHazardsOn[currentLevelInt][i];
        }
        InstantiateHazards();
    }

    /// <summary>
    /// Gives the crosshair back after wait seconds of scaled time, or sooner if the spawned
    /// instance reports that it has ended. If the round ended meanwhile, the crosshair stays off.
    /// </summary>
    IEnumerator CrosshairWait(PlayerMove player, float wait, GameInstance instance) {
        float timer = 0;
        while (timer < wait) {
            if (instance.ended) {
                break;
            }
            yield return 0;
            timer += Time.deltaTime;
        }
        if (!roundEnded) {
            player.SetCrossHair(true);
            player.lastEvent = Time.time;
        }
    }

    /// <summary>
    /// Climbs to the root transform, since the GameInstance component sits on the root of whatever
    /// was hit. A random hit sound plays only if the shared source is silent, so overlapping hits
    /// do not cut each other off. The hit text is shown only when it is not empty.
    /// </summary>
    public void PlayGameInstanceHit(GameObject gameInstance, Vector3 textPosition) {
        Transform parent = gameInstance.transform;
        while (parent.parent != null) {
            parent = parent.parent;
        }
        if (parent.GetComponent<GameInstance>()) {
            GameInstance instanceScript = parent.GetComponent<GameInstance>();
            if (!GameInstanceHitSound.isPlaying && instanceScript.hitSounds.Count > 0) {
                GameInstanceHitSound.clip = instanceScript.hitSounds[UnityEngine.Random.Range(0, instanceScript.hitSounds.Count)];
                GameInstanceHitSound.Play();
            }
            if (instanceScript.hitText != string.Empty) {
                textmanager.SpawnText(textPosition, 
                    LanguageManager.languageManager.GetChallengeHit(instanceScript.hitText));
            }
        }
    }

    /// <summary>
    /// Spawns the hazard with index hazardID for a shot at the given angle. The &amp;&amp; binds
    /// tighter than ||, so force bypasses both the hazardsOn and roundEnded checks; forced spawns
    /// also skip the crosshair rotation. In team mode each shot appends the shooter to its team
    /// queue and drops the head, and the new head gets the crosshair back. For example, [A, B] with
    /// A shooting becomes [B, A], and B gets the crosshair. It returns null when nothing is
    /// spawned.
    /// </summary>
    public GameObject InstantiatePlayerHazard(float angle, int hazardID, PlayerMove shooterObj, bool replay, bool force = false) {
        PlayerMove crossobj = null;
        if (!force) {
            if (teamMode) {
                teamShooter[shooterObj.playerTeam].Add(shooterObj);
                teamShooter[shooterObj.playerTeam].RemoveAt(0);
                crossobj = teamShooter[shooterObj.playerTeam][0].GetComponent<PlayerMove>();
            }
            else {
                crossobj = shooterObj;
            }
        }

        //SPAWNS
        if (force || hazardsOn && !roundEnded) {
            GameObject instance = hazardSpawnerObjs[hazardID].GetComponent<InstanceSpawnScript>().SpawnInstance(angle, shooterObj.gameObject);
            if (!force) {
                StartCoroutine(CrosshairWait(crossobj, hazardSpawnerObjs[hazardID].GetComponent<InstanceSpawnScript>().waitForNextEvent, instance.GetComponent<GameInstance>()));
            }
            return instance;
        }
        return null;
    }

    /// <summary>
    /// Picks a random spawner index that differs from lastInstance by rerolling on a repeat. With a
    /// single spawner the reroll is skipped, because it would never end, so index 0 can repeat.
    /// </summary>
    public int GetRandomHazard(int lastInstance) {
        int hazard = UnityEngine.Random.Range(0, hazardSpawnerObjs.Count);
        if (hazardSpawnerObjs.Count > 1) {
            while (hazard == lastInstance) {
                hazard = UnityEngine.Random.Range(0, hazardSpawnerObjs.Count);
            }
        }
        return hazard;
    }

    /// <summary>
    /// Rebuilds the hazard spawners from the current level's spawn prefabs. During a challenge
    /// every prefab is instantiated but hazardsOn is forced off. In a match only the prefabs
    /// enabled in the options for this level are used, and hazardsOn ends up false if none are.
    /// </summary>
    void InstantiateHazards() {
        if (challengeManager.currentChallenge) {
            hazardsOn = false; //Just to make sure
        }
        else {
            hazardsOn = true;
        }

        //destroy old objects
        for (int i = 0; i < hazardSpawnerObjs.Count; i++) {
            Destroy(hazardSpawnerObjs[i]);
        }
        hazardSpawnerObjs = new List<GameObject>();

        int levelint = currentLevelInt;
        for (int i = 0; i < currentLevel.GetComponent<Level>().spawnInstances.Count; i++) {
            if (challengeManager.currentChallenge) { //for challenge
                hazardSpawnerObjs.Add(Instantiate(currentLevel.GetComponent<Level>().spawnInstances[i], new Vector3(0, 0, 0), Quaternion.identity) as GameObject);
            }
            else if (Options.currentMatchOptions.levelEventsOn[levelint][i]) { //for match
                hazardSpawnerObjs.Add(Instantiate(currentLevel.GetComponent<Level>().spawnInstances[i], new Vector3(0, 0, 0), Quaternion.identity) as GameObject);
            }
        }
        if (hazardSpawnerObjs.Count == 0) {
            hazardsOn = false;
        }
    }

    /// <summary>
    /// Starts at slot 2, so the first two slots are kept even when they are AI. Each removed
    /// player's indicator, move-out object and crosshair are destroyed along with it, and all
    /// special characters are cleared. AI lists are then refreshed so remaining AIs drop the
    /// removed players as enemies.
    /// </summary>
    public void RemoveAllAI() {
        for (int i = 2; i < Characters.Count; i++) {
            if (Characters[i] && Characters[i].IsAI) {
                Destroy(Characters[i].colorIndicator);
                Destroy(Characters[i].moveOutObject);
                Destroy(Characters[i].crossHair);
                Destroy(Characters[i].gameObject);
                Characters[i] = null;
            }
        }

        for (int i = 0; i < CharactersSpecial.Count; i++) {
            if (CharactersSpecial[i]) {
                Destroy(CharactersSpecial[i].colorIndicator);
                Destroy(CharactersSpecial[i].moveOutObject);
                Destroy(CharactersSpecial[i].crossHair);
                Destroy(CharactersSpecial[i].gameObject);
            }
        }
        CharactersSpecial = new List<PlayerMove>();
        UpdateAILists();
    }

    /// <summary>
    /// Tears down the two story players. It then creates a fresh PlayerPublic and resets the level
    /// and scoreboard, so currentLevel must be loaded when this is called.
    /// </summary>
    public void RemoveStoryPlayers() {
        for (int i = 0; i < 2; i++) {
            if (Characters[i]) {
                Characters[i].DestroyPlayer();
            }
        }
        ResetPlayerPublic();
        currentLevel.ResetLevel();
        ResetScoreBoardVisuals();
        inStoryMode = false;
    }

    /// <summary>
    /// Replaces the playerPublic reference with a newly instantiated copy of the prefab and
    /// initialises it.
    /// </summary>
    public void ResetPlayerPublic() {
        GameObject player = Instantiate(playerPublicPrefab, Vector3.zero, Quaternion.identity) as GameObject;
        playerPublic = player.GetComponent<PlayerPublic>();
        playerPublic.Instantiate();
    }
    
    /// <summary>
    /// Puts a player into AI-driven, non-colliding, unstunned state without a ball. It is used
    /// while players are moved to start positions between rounds and after a win.
    /// </summary>
    void DisablePlayer(PlayerMove player) {
        player.playerShoot.RemoveBall();
        player.AIOverwrite = true;
        player.AIscript.gameObject.SetActive(true);
        player.AIscript.nearEnemies = new List<PlayerMove>();
        player.SetCollider(false);
        player.SetStunned(false, 0);
    }

    public void ResetRunin() {
        runIn = false;
    }

    /// <summary>
    /// Starts the countdown only after a run-in has happened and every present player can move.
    /// Otherwise it hands off to a run-in with resetAll false, which moves in only the players
    /// still disabled; when that run-in finishes it calls this method again. Ball spawning is
    /// enabled and the balls reset before the round, and roundEnded is cleared so hazards and
    /// scoring become active.
    /// </summary>
    void StartCountDown() {
        for (int i = 0; i < Characters.Count; i++) {
            if (Characters[i] && !Characters[i].playerMoveEnabled) {
                runIn = false;
            }
        }

        if (!runIn) {
            SendPlayersInd(false, null, false);
            return;
        }

        CameraScript.cameraScript.StartShake();
        gameMode = GameMode.Match;
        ballmanager.ToggleBallSpawn(true);
        starting = true;
        moveToStartPos = true;
        AIDifficultyManager.instance.FindMostPoints();        
        CameraScript.cameraScript.enabled = true;

        for (int i = 0; i < Characters.Count; i++) {
            if (Characters[i] != null) {
                Characters[i].ShowColorIndicator(3);
                DisablePlayer(Characters[i]);
            }
        }
        ballmanager.ToggleBallSpawn(true);

        ballmanager.ResetBalls();

        roundEnded = false;
        lastNutHit = true;
        StartCoroutine(PlayLevelMusic());
        StartCoroutine(HandleCoundDown());
    }

    /// <summary>
    /// Waits 0.2 seconds and then plays the track for the current level. Tracks are numbered from
    /// 1, so level 0 plays track 1.
    /// </summary>
    IEnumerator PlayLevelMusic() {
        yield return new WaitForSeconds(0.2f);
        if (musicManager) {
            musicManager.PlayLevelMusic(currentLevelInt + 1);
        }
    }

    public void SetTeamMode(bool active) {
        teamMode = active;
    }

    /// <summary>
    /// Lays out the level scoreboard. In team mode, the color boxes for used teams take their team
    /// color, and boxes shift left when team 0 or team 1 is missing. Each unused box and score
    /// among the six is hidden, and the TeamBattle marker is shown. In free-for-all, each filled
    /// slot's box takes that player's color, and empty slots are hidden.
    /// </summary>
    public void SetScoreBoard() {
        ResetScoreBoardVisuals();
        DivideTeams();
        if (teamMode) {
            List<int> usedTeams = new List<int>();
            if (team1.Count > 0) { usedTeams.Add(0); }
            if (team2.Count > 0) { usedTeams.Add(1); }
            if (team3.Count > 0) { usedTeams.Add(2); }
            foreach (int i in usedTeams) {
                currentLevel.playerScores[0].transform.parent.FindChild("Box" + i).gameObject.GetComponent<Renderer>().material.SetColor("_Color", PlayerPublic.playerPublic.clothesColorTeam[i]);
            }
            //Efficiency my ass (set positions)
            if (usedTeams.Contains(2) && !usedTeams.Contains(0)) {
                currentLevel.playerScores[0].transform.parent.FindChild("Box2").gameObject.transform.position = currentLevel.playerScores[0].transform.parent.FindChild("Box1").gameObject.transform.position;
                currentLevel.playerScores[0].transform.parent.FindChild("Box1").gameObject.transform.position = currentLevel.playerScores[0].transform.parent.FindChild("Box0").gameObject.transform.position;
                currentLevel.playerScores[2].gameObject.transform.position = currentLevel.playerScores[1].gameObject.transform.position;
                currentLevel.playerScores[1].gameObject.transform.position = currentLevel.playerScores[0].gameObject.transform.position;
            }
            // With teams 0 and 2 present, team 2's box and score move into the second place.
            if (usedTeams.Contains(2) && !usedTeams.Contains(1)) {
                currentLevel.playerScores[0].transform.parent.FindChild("Box2").gameObject.transform.position = currentLevel.playerScores[0].transform.parent.FindChild("Box1").gameObject.transform.position;
                currentLevel.playerScores[2].gameObject.transform.position = currentLevel.playerScores[1].gameObject.transform.position;
            }
            for (int i = 0; i < 6; i++) {
                if (!usedTeams.Contains(i)) {
                    currentLevel.playerScores[0].transform.parent.FindChild("Box" + i).gameObject.SetActive(false);
                    currentLevel.playerScores[i].gameObject.SetActive(false);
                }
            }
            currentLevel.playerScores[0].transform.parent.FindChild("TeamBattle").gameObject.SetActive(true);
        }
        else {
            for (int i = 0; i < 6; i++) {
                if (Characters[i]) { //Playercolor
                    currentLevel.playerScores[0].transform.parent.FindChild("Box" + i).gameObject.GetComponent<Renderer>().material.SetColor("_Color", Characters[i].playerColor);
                }
                else {//Else
                    currentLevel.playerScores[0].transform.parent.FindChild("Box" + i).gameObject.SetActive(false);
                    currentLevel.playerScores[i].gameObject.SetActive(false);
                }
            }
            currentLevel.playerScores[0].transform.parent.FindChild("TeamBattle").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows all six score entries and binds each to its "BoxN" object the first time it has none.
    /// It then hides the team marker and zeroes every score, so a later SetScoreBoard starts from a
    /// full, empty board.
    /// </summary>
    public void ResetScoreBoardVisuals() {
        for (int i = 0; i < 6; i++) {
            currentLevel.playerScores[i].gameObject.SetActive(true);       
            if (!currentLevel.playerScores[i].colorBox) {
                currentLevel.playerScores[i].SetColorBox(currentLevel.playerScores[0].transform.parent.FindChild("Box" + i).gameObject);
            }
            currentLevel.playerScores[i].colorBox.SetActive(true);
        }
        currentLevel.playerScores[0].transform.parent.FindChild("TeamBattle").gameObject.SetActive(false);
        ResetScoreBoard();
    }

    /// <summary>
    /// Zeroes both the level's six score entries and the scores on each transaction point screen.
    /// </summary>
    public void ResetScoreBoard() {
        for (int i = 0; i < 6; i++) {
            currentLevel.playerScores[i].ResetScore();
        }

        for (int i = 0; i < transactionManager.PointScreens.Count; i++) {
            transactionManager.PointScreens[i].score.ResetScore();
        }
    }

    /// <summary>
    /// Starts a match to the given number of points. It resets match state and applies hazards,
    /// then places players by team or in a circle before the VS screen runs. A changeLevel other
    /// than -1 is loaded once the VS screen is up.
    /// </summary>
    public void PlayPriritix(int points, int changeLevel = -1) {
        if (musicManager) {
            musicManager.MenuMusicFadeTo(0f, 1f, 0.75f);
            musicManager.ResetLevelMusic();
        }
        UpdateCrosshairAndHazards();
        gameMode = GameMode.Match;
        ballKills = true;
        gameWon = false;
        round = 0;
        pointsToWin = points;
        matchStartTime = Time.timeSinceLevelLoad;

        if (teamMode) {
            DivideTeams();
            ShuffleTeamPosition();
        }
        else {
            SetFreePosition();
        }

        //OPEN & START VS SCREEN
        StartCoroutine(StartPriritix(changeLevel));
               // StartPriritix has already run up to its first yield by this point, so the VS
               // screen is shown before time scale is reset. Its own wait uses unscaled time.
               Time.timeScale=1;
    }

    /// <summary>
    /// Shows the VS screen and waits one second of unscaled time, so the wait also works at time
    /// scale 0. It then switches level if asked and starts the level music. The scoreboard is built
    /// at the transition's midway point, while the screen is covered, and the countdown starts once
    /// the transition has finished.
    /// </summary>
    IEnumerator StartPriritix(int changelevel) {
        transactionManager.ShowVS();        
        float timeScaleWaitTimer = 0;

        while (timeScaleWaitTimer < 1) {
            yield return 0;
            timeScaleWaitTimer += Time.unscaledDeltaTime;
        }        

        if (changelevel != -1) {
            StartCoroutine(ChangeLevel(changelevel));
        }

        if (musicManager) {
            musicManager.PlayLevelMusic(currentLevelInt + 1);
        }

        while (!transactionManager.isTransactionMidway()) {
            yield return 0;
        }

        SetScoreBoard();

        while (transactionManager.isTransactionInProgress()) {
            yield return 0;
        }
        StartCountDown();
        yield return 0;
    }

    /// <summary>
    /// Rebuilds the three team lists from the filled slots' playerTeam values. A team other than 0
    /// to 2 is only logged. teams becomes 3 when all three lists are non-empty and 2 otherwise,
    /// including when two of them are empty. InstaniateTeam uses this count to split the arena into
    /// sectors.
    /// </summary>
    public void DivideTeams() {
        if (teamMode) {
            team1 = new List<int>();
            team2 = new List<int>();
            team3 = new List<int>();

            for (int i = 0; i < Characters.Count; i++) {
                if (Characters[i] != null) {
                    switch (Characters[i].playerTeam) {
                        case 0:
                            team1.Add(Characters[i].playerIndex);
                            break;
                        case 1:
                            team2.Add(Characters[i].playerIndex);
                            break;
                        case 2:
                            team3.Add(Characters[i].playerIndex);
                            break;
                        default:
                            Debug.Log("Player has no team!");
                            break;
                    }
                }
            }

            if (team3.Count == 0 || team1.Count == 0 || team2.Count == 0) {
                teams = 2;
            }
            else {
                teams = 3;
            }
        }
    }

    public void SendPlayersInd(bool challengeMode, List<PlayerMove> runInCharacters = null, bool resetAll = true) {
        StartCoroutine(RunIn(challengeMode, runInCharacters, resetAll));
    }

    /// <summary>
    /// Moves players into the arena one after another. With exactly two move-in points, each player
    /// is placed on the first point and tweened to the second; otherwise the player follows the
    /// whole path at double speed. When the tween completes, iTween calls EnablePlayerMove in
    /// challenge mode or MoveToStartPos in a match on the player object. Players who are already
    /// enabled are sent straight to their start position, unless resetAll is set or this is a
    /// challenge.
    /// </summary>
    IEnumerator RunIn(bool challengeMode, List<PlayerMove> runInCharacters = null, bool resetAll= true) {        
        runIn = true;
        if (!challengeMode) {
            moveToStartPos = true;
            starting = true;
        }
        float wait = 0f;

        if (runInCharacters == null) {
            runInCharacters = Characters;
        }

        for (int i = 0; i < runInCharacters.Count; i++) {
            PlayerMove runinCharacter = null;
            if (runInCharacters[i]) {
                runinCharacter = runInCharacters[i];

                if (resetAll || !runinCharacter.playerMoveEnabled) {
                    runinCharacter.DisablePlayerMove();
                    runinCharacter.playerAnimator.Run();                    
                    if (currentLevel.moveInPositions.Count == 2) {
                        runInCharacters[i].transform.position = currentLevel.moveInPositions[0];
                        if (challengeMode) {
                            iTween.MoveTo(runInCharacters[i].gameObject,
                                iTween.Hash("position", currentLevel.moveInPositions[1], "speed", runinCharacter.speed, "delay", wait + 0.3f,
                                    "orienttopath", true, "easetype", iTween.EaseType.linear, "oncomplete", "EnablePlayerMove", "oncompletetarget", runInCharacters[i].gameObject));
                        }
                        else {
                            iTween.MoveTo(runInCharacters[i].gameObject,
                                iTween.Hash("position", currentLevel.moveInPositions[1], "speed", runinCharacter.speed, "delay", wait + 0.3f,
                                    "orienttopath", true, "easetype", iTween.EaseType.linear, "oncomplete", "MoveToStartPos", "oncompletetarget", runInCharacters[i].gameObject));
                        }
                    }
                    else {
                        if (challengeMode) {
                            iTween.MoveTo(runInCharacters[i].gameObject,
                                iTween.Hash("path", currentLevel.moveInPositions.ToArray(), "movetopath", false, "speed", runinCharacter.speed * 2, "delay", wait,
                                    "orienttopath", true, "easetype", iTween.EaseType.linear, "oncomplete", "EnablePlayerMove", "oncompletetarget", runInCharacters[i].gameObject));
                        }
                        else {
                            iTween.MoveTo(runInCharacters[i].gameObject,
                                iTween.Hash("path", currentLevel.moveInPositions.ToArray(), "movetopath", false, "speed", runinCharacter.speed * 2, "delay", wait,
                                    "orienttopath", true, "easetype", iTween.EaseType.linear, "oncomplete", "MoveToStartPos", "oncompletetarget", runInCharacters[i].gameObject));
                        }
                    }
                    // Staggers the next player's start. A human adds 0.55 seconds; an AI with base
                    // speed 0.8 adds 0.55 + (1 − 0.8) × 5 = 1.55 seconds.
                    wait += 0.55f + (runinCharacter.IsAI ? (1f - runinCharacter.AIscript.difficulty.baseSpeed) * 5 : 0);
                }
                else if (!challengeMode){
                    runinCharacter.MoveToStartPos();
                }                
            }
        }
        
        // If anyone ran in, the door stays open for the total stagger plus one second. After one
        // more second a match restarts the countdown; challenges do not.
        if (wait > 0) {
            currentLevel.EnterArena();
            currentLevel.OpenDoor();
        }
        yield return new WaitForSeconds(wait + 1f);
        if (wait > 0) {
            currentLevel.CloseDoor();
        }
        yield return new WaitForSeconds(1f);
        if (!challengeMode) {
            StartCountDown();
        }
    }

    /// <summary>
    /// Starts a challenge round: it fades out the menu music, applies hazards for the current
    /// level, and runs every player in with challenge completion callbacks. No countdown follows.
    /// </summary>
    public void PlayChallenge() {
        if (musicManager) {
            musicManager.MenuMusicFadeTo(0f, 1f, 0.75f);
        }
        gameMode = GameMode.Challenge;
        UpdateCrosshairAndHazards();
        SendPlayersInd(true);
    }

    /// <summary>
    /// Sets up the two story players in team 0 with characters 0 and 1. Slot 1 is always human.
    /// Slot 2 is AI in single player and human in coop; in coop its control index becomes coopIndex
    /// + 1. Without coop both players are forced onto control index 1, and the AI scripts are
    /// marked as single-player story. Unless withoutStory is set, it also starts the story at the
    /// given child of the story manager and hides the menu.
    /// </summary>
    public void StartStory(int startIndex, bool coop, bool withoutStory = false) {
        inStoryMode = true;
        starting = true; //To hide hearts
        SetTeamMode(true);
        Options.currentMatchOptions.scoreMethod = Options.ScoreMethod.Winner;
        singlePlayer = !coop;
        
        singlePlayerPlayer = SpawnPlayer(1, false, 0, 0, -1, coop ? -1 : 1).GetComponent<PlayerMove>();
        SpawnPlayer(2, !coop, 0, 1, -1, coop ? -1 : 1);

        if (coop) {
            Characters[1].controlIndex = coopIndex + 1;
        }
        if (singlePlayer) {
            singlePlayerInt = 0;
            for (int i = 0; i < 2; i++) {
                Characters[i].AIscript.isSinglePlayerStory = true;
            }
        }

        for (int i = 0; i < 2; i++) {
            Characters[i].SetSwimsuit(false, 0);
        }

        SetCustomTexturesForStory();

        PlayerPublic.playerPublic.characters[0].uniqueClothes = PlayerPublic.playerPublic.characters[0].teamClothes[0];
        PlayerPublic.playerPublic.characters[1].uniqueClothes = PlayerPublic.playerPublic.characters[1].teamClothes[0];
        if (!withoutStory) {
            storyManager.StartStory(storyManager.transform.GetChild(startIndex).GetComponent<Story>());
            StartCoroutine(WaitToEnableOverworldPos(startIndex));
            MenuManager.menuManager.SetMenuManager(false, true, false, true);
            gameMode = GameMode.Challenge;
            
        }
    }

    /// <summary>
    /// Waits one second before switching the world map graphics to the story's start index.
    /// </summary>
    IEnumerator WaitToEnableOverworldPos(int startIndex) {
        yield return new WaitForSeconds(1f);
        worldMap.ChangeLevelGraphics(startIndex, true);
    }

    /// <summary>
    /// Copies each listed character's unique clothes into one of its team clothes or nude slots.
    /// This changes the shared PlayerPublic character data for as long as that object lives.
    /// </summary>
    void SetCustomTexturesForStory() {
        PlayerPublic.playerPublic.characters[10].teamClothes[2] = PlayerPublic.playerPublic.characters[10].uniqueClothes;
        PlayerPublic.playerPublic.characters[12].teamClothes[1] = PlayerPublic.playerPublic.characters[12].uniqueClothes;
        PlayerPublic.playerPublic.characters[14].teamClothes[2] = PlayerPublic.playerPublic.characters[14].uniqueClothes;
        PlayerPublic.playerPublic.characters[19].teamNude[2] = PlayerPublic.playerPublic.characters[19].uniqueClothes;
        PlayerPublic.playerPublic.characters[19].uniqueNude = PlayerPublic.playerPublic.characters[19].uniqueClothes;
        PlayerPublic.playerPublic.characters[38].teamNude[2] = PlayerPublic.playerPublic.characters[38].uniqueClothes;
        PlayerPublic.playerPublic.characters[53].teamClothes[2] = PlayerPublic.playerPublic.characters[53].uniqueClothes;
        PlayerPublic.playerPublic.characters[11].teamClothes[2] = PlayerPublic.playerPublic.characters[11].uniqueClothes;
    }

    /// <summary>
    /// Stopping the coroutine by name before starting it again restarts the pop animation instead
    /// of stacking runs. This works only while the string matches the coroutine's method name.
    /// </summary>
    public void SingleplayerIndicatorPop() {
        StopCoroutine("SingleplayerIndicatorPopIenumerator");
        StartCoroutine("SingleplayerIndicatorPopIenumerator");
    }

    /// <summary>
    /// Restarts the child animation, then springs the indicator to 1.5 times scale and back to 1.2.
    /// The tweens ignore time scale, but the 0.3 second wait between them does not.
    /// </summary>
    IEnumerator SingleplayerIndicatorPopIenumerator() {
        singlePlayerIndicator.transform.GetChild(0).GetComponent<Animation>().Stop();
        singlePlayerIndicator.transform.GetChild(0).GetComponent<Animation>().Play();
        LeanTween.cancel(singlePlayerIndicator);
        LeanTween.scale(singlePlayerIndicator, Vector3.one * 1.5f, 0.3f).setEase(LeanTweenType.easeSpring).setIgnoreTimeScale(true);
        yield return new WaitForSeconds(0.3f);
        LeanTween.scale(singlePlayerIndicator, Vector3.one * 1.2f, 0.3f).setEase(LeanTweenType.easeSpring).setIgnoreTimeScale(true);
    }

    public List<SoundScript> singleplayerReviceClip = new List<SoundScript>();

    /// <summary>
    /// Plays the revive clip with the given index unless a transition is in progress. The index
    /// must be within singleplayerReviceClip.
    /// </summary>
    public void PlayStoryRevive(int index) {
        if (!transactionManager.isTransactionInProgress()) {
            singleplayerReviceClip[index].PlaySound();
        }
    }

    /// <summary>
    /// Hands human control between story slots 0 and 1 in single player. Nothing happens during
    /// challenge index 11. The swap happens only if the slot receiving control is not ragdolled;
    /// otherwise the indicator is switched off. The receiving slot takes control index 1 and
    /// becomes non-AI, while the other becomes AI. Rumble moves with control when the previous
    /// player's index was set.
    /// </summary>
    public void ChangeSinglePlayer() {
        if (singlePlayer && Characters[0] && Characters[1]) {
            if (challengeManager.currentChallengeIndex == 11) {
                return;
            }
            if (singlePlayerInt == 0 && !Characters[1].ragdoll) {
                Characters[1].controlIndex = 1;
                singlePlayerPlayer = Characters[1];
                Characters[1].IsAI = false;
                Characters[1].AIOverwrite = false;
                Characters[0].IsAI = true;
                Characters[0].AIOverwrite = true;
                singlePlayerInt = 1;
                SingleplayerIndicatorPop();
                if (Characters[0].playerIndexSet) {
                    Characters[1].playerIndexSet = true;
                    Characters[1].rumble = true;
                    Characters[0].rumble = false;
                    Characters[1].StartRumble(0.1f, 1f);
                }
            }
            else if (singlePlayerInt == 1 && !Characters[0].ragdoll) {
                Characters[0].controlIndex = 1;
                singlePlayerPlayer = Characters[0];
                Characters[0].IsAI = false;
                Characters[0].AIOverwrite = false;
                Characters[1].IsAI = true;
                Characters[1].AIOverwrite = true;
                singlePlayerInt = 0;
                SingleplayerIndicatorPop();
                if (Characters[1].playerIndexSet) {
                    Characters[0].playerIndexSet = true;
                    Characters[0].rumble = true;
                    Characters[1].rumble = false;
                    Characters[0].StartRumble(0.1f, 1f);
                }
            }
            else {
                challengeManager.EnableSingleplayerIndicator(false);
            }
        }
    }

    public void StartDemoModeXXX() {
        demoMode = true;
        StartCoroutine(StartDemoIenumerator());
    }

    /// <summary>
    /// Builds a random AI-only showcase match. It picks level 0 to 4, then team mode with about 60%
    /// chance. Team mode uses six players in three teams (i % 3) half the time, and otherwise four
    /// or six players in two teams (i % 2), with four about two-thirds of the time. Free-for-all
    /// uses three to five players. Characters come from an eight-entry list without repeats, and
    /// difficulty is 2 or 3. The match is played to 3 points.
    /// </summary>
    IEnumerator StartDemoIenumerator() {        
        List<int> usablePlayers = new List<int>(){ 0, 1, 2, 3, 4, 5, 7, 8};        

        int newLevel = UnityEngine.Random.Range(0, 5);
        
        if (newLevel == 2) {
            currentLevel.swimsuit = true;
        }
        else {
            currentLevel.swimsuit = false;
        }


        yield return StartCoroutine(ChangeLevel(newLevel));

        yield return 0;
        if (UnityEngine.Random.Range(0f, 1f) > 0.4f) {

            SetTeamMode(true);
            if (UnityEngine.Random.Range(0f, 1f) > 0.5f) {
                int players = 6;
                for (int i = 0; i < players; i++) {
                    int randomPlayer = UnityEngine.Random.Range(0, usablePlayers.Count);    
                    SpawnPlayer(i + 1, true, i % 3, usablePlayers[randomPlayer], UnityEngine.Random.Range(2, 4));
                    usablePlayers.RemoveAt(randomPlayer);
                }
            }
            else {
                int players = UnityEngine.Random.Range(0f,1f) > 0.33f ? 4 : 6;
                for (int i = 0; i < players; i++) {
                    int randomPlayer = UnityEngine.Random.Range(0, usablePlayers.Count);
                    SpawnPlayer(i + 1, true, i % 2, usablePlayers[randomPlayer], UnityEngine.Random.Range(2, 4));
                    usablePlayers.RemoveAt(randomPlayer);
                }                
            }
        }
        else {
            SetTeamMode(false);
            int players = UnityEngine.Random.Range(3, 6);
            for (int i = 0; i < players; i++) {                
                int randomPlayer = UnityEngine.Random.Range(0, usablePlayers.Count);                
                SpawnPlayer(i + 1, true, -1, usablePlayers[randomPlayer], UnityEngine.Random.Range(2, 4));
                usablePlayers.RemoveAt(randomPlayer);
            }
        }
        gameManager.PlayPriritix(3);
        MenuManager.menuManager.SetMenuManager(false, true, false, true);
    }

    /// <summary>
    /// Each frame it keeps the single-player marker spinning at 40 degrees per second and easing
    /// toward a point 6 units above the controlled player, leading by 1.5 times its move direction.
    /// It also handles pause and demo-exit input and shows the cursor only while a menu, transition
    /// or debug menu is up.
    /// </summary>
    void Update() {
        if (singlePlayer && singlePlayerPlayer) {            
            singlePlayerIndicator.transform.eulerAngles += new Vector3(0f, Time.deltaTime * 40, 0f);
            singlePlayerIndicator.transform.position = Vector3.Lerp(singlePlayerIndicator.transform.position, singlePlayerPlayer.transform.position + new Vector3(0f, 6f, 0f) + singlePlayerPlayer.moveDirectionVector * 1.5f, Time.deltaTime * 10);
        }

        if (firstFrame) {
            firstFrame = false;
            if (replay != null) {
                StartCoroutine(ReplayMatch());                
            }
        }

        // Player one's Start button is ignored while the menu is open or in menu mode. In demo
        // mode it exits to the main menu. Otherwise it pauses, provided no transition is running,
        // the button has been released since the last press, and 0.3 real seconds have passed
        // since the pause began.
        if (Controls.GetStart(1) && !MenuManager.menuManager.gameObject.activeInHierarchy && gameMode != GameMode.Menu) {
            if (!calledFade && demoMode && (!transactionManager.isTransactionInProgress() || (!gameWon && !starting))) {
                RestartToMain(false);
            }
            else if (!transactionManager.isTransactionInProgress() && playerOneStartRelease && Time.realtimeSinceStartup > MenuManager.menuManager.pauseStartTime + 0.3f) {
                PlayerOnePressStart();
                MenuManager.menuManager.SetMenuManager(true, false, false, true);
                MenuManager.menuManager.StartPause();
            }
        }
        if (!calledFade && demoMode) {
            if (!transactionManager.isTransactionInProgress() || (!gameWon && !starting)) {
                if (Controls.GetAnyButton(1) || Controls.GetA(1)) {
                    RestartToMain(false);
                }
            }
        }

        if (MenuManager.menuManager.IsMenuManagerActive() || transactionManager.isTransactionInProgress() || debugMenu) { 
            Cursor.visible = true;
        }
        else {
            Cursor.visible = false;
        }

        // Time scale is forced back to 1 every frame once the restart fade has begun, so nothing
        // can slow the fade or the restart wait.
        if (calledFade) {
            Time.timeScale = 1;
        }
    }

    /// <summary>
    /// Destroyed Unity objects compare equal to null, so these passes drop entries whose objects
    /// have been destroyed from the shared lists.
    /// </summary>
    void FixedUpdate() {
        if (AutoAimObjects.Count > 0) {
            AutoAimObjects.RemoveAll(item => item == null);
        }
        if (PushableObjects.Count > 0) {
            PushableObjects.RemoveAll(item => item == null);
        }
    }

    /// <summary>
    /// Waits half a second, then counts down from coundDown (3), showing "3", "2", "1" at 0.75
    /// second intervals. It then rings the bell if the level has one, clears starting and
    /// moveToStartPos, and rebuilds the three team shooter queues. Humans get control back, AIs get
    /// their round-start call, and every player gets its collider again, before the localized "go"
    /// text appears.
    /// </summary>
    IEnumerator HandleCoundDown() {
        yield return new WaitForSeconds(0.5f);
        if (inStoryMode) {
            if (singlePlayerIndicator.transform.localScale.x < 1) {
                challengeManager.EnableSingleplayerIndicator(true);
            }
        }
        for (int i = coundDown; i > 0; i--) {
            textmanager.SpawnText(new Vector3(0, 0, 0), i.ToString());
            yield return new WaitForSeconds(0.75f);
        }
        s_countdown.StopSound();

        if (currentLevel.bell) {
            currentLevel.bell.Play();
        }

        s_start.PlaySound();

        starting = false;
        moveToStartPos = false;
        AIDifficultyManager.instance.ResetHiding();
        teamShooter = new List<List<PlayerMove>>();

        for (int i = 0; i < 3; i++) {
            teamShooter.Add(new List<PlayerMove>());
        }

        for (int i = 0; i < Characters.Count; i++) {
            if (Characters[i]) {
                if (!Characters[i].IsAI) {
                    Characters[i].AIOverwrite = false;
                }
                else {
                    Characters[i].AIscript.RoundStart();
                }
                Characters[i].canRunEverywere = false;
                Characters[i].SetCollider(true);
            }
        }
        textmanager.SpawnText(new Vector3(0, 0, 0), LanguageManager.languageManager.l.g_Go);
    }

    /// <summary>
    /// Ends the round once fewer than two players stand, or, in team mode, when all standing
    /// players share one team. team goes from -1 to the first survivor's team, and to -2 as soon as
    /// a second team is seen, where it stays. points counts survivors of that one team: two
    /// survivors in team 1 give team 1 and points 2. Zero survivors leave alivePlayer at -1, which
    /// EndRound treats as a tie.
    /// </summary>
    public void HandleAliveAndRound() {
        if (roundEnded || gameMode != GameMode.Match) {
            return;
        }

        int alive = 0;
        int alivePlayer = -1;
        int team = -1;
        int points = 1;

        for (int i = 0; i < Characters.Count; i++) {
            if (Characters[i] != null) {
                if (!Characters[i].ragdoll) {
                    alive++;
                    alivePlayer = Characters[i].playerIndex;

                    if (teamMode) {
                        if (team == -1) {
                            team = Characters[i].playerTeam;
                        }
                        else if (team != Characters[i].playerTeam) {
                            team = -2;
                        }
                        else if (team == Characters[i].playerTeam) {
                            points++;
                        }
                    }

                }
            }
        }

        if (alive < 2 || (teamMode && team >= 0)) {
            slowMotionManager.SlowDown(1.5f, 1.5f, true);
            currentLevel.EndRound();
            roundEnded = true;
            round++;
            statisticsManager.StartNewRound();
            StartCoroutine(EndRound(alivePlayer, points));
        }
    }

    /// <summary>
    /// Focuses the camera on the last player to die, waits one second, and recounts survivors the
    /// same way HandleAliveAndRound does. The count can change during that second, so the arguments
    /// passed in are replaced by the recount, or the round becomes a tie (-1). Under the Winner
    /// score method, points is clamped to 1, so two team survivors still score 1.
    /// </summary>
    IEnumerator EndRound(int playerIndex, int points) {
        if (challengeManager.currentChallenge) {
            challengeManager.currentChallenge.B_RoundEnded();
        }
        CameraScript.cameraScript.FocusOnTarget(lastDead);
        yield return new WaitForSeconds(1);
        int alive = 0;
        int alivePlayer = -1;
        int team = -1;
        int npoints = 1;
        for (int i = 0; i < Characters.Count; i++) {
            if (Characters[i] != null) {
                if (!Characters[i].ragdoll) {
                    alive++;
                    alivePlayer = Characters[i].playerIndex;
                    if (teamMode) {
                        if (team == -1) {
                            team = Characters[i].playerTeam;
                        }
                        else if (team != Characters[i].playerTeam) {
                            team = -2;
                        }
                        else if (team == Characters[i].playerTeam) {
                            npoints++;                            
                        }
                    }
                }
            }
        }
        if (alive < 2 || (teamMode && team >= 0)) {
            playerIndex = alivePlayer;
            points = npoints;
            if (Options.currentMatchOptions.scoreMethod == Options.ScoreMethod.Winner) {
                points = (int)Mathf.Clamp01(points);
            }
        }
        else {
            playerIndex = -1;
        }

        if (musicManager) {
            musicManager.LevelMusicFadeOut();
        }
        yield return new WaitForSeconds(0.8f);
        if (musicManager) {
            musicManager.PlayLevelEnd();
        }
        yield return new WaitForSeconds(0.2f);

        //SHOW POINTS
        int winner = playerIndex;
        gameWon = false;

        if (playerIndex != -1) {//SOMEONE WON
            if (challengeManager.currentChallenge) {
                challengeManager.currentChallenge.B_RoundEnded(Characters[playerIndex - 1]);
            }

            if (teamMode) {
                winner = Characters[playerIndex - 1].playerTeam;
                if (challengeManager.currentChallenge == null) {
                    // Achievement 36 is set only when every member of the winning team is human
                    // and none used balls this round. In free-for-all the same rule applies to the
                    // single winner.
                    bool getAchievement = true;
                    for (int i = 0; i < Characters.Count; i++) {
                        if (Characters[i]) {
                            if (Characters[i].playerTeam == winner) {
                                if (Characters[i].usedBallsThisRound || Characters[i].IsAI) {
                                    getAchievement = false;
                                }
                            }
                        }
                    }
                    if (getAchievement) {
                        AchievementManager.achievementManager.SetAchievement(36);
                    }
                }
            }
            else {
                winner = playerIndex - 1;
                if (challengeManager.currentChallenge == null) {
                    if (!Characters[winner].usedBallsThisRound && !Characters[winner].IsAI) {
                        AchievementManager.achievementManager.SetAchievement(36);
                    }
                }
            }
                       

            // The match is won when this round's points bring the winner's score to pointsToWin or
            // above. For example, a score of 4 plus 1 point with pointsToWin 5 ends the match.
            if (currentLevel.playerScores[winner].score + points >= pointsToWin) {
                gameWon = true;
            }
            // When a challenge is running, a match win ends it instead of showing the points
            // screen. It counts as a success only if the winner is one of the challengees.
            if (gameWon && challengeManager.IsChallengeInProgress()) {
                if (challengeManager.currentChallenge.challengee.Contains(Characters[playerIndex - 1])) {                    
                    challengeManager.currentChallenge.winningCharacter = Characters[playerIndex - 1];
                    challengeManager.currentChallenge.succeded = true;
                    challengeManager.EndChallenge(points);
                }
                else {
                    challengeManager.currentChallenge.succeded = false;
                    challengeManager.EndChallenge(points);
                }
            }
            else {
                transactionManager.ShowPoints(Characters[playerIndex - 1], points);
            }

        }
        else {
            transactionManager.ShowTie();
            if (challengeManager.currentChallenge) {
                challengeManager.currentChallenge.B_RoundEnded(null);
            }
        }
        

        // The following resets, including ball clearing, camera reset and repositioning, run at
        // the transition's midway point, while the screen is covered.
        while (!transactionManager.isTransactionMidway()) {
            yield return 0;
        }

        ballmanager.ToggleBallSpawn(false);
        ballmanager.ResetBalls();
        CameraScript.cameraScript.ResetCameraPosition();
        moveToStartPos = true;

        if (teamMode) {
            ShuffleTeamPosition();
        }
        else {
            SetFreePosition();
        }

        for (int i = 0; i < Characters.Count; i++) {
            if (Characters[i] != null) {
                Characters[i].SetCrossHair(false);
                Characters[i].ForceColorIndicatorOff();
            }
        }

        // After a win every player is disabled and the winning team's ragdolls are revived.
        // Dialogue global 0 records whether slot 0's team equals the winner. Achievements 38, 44
        // and 43 are checked only outside challenges and demo mode.
        if (gameWon) {
            for (int i = 0; i < Characters.Count; i++) {
                if (Characters[i] != null) {
                    DisablePlayer(Characters[i]);
                }
            }

            if (Characters[0] && Characters[0].playerTeam == winner) {
                Dialoguer.SetGlobalBoolean(0, true);
            }
            else {
                Dialoguer.SetGlobalBoolean(0, false);
            }
            if (challengeManager.currentChallenge == null && !demoMode && Options.currentMatchOptions.isCustomMatch(currentLevelInt)) {
                AchievementManager.achievementManager.SetAchievement(38);
            }

            if (teamMode) {
                for (int i = 0; i < Characters.Count; i++) {
                    if (Characters[i] != null && Characters[i].playerTeam == winner) {
                        if (Characters[i].ragdoll) {
                            Characters[i].StopRagdoll();
                        }
                    }
                }

                if (challengeManager.currentChallenge == null && !demoMode) {
                    if (team1.Count >= 4 || team2.Count >= 4 || team3.Count >= 4) {
                        AchievementManager.achievementManager.SetAchievement(44);
                    }

                    // Achievement 43 needs two teams, four players in all and a team of two. Every
                    // player outside the winning team must be an AI whose difficulty index is at
                    // least 2.
                    if (teams == 2 && ((team1.Count + team2.Count + team3.Count) == 4)) {
                        if (team1.Count == 2 || team2.Count == 2 || team3.Count == 2) {
                            bool getAchievement = true;
                            for (int i = 0; i < Characters.Count; i++) {
                                if (Characters[i]) {
                                    if (Characters[i].playerTeam != winner) {
                                        if (!Characters[i].IsAI || AIDifficultyManager.instance.difficulties.IndexOf(Characters[i].AIscript.difficulty) < 2) {
                                            getAchievement = false;
                                        }
                                    }
                                }
                            }
                            if (getAchievement) {
                                AchievementManager.achievementManager.SetAchievement(43);
                            }
                        }
                    }
                }
            }

        }
        else {//SET START POS
            // Without a match win, every player is revived if ragdolled, disabled, and placed
            // directly at the team position computed above for the next round.
            for (int i = 0; i < Characters.Count; i++) {
                if (Characters[i] != null) {
                    Characters[i].SetCrossHair(false);
                    if (Characters[i].ragdoll) {
                        Characters[i].StopRagdoll();
                    }
                    DisablePlayer(Characters[i]);
                    Characters[i].transform.position = Characters[i].teamPosition;
                }
            }
        }

        // The points are added one ScoreUp at a time, so each point is shown separately.
        if (playerIndex != -1) {
            for (int i = 0; i < points; i++) {
                currentLevel.playerScores[winner].ScoreUp();
            }            
        }

        while (transactionManager.isTransactionInProgress()) {
            yield return 0;
        }

        if (!gameWon) {
            CameraScript.cameraScript.enabled = true;
            StartCountDown();
        }
        else {
            GameWon(winner);
        }
    }

    /// <summary>
    /// Outside story mode it saves the match for replay. It then either returns a demo to the main
    /// menu after one second or opens the match-over menu and counts the match as played. In story
    /// mode any stored replay is cleared.
    /// </summary>
    void GameWon(int winner) {
        //SAVE REPLAY STAT
        

        if (!storyManager.StoryInProgress) {
            SetReplay();
            if (demoMode) {
                StartCoroutine(DemoWaitToReset());
            }
            else{
                AchievementManager.achievementManager.AddMatchesPlayed();
                MenuManager.menuManager.SetMenuManager(true, false, false, true);
                MenuManager.menuManager.StartMatchOver();
            }
        }
        else {
            replay = null;
        }
    }

    /// <summary>
    /// Fills the parallel lists of a new Replay with one entry per Characters slot, so list index i
    /// always matches slot i. Empty slots get -2 everywhere, which ReplayMatch skips. Humans get
    /// difficulty -1, AIs get their index in the difficulty list, and players with custom animators
    /// are stored as character 55.
    /// </summary>
    public void SetReplay() {
        replay = new Replay();
        replay.teamMode = teamMode;
        replay.pointsToWin = pointsToWin;
        replay.randomLevel = randomLevel;
        replay.level = currentLevelInt;
        for (int i = 0; i < Characters.Count; i++) {
            if (Characters[i] != null) {
                Characters[i].SetCrossHair(false);
                replay.playerTeams.Add(Characters[i].playerTeam);
                replay.playerAI.Add(Characters[i].IsAI);
                if (Characters[i].IsAI) {
                    replay.playerAIDifficulty.Add(AIDifficultyManager.instance.difficulties.IndexOf(Characters[i].AIscript.difficulty));
                } else {
                    replay.playerAIDifficulty.Add(-1);
                }
                if (Characters[i].customAnimators) {
                    replay.playerCharacter.Add(55); //custom animator character
                }
                else {
                    replay.playerCharacter.Add(PlayerPublic.playerPublic.characters.IndexOf(Characters[i].animatorObj.GetComponent<PlayerVisuals>().character));
                }
            }
            else {
                replay.playerTeams.Add(-2);
                replay.playerAI.Add(false);
                replay.playerAIDifficulty.Add(-2);
                replay.playerCharacter.Add(-2);
            }
        }
    }

    /// <summary>
    /// Waits one second before the demo returns to the main menu.
    /// </summary>
    IEnumerator DemoWaitToReset() {
        yield return new WaitForSeconds(1f);
        RestartToMain(false);
    }

    /// <summary>
    /// Shuffles each non-empty team's order and places it. In single-player story, team 1 instead
    /// puts the controlled slot first. When team 2 is empty, team 3 takes sector 2, so with two
    /// teams the two groups still face each other.
    /// </summary>
    void ShuffleTeamPosition() {
        if (team1.Count != 0) {
            if (inStoryMode && singlePlayer) {
                team1 = SinglePlayerShuffle(team1);
            }
            else {
                team1 = ShuffleList(team1);
            }            
            InstaniateTeam(1, team1.Count, teams, team1);
        }
        if (team2.Count != 0) {
            team2 = ShuffleList(team2);
            InstaniateTeam(2, team2.Count, teams, team2);
        }
        if (team3.Count != 0) {
            team3 = ShuffleList(team3);
            if (team2.Count == 0) {
                InstaniateTeam(2, team3.Count, teams, team3);
            }
            else {
                InstaniateTeam(3, team3.Count, teams, team3);
            }            
        }
    }

    /// <summary>
    /// Copies the input and draws random remaining entries until none are left, so the result is a
    /// random permutation and the input list is left unchanged. An empty input gives an empty list.
    /// </summary>
    List<int> ShuffleList(List<int> orginal) {
        List<int> temp = new List<int>();
        List<int> final = new List<int>();

        for (int i = 0; i < orginal.Count; i++) {
            temp.Add(orginal[i]);
        }

        while(temp.Count != 0) {
            int randomNr = UnityEngine.Random.Range(0, temp.Count);
            final.Add(temp[randomNr]);
            temp.RemoveAt(randomNr);
        }

        return final;
    }

    /// <summary>
    /// Puts the controlled story player (slot singlePlayerInt, player number singlePlayerInt + 1)
    /// first and keeps the others in order. It adds that number even when the input does not
    /// contain it.
    /// </summary>
    List<int> SinglePlayerShuffle(List<int> orginal) {        
        List<int> final = new List<int>();

        final.Add(singlePlayerInt + 1);

        for (int i = 0; i < orginal.Count; i++) {
            if (orginal[i] != singlePlayerInt + 1) {
                final.Add(orginal[i]);
            }
        }
        return final;
    }

    /// <summary>
    /// Places a team in its sector of the arena. The sector angle is 2π / _teams × _team plus an
    /// offset of π, or π/2 with two teams. For two teams, team 1 gets 3π/2, giving direction (−1,
    /// 0, 0), and team 2 gets 5π/2, giving (1, 0, 0). The first player stands 10 units out. Teams
    /// of three to five add two players at 15 units, 0.1 sector to either side; four adds one at 17
    /// units, five adds 17 and 22 units; a team of two puts its second player 15 units out.
    /// </summary>
    void InstaniateTeam(int _team, int _teamSize, int _teams, List<int> _players) {
        float ang = Mathf.PI;
        if (_teams == 2) {
            ang = Mathf.PI / 2;
        }
        float angle = ((Mathf.PI * 2) / _teams) * _team + ang;
        Vector3 pos = new Vector3(Mathf.Sin(angle), 0f, Mathf.Cos(angle));

        // The direction is taken relative to this object's position and normalised, but the result
        // is a position scaled from the origin and is not offset by this object's position.
        Vector3 nPos = GetDirection(pos) * 10f;
        Characters[_players[0] - 1].GetComponent<PlayerMove>().teamPosition = nPos;

        if (_teamSize == 5) {
            int spot = 1;
            for (int i = -1; i < 2; i++) {
                if (i != 0) {
                    float _ang = ((Mathf.PI * 2) / _teams) * (_team + (0.1f * i)) + ang;
                    Vector3 _pos = new Vector3(Mathf.Sin(_ang), 0f, Mathf.Cos(_ang));

                    nPos = GetDirection(_pos) * 15f;
                    Characters[_players[spot] - 1].teamPosition = nPos;
                    spot++;
                }
            }
            nPos = GetDirection(pos) * 17f;
            Characters[_players[spot] - 1].teamPosition = nPos;
            nPos = GetDirection(pos) * 22f;
            Characters[_players[spot + 1] - 1].teamPosition = nPos;
        }

        if (_teamSize == 4) {
            int spot = 1;
            for (int i = -1; i < 2; i++) {
                if (i != 0) {
                    float _ang = ((Mathf.PI * 2) / _teams) * (_team + (0.1f * i)) + ang;
                    Vector3 _pos = new Vector3(Mathf.Sin(_ang), 0f, Mathf.Cos(_ang));

                    nPos = GetDirection(_pos) * 15f;
                    Characters[_players[spot] - 1].teamPosition = nPos;
                    spot++;
                }
            }
            nPos = GetDirection(pos) * 17f;
            Characters[_players[spot] - 1].teamPosition = nPos;
        }
        else if (_teamSize == 3) {
            int spot = 1;
            for (int i = -1; i < 2; i++) {
                if (i != 0) {
                    float _ang = ((Mathf.PI * 2) / _teams) * (_team + (0.1f * i)) + ang;
                    Vector3 _pos = new Vector3(Mathf.Sin(_ang), 0f, Mathf.Cos(_ang));

                    nPos = GetDirection(_pos) * 15f;
                    Characters[_players[spot] - 1].teamPosition = nPos;
                    spot++;
                }
            }
        }
        else if (_teamSize == 2) {            
            nPos = GetDirection(pos) * 15f;
            Characters[_players[1] - 1].teamPosition = nPos;
        }
    }

    /// <summary>
    /// Spreads the filled slots evenly on a circle of radius 10 in slot order. With four players,
    /// angles 0, π/2, π and 3π/2 give (0,0,10), (10,0,0), (0,0,−10) and (−10,0,0). With two players
    /// the −90 degree turn moves them from the Z axis onto the X axis.
    /// </summary>
    void SetFreePosition() {
        int playerAmount = 0;

        for (int i = 0; i < Characters.Count; i++) {
            if (Characters[i]) {
                playerAmount++;
            }
        }

        int count = 0;
        for (int i = 0; i < Characters.Count; i++) {
            if (Characters[i]) {                
                float ang = ((Mathf.PI * 2) / playerAmount) * count;
                Vector3 pos = new Vector3(Mathf.Sin(ang), 0f, Mathf.Cos(ang));
                Characters[i].teamPosition = Quaternion.Euler(new Vector3(0f, playerAmount == 2 ? -90 : 0, 0f)) * (pos * 10f);
                count++;
            }
        }
    }

    /// <summary>
    /// Guards RestartToMain so a second call during the fade does nothing. The scene reload resets
    /// this field with a new instance.
    /// </summary>
    bool isRestarting;
    public MediaPlayer mediaPlayer;

    /// <summary>
    /// Begins returning to the main scene. replay is kept only when replayActive is true, so the
    /// reloaded scene can rebuild the match. It fades out music and the scene, turns off slow
    /// motion and the dual camera, and saves options, progression and achievements before the
    /// reload.
    /// </summary>
    public void RestartToMain(bool replayActive = false) {
        if (isRestarting) {
            return;
        }
        isRestarting = true;
        if (!replayActive) {
            replay = null;            
        }
        
        if (musicManager) {
            musicManager.DialogMusicFadeOut();
            musicManager.LevelMusicFadeOut();
            musicManager.StopLevelEnd();
        }

        slowMotionManager.enabled = false;        
        transactionManager.StartSceneFadeOut();
        Time.timeScale = 1;
        if (CameraScript.cameraScript.dualCameraOn) {
            CameraScript.cameraScript.ToggleDualCamera();
        }
        calledFade = true;

        SaveFiles();

        StartCoroutine(RestartGame());
    }

    /// <summary>
    /// Waits one second for the fade, collects garbage, and loads build scene 2.
    /// </summary>
    IEnumerator RestartGame() {
        Time.timeScale = 1;
        yield return new WaitForSeconds(1f);

        System.GC.Collect();
        yield return 0;
        yield return 0;
        Application.LoadLevel(2);    
    }

    /// <summary>
    /// Spawns player number i, counted from 1. Team -1 is derived as (i − 1) / 2 truncated, so
    /// players 1 and 2 get team 0, 3 and 4 get team 1, and 5 and 6 get team 2. In free-for-all,
    /// playerTeam is i itself. The color is the team color in team mode; otherwise it is the
    /// controller color for the slot or the character's own color. Numbers 1 to 6 fill Characters[i
    /// − 1]; higher numbers go to CharactersSpecial. Spawning needs currentLevel for the swimsuit
    /// setting.
    /// </summary>
    public GameObject SpawnPlayer(int i, bool isAI, int team, int character, int difficultyAI = -1, int forceControlIndex = -1) {
        if (team == -1) {
            team = (int)((i-1) / 2.0f);
        }
        PlayerPublic.Character chara = PlayerPublic.playerPublic.characters[character];

        // The player first appears at (22, 0, 500); later run-in or position steps move it into
        // the arena.
        GameObject player = Instantiate(playerPrefab, new Vector3(22f, 0f, 500f), Quaternion.identity) as GameObject;
        PlayerMove playermove = player.GetComponent<PlayerMove>();
        player.name = "Player " + i;        
        playermove.playerTeam = teamMode ? team : i;
        Color color = teamMode ? PlayerPublic.playerPublic.clothesColorTeam[team] : (getControllerColors ? PlayerPublic.playerPublic.controllerColors[i - 1] : chara.clothesColor);        
        playermove.playerName = chara.characterName;
        playermove.character = chara;
        playermove.InstantiatePlayer(i, color, isAI, difficultyAI, forceControlIndex);
        playermove.SetSwimsuit(currentLevel.swimsuit, teamMode ? team : -1);
        if (i <= 6) {
            Characters[i - 1] = playermove;
        }
        else {
            CharactersSpecial.Add(playermove);
        }
        UpdateAILists();

        return player;
    }
    
    /// <summary>
    /// Asks every present player's AI, in both lists, to recompute its enemies and teammates. It
    /// runs after each spawn and removal so existing AIs see the change.
    /// </summary>
    public void UpdateAILists() {
        for (int i = 0; i < Characters.Count; i++) {
            if (Characters[i]) {
                Characters[i].AIscript.UpdateEnemiesAndTeammates();
            }
        }
        for (int i = 0; i < CharactersSpecial.Count; i++) {
            if (CharactersSpecial[i]) {
                CharactersSpecial[i].AIscript.UpdateEnemiesAndTeammates();
            }
        }

    }

    Vector3 GetDirection(Vector3 position) {
        return (position - transform.position).normalized;
    }

    public void QuitPriritix() {
        Application.Quit();
    }

    void OnApplicationQuit() {
        SaveFiles();
    }

    /// <summary>
    /// Also runs on application quit, so options, game progression and achievements are written
    /// both on a restart and on exit.
    /// </summary>
    void SaveFiles() {
        Options.options.SaveOptions();
        MenuManager.menuManager.SaveGameProgression();
        AchievementManager.achievementManager.SaveAchievements();          
    }
    public bool playerOneStartRelease = true;

    /// <summary>
    /// Blocks repeated pauses until player one lets go of Start. The coroutine below sets the flag
    /// back once the button is no longer held.
    /// </summary>
    public void PlayerOnePressStart() {
        playerOneStartRelease = false;
        StartCoroutine(CheckPlayerOnePressStart());
    }

    IEnumerator CheckPlayerOnePressStart() {
        while (Controls.GetStart(1)) {
            yield return 0;
        }
        playerOneStartRelease = true;
    }

    /// <summary>
    /// Returns the display name of level index lvl, optionally prefixed with "the " for levels 0 to
    /// 3. Levels 4 and higher have no prefix, and any index outside 0 to 4 returns the "random"
    /// name. Without a LanguageManager it falls back to fixed English names.
    /// </summary>
    public string GetLevelName(int lvl, bool the) {
        string nameText;
        if (LanguageManager.languageManager == null) {
            if (lvl == 0) {
                nameText = (the ? "the " : "") + "Gym";
            }
            else if (lvl == 1) {
                nameText = (the ? "the " : "") + "Roundabout";
            }
            else if (lvl == 2) {
                nameText = (the ? "the " : "") + "Beach";
            }
            else if (lvl == 3) {
                nameText = (the ? "the " : "") + "Oilrig";
            } else if (lvl == 4) {
                nameText = "Hell";
            }
            else {
                nameText = "Random";
            }
            return nameText;
        }

        if (lvl == 0) {
            nameText = (the ? "the " : "") + LanguageManager.languageManager.l.l_gym;
        }
        else if (lvl == 1) {
            nameText = (the ? "the " : "") + LanguageManager.languageManager.l.l_roundabout;
        }
        else if (lvl == 2) {
            nameText = (the ? "the " : "") + LanguageManager.languageManager.l.l_beach;
        }
        else if (lvl == 3) {
            nameText = (the ? "the " : "") + LanguageManager.languageManager.l.l_oilrig;
        }
        else if (lvl == 4) {
            nameText = LanguageManager.languageManager.l.l_hell;
        }
        else {
            nameText = LanguageManager.languageManager.l.l_random;
        }
        return nameText;
    }

    /// <summary>
    /// In AI debug mode the editor scene view marks each registered path-avoid object with a sphere
    /// 4 units above it, and outlines its sphere radius or box size.
    /// </summary>
    void OnDrawGizmos() {
        if (gameManager && gameManager.AIdebugMode) {
            Gizmos.color = Color.gray;
            for (int i = 0; i < PathAvoid.pathAvoidList.Count; i++) {
                Gizmos.DrawSphere(PathAvoid.pathAvoidList[i].transform.position + new Vector3(0f, 4f, 0f), 0.7f);
                if (PathAvoid.pathAvoidList[i].sphereCollider) {
                    Gizmos.DrawWireSphere(PathAvoid.pathAvoidList[i].transform.position, PathAvoid.pathAvoidList[i].GetSphereRadius());
                }
                else {
                    Gizmos.DrawWireCube(PathAvoid.pathAvoidList[i].transform.position, PathAvoid.pathAvoidList[i].GetBoxSize());
                }
            }
        }
    }

    /// <summary>
    /// Parallel lists describe one match, with one entry per Characters slot: team (-2 for an empty
    /// slot), character index, AI flag and AI difficulty index.
    /// </summary>
    public class Replay {
        public bool teamMode;
        public int pointsToWin;
        public int level;
        public bool randomLevel;
        public List<int> playerTeams = new List<int>();
        public List<int> playerCharacter = new List<int>();
        public List<bool> playerAI = new List<bool>();
        public List<int> playerAIDifficulty = new List<int>();
    }

    /// <summary>
    /// In coop story the second player's control index becomes this value plus one.
    /// </summary>
    public int coopIndex = 1;
    /// <summary>
    /// NOTSET until some other code assigns it; the debug panel label shows the current value.
    /// </summary>
    public BaseChallenge.ChallengeDifficulty storyDifficulty = BaseChallenge.ChallengeDifficulty.NOTSET;
}
