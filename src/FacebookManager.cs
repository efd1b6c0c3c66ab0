/*
 * Connects to the Facebook SDK to read the logged-in user's profile, post feed shares and exchange
 * scores with a remote leaderboard over HTTP. Start calls FB.Init; once logged in, OnLoggedIn
 * requests the user's fields and UserInformationCallback fills CurrentUser, loads the profile
 * picture and starts GetScores. GetScores fetches the top list and the user's own position, then
 * DeserializeDatabeseEntry builds TopPlayers and requests each picture. A countdown in
 * _LoadedPicturesCount raises PicturesReady once the expected pictures have reported. Send pushes
 * CurrentUser.Score to the leaderboard and to the Facebook scores endpoint.
 */
using UnityEngine;
using Facebook;
using Facebook.MiniJSON;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

public class FacebookManager : MonoBehaviour 
{
	
	public string addScoreURL = "http://scores.example/wip/ns/send.php?"; //be sure to add a ? to your url
	public string highscoreURL = "http://scores.example/wip/ns/get.php?st=YOUR_SCORE_TOKEN/&";
	private string token = "YOUR_SCORE_TOKEN";

	private delegate void LoadPictureCallback(Texture texture, int position);

	public Texture DefaultTexture;

	public bool UserInTop;

	public Player CurrentUser;
	public List<Player> TopPlayers;

	public bool PicturesReady;
	/// <summary>
	/// Each assignment decrements the counter, and the value is copied to PicturesReady only when
	/// the count hits exactly zero, so the counter must be set in DeserializeDatabeseEntry before
	/// any picture callback runs.
	/// </summary>
	private bool _PicturesLoaded 
	{ 
		set
		{
			_LoadedPicturesCount--;
			if( _LoadedPicturesCount == 0 )
			{
				PicturesReady = value;
			}
		}
	}
	private int _LoadedPicturesCount;
	/// <summary>
	/// Set at the end of GetScores; afterwards Start returns at once and GetScores skips both
	/// requests.
	/// </summary>
	private bool _LoadOnce;

	#region Initialize

	void Start()
	{
		if (_LoadOnce) return;

		TopPlayers = new List<Player>();
		CurrentUser = new Player();

		FB.Init(SetInit, null);
	}

	void SetInit()
	{
		Debug.Log("SetInit");
		if (FB.IsLoggedIn)
		{
			Print("Already logged in");
			OnLoggedIn();
		}
	}

	public void Login()
	{
		FB.Login("email,publish_actions", LoginCallback);
	}

	public void Share(string caption, string picture)
	{
		onShare(caption, picture);
	}

	void OnLoggedIn()
	{
		Print("Logged in. ID: " + FB.UserId);
		FB.API ("/me?fields=id,name,scores,picture,location", Facebook.HttpMethod.GET, UserInformationCallback);
	}

	void LoginCallback(FBResult result)
	{
		Print("LoginCallback");

		if (FB.IsLoggedIn)
		{
			OnLoggedIn();
		}
		else
		{
			//login failed
		}
	}

	int getScoreFromEntry(object obj)
	{
		Dictionary<string,object> entry = (Dictionary<string,object>) obj;
		return Convert.ToInt32(entry["score"]);
	}
	
	void UserInformationCallback(FBResult result)
	{
		if(result.Error != null)
		{
			Print(result.Error);
			return;
		}

		Debug.Log(result.Text);
		
		// The parsed dictionary is used only for the name; picture, location and score are cut
		// from the raw text instead.
		IDictionary dict  = Facebook.MiniJSON.Json.Deserialize(result.Text) as IDictionary;
		
		CurrentUser.ID = FB.UserId;
		CurrentUser.Name = Replace(dict["name"].ToString());
		CurrentUser.Picture = DeserializePictureURL(result.Text);
		DeserializeCountryAndCity(result.Text, out CurrentUser.Country, out CurrentUser.City);
		CurrentUser.Score = DeserializeScores(result.Text);

		// Position -1 marks the user's own picture, so a failed request hands DefaultTexture to
		// the callback instead of writing into TopPlayers.
		LoadPicture(Util.GetPictureURL("me", 128, 128), PlayerTexture, -1);

		StartCoroutine(GetScores("20"));

	}

	void PlayerTexture(Texture pictureTexture, int position)
	{
		if( pictureTexture != null )
		{
			CurrentUser.Texture = pictureTexture;
		}
	}

	string DeserializePictureURL(string result)
	{
		string picture;
		int index = result.IndexOf("\"url\":");
		if( index == -1 ) return string.Empty;
		// Adding 7 skips the six characters of the key plus the opening quote, then escaped
		// slashes are restored and the text is cut at the next quote, so "url":"a\/b" gives a/b.
		picture = result.Remove(0, index + 7);
		picture = picture.Replace(@"\/", @"/");
		index = picture.IndexOf("\"");
		picture = picture.Remove(index);
		Debug.Log(picture);
		return picture;
	}

