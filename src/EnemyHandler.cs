using UnityEngine;

/// <summary>
/// Several enemy types can share this component, each with its own sprite arrays, sounds and tuning
/// values.
/// </summary>
[AddComponentMenu ("SwipeSword/Enemy")]
public class EnemyHandler : MonoBehaviour {

public int PointValue = 25;

public float Speed = 1.0f;

// Allows this enemy to possibly block your swipe
public float BlockingSkill = 1.0f;

public GameObject killholder;

// Sprite arrays for idle, attack, hit, block, and dead sprites

public Sprite[] Idle;

public Sprite[] Attack;

	private int attackVariant = 0;

public Sprite[] Hit;

public Sprite[] Block;

public Sprite[] Dead;


// Various text elements spawned over dead head
public UILabel spawnText;
public UILabel pointsText1;
public UILabel pointsText2;
public UILabel pointsText3;


// Sound source object,
	AudioSource sfxSource;

	float attackCounter;
	
	CurrentState SpriteState;
	ColliderState attackMode = ColliderState.None;

	Game game;

	// Particle effects
	public ParticleSystem selectParticle;
	public ParticleSystem blockParticle;
	public ParticleSystem playerParticle;

	// Sound effects
	public AudioClip[] sfxDie;
	public AudioClip   sfxBlock;

	// When false, we have not spawned a pointsText UI element to replicate this kill
	bool spawnedText = false;

	float fadeDirection;

	float tweenSpeed = 4.0f;
	
	SpriteRenderer sr;

	Vector3 spriteMoveVector = Vector3.up;
	float flashRed = 0.0f;
	float newAlphaValue;
	float timeElapsed;
	
	float spriteMoveX;
	float spriteMoveY;

	bool enemyAlive = true;
	bool enemyBlocked = false;
	bool damageDealt = false;
	
	float randomWaitForAttack;
	float timeToBlow;

void SoundManager (bool die) {
	if (die) {
		int randomValue = Random.Range (0, 3);
		// Random.Range with ints excludes the upper bound, so this picks 0 to 2 and is clamped to
		// the last configured hit sound when there are fewer than three.
		if (randomValue > game.sfxHitSounds.Length - 1) { randomValue = game.sfxHitSounds.Length - 1; }
		game.sfxSwooshSFX.PlayOneShot (game.sfxHitSounds[randomValue]);

		// Values past the end of sfxDie skip the death sound, so with two clips a death sound
		// plays on 2 of 5 kills.
		randomValue = Random.Range (0, 5);
		// Randomly select sfx if there are sound effects configured for this enemy
		if (randomValue > sfxDie.Length - 1) { return; }
		sfxSource.PlayOneShot (sfxDie[randomValue]);
	} else {
		sfxSource.PlayOneShot (sfxBlock);
	}
}

void CheckRay() {

	// A swipe counts only while the pointer is held and the swipe is still shorter than the
	// allowed maximum. Releasing resets the tracking.
	if (game.clickedOn && game.clickedLength < game.clickedMaxLength) {
		
		// Create ray cast
		Vector3 mousePos3D = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		Vector2 mousePos2D = new Vector2(mousePos3D.x, mousePos3D.y);

		// If ray cast first check if it collides with enemyhead
		if (gameObject.collider2D != Physics2D.OverlapPoint (mousePos2D) && attackMode == ColliderState.None) {
			attackMode = ColliderState.Entered;
		}

		if (gameObject.collider2D == Physics2D.OverlapPoint (mousePos2D) && attackMode == ColliderState.Entered) {
			attackMode = ColliderState.Inside;
		}

		if (gameObject.collider2D != Physics2D.OverlapPoint (mousePos2D) && attackMode == ColliderState.Inside) {
			attackMode = ColliderState.Outside;
		}

		if (attackMode == ColliderState.Outside) {
			attackMode = ColliderState.None;
			// Collider was successful!! Attack enemy!
			AttackEnemy ();
	
		}

	} else {
		attackMode = ColliderState.None;
	}
}

void AttackEnemy() {
	if (enemyAlive) { 
		float randomChance = Random.Range(0.0f, 1.0f);

		// If enemy is currently idle, check if he blocks your first swing  
		if (SpriteState == CurrentState.Idle && BlockingSkill > 1.0f && randomChance > 2.0f/BlockingSkill) {
			enemyBlocked = true;
			SoundManager(false);
			// Pause of 0.75 to 2.0 s before the next attack, later divided by Speed.
			randomWaitForAttack = 0.25f + Random.Range (0.5f, 1.75f);
			ChangeSprite (CurrentState.Block);
		}
		// Enemy is attacking. On success means that he has blocked it
		if (SpriteState == CurrentState.Attack && !enemyBlocked && game.berserkerDuration == 0 ) {
			enemyBlocked = true;
			SoundManager(false);
			randomWaitForAttack = 0.25f + Random.Range (0.5f, 1.75f);
			ChangeSprite(CurrentState.Block);

		}  else if (SpriteState == CurrentState.Block && randomChance > 0.85f/BlockingSkill && game.berserkerDuration == 0) {
			// Enemy is blocking. On success means that he has blocked it
			enemyBlocked = true;
			SoundManager (false);
			randomWaitForAttack = 0.25f + Random.Range (0.5f, 1.75f);
			ChangeSprite(CurrentState.Block);
		} else if (SpriteState == CurrentState.Block && randomChance > 2.0f/BlockingSkill && game.berserkerDuration > 0) {
			// Enemy is blocking. On success means that he has blocked it
			enemyBlocked = true;
			SoundManager (false);
			randomWaitForAttack = 0.25f + Random.Range (0.5f, 1.75f);
			ChangeSprite(CurrentState.Block);
		} else {
			enemyAlive = false;
			SoundManager (true);
			ChangeSprite(CurrentState.Dead);

			game.playerKills++;
			game.currentStreak++;
			int kill_points = game.GetStreakMultiplier (game.currentStreak) * PointValue;

			// kill_points / PointValue is the streak multiplier, so each kill adds 0.01 per
			// multiplier step. A multiplier of 3 adds 0.03.
			if (game.berserkerDuration == 0) { game.powerBarCharge += kill_points * 0.01f / PointValue; }
			game.totalScore += kill_points;

			// Spawn all the texts above the killed enemy
			game.igui.SpawnKillTextAtLocation (killholder, spawnText, pointsText1, pointsText2, pointsText3, kill_points );

		}
	}
}


