/*
 * Each test rebuilds the scene with Play.New or Play.Round, drives it with click, key and wait
 * commands, and then reads the result from objects found by path, their UILabel texts and button
 * sprites, fields on Game, Time.timeScale and Engine.quit. A restart makes a new Game, as the
 * NotSame checks show, so Game is looked up again through Play.Game after one.
 */
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// Menu, help, starting a round, pause and restart, HUD timer, background, links.
public class MenuTests
{
	[Fact]
	public void MusicButtonSwitchesMenuMusicAndStaysOffOverARestart()
	{
		Play.New();
		Play.Run("click OnClickMusic");
		Assert.Equal("ss_Button_M", GameObject.Find("Button_Music").GetComponent<UIButton>().normalSprite);
		Assert.False(Play.Game.sfxMusic.isPlaying);

		// Starts a round and lets the two-second banner pass. Escape then pauses, and a second
		// escape restarts the scene, so the later asserts show that the music switch survives the
		// restart.
		Play.Run("click OnClickPlayIgnoreTutorial", "wait 2.1", "key escape", "wait 0.1", "key escape", "wait 0.1");
		Assert.Equal(GameState.Menu, Play.Game.status);
		Assert.Equal("ss_Button_M", GameObject.Find("Button_Music").GetComponent<UIButton>().normalSprite);
		Assert.False(Play.Game.sfxMusic.isPlaying);

		Play.Run("click OnClickMusic");
		Assert.Equal("ss_Button_M_Active", GameObject.Find("Button_Music").GetComponent<UIButton>().normalSprite);
		Assert.True(Play.Game.sfxMusic.isPlaying);
		Assert.Equal("MenuMusic", Play.Game.sfxMusic.clip.name);
	}

	[Fact]
	public void HelpShowsOverTheMenuAndPlayReplacesTheMenuWithHelp()
	{
		Play.New();
		Assert.False(Play.Shown("HelpScreen"));
		Play.Run("click OnClickShowHelp");
		Assert.True(Play.Shown("HelpScreen"));
		Assert.True(Play.Shown("MainMenu_Start"));

		Play.New();
		// Play swaps the menu for help, whereas the help button lays help over the menu.
		Play.Run("click OnClickPlay");
		Assert.True(Play.Shown("HelpScreen"));
		Assert.False(Play.Shown("MainMenu_Start"));
	}

	[Fact]
	public void RoundStartsWithTheStageBannerAndPlaysAfterTwoSeconds()
	{
		Play.New();
		Play.Run("click OnClickPlayIgnoreTutorial");
		Assert.True(Play.Shown("inGame"));
		Assert.False(Play.Shown("HelpScreen"));
		Assert.Equal("GAME STARTING!", Play.Label("DisplayMessages/Text"));
		Assert.Equal("Stage 3", Play.Label("Text/Subtitle"));
		// The status stays Menu during the banner: it is still Menu at 1.9 seconds and Play by
		// 2.1.
		Play.Run("wait 1.9");
		Assert.Equal(GameState.Menu, Play.Game.status);
		Play.Run("wait 0.2");
		Assert.Equal(GameState.Play, Play.Game.status);
	}

	[Fact]
	public void PauseFreezesTimeAndResumeRestoresIt()
	{
		Game game = Play.Round();
		Play.Run("key escape", "wait 0.1");
		Assert.Equal(GameState.Pause, game.status);
		Assert.True(Play.Shown("Pause"));
		Assert.Equal(0f, Time.timeScale);
		string seconds = Play.Label("TextSec");
		// With timeScale at 0, two seconds of waiting leave the seconds label unchanged.
		Play.Run("wait 2");
		Assert.Equal(seconds, Play.Label("TextSec"));

		Play.Run("click OnClickEndPause", "wait 0.1");
		Assert.False(Play.Shown("Pause"));
		Assert.Equal(GameState.Play, game.status);
		Assert.Equal(1f, Time.timeScale);

		Play.Run("click OnClickPause", "wait 0.1");
		Assert.True(Play.Shown("Pause"));
		// A running rage makes resume restore its 0.8 scale instead of 1.
		game.berserkerDuration = 5f;
		Play.Run("click OnClickEndPause");
		Assert.Equal(0.8f, Time.timeScale);
	}

	[Fact]
	public void EscapeInPauseAndRepeatRestartTheSceneAndEscapeInTheMenuQuits()
	{
		Game game = Play.Round();
		// Key s sets the scale to 0.25, so the later check for 1 shows that the restart resets it.
		Play.Run("key s", "key escape", "wait 0.1", "key escape");
		Assert.NotSame(game, Play.Game);
		Assert.Equal(GameState.Menu, Play.Game.status);
		Assert.Equal(1f, Time.timeScale);
		Play.Run("wait 0.1");
		Assert.True(Play.Shown("MainMenu_Start"));
		Assert.False(Play.Shown("inGame"));

		game = Play.Round();
		// With no health the round fails on the next frame, so OnClickRepeat is clicked from the
		// fail state.
		game.playerHealth = 0;
		Play.Run("wait 0.1", "click OnClickRepeat", "wait 0.1");
		Assert.NotSame(game, Play.Game);
		Assert.False(Engine.quit);

		Play.Run("key escape");
		Assert.True(Engine.quit);
	}

	[Fact]
	public void TimerAndFrameRateLabelsFollowThePlay()
	{
		Play.Round();
		// 61 seconds show as 01 minutes and 01 seconds. The label named Difficulty shows the frame
		// rate, 60, because 1200 steps make 20 seconds in Play.Until.
		Object.FindObjectOfType<iGUI>().timer = 61f;
		Play.Run("wait 0.1");
		Assert.Equal("01", Play.Label("TextMin"));
		Assert.Equal("01", Play.Label("TextSec"));
		Assert.Equal("60", Play.Label("Difficulty"));
	}

	[Fact]
	public void BackgroundScrollsRightAndJumpsBackAtZero()
	{
		Play.New();
		Transform background = GameObject.Find("ScrollBackground").transform;
		float start = background.position.x;
		Assert.Equal(-20f, start, 1);
		// Two seconds move it one unit, so the default speed is half a unit a second, and its
		// child stays 20 units to the right.
		Play.Run("wait 2");
		Assert.Equal(start + 1f, background.position.x, 1);
		Assert.Equal(background.position.x + 20f, background.GetChild(0).position.x, 3);
		background.GetComponent<ScrollBackground>().speed = 15f;
		// At 15 units a second, 1.5 seconds from about -19 would reach 3.5 without the jump at
		// zero. A value under -10 therefore shows that the jump happened.
		Play.Run("wait 1.5");
		Assert.True(background.position.x < -10f);
	}

	[Fact]
	public void WebLinksOpenTheirAddresses()
	{
		Play.New();
		string printed = Play.Printed(() => Play.Run("click OnClickWEBValtenoLogo", "click OnClickWEBGooglePlay"));
		Assert.Contains("open http://www.publisher.example", printed);
		Assert.Contains("open https://play.google.com/store/apps/details?id=com.example.NinjaSwipe", printed);
	}
}