	void DeserializeCountryAndCity(string result, out string country, out string city)
	{
		string location;
		int index = result.IndexOf("\"location\":");
		if( index == -1 ) 
		{ 
			city = string.Empty;
			country = string.Empty;
			return;
		}
		location = result.Remove(0, index);
		// Adding 8 skips the key and the opening quote; the name is split at its first comma and 2
		// more skips ", ", so "Krakow, Poland" gives city Krakow and country Poland.
		location = location.Remove(0, location.IndexOf("\"name\":") + 8);
		location = location.Remove(location.IndexOf("\""));
		city = Replace(location.Remove(location.IndexOf(",")));
		country = Replace(location.Remove(0, location.IndexOf(",") + 2));
		Debug.Log(city + " " + country);
	}

	public string DeserializeScores(string result)
	{
		string score = string.Empty;
		string[] delimiter = { "\"score\"" };

		string[] splittedScores = result.Split(delimiter, System.StringSplitOptions.None);
		for( int i = 0; i < splittedScores.Length; i++ ) 
		{

			// Each piece after a score key starts with that value; in ':1234,"application"' the
			// key sits at index 7, so cutting from 5 leaves ':1234' and dropping the first
			// character leaves 1234.
			if( splittedScores[i].Contains("Ninja Swipe") )
			{
				int tempScoreSeparationIndex = splittedScores[i].IndexOf("application") - 2;
				score = splittedScores[i].Remove(tempScoreSeparationIndex, splittedScores[i].Length - tempScoreSeparationIndex);
				score = score.Remove(0,1);
				break;
			}

		}

		return score;
	}

	/// <summary>
	/// Maps the listed accented letters to plain ASCII letters; used on the user's name, city and
	/// country.
	/// </summary>
	string Replace(string name)
	{
		name = name.Replace("ł","l");
		name = name.Replace("ż","z");
		name = name.Replace("ć","c");
		name = name.Replace("ś","s");
		name = name.Replace("ź","z");
		name = name.Replace("ó","o");
		name = name.Replace("Ł","L");
		name = name.Replace("Ż","Z");
		name = name.Replace("Ć","C");
		name = name.Replace("Ś","S");
		name = name.Replace("Ź","Z");
		name = name.Replace("Ó","O");
		return name; 
		
	}

	private void LoadPicture(string url, LoadPictureCallback callback, int position)
	{
		FB.API(url, Facebook.HttpMethod.GET, result =>
		{
			if (result.Error != null)
			{
				if( position == -1 )
				{
					callback(DefaultTexture, position);
				}
				else if( UserInTop && CurrentUser.RealPosition < position )
				{
					TopPlayers[position - 1].Texture = DefaultTexture;
					_PicturesLoaded = true;
				}
				else
				{
					TopPlayers[position].Texture = DefaultTexture;
					_PicturesLoaded = true;
				}
				return;
			}

			
			string pictureURL = Util.DeserializePictureURLString(result.Text);

			StartCoroutine(LoadPictureEnumerator(pictureURL, callback, position));
		});
	}
	
	IEnumerator LoadPictureEnumerator(string url, LoadPictureCallback callback, int position)
	{
		WWW www = new WWW(url);
		yield return www;
		callback(www.texture, position);
	}

	#endregion 

	#region Share

	void onShare(string caption, string picture)
	{
				string name = "Ninja Swipe";
		
				string message = caption;
				
				// The link sent with the post carries the app id and either the user's id or
				// guest.
				FB.Feed(
					"",
					"http://apps.facebook.com/" + FB.AppId + "/?challenge_brag=" + (FB.IsLoggedIn ? FB.UserId : "guest"),
					name,
					message,
					"",
					picture,
					"",
					"",
					"",
					"",
					null,
					null
				);

	}

	#endregion

	#region save highscore

	public void Print(object message)
	{
	}
	
	public void SaveHighScore()
	{
		Dictionary<string, string> dict = new Dictionary<string, string>();
		dict.Add("score", CurrentUser.Score);

		FB.API("/me/scores", Facebook.HttpMethod.POST, publishActionCallback, dict);

	}
	
	void publishActionCallback(FBResult result)
	{
		print(result.Text);
	}