	/// <summary>
	/// fadeDirection 1 fades in, 2 fades out and 0 stops. Update treats anything above 1 as a
	/// fade-out.
	/// </summary>
	void FadeIn() {
		newAlphaValue = 0.0f;
		fadeDirection  = 1.0f;
	}
	void FadeOut() {
		newAlphaValue = 1.0f;
		fadeDirection = 2.0f;
	}


void ChangeSprite (CurrentState currentState) {
	Sprite nextSprite;
	int randomNumber;
	switch (currentState) {
	case CurrentState.Idle:
		// Random idle variants
		randomNumber = Random.Range(0, Idle.Length);
		if (randomNumber > Idle.Length - 1) { randomNumber = Idle.Length - 1; }
		nextSprite = Idle [randomNumber];
		FadeIn ();
		break;
	case CurrentState.Attack:
		// Random attack variants
		randomNumber = Random.Range(0, Attack.Length);
		if (randomNumber > Attack.Length - 1) { randomNumber = Attack.Length - 1; }
		attackVariant = randomNumber;
		nextSprite = Attack [attackVariant];
		FadeIn ();
		break;
	case CurrentState.Hit:
		// Hit and Block reuse the index of the last attack sprite, so these arrays need at least
		// as many entries as Attack.
		nextSprite = Hit [attackVariant];
		FadeIn ();
		// Particles
		playerParticle.Play();
		break;
	case CurrentState.Block:
		nextSprite = Block [attackVariant];
		FadeIn ();
		// Particles, only play if FPS is respectable.
		if (game.igui.fps > 40.0f) {
			blockParticle.Play();
		}
		break;
	default:
		int randomDeath = Random.Range (0, Dead.Length);
		if (randomDeath > Dead.Length - 1) { randomDeath = Dead.Length - 1; }
		nextSprite = Dead [randomDeath];	
		FadeOut();

			// Particle effects,
			if (game.igui.fps > 40.0f) {
				selectParticle.Play();
			}
		break;
	}
	sr.sprite = nextSprite;
	SpriteState = currentState;
}


