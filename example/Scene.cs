// The scene that the engine would load: the objects that the scripts find by name, and the wiring and
// values that the inspector would hold. Art and sounds are blank named placeholders. The start and the
// tests both build it from here.
using System;
using UnityEngine;

public static class Scene
{
	public const int UILayer = 5;

	public static void Build()
	{
		GameObject gameObject = new GameObject("Game");
		AudioSource music = gameObject.AddComponent<AudioSource>();
		Game game = gameObject.AddComponent<Game>();
		game.playerHealth = 5;
		game.maxScore = 10;
		game.clickedMaxLength = 1;
		game.sfxMusic = music;
		game.sfxHitSounds = new[] { new AudioClip("Hit1"), new AudioClip("Hit2"), new AudioClip("Hit3") };
		game.sfxMusicBackground = new[] { new AudioClip("Music1"), new AudioClip("Music2") };
		game.sfxMusicBeserker = new AudioClip("RageMusic");
		game.sfxMusicMenu = new AudioClip("MenuMusic");

		iGUI igui = new GameObject("iGUI").AddComponent<iGUI>();
		igui.FacebookManager = new GameObject("FacebookManager").AddComponent<FacebookManager>();
		igui.FacebookManager.DefaultTexture = new Texture("DefaultPicture");

		Transform ui = new GameObject("UI").transform;
		Make("Button_Music", Make("MainMenu_Start", ui)).gameObject.AddComponent<UIButton>();
		Make("HelpScreen", ui);

		Transform inGame = Make("inGame", ui);
		inGame.gameObject.layer = UILayer;
		Transform kills = Make("DataKills", inGame);
		Tween(kills, 0.5f, null);
		Label("EnemiesPoints", kills, "0");
		Label("EnemiesMaxPoints", kills, "");
		Label("Difficulty", Make("DataDifficulty", inGame), "");
		Label("Score", inGame, "0");
		Transform time = Make("DataTime", inGame);
		Label("TextMin", time, "00");
		Label("TextSec", time, "00");
		Make("ShowKillHolder", inGame);
		Transform message = Make("DisplayMessages", inGame);
		Tween(message, 1.5f, igui.OnFinishedDisplayMessage);
		Label("Subtitle", Label("Text", message, "").transform, "");
		Tween(Picture("ReleaseFinger", inGame), 0.5f, null);
		Transform streak = Make("StreakCounter", inGame);
		Tween(streak, 0.5f, null);
		Label("Streak", streak, "");
		Transform splashes = Make("Splashes", inGame);
		for (int i = 1; i <= 5; i++) Picture(i.ToString(), splashes);
		Tween(Picture("GlobalHit", splashes), 0.5f, igui.OnFinishedGlobalHit);
		Transform powerBar = Make("ProgressBar_Berserk", inGame);
		Picture("Loaded", powerBar);
		Make("Background", powerBar).gameObject.AddComponent<UIProgressBar>();

		Transform victory = Make("Victory", ui);
		Tween(victory, 1f, null);
		Label("ScoreText", victory, "");
		Transform fail = Make("Fail", ui);
		Tween(fail, 1f, null);
		Label("FailScore", fail, "");
		Tween(Make("Pause", ui), 1f, null);
		Tween(Make("Intermission", ui), 3f, igui.OnFinishedIntermission);
		igui.LeaderBoard = Make("LeaderBoard", ui).gameObject;
		igui.PlacesGrid = Make("PlacesGrid", igui.LeaderBoard.transform).gameObject;

		Make("DoubleKill", Make("SFX", null)).gameObject.AddComponent<AudioSource>();
		Transform clickFollow = Make("ClickFollow", null);
		clickFollow.gameObject.AddComponent<AudioSource>();
		Make("SFX", clickFollow).gameObject.AddComponent<AudioSource>();

		Make("Main Camera", null).gameObject.AddComponent<Camera>().transform.position = new Vector3(0, 0, -10);

		Transform background = Make("ScrollBackground", null);
		ScrollBackground scroll = background.gameObject.AddComponent<ScrollBackground>();
		scroll.speed = 0.5f;
		scroll.background = new Sprite[6];
		for (int i = 0; i < 6; i++) scroll.background[i] = new Sprite("Background" + i);
		background.gameObject.AddComponent<SpriteRenderer>().sprite = scroll.background[0];
		Transform tile = Make("Tile", background);
		tile.localPosition = new Vector3(20, 0, 0);
		tile.gameObject.AddComponent<SpriteRenderer>().sprite = scroll.background[0];

		Wall("WallLeft", -9.5f, 0, 1, 12);
		Wall("WallRight", 9.5f, 0, 1, 12);
		Wall("WallTop", 0, 6.5f, 18, 1);
		Wall("WallBottom", 0, -6.5f, 18, 1);

		// Prefabs lie under an inactive object, outside the running scene.
		Transform prefabs = Make("Prefabs", null);
		prefabs.gameObject.SetActive(false);
		igui.placesPrefab = Place(prefabs);
		game.enemyList = new[] { Enemy(prefabs, "Grunt", 25), Enemy(prefabs, "Brute", 50), Enemy(prefabs, "Master", 100) };
	}