	/// <summary>
	/// After posting, each top player the user now outscores while ranked below them swaps
	/// positions with the user: user 500 at 5 against 300 at 3 leaves the user at 3 and that player
	/// at 5. int.Parse throws if either score is not numeric.
	/// </summary>
	public void Send()
	{
		if (FB.IsLoggedIn)
		{
			StartCoroutine (PostScores ());
			SaveHighScore();
			for (int i = 0; i < TopPlayers.Count; i++) 
			{
				if (int.Parse(CurrentUser.Score) > int.Parse (TopPlayers [i].Score) && CurrentUser.Position > TopPlayers [i].Position) {
					int tempPosition = CurrentUser.Position;
					CurrentUser.Position = TopPlayers [i].Position;
					TopPlayers [i].Position = tempPosition;
				}
			}
		}
	}

	IEnumerator PostScores() {
		string post_url = addScoreURL + "st=" + token + "&n=" + WWW.EscapeURL(CurrentUser.Name) + "&p=" + CurrentUser.Picture + "&c=" + WWW.EscapeURL(CurrentUser.City) + "&co=" + WWW.EscapeURL(CurrentUser.Country) + "&s=" + CurrentUser.Score + "&id=" + CurrentUser.ID;
		// The logged copy has the token masked.
		Debug.Log (post_url.Replace(token, "***"));

		// Post the URL to the site and create a download object to get the result.
		WWW hs_post = new WWW(post_url);
		yield return hs_post; // Wait until the download is done

		if (hs_post.error != null) 
		{
			print("There was an error posting the high score: " + hs_post.error);
		}
	}

	/// <summary>
	/// The two requests run one after another; the position falls back to 99 if its request fails
	/// or the reply is not an integer.
	/// </summary>
	IEnumerator GetScores(string size) 
	{
		if(!_LoadOnce)
		{
			string url = "http://scores.example/wip/ns/get.php?st=" + token + "&size=" + size;
			WWW hs_get = new WWW(url);
			yield return hs_get;
			
			url = "http://scores.example/wip/ns/get.php?st=" + token + "&pid=" + FB.UserId;
			WWW pos_get = new WWW(url);
			yield return pos_get;

			Print (url);

			if (pos_get.error != null) {CurrentUser.Position = 99;}

			else if (!int.TryParse(pos_get.text , out CurrentUser.Position)) {CurrentUser.Position = 99;}
			
			if (hs_get.error != null) {
				Debug.Log("There was an error getting the high score: " + hs_get.error);
			} else {
				DeserializeDatabeseEntry(hs_get.text);
			}

			_LoadOnce = true;
		}
	}

	/// <summary>
	/// Rows are split on [EOL] and fields on '#'; the row index i becomes the player's position and
	/// picture slot. A row whose second field matches the user's id sets the user's position and
	/// score and counts as one finished picture; other rows with exactly eight fields become Player
	/// entries.
	/// </summary>
	public void DeserializeDatabeseEntry(string result)
	{
		string[] delimiter = { "[EOL]" };
		string[] splittedEntries = result.Split(delimiter, System.StringSplitOptions.None);
		// A reply ending in [EOL] splits into one empty trailing piece, so subtracting one counts
		// only real rows.
		_LoadedPicturesCount = splittedEntries.Length - 1;
		UserInTop = false;
		for( int i = 0; i < splittedEntries.Length; i++ ) 
		{
			char[] d = new char[] {'#'};
			
			string[] playerEntry = splittedEntries[i].Split(d, System.StringSplitOptions.None);
			if(playerEntry.Length > 1 && playerEntry[1] == CurrentUser.ID)
			{
				CurrentUser.SetPosition = i;
				CurrentUser.Score = playerEntry[6];
				_PicturesLoaded = true;
				UserInTop = true;
			}
			else if( playerEntry.Length == 8 )
			{
				TopPlayers.Add( new Player( playerEntry[3], playerEntry[4], playerEntry[5], playerEntry[1], playerEntry[6], playerEntry[2], i, null ) );
				LoadPicture(Util.GetPictureURL(playerEntry[1], 128, 128), TopPlayerPicture, i);
			}
		}	
	}
	
	/// <summary>
	/// Applies the same one-index shift as LoadPicture, falls back to DefaultTexture when the
	/// download gave no texture, and counts down one finished picture either way.
	/// </summary>
	void TopPlayerPicture(Texture tex, int position)
	{
		if( tex != null )
		{
			if( UserInTop && CurrentUser.RealPosition < position )
			{
				TopPlayers[position - 1].Texture = tex;
				_PicturesLoaded = true;
				print (CurrentUser.RealPosition);
			}
			else
			{
				TopPlayers[position].Texture = tex;
				_PicturesLoaded = true;
			}
		}
		else
		{
			if( UserInTop && CurrentUser.RealPosition < position )
			{
				TopPlayers[position - 1].Texture = DefaultTexture;
				_PicturesLoaded = true;
			}
			else
			{
				TopPlayers[position].Texture = DefaultTexture;
				_PicturesLoaded = true;
			}
		}
	}
	
	#endregion save highscore
}
