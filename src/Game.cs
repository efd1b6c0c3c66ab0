/*
 * Runs the play loop of a swipe game. Each frame Update answers Escape and the state machine, then
 * spawns enemies, awards multi-kill bonuses and adjusts the enemy cap. LateUpdate moves the
 * ClickFollow object under the pointer while a press lasts. enemyHeadCount is shared state: Spawn
 * raises it, and ObjectRemover lowers it when an enemy hits a wall. SpawnManager and
 * IncreaseDifficulty both read maxenemies. Music methods swap clips on one AudioSource and only
 * play when iGUI.musicOn is set.
 */
using UnityEngine;

[AddComponentMenu("SwipeSword/Game")]

public class Game: MonoBehaviour
{

	public GameState status;

		
	public iGUI igui;
	public ScrollBackground background;
	/// <summary>
	/// Live enemy count; it may go negative, and SpawnManager then raises it by one per spawn tick.
	/// </summary>
	[HideInInspector]public int enemyHeadCount;
	[HideInInspector]public int spawnBase = 1;

	[HideInInspector]public int stage = 3;
	
	public int playerHealth;
	public int maxScore;
	[HideInInspector]public int playerKills;

	//power bar stuff
	[HideInInspector]public float powerBarCharge;
	
	[HideInInspector] public bool clickedOn;
	[HideInInspector] public float clickedLength;
	public float clickedMaxLength;
	[HideInInspector]public int totalScore;
	[HideInInspector]public int currentStreak;

	//berserker mode
	[HideInInspector]public float berserkerDuration;
	
	public GameObject[] enemyList;

	[HideInInspector]public int maxenemies;
	[HideInInspector]public float spawnDelay;


	public AudioClip[] sfxHitSounds;
	public AudioClip[] sfxMusicBackground;
	public AudioClip sfxMusicBeserker;
	public AudioClip sfxMusicMenu;

	private float shortTimeElapsed = 0.0f;

	public float RandomDiffcultyTime = 0.5f;
	public int RandomDifficultyIncrease = 1;
	
	private GameObject clickFollow;
	private AudioSource sfxDoubleKill,sfxSwoosh;
	public AudioSource sfxSwooshSFX,sfxMusic;

	private float distance = 9.5f;

	public bool startGame;
	
	private float timeElapsedTotal;
	
	private int currentScore;
	private int oldScore;

  private Vector3 currentRayPos;
  private Vector3 oldRayPos;
	
	
	/// <summary>
	/// Caches scene objects and audio sources by name, so "SFX/DoubleKill" and "ClickFollow" (with
	/// an "SFX" child) must exist.
	/// </summary>
	void Start()
	{	
		
		playerKills = 0;
		igui = FindObjectOfType(typeof(iGUI)) as iGUI;
		background = FindObjectOfType(typeof(ScrollBackground)) as ScrollBackground;
		sfxMusic = gameObject.audio;
		//get the audio sources
		sfxDoubleKill  = GameObject.Find("SFX/DoubleKill").GetComponent<AudioSource>();
		clickFollow = GameObject.Find("ClickFollow");
		sfxSwoosh = clickFollow.GetComponent<AudioSource>();
		sfxSwooshSFX = clickFollow.transform.Find("SFX").GetComponent<AudioSource>();
		Application.targetFrameRate = 360;
		
		PlayMusicMenu();

	}
	
	
	void Update()
	{		

		if(Input.GetKeyDown(KeyCode.Escape))
		{
			switch(status)
			{
			case GameState.Menu:		Application.Quit();	break;
			case GameState.Pause:		RestartLevel();break;
			case GameState.Victory:	case GameState.Fail: RestartLevel();break;
			default:				status = GameState.Pause;break;
			}

			if(status == GameState.Menu)
				Application.Quit();
			else
				status = GameState.Pause;
							
		}

		
		
		// Every state but active play stops here, so spawning, scoring and input below only run
		// during play.
		if(status == GameState.Menu || status == GameState.Victory || status == GameState.Pause ||  status == GameState.Fail ||status == GameState.Intermission)
			return;
		
		// Win checks run before SpawnManager, so the frame that ends a stage still spawns.
		if (playerKills >= maxScore && stage < 5)
		{
			status = GameState.Intermission;
		}

		if (playerKills >= maxScore && stage > 4)
		{
			status = GameState.Victory;
					
		}
		
		
		
		if (playerHealth <= 0)
		{
			status = GameState.Fail;
		}
	
		SpawnManager();



		MultiKillCheck();
		IncreaseDifficulty();

		
		if(Input.GetKeyDown("q"))
		{ maxenemies--;

		}
		if(Input.GetKeyDown("w"))
		{ maxenemies++; 

		}
		if(Input.GetKeyDown (KeyCode.S))
		{
			Time.timeScale = 0.25f;

		}
		
		
		// Only the press flag is set here; ClickManager reads it in LateUpdate in the same frame.
		if (Input.GetMouseButtonDown(0))
		{
			clickedOn = true;
		}
		
		if (Input.GetMouseButtonUp(0))
		{
			clickedLength = 0.0f;
			clickedOn = false;
			
			
		}

	}

