// Stand-in for the Facebook SDK for Unity, a sign-in service: not rebuilt. One local player, from the
// settings FB_USER_ID, FB_USER_NAME, FB_USER_LOCATION and FB_APP_ID, logs in at once; the graph
// queries the game makes are answered here, and a feed post is printed.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.RegularExpressions;
using Facebook;
using UnityEngine;

public static class FB
{
	// The application name that FacebookManager.DeserializeScores looks for.
	const string AppName = "Ninja Swipe";
	static readonly string id = Setting("FB_USER_ID", "1001");
	public static string UserName = Setting("FB_USER_NAME", "Local Player");
	// "City, Country"; null leaves the location out of the profile.
	public static string Location = Setting("FB_USER_LOCATION", "Springfield, Freedonia");
	static bool loggedIn;
	static int? score;

	static string Setting(string name, string fallback) { return Environment.GetEnvironmentVariable(name) ?? fallback; }

	public static bool IsLoggedIn { get { return loggedIn; } }
	public static string UserId { get { return loggedIn ? id : ""; } }
	public static string AppId { get { return Setting("FB_APP_ID", "100200300"); } }

	public static void Init(Action onInitComplete, Action<bool> onHideUnity) { onInitComplete(); }

	public static void Login(string scope, Action<FBResult> callback)
	{
		loggedIn = true;
		callback(new FBResult("{\"user_id\":\"" + id + "\"}", null));
	}

	public static void Logout() { loggedIn = false; }

	public static void API(string query, HttpMethod method, Action<FBResult> callback, Dictionary<string, string> formData = null)
	{
		Match picture = Regex.Match(query, @"^/(\w+)/picture\?");
		if (!loggedIn)
			callback(new FBResult("", "not logged in"));
		else if (method == HttpMethod.GET && query.StartsWith("/me?"))
			callback(new FBResult(Profile(), null));
		else if (method == HttpMethod.POST && query == "/me/scores" && formData != null && int.TryParse(formData["score"], out int posted))
		{
			score = posted;
			callback(new FBResult("true", null));
		}
		else if (method == HttpMethod.GET && picture.Success)
			callback(new FBResult(Json(new { data = new { url = PictureURL(picture.Groups[1].Value) } }), null));
		else
			callback(new FBResult("", "unsupported query " + method + " " + query));
	}

	public static void Feed(string toId, string link, string linkName, string linkCaption, string linkDescription,
		string picture, string mediaSource, string actionName, string actionLink, string reference,
		Dictionary<string, string[]> properties, Action<FBResult> callback)
	{
		Debug.Log("feed post: " + linkName + ": " + linkCaption + " " + link + " picture " + picture);
	}

	static string PictureURL(string user) { return "http://graph.example/" + (user == "me" ? id : user) + "/picture.jpg"; }

	// A JSON object has no set order; here the id comes last.
	static string Profile()
	{
		var profile = new Dictionary<string, object>
		{
			["name"] = UserName,
			["scores"] = new { data = score == null ? new object[0] : new object[] { new { score = score, application = new { name = AppName, id = AppId } } } },
			["picture"] = new { data = new { url = PictureURL(id) } },
		};
		if (Location != null) profile["location"] = new { id = "0", name = Location };
		profile["id"] = id;
		return Json(profile);
	}

	static string Json(object value)
	{
		return JsonSerializer.Serialize(value, new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
	}
}

public class FBResult
{
	public FBResult(string text, string error) { Text = text; Error = error; }

	public string Text { get; private set; }
	public string Error { get; private set; }
}

public static class Util
{
	public static string GetPictureURL(string facebookID, int? width = null, int? height = null)
	{
		return "/" + facebookID + "/picture?width=" + width + "&height=" + height + "&redirect=false";
	}

	public static string DeserializePictureURLString(string response)
	{
		var answer = (Dictionary<string, object>)Facebook.MiniJSON.Json.Deserialize(response);
		return (string)((Dictionary<string, object>)answer["data"])["url"];
	}
}

namespace Facebook
{
	public enum HttpMethod { GET, POST }
}

namespace Facebook.MiniJSON
{
	// Objects become Dictionary<string, object>, arrays List<object>, numbers long or double.
	public static class Json
	{
		public static object Deserialize(string json)
		{
			try
			{
				using JsonDocument document = JsonDocument.Parse(json);
				return Convert(document.RootElement);
			}
			catch (JsonException) { return null; }
		}

		static object Convert(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object: return e.EnumerateObject().ToDictionary(p => p.Name, p => Convert(p.Value));
				case JsonValueKind.Array: return e.EnumerateArray().Select(Convert).ToList();
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.Number: return e.TryGetInt64(out long l) ? l : (object)e.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}
	}
}