	// Use this for initialization
	void Start () {
		StartMoving ();
		FadeIn ();
		// sr must be set before the first ChangeSprite call, which assigns sr.sprite.
		sr = this.GetComponent<SpriteRenderer>();

		game = FindObjectOfType (typeof(Game)) as Game;

		sfxSource = audio;

		ChangeSprite (CurrentState.Idle);

		randomWaitForAttack = Random.Range (0.1f, 1.75f);
		BlockingSkill += game.stage / 3;
	}
	// Update is called once per frame
	void Update () {
		if (game.status == GameState.Intermission || game.status == GameState.Victory) { RemoveSprite (); }

		// Check random state workflow
		CheckState ();

		// Fading in and fading out animations

		if (fadeDirection > 0) {

			if (fadeDirection > 1.0f) {

				// With tweenSpeed 4, a full fade takes 0.25 s.
				newAlphaValue -= Time.deltaTime * tweenSpeed;
				if (newAlphaValue < 0) { newAlphaValue = 0.0f; fadeDirection = 0; }

			} else {

				newAlphaValue += Time.deltaTime * tweenSpeed;
				if (newAlphaValue > 1.0f) { newAlphaValue = 1.0f; fadeDirection = 0; }

			}

		}

		Color tempColor;

		// Flash red if during attack
		if (flashRed > 0) {
			
			// Lowering green and blue together tints the head red. At flashRed 1 it is pure red.
			tempColor = new Color (1.0f, 1.0f - flashRed, 1.0f - flashRed, newAlphaValue);
			
		} else {
			
			tempColor = new Color (1.0f, 1.0f, 1.0f, newAlphaValue);
			
		}

		if (sr.color != tempColor) { sr.color = tempColor; }
				
	}


void LateUpdate() {
	// Keep moving enemy head
	KeepMoving ();
	// Check if they were killed
	CheckRay ();
}

	void StartMoving() {
		spriteMoveX = Random.Range (-0.25f, 0.25f);
		spriteMoveY = Random.Range (-0.05f, 0.25f);
		spriteMoveVector.Set (spriteMoveX, spriteMoveY, 0);
	}
	void KeepMoving() {
		transform.Translate (spriteMoveVector * Time.deltaTime);
	}

	void CheckState() {
		if (SpriteState != CurrentState.Attack) { flashRed = 0.0f; }

		switch (SpriteState) {
		case CurrentState.Idle:
			WaitForAttack ();
			break;
		case CurrentState.Attack: 
			WaitForBlow(); 
			break;
		case CurrentState.Hit :
			PlayerHit();
			break;
		case CurrentState.Block:
			WaitForAttack();
			break;
		case CurrentState.Dead:
			RemoveSprite ();
			break;
		default:
			break;
		}

		// Destroy(this) removes only this component, so the sprite stays in the scene but stops
		// updating.
		if (game.status == GameState.Fail || game.status == GameState.Victory) { Destroy(this); }
	}
void WaitForAttack() {
	
	enemyBlocked = false;

	timeElapsed += Time.deltaTime;
	// Speed divides the wait. Speed 2 attacks after half the time.
	if (timeElapsed > randomWaitForAttack / Speed && enemyAlive) {
		timeElapsed = 0.0f;
		timeToBlow = 0.75f + Random.Range(0.0f, 2.25f);
		ChangeSprite(CurrentState.Attack);
	}
}

void WaitForBlow() {

	// Cleared on every attack frame so the next Hit state deals damage once.
	damageDealt = false;

	timeElapsed += Time.deltaTime;
	if (enemyAlive) {
				// The tint ramps from 0 to 1 over timeToBlow, reaching full red as the blow lands.
				flashRed = Mathf.Min(1.0f, timeElapsed / timeToBlow);

		if (timeElapsed > timeToBlow) {
 			timeElapsed = 0.0f;
			ChangeSprite(CurrentState.Hit);
		}

	}
}

	/// <summary>
	/// Runs every frame while in Hit. damageDealt limits the damage to the first frame, and
	/// WaitForAttack moves back to Attack after the new wait.
	/// </summary>
	void PlayerHit() {

		if (!damageDealt) {
			game.playerHealth--;
			game.currentStreak = 0;
			// damage dealt, animate post-processing
			game.igui.PlaySplashHit ();
		}

		// Standard wait time between enemy attacks
		randomWaitForAttack = 0.25f + Random.Range(0.5f, 1.5f);
		WaitForAttack ();

		damageDealt = true;
	}

	void RemoveSprite() {
		// Destroy self

		if (game.status == GameState.Intermission) { Destroy (gameObject); }
		else { Destroy (gameObject, 2.0f); }

		timeElapsed += Time.deltaTime;

		// The head count drops after 1.65 s, before the 2 s delayed destroy removes the object.
		if (timeElapsed > 1.65f) {
			game.enemyHeadCount--;
			timeElapsed = 0.0f;
		}
		
		}

}