	void LateUpdate()
	{
		ClickManager();
	}

	/// <summary>
	/// Every half second it compares the kill count with the last window. For example, 3 kills in
	/// that window give a triple kill and 300 points, while a difference of 0, 1 or more than 8
	/// adds nothing.
	/// </summary>
	void MultiKillCheck()
	{
	 shortTimeElapsed += Time.deltaTime;

		if(shortTimeElapsed > 0.5f)
		{
			currentScore = playerKills;
			
			int scoreDiff = currentScore - oldScore;
			
			switch (scoreDiff)	{				
				
				
				case 0: break;
				case 1:	break;
				case 2:	igui.AmmendMultiKill("DOUBLE KILL!",Color.green);	totalScore += 200;break;
				case 3:	igui.AmmendMultiKill("TRIPLE KILL!",Color.green);	totalScore += 300;break;
				case 4:	igui.AmmendMultiKill("ULTRA KILL!",Color.blue);  totalScore += 500;break;
				case 5:	igui.AmmendMultiKill("MONSTER KILL!",Color.black);totalScore += 1000;break;
				case 6:	igui.AmmendMultiKill("YOU ARE CHEATING!",Color.black);totalScore += 2000;break;
				case 7:	igui.AmmendMultiKill("RANDOM FINGER SWIPE KILL!",Color.black);totalScore += 5000;break;
				case 8: igui.AmmendMultiKill("PURE LUCK!",Color.red);totalScore += 10000;break;
				
			}

			
			oldScore = currentScore;
			shortTimeElapsed = 0.0f;

		}
	}

	/// <summary>
	/// Maps the streak length to a multiplier: 3 kills give 2, 6 give 3, 16 give 4 and 51 give 5.
	/// </summary>
	public int GetStreakMultiplier(int kills)
	{if(kills>50) return 5; 
		if(kills>15) return 4; 
		if(kills>5) return 3; 
		if(kills>2) return 2; 
		else return 1;
		
	}

