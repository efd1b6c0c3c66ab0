using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The engine stand-in holds one scene, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Drives the scene through the start's own commands.
static class Play
{
	public static void New()
	{
		Time.timeScale = 1f;
		iGUI.musicOn = true;
		Engine.quit = false;
		FB.Logout();
		Commands.Begin();
	}

	public static void Run(params string[] commands)
	{
		foreach (string command in commands) Commands.Run(command);
	}

	public static Game Game { get { return Object.FindObjectOfType<Game>(); } }
	public static bool Shown(string path) { return GameObject.Find(path) != null; }
	public static string Label(string path) { return GameObject.Find(path).GetComponent<UILabel>().text; }
	public static string Sprite(Component c) { return c.GetComponent<SpriteRenderer>().sprite.name; }

	// A new round, in play.
	public static Game Round()
	{
		New();
		Run("click OnClickPlayIgnoreTutorial", "wait 2.1");
		Assert.Equal(GameState.Play, Game.status);
		return Game;
	}

	// Lets one more enemy spawn, then no more; answers the new one.
	public static EnemyHandler OneEnemy(Game game)
	{
		int before = Object.FindObjectsOfType<EnemyHandler>().Length;
		game.RandomDiffcultyTime = float.MaxValue;
		game.maxenemies = Math.Max(game.maxenemies, game.enemyHeadCount + 1);
		game.spawnBase = 0;
		game.spawnDelay = 0;
		Until(() => Object.FindObjectsOfType<EnemyHandler>().Length > before && Object.FindObjectsOfType<EnemyHandler>().Last().GetComponent<SpriteRenderer>().sprite != null);
		game.spawnDelay = float.MaxValue;
		return Object.FindObjectsOfType<EnemyHandler>().Last();
	}

	// Runs frames until the condition holds, for up to 20 seconds of game time.
	public static void Until(Func<bool> condition)
	{
		for (int i = 0; i < 1200 && !condition(); i++) Engine.Step();
		Assert.True(condition());
	}

	public static void Swipe(Vector3 at)
	{
		Run(FormattableString.Invariant($"down {at.x - 1.2f} {at.y}"), FormattableString.Invariant($"move {at.x + 1.2f} {at.y}"), "up");
	}

	// What the game prints while the action runs.
	public static string Printed(Action action)
	{
		TextWriter console = Console.Out;
		var printed = new StringWriter();
		Console.SetOut(printed);
		try { action(); }
		finally { Console.SetOut(console); }
		return printed.ToString();
	}
}
