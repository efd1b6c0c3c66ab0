/*
 * Each test starts a round with Play.Round and then forces a state by writing Game's public
 * fields, such as playerKills, playerHealth, currentStreak or powerBarCharge. Waits or Play.Until
 * then run frames so the game reacts. Play.OneEnemy adds exactly one enemy and stops further
 * spawns, and Play.Swipe drags across a point. Setting spawnDelay or RandomDiffcultyTime to
 * float.MaxValue holds off spawning or the random cap change while something else is checked.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// Spawning, swipes, attacks, streaks, berserker, stages, end screens, walls; and the
// rules they rest on.
public class PlayTests
{
	[Fact]
	public void EnemiesSpawnFromThePrefabsAndTheKeysChangeCapAndTime()
	{
		Game game = Play.Round();
		Play.Until(() => game.enemyHeadCount > 0);
		// spawnDelay holds the time of the next spawn, which falls within a second of now.
		Assert.True(game.spawnDelay > Time.time && game.spawnDelay <= Time.time + 1f);
		Play.Run("wait 0.1");
		EnemyHandler[] enemies = Object.FindObjectsOfType<EnemyHandler>();
		Assert.Equal(game.enemyHeadCount, enemies.Length);
		Assert.All(enemies, e => Assert.EndsWith("(Clone)", e.name));
		// Each clone gets its own kill popup holder rather than sharing the prefab's, and that
		// holder is parented to the clone.
		Assert.All(enemies, e => Assert.NotSame(e.killholder, game.enemyList[0].GetComponent<EnemyHandler>().killholder));
		Assert.Same(enemies[0].transform, enemies[0].killholder.transform.parent);

		game.RandomDiffcultyTime = float.MaxValue;
		int cap = game.maxenemies;
		// Two presses of w and one of q leave the cap exactly one higher.
		Play.Run("key w", "key w", "key q");
		Assert.Equal(cap + 1, game.maxenemies);
		Play.Run("key s");
		Assert.Equal(0.25f, Time.timeScale);
	}

	[Fact]
	public void DifficultyStaysWithinItsBoundsAndHoldsDuringBerserker()
	{
		Game game = Play.Round();
		game.maxenemies = 0;
		// At 0 the next frame rerolls the cap. Outside rage it ends between bounds: 0 climbs to 2
		// here, and 9 drops to 4 below.
		game.RandomDiffcultyTime = 0;
		Play.Run("wait 0.02");
		Assert.Equal(2, game.maxenemies);

		game.maxenemies = 9;
		game.RandomDiffcultyTime = 0;
		Play.Run("wait 0.02");
		Assert.Equal(4, game.maxenemies);

		game.maxenemies = 5;
		game.RandomDiffcultyTime = 0;
		// During rage the reroll leaves the cap at 5, and spawning is held off so no enemy
		// interferes.
		game.berserkerDuration = 5f;
		game.spawnDelay = float.MaxValue;
		Play.Run("wait 0.02");
		Assert.Equal(5, game.maxenemies);
	}

	[Fact]
	public void SwipeThroughAnIdleEnemyKillsItAndScores()
	{
		Game game = Play.Round();
		// An enemy stays idle for 0.1 to 1.75 seconds after it spawns; the swipe takes a sixth of one.
		EnemyHandler enemy = null;
		// Up to ten tries, because a swipe that lands once the enemy is attacking is blocked
		// instead.
		for (int i = 0; i < 10 && game.playerKills == 0; i++)
		{
			enemy = Play.OneEnemy(game);
			Play.Swipe(enemy.transform.position);
		}
		Assert.Contains("Dead", Play.Sprite(enemy));
		Assert.Equal(1, game.playerKills);
		Assert.Equal(enemy.PointValue, game.totalScore);
		Assert.Equal("1", Play.Label("EnemiesPoints"));
		Assert.Equal(enemy.PointValue.ToString(), Play.Label("inGame/Score"));
		string[] texts = { "what a kill", "nice!", "slash!", "good cut!", "EPIC!", "such power!", "so slashy!", "whoosh!" };
		Assert.Contains(Play.Label("KillHolder/SpawnText"), texts);
		Assert.Equal("+ " + enemy.PointValue + " points", Play.Label("KillHolder/Points1"));

		// A second kill in the next half second window relabels the popup.
		Play.Run("wait 0.6");
		// Two kills landing together relabel the popup as a double kill and add a 200 bonus on top
		// of the first kill's points.
		game.playerKills += 2;
		Play.Run("wait 0.6");
		Assert.Equal("DOUBLE KILL!", Play.Label("KillHolder/SpawnText"));
		Assert.Equal(enemy.PointValue + 200, game.totalScore);
		Play.Run("wait 2");
		Assert.Null(GameObject.Find("KillHolder"));
		// Checked with the engine's == rather than Assert.Null, which looks only at the reference.
		Assert.True(enemy == null);
	}

	[Fact]
	public void AnAttackingEnemyBlocksTheSwipe()
	{
		Game game = Play.Round();
		EnemyHandler enemy = Play.OneEnemy(game);
		// Waits for the attack sprite so that the swipe meets an attacking enemy.
		Play.Until(() => Play.Sprite(enemy).Contains("Attack"));
		Play.Swipe(enemy.transform.position);
		Assert.Contains("Block", Play.Sprite(enemy));
		Assert.Equal(0, game.playerKills);
	}

	[Fact]
	public void MultiKillBonusesFollowTheKillsInHalfASecond()
	{
		Game game = Play.Round();
		game.spawnDelay = float.MaxValue;
		// The kills below add up to 26, and the default target of 10 would end the stage, so the
		// target is raised out of reach.
		game.maxScore = 1000;
		Play.Run("wait 0.6");
		// Each batch is settled in a 0.55 second wait. 3, 5 and 8 kills pay 300, 1000 and 10000,
		// while 1 and 9 pay nothing.
		foreach (var (kills, bonus) in new[] { (1, 0), (3, 300), (5, 1000), (8, 10000), (9, 0) })
		{
			int before = game.totalScore;
			game.playerKills += kills;
			Play.Run("wait 0.55");
			Assert.Equal(before + bonus, game.totalScore);
		}
	}

	[Fact]
	public void StreakMultiplierStepsUpAfterTwoFiveFifteenAndFiftyKills()
	{
		Game game = Play.Round();
		// The multiplier steps up just past 2, 5, 15 and 50 kills: 2 gives 1, 3 gives 2, 16 gives
		// 4 and 51 gives 5.
		Assert.Equal(new[] { 1, 2, 2, 3, 3, 4, 4, 5 }, new[] { 2, 3, 5, 6, 15, 16, 50, 51 }.Select(game.GetStreakMultiplier));
	}

	[Fact]
	public void HoldingTheSwipeTooLongAsksToReleaseTheFinger()
	{
		Play.Round();
		// Holding the touch between 0.9 and 1.2 seconds brings up the prompt, and releasing hides
		// it.
		Play.Run("down 0 0", "wait 0.9");
		Assert.False(Play.Shown("ReleaseFinger"));
		Play.Run("wait 0.3");
		Assert.True(Play.Shown("ReleaseFinger"));
		Play.Run("up");
		Assert.False(Play.Shown("ReleaseFinger"));
	}

	[Fact]
	public void AnEnemyAttackFlashesRedThenHitsAndTheSplashesAddUp()
	{
		Game game = Play.Round();
		EnemyHandler enemy = Play.OneEnemy(game);
		// A nonzero streak lets the test show that a hit resets it.
		game.currentStreak = 3;
		bool flashed = false;
		Play.Until(() =>
		{
			// A green channel under 0.5 marks the red flash before the hit.
			flashed |= enemy.GetComponent<SpriteRenderer>().color.g < 0.5f;
			return game.playerHealth < 5;
		});
		Assert.True(flashed);
		Play.Run("wait 0.1");
		// One hit takes health from 5 to 4 and clears the streak. Each hit so far adds a numbered
		// splash, while GlobalHit lasts under half a second.
		Assert.Equal(4, game.playerHealth);
		Assert.Equal(0, game.currentStreak);
		Assert.True(Play.Shown("Splashes/GlobalHit"));
		Assert.True(Play.Shown("Splashes/1"));
		Assert.False(Play.Shown("Splashes/2"));
		Play.Run("wait 0.5");
		Assert.False(Play.Shown("Splashes/GlobalHit"));

		Play.Until(() => game.playerHealth < 4);
		Play.Run("wait 0.1");
		Assert.True(Play.Shown("Splashes/1"));
		Assert.True(Play.Shown("Splashes/2"));
	}

	[Fact]
	public void StreakCounterShowsBannersAtItsMilestonesOnly()
	{
		Game game = Play.Round();
		game.spawnDelay = float.MaxValue;
		game.currentStreak = 2;
		Play.Run("wait 0.1");
		// Streak 2 shows a banner, 3 shows none, and 5 shows another, so banners appear only at
		// milestones.
		Assert.Equal("2x", Play.Label("StreakCounter/Streak"));
		Assert.Equal("2 KILL STREAK!", Play.Label("DisplayMessages/Text"));
		Play.Run("wait 1.6");
		Assert.False(Play.Shown("DisplayMessages"));
		game.currentStreak = 3;
		Play.Run("wait 0.1");
		Assert.Equal("3x", Play.Label("StreakCounter/Streak"));
		Assert.False(Play.Shown("DisplayMessages"));
		game.currentStreak = 5;
		Play.Run("wait 0.1");
		Assert.Equal("YOU ARE WARMING UP!", Play.Label("DisplayMessages/Text"));
	}

	[Fact]
	public void AFullPowerBarStartsTwelveSecondsOfRage()
	{
		Game game = Play.Round();
		// High health keeps rage enemies from ending the round during the long wait.
		game.playerHealth = 100;
		game.powerBarCharge = 1f;
		Play.Run("wait 0.1");
		Assert.Equal(1f, GameObject.Find("ProgressBar_Berserk/Background").GetComponent<UIProgressBar>().value);
		Assert.True(Play.Shown("ProgressBar_Berserk/Loaded"));
		Assert.Equal(Color.red, game.background.GetComponent<SpriteRenderer>().color);
		Assert.Equal("RageMusic", game.sfxMusic.clip.name);
		Assert.Equal(0.8f, Time.timeScale);
		Assert.InRange(game.maxenemies, 7, 9);
		Assert.Equal("KILL THEM ALL", Play.Label("DisplayMessages/Text"));

		// The asserts fit 12 seconds of game time at the 0.8 scale, which is 15 seconds of
		// waiting: rage still runs at 14.9 and has ended by 15.1.
		Play.Run("wait 14.8");
		Assert.Equal(0.8f, Time.timeScale);
		Play.Run("wait 0.2");
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal("HELL YEAH!", Play.Label("DisplayMessages/Text"));
		Assert.Equal(0f, GameObject.Find("ProgressBar_Berserk/Background").GetComponent<UIProgressBar>().value);
		Assert.False(Play.Shown("ProgressBar_Berserk/Loaded"));
		Assert.Equal(Color.white, game.background.GetComponent<SpriteRenderer>().color);
		Assert.StartsWith("Music", game.sfxMusic.clip.name);
	}

	[Fact]
	public void TheKillTargetLeadsThroughAnIntermissionToTheNextStageAndStageFiveWins()
	{
		Game game = Play.Round();
		// Ten kills meet stage 3's target. Three seconds of intermission lead to stage 4, with a
		// target of 30 and the Background3 sprite, and then the two-second banner before play.
		game.playerKills = 10;
		Play.Run("wait 0.1");
		Assert.Equal(GameState.Intermission, game.status);
		Assert.True(Play.Shown("Intermission"));
		Play.Run("wait 3");
		Assert.False(Play.Shown("Intermission"));
		Assert.Equal(4, game.stage);
		Assert.Equal(30, game.maxScore);
		Assert.Equal("30", Play.Label("EnemiesMaxPoints"));
		Assert.Equal("Stage 4", Play.Label("Text/Subtitle"));
		Assert.Equal("Background3", game.background.GetComponent<SpriteRenderer>().sprite.name);
		Play.Run("wait 2");
		Assert.Equal(GameState.Play, game.status);

		// Meeting the target on stage 5 wins the round instead of starting an intermission.
		game.stage = 5;
		game.totalScore = 4321;
		game.playerKills = game.maxScore;
		Play.Run("wait 0.1");
		Assert.Equal(GameState.Victory, game.status);
		Assert.True(Play.Shown("Victory"));
		Assert.Equal("4321 pts", Play.Label("ScoreText"));
	}

	[Fact]
	public void NoHealthLeftFailsTheRoundWithTheScoreAndEndsRage()
	{
		Game game = Play.Round();
		// A full bar starts rage. The asserts after the failure show that failing ends it: scale
		// 1, white background and normal music.
		game.powerBarCharge = 1f;
		Play.Run("wait 0.1");
		Assert.Equal(0.8f, Time.timeScale);
		game.totalScore = 1234;
		game.playerHealth = 0;
		Play.Run("wait 0.1");
		Assert.Equal(GameState.Fail, game.status);
		Assert.True(Play.Shown("Fail"));
		Assert.Equal("no, seriously: 1234 pts", Play.Label("FailScore"));
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(Color.white, game.background.GetComponent<SpriteRenderer>().color);
		Assert.StartsWith("Music", game.sfxMusic.clip.name);
		Assert.False(Play.Shown("ProgressBar_Berserk/Loaded"));
	}

	[Fact]
	public void AnEnemyThatReachesAWallIsRemovedAndUncounted()
	{
		Game game = Play.Round();
		EnemyHandler enemy = Play.OneEnemy(game);
		Assert.Equal(1, game.enemyHeadCount);
		// At x 8.6 the enemy is at a wall, so the next frame removes it and lowers the head count.
		enemy.transform.position = new Vector3(8.6f, 0, 0);
		Play.Run("wait 0.1");
		Assert.True(enemy == null);
		Assert.Equal(0, game.enemyHeadCount);
	}
}