	private void ClickManager()
	{

    // Saved every frame, so a new drag compares against where the last drag ended.
    oldRayPos = currentRayPos;

		if (clickedOn && clickedLength < clickedMaxLength)
		{
			// In berserker mode the drag budget drains at half speed, so a drag lasts twice as
			// long.
			if(berserkerDuration > 0){
			clickedLength += (Time.deltaTime / 2);
			}else clickedLength += Time.deltaTime;
			
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);			
				
			// Puts the follower 9.5 units along the camera ray through the pointer.
			Vector3 teleportPos = ray.origin + (ray.direction * distance);
			clickFollow.transform.position = teleportPos;
			
      currentRayPos = teleportPos;

			float threshold = 0.5f;
			// Plays the swoosh once movement since the last frame exceeds 0.5 units on either
			// axis.
			bool xcheck = ( (currentRayPos.x - oldRayPos.x) > threshold) || ( (currentRayPos.x - oldRayPos.x) < threshold * -1);
			bool ycheck = ( (currentRayPos.y - oldRayPos.y) > threshold) || ( (currentRayPos.y - oldRayPos.y) < threshold * -1);

			if(xcheck || ycheck)
			{			
				if(!sfxSwoosh.isPlaying)
				{
					sfxSwoosh.Play();
				}
			}

		}else if (clickedOn && clickedLength > clickedMaxLength)
		{
			
			igui.ReleaseFingerStart ();
			
		}else if( !clickedOn && igui.releaseFinger)
			{
			
			igui.ReleaseFingerEnd();
			
		}
		
	}
	
	
	
	//randomise difficulty.....
	//somewhat
	private void IncreaseDifficulty()
	{
		
		// Runs only when berserkerDuration is exactly 0. The next change waits 5 to 9 seconds
		// times the current cap.
		if (Time.time > RandomDiffcultyTime && berserkerDuration == 0)
		{
				RandomDiffcultyTime = Time.time + (Random.Range(5,10)*maxenemies);
				// The integer overload excludes the upper bound, so this yields only -1 or 0.
				RandomDifficultyIncrease = Random.Range(-1,1);

        maxenemies += RandomDifficultyIncrease + Mathf.RoundToInt(igui.timer/30);
				
				// Order matters. A cap of 0 becomes 1 and then 2, a cap of 2 becomes 3, and a cap
				// of 9 is halved to 4 by integer division.
				if(maxenemies < 1) maxenemies = 1;
				if(maxenemies < 3) maxenemies++;
				if(maxenemies > 7) maxenemies /= 2;
			
		}
		
	}
	

	//spawns enemies in at random intervals
	
	private void SpawnManager()
	{
		if (Time.time > spawnDelay)
		{
			if(enemyHeadCount >= 0)
			{
				if( enemyHeadCount < maxenemies )
				{
					int randomPerc = Random.Range(0,100);
					
					// Scales the roll by the free slots using integer math. A roll of 60 with 2
					// free slots gives 30*2/2 = 30, which spawns, while a roll of 40 gives 20,
					// which does not.
					randomPerc = randomPerc/2 * (maxenemies - enemyHeadCount)/2;
					
					if(enemyHeadCount < 1 ) randomPerc = 100;
					
					//FRENZZY!!
					if(berserkerDuration > 0) randomPerc *= 5;
					
					if (randomPerc > 20)
					{
						//multiple enemy spawns
						for (int counter = 0; counter < 1 + spawnBase; counter++)
						{
							float randomX =  Random.Range(-5.0f , 5.0f);
							float randomY =  Random.Range( -3.0f , 3.0f);
							Spawn( randomX, randomY);
						}
					}
					if(maxenemies - enemyHeadCount == 0)
					{
						SetSpawnDelay(1);
					}else SetSpawnDelay(maxenemies - enemyHeadCount);
				}else SetSpawnDelay( 1);
			}
			else
			{
				enemyHeadCount++;
				SetSpawnDelay(1);				
			}
		}
		
	}
	
	/// <summary>
	/// More free slots divide the delay, so with 4 free slots the next tick comes 0.0625 to 0.25
	/// seconds later.
	/// </summary>
	void SetSpawnDelay(int val)
	{
		spawnDelay = Time.time + (Random.Range(0.25f,1.0f) / val);

	}
	
	private void Spawn(float posx, float posy)
	{

			// The integer range gives 0 to stage. It is clamped to the last prefab, so later
			// stages can pick any enemy.
			int baseEnemy = Random.Range(0, stage+1);

			if(baseEnemy > enemyList.Length - 1)
				baseEnemy = enemyList.Length - 1 ;

			Instantiate(enemyList[baseEnemy], new Vector3(posx, posy, 0), Quaternion.identity);
			
			enemyHeadCount++;
	}

	public void RestartLevel()
	{
		Time.timeScale = 1.0f;
		Application.LoadLevel(Application.loadedLevel);				

	}
	
	public void PlayMusic()
	{
	 // The integer Range already stays below Length, so the clamp only guards the index.
	 int soundSwitch = Random.Range(0, sfxMusicBackground.Length);
	 if(soundSwitch > sfxMusicBackground.Length - 1) soundSwitch = sfxMusicBackground.Length - 1;
	 sfxMusic.clip = sfxMusicBackground [soundSwitch];
	 sfxMusic.loop = true;
	 sfxMusic.volume = 0.07f;
		PlayMusicIfOn();
	}
	
	public void PlayMusicMenu()
	{
		sfxMusic.clip = sfxMusicMenu;
		sfxMusic.loop = true;
		sfxMusic.volume = 0.15f;
		
		PlayMusicIfOn();
	}
	
	public void PlayMusicIfOn()
	{
		if(iGUI.musicOn)
		{
			sfxMusic.Play ();
		}else sfxMusic.Stop();
	}
	
	/// <summary>
	/// The berserker track plays once, without looping, at higher volume.
	/// </summary>
	public void PlayZerkMusic()
	{
		sfxMusic.clip = sfxMusicBeserker;
		sfxMusic.loop = false;
		sfxMusic.volume = 0.85f;
		 PlayMusicIfOn();
	}
	
	
}
