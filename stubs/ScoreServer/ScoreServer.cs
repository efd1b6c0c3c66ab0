// Stand-in for the game's score server (send.php and get.php), a game's server: not rebuilt. It keeps
// each player's best score in memory and starts empty. The game reaches it through the http_proxy
// setting, so it answers requests for any host on its port.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

public class ScoreServer
{
	class Entry
	{
		public string Id, Picture, Name, City, Country;
		public int Score;
		public DateTime Time;
	}

	readonly List<Entry> best = new List<Entry>();

	public static void Main(string[] args)
	{
		int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
		Start(port);
		Console.WriteLine("score server on port " + port);
		Thread.Sleep(Timeout.Infinite);
	}

	public static HttpListener Start(int port)
	{
		var server = new ScoreServer();
		var listener = new HttpListener();
		listener.Prefixes.Add("http://+:" + port + "/");
		listener.Start();
		new Thread(() =>
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try { context = listener.GetContext(); }
				catch (HttpListenerException) { return; }
				catch (ObjectDisposedException) { return; }
				string answer = server.Answer(context.Request.Url.AbsolutePath, context.Request.QueryString);
				context.Response.StatusCode = answer == null ? 404 : 200;
				byte[] body = Encoding.UTF8.GetBytes(answer ?? "not found");
				context.Response.OutputStream.Write(body, 0, body.Length);
				context.Response.Close();
			}
		}) { IsBackground = true }.Start();
		return listener;
	}

	// send.php keeps a player's best score; get.php answers the top list (size) or a player's rank (pid).
	string Answer(string path, NameValueCollection query)
	{
		lock (best)
		{
			List<Entry> ranked = best.OrderByDescending(e => e.Score).ThenBy(e => e.Time).ToList();
			if (path.EndsWith("/send.php") && query["id"] != null && int.TryParse(query["s"], out int score))
			{
				Entry entry = best.FirstOrDefault(e => e.Id == query["id"]);
				if (entry == null) best.Add(entry = new Entry { Id = query["id"], Score = int.MinValue });
				entry.Picture = query["p"];
				entry.Name = query["n"];
				entry.City = query["c"];
				entry.Country = query["co"];
				if (score > entry.Score)
				{
					entry.Score = score;
					entry.Time = DateTime.UtcNow;
				}
				return "OK";
			}
			if (path.EndsWith("/get.php") && query["pid"] != null)
			{
				int rank = ranked.FindIndex(e => e.Id == query["pid"]);
				return rank < 0 ? "" : (rank + 1).ToString();
			}
			if (path.EndsWith("/get.php") && int.TryParse(query["size"], out int size))
				return string.Concat(ranked.Take(size).Select((e, i) => string.Join("#", i + 1, e.Id, e.Picture, e.Name, e.City, e.Country, e.Score, e.Time.ToString("yyyy-MM-dd HH:mm:ss")) + "[EOL]"));
			return null;
		}
	}
}