	static Transform Make(string name, Transform parent)
	{
		Transform t = new GameObject(name).transform;
		t.parent = parent;
		return t;
	}

	static Transform Picture(string name, Transform parent)
	{
		Transform t = Make(name, parent);
		t.gameObject.AddComponent<SpriteRenderer>().sprite = new Sprite(parent.name + name);
		return t;
	}

	static UILabel Label(string name, Transform parent, string text)
	{
		UILabel label = Make(name, parent).gameObject.AddComponent<UILabel>();
		label.text = text;
		return label;
	}

	static void Tween(Transform t, float duration, Action onFinished)
	{
		UIPlayTween tween = t.gameObject.AddComponent<UIPlayTween>();
		tween.duration = duration;
		tween.onFinished = onFinished;
	}

	static void Wall(string name, float x, float y, float width, float height)
	{
		Transform wall = Make(name, null);
		wall.position = new Vector3(x, y, 0);
		wall.gameObject.AddComponent<Collider2D>().size = new Vector2(width, height);
		wall.gameObject.AddComponent<ObjectRemover>();
	}

	static GameObject Place(Transform prefabs)
	{
		Transform row = Make("Place", prefabs);
		PlaceClass place = row.gameObject.AddComponent<PlaceClass>();
		place.PositionLabel = Label("Position", row, "");
		place.NameLabel = Label("Name", row, "");
		place.CountryLabel = Label("Country", row, "");
		place.ScoreLabel = Label("Score", row, "");
		place.Picture = Make("Picture", row).gameObject.AddComponent<UITexture>();
		return row.gameObject;
	}

	static GameObject Enemy(Transform prefabs, string name, int points)
	{
		Transform t = Make(name, prefabs);
		GameObject go = t.gameObject;
		go.AddComponent<SpriteRenderer>();
		go.AddComponent<AudioSource>();
		go.AddComponent<Collider2D>();
		EnemyHandler enemy = go.AddComponent<EnemyHandler>();
		enemy.PointValue = points;
		enemy.Idle = Sprites(name, "Idle", 2);
		enemy.Attack = Sprites(name, "Attack", 2);
		enemy.Hit = Sprites(name, "Hit", 2);
		enemy.Block = Sprites(name, "Block", 2);
		enemy.Dead = Sprites(name, "Dead", 2);
		enemy.sfxDie = new[] { new AudioClip(name + "Die") };
		enemy.sfxBlock = new AudioClip(name + "Block");
		enemy.selectParticle = Make("SelectParticle", t).gameObject.AddComponent<ParticleSystem>();
		enemy.blockParticle = Make("BlockParticle", t).gameObject.AddComponent<ParticleSystem>();
		enemy.playerParticle = Make("PlayerParticle", t).gameObject.AddComponent<ParticleSystem>();
		Transform killholder = Make("KillHolder", t);
		killholder.gameObject.SetActive(false);
		enemy.killholder = killholder.gameObject;
		enemy.spawnText = Label("SpawnText", killholder, "");
		enemy.pointsText1 = Label("Points1", killholder, "");
		enemy.pointsText2 = Label("Points2", killholder, "");
		enemy.pointsText3 = Label("Points3", killholder, "");
		return go;
	}

	static Sprite[] Sprites(string enemy, string state, int count)
	{
		var sprites = new Sprite[count];
		for (int i = 0; i < count; i++) sprites[i] = new Sprite(enemy + state + (i + 1));
		return sprites;
	}
}
