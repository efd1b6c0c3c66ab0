/*
 * xUnit makes a new instance for each test, so the constructor and Dispose wrap every test with
 * its own server on a free loopback port. Server sends raw queries straight to that server to seed
 * or read rows. LogIn and FailARoundWith drive the game through Play commands and return the
 * scene's FacebookManager. FB fields changed by a test are set back in finally blocks.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// Log in and the leaderboard, saving the score, sharing; and the parsing they rest on. Each
// test has its own score server, which the game reaches through the proxy setting.
public class OnlineTests : IDisposable
{
	readonly HttpListener server;
	readonly int port;

	public OnlineTests()
	{
		// Port 0 lets the system pick a free port, and the probe is stopped so that the score
		// server can bind it.
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		server = ScoreServer.Start(port);
		// DefaultProxy is process-wide, so every HttpClient the game creates is sent to this
		// test's server.
		HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + port);
	}

	public void Dispose() { server.Close(); }

	string Server(string query)
	{
		using var client = new HttpClient();
		return client.GetStringAsync("http://127.0.0.1:" + port + "/wip/ns/" + query).Result;
	}

	static FacebookManager LogIn()
	{
		Play.Run("click OnFacebookLoggedIn", "wait 0.1");
		return Object.FindObjectOfType<FacebookManager>();
	}

	[Fact]
	public void LoggingInReadsTheProfileAndBuildsTheLeaderboardAroundThePlayer()
	{
		Server("send.php?st=t&n=Ann&p=a.jpg&c=Oslo&co=Norway&s=900&id=5");
		// Id 1001 is the logged-in player, as the picture address below shows, so this row is the
		// player's own.
		Server("send.php?st=t&n=Me&p=m.jpg&c=Here&co=There&s=800&id=1001");
		Server("send.php?st=t&n=Bob&p=b.jpg&c=Rome&co=Italy&s=700&id=9");
		Play.New();
		// Login strips the diacritics and gives Lukasz Zolc; finally restores the default name for
		// later tests.
		FB.UserName = "Łukasz Żółć";
		FacebookManager facebook;
		try { facebook = LogIn(); }
		finally { FB.UserName = "Local Player"; }

		Assert.Equal("Lukasz Zolc", facebook.CurrentUser.Name);
		// City and country come from splitting FB.Location, which defaults to Springfield,
		// Freedonia.
		Assert.Equal("Springfield", facebook.CurrentUser.City);
		Assert.Equal("Freedonia", facebook.CurrentUser.Country);
		Assert.Equal("http://graph.example/1001/picture.jpg", facebook.CurrentUser.Picture);
		Assert.True(Play.Shown("LeaderBoard"));
		// Rows follow the server scores 900, 800 and 700. The player's row shows the profile name,
		// not the stored Me.
		Assert.Equal(new[] { "Ann", "Lukasz Zolc", "Bob" }, new[] { "1", "2", "3" }.Select(row => Play.Label("PlacesGrid/" + row + "/Name")));
		Assert.Equal("800", Play.Label("PlacesGrid/2/Score"));
		Assert.Equal("DefaultPicture", GameObject.Find("PlacesGrid/3/Picture").GetComponent<UITexture>().mainTexture.name);
	}

	[Fact]
	public void AProfileWithoutLocationLeavesCityAndCountryEmpty()
	{
		Play.New();
		FB.Location = null;
		FacebookManager facebook;
		try { facebook = LogIn(); }
		finally { FB.Location = "Springfield, Freedonia"; }
		Assert.Equal("", facebook.CurrentUser.City);
		Assert.Equal("", facebook.CurrentUser.Country);
	}

	[Fact]
	public void ScoresAndLeaderboardTextAreParsedRowByRow()
	{
		Play.New();
		FacebookManager facebook = Object.FindObjectOfType<FacebookManager>();
		// Only the entry whose application is named Ninja Swipe counts; when there is none, the
		// result is an empty string.
		Assert.Equal("4500", facebook.DeserializeScores("{\"scores\":{\"data\":[{\"score\":4500,\"application\":{\"name\":\"Ninja Swipe\"}}]}}"));
		Assert.Equal("", facebook.DeserializeScores("{\"scores\":{\"data\":[{\"score\":12,\"application\":{\"name\":\"Other\"}}]}}"));

		facebook.DeserializeDatabeseEntry("");
		Assert.Empty(facebook.TopPlayers);
		Assert.False(facebook.UserInTop);

		// Not logged in, every picture fails and takes the default into the row it belongs to.
		facebook.CurrentUser.ID = "7";
		// Rows end in [EOL] and fields split at #: position, id, picture, name, city, country,
		// score and one more field. The row whose id matches the current user, 7, sets the
		// player's position and score and is left out of TopPlayers, which leaves A at 1 and B at
		// 3.
		facebook.DeserializeDatabeseEntry("1#5#a.jpg#A#Oslo#Norway#900#t[EOL]2#7#m.jpg#Me#X#Y#800#t[EOL]3#9#b.jpg#B#Rome#Italy#700#t[EOL]");
		Assert.True(facebook.UserInTop);
		Assert.Equal(2, facebook.CurrentUser.Position);
		Assert.Equal("800", facebook.CurrentUser.Score);
		Assert.Equal(new[] { "A", "B" }, facebook.TopPlayers.Select(p => p.Name));
		Assert.Equal(new[] { 1, 3 }, facebook.TopPlayers.Select(p => p.Position));
		Assert.Equal(new[] { "Oslo", "Rome" }, facebook.TopPlayers.Select(p => p.City));
		Assert.All(facebook.TopPlayers, p => Assert.Same(facebook.DefaultTexture, p.Texture));
		Assert.True(facebook.PicturesReady);
	}

	[Fact]
	public void TheEndOfARoundSavesABetterScoreToTheServerAndTheProfile()
	{
		Play.New();
		FacebookManager facebook = FailARoundWith(700);
		Assert.Equal("700", facebook.CurrentUser.Score);
		Assert.Contains("#1001#http://graph.example/1001/picture.jpg#Local Player#Springfield#Freedonia#700#", Server("get.php?st=t&size=20"));
		string profile = null;
		// The assert below relies on the callback having run by the time FB.API returns.
		FB.API("/me?fields=scores", Facebook.HttpMethod.GET, result => profile = result.Text);
		Assert.Equal("700", facebook.DeserializeScores(profile));

		Play.Run("click OnClickRepeat", "wait 0.1");
		// 300 is below the saved 700, so neither the profile score nor the server row changes.
		facebook = FailARoundWith(300);
		Assert.Equal("700", facebook.CurrentUser.Score);
		Assert.Contains("#700#", Server("get.php?st=t&size=20"));
	}

	static FacebookManager FailARoundWith(int score)
	{
		FacebookManager facebook = LogIn();
		Play.Run("click OnClickPlayIgnoreTutorial", "wait 2.1");
		Play.Game.totalScore = score;
		Play.Game.playerHealth = 0;
		Play.Run("wait 0.1");
		return facebook;
	}

	[Fact]
	public void SharingPostsTheGameAndTheResult()
	{
		Play.New();
		string printed = Play.Printed(() =>
		{
			Play.Run("click OnFacebookShareGame");
			LogIn();
			Play.Run("click OnFacebookLoggedIn");
			Play.Game.totalScore = 250;
			// This share follows the login, so its link carries id 1001 where the earlier share
			// had guest.
			Play.Run("click OnFacebookShareResult 1");
		});
		Assert.Contains("feed post: Ninja Swipe: I am a true Finger Ninja. Join me in my finger quest. http://apps.facebook.com/100200300/?challenge_brag=guest", printed);
		Assert.Contains("challenge_brag=1001", printed);
		Assert.Contains("Just scored 250 playing Ninja Swipe!", printed);
	}
}
