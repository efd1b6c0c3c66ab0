/*
 * Drives the in-game NGUI interface by polling the shared Game object each frame and mirroring its
 * state onto labels, splash overlays, the power bar and the modal screens. Start looks up every
 * widget by name once, then hides them. Update dispatches on game.status: in Play it refreshes the
 * widgets, and other states open a screen and set the gameended or pause flag, which stops Update
 * until a button handler clears it. Berserker mode is driven from here too, changing the game's
 * time scale, enemy cap and music. Button and tween callbacks write back into Game to resume,
 * restart or advance a stage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class iGUI : MonoBehaviour
{

    //cached variables

    public static bool musicOn = true;

    /// <summary>
    /// Inspector-assigned references; LeaderBoard, PlacesGrid, placesPrefab and FacebookManager are
    /// used only by the score saving and leaderboard code further down.
    /// </summary>
    public GameObject ShowKillPanel;
    public GameObject PlacesGrid;
    public GameObject placesPrefab;
    public GameObject LeaderBoard;
    public FacebookManager FacebookManager;
    private GameObject ScoreLabel;
    private GameObject EnemiesLabel;
    private GameObject DifficultyLabel;
    private GameObject HealthLabel;
    private GameObject EndGamePanel;
    private GameObject EnergySlider;

    //the camera render the iGUIScreen
    private Camera iGUICamera;

    //the UI
    private GameObject mGUI;

    //the game UI
    private GameObject iGUIScreen;
    private GameObject HelpScreen;

    //screen UI
    private GameObject DataKills;
    /// <summary>
    /// Label references are resolved by GameObject.Find in Start, so any rename in the scene
    /// hierarchy leaves them null and breaks the first access.
    /// </summary>
    private UILabel EnemyKills;
    private UILabel EnemyTotal;
    private GameObject DataTime;
    private UILabel TimeMin;
    private UILabel TimeSec;
    private GameObject DataDifficulty;
    private UILabel PointsCurrent;
    private UILabel DifficultyCurrent;

    private Transform KillHolder;

    private GameObject CurrentStreak;
    private UILabel StreakCount;
    private GameObject DisplayMessage;
    private UILabel DisplayMessageText;
    private GameObject ReleaseFinger;

    /// <summary>
    /// Public so touch handling elsewhere can read it, but kept out of the inspector; it is set and
    /// cleared only through ReleaseFingerStart and ReleaseFingerEnd.
    /// </summary>
    [HideInInspector]
    public bool releaseFinger;

    private GameObject HealthSplash1;
    private GameObject HealthSplash2;
    private GameObject HealthSplash3;
    private GameObject HealthSplash4;
    private GameObject HealthSplash5;

    private GameObject HealthSplashHit;

    private GameObject PowerBar;
    private GameObject PowerBarLoaded;

    private UIProgressBar PowerBarSlider;

    private GameObject VictoryScreen;
    private GameObject FailScreen;
    private GameObject PauseScreen;

    private GameObject IntermissionScreen;    

    //cached variables
    private int playerhealth;
    /// <summary>
    /// Last values copied from Game; each Update* method compares against them so labels are
    /// rewritten and tweens replayed only when the game value changes.
    /// </summary>
    private int lastscore;
    private int lastpoints;
    private int laststreak;

    private float lastpower;

    private Game game;

    /// <summary>
    /// Play time in seconds, accumulated only while status is Play, so time spent paused or between
    /// stages is not counted.
    /// </summary>
    public float timer;

    /// <summary>
    /// Once set by Fail or Victory nothing in this class clears it, so Update stays idle until the
    /// level is reloaded.
    /// </summary>
    private bool gameended;
    private bool pause;

    //FPS
    private float updateInterval = 0.5f;
    /// <summary>
    /// FPS sampling state; timeleft starts at 0, so the first CheckFPS call publishes a sample at
    /// once and later samples come every updateInterval seconds.
    /// </summary>
    private float accum = 0;
    private float timeleft;
    private float frames = 0;
    public float fps;

	// Use this for initialization
	void Start () {        
        // Game must already exist in the scene; every other method dereferences this field without
        // a null check.
        game = Game.FindObjectOfType<Game>();

        //show the UI
        DebugUnHideAllRecursive(GameObject.Find("UI").transform);
        //get the elements for the victoty screen

        HelpScreen = GameObject.Find("HelpScreen");
        // The whole UI tree was just forced active so that GameObject.Find, which only returns
        // active objects, can locate these screens; each panel is hidden only after its lookup.
        NGUITools.SetActive(HelpScreen, false);    

        VictoryScreen = GameObject.Find("Victory");
        FailScreen = GameObject.Find("Fail");
        PauseScreen = GameObject.Find("Pause");
        IntermissionScreen = GameObject.Find("Intermission");

        NGUITools.SetActive(VictoryScreen, false);
        NGUITools.SetActive(FailScreen, false);
        NGUITools.SetActive(PauseScreen, false);
        NGUITools.SetActive(IntermissionScreen, false);

        DataKills = GameObject.Find("DataKills");
        EnemyKills = GameObject.Find("EnemiesPoints").GetComponent<UILabel>();
        EnemyTotal = GameObject.Find("EnemiesMaxPoints").GetComponent<UILabel>();

        DataDifficulty = GameObject.Find("DataDifficulty");
        DifficultyCurrent = GameObject.Find("Difficulty").GetComponent<UILabel>();

        PointsCurrent = GameObject.Find("Score").GetComponent<UILabel>();

        KillHolder = GameObject.Find("ShowKillHolder").transform;

        DisplayMessage = GameObject.Find("DisplayMessages");
        // FindChild searches direct children only, so "Text" must sit immediately under
        // DisplayMessages.
        DisplayMessageText = DisplayMessage.transform.FindChild("Text").GetComponent<UILabel>();
        NGUITools.SetActive(DisplayMessage, false);

        ReleaseFinger = GameObject.Find("ReleaseFinger");
        NGUITools.SetActive(ReleaseFinger, false);

        CurrentStreak = GameObject.Find("StreakCounter");
        StreakCount = CurrentStreak.transform.FindChild("Streak").GetComponent<UILabel>();
        NGUITools.SetActive(CurrentStreak, false);        

        HealthSplash1 = GameObject.Find("Splashes/1");
        HealthSplash2 = GameObject.Find("Splashes/2");
        HealthSplash3 = GameObject.Find("Splashes/3");
        HealthSplash4 = GameObject.Find("Splashes/4");
        HealthSplash5 = GameObject.Find("Splashes/5");

        HealthSplashHit = GameObject.Find("Splashes/GlobalHit");

        NGUITools.SetActive(HealthSplash1, false);
        NGUITools.SetActive(HealthSplash2, false);
        NGUITools.SetActive(HealthSplash3, false);
        NGUITools.SetActive(HealthSplash4, false);
        NGUITools.SetActive(HealthSplash5, false);

        NGUITools.SetActive(HealthSplashHit, false);

        PowerBar = GameObject.Find("ProgressBar_Berserk");
        PowerBarLoaded = PowerBar.transform.FindChild("Loaded").gameObject;
        PowerBarSlider = PowerBar.transform.FindChild("Background").GetComponent<UIProgressBar>();
        NGUITools.SetActive(PowerBarLoaded, false);

        // Starts the slider empty; lastpower is also 0, so UpdatePowerBar does nothing until the
        // game's charge moves away from 0.
        PowerBarSlider.value = 0;

        //ui setup
        EnemyTotal.text = game.maxScore.ToString();
        // lastscore is still 0 here, so the kills label starts at "0" until Game.playerKills
        // changes.
        EnemyKills.text = lastscore.ToString();
        PointsCurrent.text = game.totalScore.ToString();
        DifficultyCurrent.text = game.maxenemies.ToString();

        DataTime = GameObject.Find("DataTime");
        TimeMin = GameObject.Find("TextMin").GetComponent<UILabel>();
        TimeSec = GameObject.Find("TextSec").GetComponent<UILabel>();

        //--get the main menu
        mGUI = GameObject.Find("MainMenu_Start");

        //--get the game menu
        iGUIScreen = GameObject.Find("inGame");
        // The camera is looked up while inGame is still active, then the in-game UI is hidden
        // until a play button shows it.
        iGUICamera = NGUITools.FindCameraForLayer(iGUIScreen.layer);
        NGUITools.SetActive(iGUIScreen, false);

        LeaderBoard.SetActive(false);
        // Syncs the music button sprites with the static musicOn value, which keeps its value for
        // as long as the static field lives, including when the level restarts.
        OnClickMusicSwitch();
	}



    /// <summary>
    /// Recursively activates a transform and every descendant, depth first.
    /// </summary>
    private void DebugUnHideAllRecursive(Transform tr)
    {
        NGUITools.SetActive(tr.gameObject, true);
        foreach (Transform it in tr)
        {
            DebugUnHideAllRecursive(it);
        }
    }

    /// <summary>
    /// Averages per-frame rates over about half a second; for example 30 frames at deltaTime 0.0166
    /// with timeScale 1 average to about 60. The result is written to the DifficultyCurrent label
    /// and is also the gate used by SpawnKillTextAtLocation.
    /// </summary>
    void CheckFPS()
    {
        timeleft -= Time.deltaTime;
        // Dividing timeScale by deltaTime means berserker slow motion at 0.8 reports 80% of the
        // real frame rate.
        accum += Time.timeScale / Time.deltaTime;
        ++frames;

        if (timeleft <= 0.0f)
        {
            fps = (accum / frames);
            DifficultyCurrent.text = Mathf.RoundToInt(fps).ToString();
            timeleft = updateInterval;
            accum = 0.0f;
            frames = 0;
        }
    }

	// Update is called once per frame
	void Update () {
        // Returning early also stops CheckFPS and the leaderboard check while a screen is open.
        if (gameended || pause)
        {
            return;
        }

        CheckFPS();
        ShowLeaderBoard();

        switch (game.status)
        {
            case GameState.Menu:
                break;
            case GameState.Intermission:
                ShowIntermission();
                // Setting pause makes the intermission screen open only once; StartTheGame clears
                // the flag after the next stage begins.
                pause = true;
                break;
            case GameState.Fail:
                ShowFail();
                gameended = true;
                break;
            case GameState.Victory:
                ShowVictory();
                gameended = true;
                break;
            case GameState.Pause:
                ShowPause();
                pause = true;
                break;
            case GameState.Play:
                {
                    timer += Time.deltaTime;

                    // Worked example: timer 125.7 gives 125.7/60 floored to 2 and 125.7%60 = 5.7
                    // floored to 5, shown as "02" and "05".
                    TimeMin.text = string.Format("{0:00}", Mathf.FloorToInt(timer / 60));
                    TimeSec.text = string.Format("{0:00}", Mathf.FloorToInt(timer % 60));

                    UpdateScore();
                    UpdateHealth();
                    UpdateEnergyBar();
                    UpdateStreak();
                    UpdatePowerBar();
                    break;
                }
            default:
                break;
        }
    }

    /// <summary>
    /// Final refresh before a modal screen: clears the click state and the release-finger hint,
    /// pushes the latest score, streak and health to the labels, and zeroes the berserker timer.
    /// </summary>
    private void PrepareMode()
    {
        game.clickedOn = false;
        UpdateScore();
        UpdateEnergyBar();
        UpdateStreak();
        ReleaseFingerEnd();

        UpdateStreak();
        UpdateScore();
        UpdateHealth();

        //berserker
        game.berserkerDuration = 0f;
    }

    /// <summary>
    /// PrepareMode zeroes berserkerDuration, so the following BerserkerMode call subtracts
    /// deltaTime, sees a value at or below 0 and runs BerserkerModeOff; that restores time scale
    /// and music even if berserker was not active.
    /// </summary>
    private void ShowIntermission()
    {
        StartCoroutine(ChangeBackground());
        PrepareMode();
        BerserkerMode();
        NGUITools.SetActive(IntermissionScreen, true);
        IntermissionScreen.GetComponent<UIPlayTween>().Play(true);
    }

    private void ShowFail()
    {
        // Berserker is switched off before the final screen so time scale and music return to
        // normal; its message is suppressed because status is already Fail.
        if (game.berserkerDuration > 0) BerserkerModeOff();
        PrepareMode();

        NGUITools.SetActive(FailScreen, true);
        FailScreen.GetComponent<UIPlayTween>().Play(true);
        GameObject.Find("FailScore").GetComponent<UILabel>().text = "no, seriously: " + game.totalScore.ToString() + " pts";
        this.SaveScore();
        
    }

    private void ShowVictory()
    {
        if (game.berserkerDuration > 0) BerserkerModeOff();
        PrepareMode();

        NGUITools.SetActive(VictoryScreen, true);
        VictoryScreen.GetComponent<UIPlayTween>().Play(true);
        GameObject.Find("ScoreText").GetComponent<UILabel>().text = game.totalScore.ToString() + " pts";
        this.SaveScore();
    }

    /// <summary>
    /// Sends the score only if it beats the stored one; for example stored "120" and totalScore 150
    /// sends 150, while stored 200 sends nothing. If the stored score does not parse as an integer
    /// it is replaced with the current total.
    /// </summary>
    private void SaveScore()
    {
        int highscore;
        if (Int32.TryParse(FacebookManager.CurrentUser.Score, out highscore))
        {
            if (highscore < game.totalScore)
            {
                FacebookManager.CurrentUser.Score = game.totalScore.ToString();
                FacebookManager.Send();
            }
        }
        else
        {
            print(highscore);
            FacebookManager.CurrentUser.Score = game.totalScore.ToString();
            FacebookManager.Send();
        }        
    }

    private void ShowPause()
    {
        NGUITools.SetActive(PauseScreen, true);
        PauseScreen.GetComponent<UIPlayTween>().Play(true);
        // Freezes time-scaled motion; OnClickEndPause restores 1 or 0.8 depending on whether
        // berserker is running.
        Time.timeScale = 0;
    }

    private void UpdateEnergyBar()
    {

    }

    /// <summary>
    /// Damage splashes stack: health 4 shows splash 1 and each lower value adds the next, down to
    /// splash 5 at 0; none is hidden again here, and values outside 0..4 show nothing new.
    /// </summary>
    private void UpdateHealth()
    {
        if (playerhealth != game.playerHealth)
        {
            playerhealth = game.playerHealth;
            switch (playerhealth)
            {
                case 0:
                    NGUITools.SetActive(HealthSplash5, true);
                    break;
                case 1:
                    NGUITools.SetActive(HealthSplash4, true);
                    break;
                case 2:
                    NGUITools.SetActive(HealthSplash3, true);
                    break;
                case 3:
                    NGUITools.SetActive(HealthSplash2, true);
                    break;
                case 4:
                    NGUITools.SetActive(HealthSplash1, true);
                    break;
                default:
                    break;
            }
        }
    }

    private void BerserkerModeOn()
    {                 
        // Integer Random.Range excludes 6, so the enemy cap becomes 7, 8 or 9.
        game.maxenemies = 4 + UnityEngine.Random.Range(3, 6);
        // Lasts 12 seconds of scaled time, counted down by BerserkerMode through UpdatePowerBar.
        game.berserkerDuration = 12f;

        NGUITools.SetActive(PowerBarLoaded, true);
        game.background.BackgroundRed(true);

        //sounds
        game.PlayZerkMusic();

        //playchangemessage
        ShowMessage("KILL THEM ALL", Color.red, Color.white);

        //timescale
        Time.timeScale = 0.8f;        
        return;
    }

    /// <summary>
    /// Reverses BerserkerModeOn: integer division takes a cap of 7 to 9 back down to 1, the charge
    /// resets to 0, and spawning is held off for 3 seconds.
    /// </summary>
    private void BerserkerModeOff()
    {
        //timescale
        Time.timeScale = 1f;

        //sounds
        game.PlayMusic();

        game.berserkerDuration = 0f;
        NGUITools.SetActive(PowerBarLoaded, false);
        game.powerBarCharge = 0;
        game.maxenemies /= 5;
        game.background.BackgroundRed(false);
        game.spawnDelay = Time.time + 3f;

        if (game.status != GameState.Fail && game.status != GameState.Victory)
        {
            ShowMessage("HELL YEAH!", Color.red, Color.white);
            DisplayMessageText.transform.GetChild(0).GetComponent<UILabel>().text = "Take a breath and unleash hell!";
        }

        // charge is now 0 while lastpower still holds the old value, so this call moves the slider
        // back to empty.
        UpdatePowerBar();
    }

    /// <summary>
    /// While berserker runs, the timer counts down and slider changes are ignored; otherwise a new
    /// charge is clamped to 1 on the slider, and reaching 1 starts berserker.
    /// </summary>
    private void UpdatePowerBar()
    {
        if (game.berserkerDuration > 0)
        {
            BerserkerMode();
        }

        if (lastpower != game.powerBarCharge && game.berserkerDuration == 0)
        {
            lastpower = game.powerBarCharge;
            PowerBarSlider.value = Mathf.Min(lastpower, 1);

            if (PowerBarSlider.value >= 1)
            {
                BerserkerModeOn();
            }
        }
    }

    /// <summary>
    /// Subtracts this frame's scaled delta and ends berserker once the remaining time reaches zero
    /// or below.
    /// </summary>
    private void BerserkerMode()
    {
        game.berserkerDuration -= Time.deltaTime;

        if (game.berserkerDuration <= 0)
        {
            BerserkerModeOff();
        }
    }

    public void PlaySplashHit()
    {
        NGUITools.SetActive(HealthSplashHit, true);
        HealthSplashHit.GetComponent<UIPlayTween>().Play(true);

        // Always plays the first clip in the hit-sound array through the swoosh source.
        game.sfxSwooshSFX.PlayOneShot(game.sfxHitSounds[0]);
    }

    private void UpdateScore()
    {
        if (lastscore != game.playerKills)
        {
            lastscore = game.playerKills;
            EnemyKills.text = lastscore.ToString();

            DataKills.GetComponent<UIPlayTween>().Play(true);

            PointsCurrent.text = game.totalScore.ToString();
        }
    }

    /// <summary>
    /// Any change to the streak, including a reset to 0, shows the counter with the new value such
    /// as "0x"; a banner appears only at the listed milestones.
    /// </summary>
    private void UpdateStreak()
    {
        if (laststreak != game.currentStreak)
        {
            laststreak = game.currentStreak;
            NGUITools.SetActive(CurrentStreak, true);

            StreakCount.text = laststreak + "x";
            CurrentStreak.GetComponent<UIPlayTween>().Play(true);

            // Clears the subtitle line under the banner so text left by an earlier message does
            // not remain with a streak banner.
            DisplayMessageText.transform.GetChild(0).GetComponent<UILabel>().text = string.Empty;

            switch (laststreak)
            {
                case 2: ShowMessage("2 KILL STREAK!", Color.white, Color.gray); break;
                case 5: ShowMessage("YOU ARE WARMING UP!", Color.white, Color.blue); break;
                case 10: ShowMessage("EPIC KILLING SPREE!!!", Color.white, Color.yellow); break;
                case 15: ShowMessage("WOW, JUST WOW!!!", Color.yellow, Color.green); break;
                case 25: ShowMessage("WREAKING HAVOC!!!", Color.white, Color.green); break;
                case 50: ShowMessage("UNSTOPPABLE!!!", Color.yellow, Color.red); break;
                case 100: ShowMessage("HOLD MY BEER!", Color.red, Color.red); break;
                case 150: ShowMessage("FLAWLESS...", Color.red, Color.white); break;
                case 200: ShowMessage("HOLY SH*T!!!!!", Color.green, Color.white); break;
            }
        }
    }

    /// <summary>
    /// Shows the banner with a vertical colour gradient and replays its tween;
    /// OnFinishedDisplayMessage hides it again when the tween finishes.
    /// </summary>
    private void ShowMessage(string text, Color gtop, Color gbottom)
    {
        NGUITools.SetActive(DisplayMessage, true);
        DisplayMessageText.text = text;
        DisplayMessageText.gradientTop = gtop;
        DisplayMessageText.gradientBottom = gbottom;
        DisplayMessage.GetComponent<UIPlayTween>().Play(true);
    }

    /// <summary>
    /// The flag makes the hint animate once per gesture until ReleaseFingerEnd resets it.
    /// </summary>
    public void ReleaseFingerStart()
    {
        if (!releaseFinger)
        {
            ReleaseFinger.GetComponent<UIPlayTween>().Play(true);
            NGUITools.SetActive(ReleaseFinger, true);
            releaseFinger = true;
        }
    }

    public void ReleaseFingerEnd()
    {
        NGUITools.SetActive(ReleaseFinger, false);
        releaseFinger = false;
    }

    /// <summary>
    /// Skipped when the last FPS sample is under 30, and before the first sample, because fps
    /// starts at 0.
    /// </summary>
    public void SpawnKillTextAtLocation(GameObject holder, UILabel spawnText, UILabel pointsText1, UILabel pointsText2, UILabel pointsText3, int points)
    {
        if (fps < 30)
        {
            return;
        }
        textsSpawn[0] = "what a kill";
        textsSpawn[1] = "nice!";
        textsSpawn[2] = "slash!";
        textsSpawn[3] = "good cut!";
        textsSpawn[4] = "EPIC!";
        textsSpawn[5] = "such power!";
        textsSpawn[6] = "so slashy!";
        textsSpawn[7] = "whoosh!";

        Quaternion tilt = new Quaternion();
        tilt.eulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(-25, 25));

        // Random tilt between -25 and 24 degrees, since integer Range excludes the upper bound.
        holder.transform.localRotation = tilt;
        holder.SetActive(true);
        // Detached from its parent so it stays where it was spawned; it is destroyed 1.7 seconds
        // later.
        holder.transform.parent = null;
        // Remembered so AmmendMultiKill can overwrite the most recent kill text with a multi-kill
        // caption.
        lastSpawnKill = spawnText;
        // Integer Range excludes the length, so the index stays within textsSpawn.
        lastSpawnKill.text = textsSpawn[UnityEngine.Random.Range(0, textsSpawn.Length)];

        pointsText1.text = "+ " + points + " points";
        pointsText2.text = "+ " + points + " points";
        pointsText3.text = "+ " + points + " points";

        GameObject.Destroy(holder, 1.7f);
    }

    private int countercycle = 3;
    private string[] textsSpawn = new string[8];
    private UILabel lastSpawnKill;

    public void AmmendMultiKill(string text, Color color)
    {
        if (lastSpawnKill != null)
        {
            lastSpawnKill.text = text;
            lastSpawnKill.color = color;
        }
    }

    public void OnClickMusic()
    {
        musicOn = !musicOn;
        OnClickMusicSwitch();
    }

    public void OnClickMusicSwitch()
    {
        // Looked up by name on each call, so the Button_Music object must be active when this
        // runs.
        UIButton btnmusic = GameObject.Find("Button_Music").GetComponent<UIButton>();

        // The normal sprite shows the active look while music is on; hover and pressed show the
        // opposite state to preview the toggle.
        if (!musicOn)
        {
            btnmusic.normalSprite = "ss_Button_M";
            btnmusic.hoverSprite = "ss_Button_M_Active";
            btnmusic.pressedSprite = "ss_Button_M_Active";
        }
        else
        {
            btnmusic.normalSprite = "ss_Button_M_Active";
            btnmusic.hoverSprite = "ss_Button_M";
            btnmusic.pressedSprite = "ss_Button_M";
        }

        game.PlayMusicMenu();
    }

    public void OnClickShowHelp()
    {
        NGUITools.SetActive(HelpScreen, true);
    }

    /// <summary>
    /// Shows the help screen instead of starting play; the game only starts through
    /// OnClickPlayIgnoreTutorial.
    /// </summary>
    public void OnClickPlay()
    {       
        NGUITools.SetActive(HelpScreen, true);
        NGUITools.SetActive(mGUI, false); // no more main menu
    }

    public void OnClickPlayIgnoreTutorial()
    {
        NGUITools.SetActive(iGUIScreen, true); // yes game UI
        NGUITools.SetActive(HelpScreen, false); // no help screen
        StartCoroutine(StartTheGame());
    }

    /// <summary>
    /// Clearing pause and setting status to Play lets Update resume on the next frame; time scale
    /// returns to 0.8 if berserker time remains.
    /// </summary>
    public void OnClickEndPause()
    {
        NGUITools.SetActive(PauseScreen, false);
        game.status = GameState.Play;
        pause = false;
        if (game.berserkerDuration > 0)
        {
            Time.timeScale = 0.8f;
        }else
        {
            Time.timeScale = 1f;
        }
    }

    public void OnClickRepeat()
    {
         game.RestartLevel();
    }

    public void OnFinishedDisplayMessage()
    {
        NGUITools.SetActive(DisplayMessage, false);
    }

    public void OnFinishedGlobalHit()
    {
        NGUITools.SetActive(HealthSplashHit, false);
    }

    /// <summary>
    /// Called when the intermission tween ends: advances the stage, triples the kill target (e.g.
    /// 10 to 30), and resets the enemy cap, head count and streak before a new start sequence.
    /// </summary>
    public void OnFinishedIntermission()
    {
        NGUITools.SetActive(IntermissionScreen, false);
        game.stage++;
        game.spawnBase++;
        game.maxScore *= 3;
        game.maxenemies = 2;
        game.enemyHeadCount = 0;

        game.currentStreak = 0;
        // Holds spawning for 5 seconds, which covers the 2 second start message in StartTheGame.
        game.spawnDelay = Time.time + 5;
        game.clickedOn = false;
        game.clickedLength = 0;
        
        EnemyTotal.text = game.maxScore.ToString();
        StartCoroutine(StartTheGame());
    }

    /// <summary>
    /// Shows the start banner with the stage number, waits 2 seconds of scaled time, then sets
    /// status to Play and clears pause so Update resumes its Play branch.
    /// </summary>
    public IEnumerator StartTheGame()
    {
        game.PlayMusic();
        ShowMessage("GAME STARTING!", Color.red, Color.red);
        DisplayMessageText.transform.GetChild(0).GetComponent<UILabel>().text = "Stage " + game.stage;

        yield return new WaitForSeconds(2f);

        //initialize game
        game.status = GameState.Play;
        pause = false;
    }

    public void OnFacebookLoggedIn()
    {
        // If not logged in, this call only starts login; sharing needs another click once login
        // has succeeded.
        if (!FB.IsLoggedIn)
        {
            FacebookManager.Login();
        }
        else
        {
            OnFacebookShareGame();
        }
    }

    public void OnFacebookShareResult(int result)
    {
        FacebookManager.Share("Whoosh! Just scored " + game.totalScore + " playing Ninja Swipe! Can you swipe up more points?", "http://studio.example/games/Facebook/NS600600.jpg");
    }

    public void OnFacebookShareGame()
    {
        FacebookManager.Share("I am a true Finger Ninja. Join me in my finger quest.", "http://studio.example/games/Facebook/NS600600.jpg");
    }

    public void OnClickPause()
    {
        game.status = GameState.Pause;
    }

    public void OnClickWEBValtenoLogo()
    {
        Application.OpenURL("http://www.publisher.example");
    }

    public void OnClickWEBMoreGames()
    {
        Application.OpenURL("http://www.publisher.example/?utm_source=GAME&utm_medium=NINJA_SWIPE&utm_campaign=NINJA_SWIPE");
    }

    public void OnClickWEBGooglePlay()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.NinjaSwipe");
    }

    public void OnClickWEBbelnoZa()
    {
        Application.OpenURL("https://studio.example");
    }

    /// <summary>
    /// Waits 2 seconds of scaled time, about as long as the intermission start, before changing the
    /// stage background; each call divides background speed by 1.4.
    /// </summary>
    public IEnumerator ChangeBackground()
    {
        yield return new WaitForSeconds(2);
        game.background.ChangeBackground(game.stage);
        game.background.speed /= 1.4f;
    }

    private bool _LeaderboardCreated = false;

    /// <summary>
    /// Builds the leaderboard once, after login and profile pictures are ready. With 3 top players
    /// and the user in the top at position 2, count is 4: places come from TopPlayers[0], then the
    /// user, then TopPlayers[1] and [2]. If the user is not in the top, their place is added after
    /// the listed top players.
    /// </summary>
    public void ShowLeaderBoard()
    {
        if (FB.IsLoggedIn && FacebookManager.PicturesReady && !_LeaderboardCreated)
        {
            int j = 0;
            int position = FacebookManager.UserInTop ? 1 : 0;
            int count = FacebookManager.TopPlayers.Count + position;
            for (int i = 0; i < count; i++)
            {
                if (FacebookManager.CurrentUser.Position == i + 1)
                {
                    this.CreatePlace(FacebookManager.CurrentUser);
                }
                else
                {
                    this.CreatePlace(FacebookManager.TopPlayers[j]);
                    j++;
                }
            }
            if (FacebookManager.UserInTop == false)
            {
                this.CreatePlace(FacebookManager.CurrentUser);
            }
            LeaderBoard.SetActive(true);
            _LeaderboardCreated = true;
        }
    }

    /// <summary>
    /// Reuses a scene object with a matching name, or else creates one from the prefab; the object
    /// is then put under the grid with its local transform reset so the grid's layout decides where
    /// it goes.
    /// </summary>
    void CreatePlace(Player player)
    {
        GameObject obj = GameObject.Find((player.Position + 1).ToString());
        if (obj == null)
        {
            obj = (GameObject)Instantiate(placesPrefab);
        }
        obj.transform.parent = this.PlacesGrid.transform;
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localRotation = Quaternion.identity;
        obj.transform.localScale = Vector3.one;
        obj.name = player.Position.ToString();
        obj.GetComponent<PlaceClass>().Build(player.Name, player.Country, player.Score, player.Position.ToString(), player.Texture);
    }
}
