// Stand-in for the game's server (the store settings host and the creator web): an HttpListener
// server on 127.0.0.1 that answers what StoreAPIs and CreatorWebAPIs ask. The creator web is
// computed from what was posted to it (register, star, download, delete), kept in memory; the
// settings, the store lineup, the banner sizes and the app's link scheme come from its data file,
// server-data.json, read on each request from the data folder when one is there, else from
// beside the program. Status lines are "200 OK" etc.; no Keep-Alive header is sent.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using GALTETOR.API;
using GALTETOR.DataModels;
using GALTETOR.Views;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GALTETOR.Server
{
	public class GameServer
	{
		public const string DataFile = "server-data.json";
		public const int PageSize = 6;

		private class Product
		{
			public int Id;
			public string UserId, Title, Author, Description, Binary, AccessCode;
			public string[] Screenshots;
			public DateTime Posted;
			public readonly HashSet<string> Stars = new HashSet<string>();
			public int Downloads;
		}

		private readonly HttpListener _listener = new HttpListener();
		private readonly List<Product> _products = new List<Product>();
		private readonly Random _random = new Random();
		private int _lastId;

		/// <summary>The folder whose server-data.json is used before the one beside the program.</summary>
		public string Folder { get; private set; }

		public string Url { get; private set; }

		public GameServer(string folder, int port)
		{
			Folder = folder;
			Url = "http://127.0.0.1:" + port + "/";
			_listener.Prefixes.Add(Url);
		}

		public void Start()
		{
			_listener.Start();
			new Thread(Listen) { IsBackground = true, Name = "GameServer" }.Start();
		}

		public void Stop()
		{
			_listener.Close();
		}

		private void Listen()
		{
			while (_listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = _listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				ThreadPool.QueueUserWorkItem(_ => Answer(context));
			}
		}

		private void Answer(HttpListenerContext context)
		{
			int status;
			string type = "application/json";
			byte[] body;
			try
			{
				string path = context.Request.Url.AbsolutePath.TrimStart('/');
				string text = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
				object result;
				lock (_products)
				{
					status = Route(path, context.Request.QueryString, text, out result);
				}
				if (result is byte[] png)
				{
					type = "image/png";
					body = png;
				}
				else
				{
					if (result is Html page)
					{
						type = "text/html; charset=utf-8";
					}
					body = result == null && status != 200 ? new byte[0]
						: Encoding.UTF8.GetBytes(result is Html ? result.ToString() : JsonConvert.SerializeObject(result));
				}
			}
			catch (Exception e)
			{
				status = 500;
				body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new { error = e.Message }));
			}
			HttpListenerResponse response = context.Response;
			try
			{
				response.StatusCode = status;
				response.ContentType = type;
				response.KeepAlive = status == 200;
				response.ContentLength64 = body.Length;
				response.OutputStream.Write(body, 0, body.Length);
				response.Close();
			}
			catch (Exception)
			{
				response.Abort();
			}
		}

		private sealed class Html
		{
			private readonly string _text;
			public Html(string text) { _text = text; }
			public override string ToString() { return _text; }
		}

		/// <summary>Answers one request: the status code, and the body in result (null when none).</summary>
		private int Route(string path, System.Collections.Specialized.NameValueCollection query, string text, out object result)
		{
			result = null;
			JObject data = ReadData();
			if (path == "settings")
			{
				result = data["Settings"].ToObject<SettingsResponse>();
				return 200;
			}
			if (path.StartsWith("storelineup_"))
			{
				JToken lineup = data["StoreLineup"][path.Substring("storelineup_".Length)];
				if (lineup == null) return 404;
				result = lineup.ToObject<StoreLineup>();
				return 200;
			}
			if (path.EndsWith(".png"))
			{
				JToken size = data["Banners"][path.Substring(0, path.Length - 4)];
				if (size == null) return 404;
				result = new UnityEngine.Texture2D((int)size[0], (int)size[1]).EncodeToPNG();
				return 200;
			}
			if (path.StartsWith("share/"))
			{
				Product shared = _products.FirstOrDefault(p => p.AccessCode == path.Substring("share/".Length));
				if (shared == null) return 404;
				string link = (string)data["Scheme"] + "://dataopen?id=" + shared.Id;
				result = new Html("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>" + WebUtility.HtmlEncode(shared.Title) +
					"</title></head><body><p>" + WebUtility.HtmlEncode(shared.Title) + " / " + WebUtility.HtmlEncode(shared.Author) +
					"</p><p><a href=\"" + link + "\">" + link + "</a></p></body></html>");
				return 200;
			}
			switch (path)
			{
				case "count":
				{
					RequestListType? type = ListType(query["type"]);
					if (type == null) return 400;
					result = new GetCountResponse { all_count = Sorted(type.Value).Count().ToString() };
					return 200;
				}
				case "list":
				{
					RequestListType? type = ListType(query["type"]);
					int page;
					if (type == null || !int.TryParse(query["page"], out page) || page < 0) return 400;
					result = Sorted(type.Value).Skip(page * PageSize).Take(PageSize)
						.Select(p => new ProductionInfo { title = p.Title, author = p.Author, star = p.Stars.Count.ToString(), rpg_id = p.Id.ToString() }).ToList();
					return 200;
				}
				case "detail":
				{
					Product p = Find(query["rpg_id"]);
					result = p == null ? null : new GetDetailResponse { date = Date(p), description = p.Description, access_code = p.AccessCode };
					return 200;
				}
				case "info":
				{
					Product p = Find(query["rpg_id"]);
					result = p == null ? null : new GetInfoResponse { date = Date(p), description = p.Description, author = p.Author, title = p.Title, star = p.Stars.Count.ToString(), access_code = p.AccessCode };
					return 200;
				}
				case "screenshot":
				{
					Product p = Find(query["rpg_id"]);
					int number;
					if (p == null) return 404;
					if (!int.TryParse(query["number"], out number) || number < 1 || number > 3) return 400;
					result = new GetScreenShotResponse { screenshot = p.Screenshots[number - 1] ?? string.Empty };
					return 200;
				}
				case "data":
				{
					Product p = Find(query["rpg_id"]);
					if (p == null) return 404;
					result = new GetDataResponse { data = p.Binary };
					return 200;
				}
				case "download":
				{
					Product p = Find(query["rpg_id"]);
					if (p == null) return 404;
					p.Downloads++;
					result = new { download = p.Downloads.ToString() };
					return 200;
				}
				case "star":
				{
					JObject body = JObject.Parse(text);
					Product p = Find((string)body["rpg_id"]);
					string user = (string)body["id"];
					if (p == null) return 404;
					if (string.IsNullOrEmpty(user)) return 400;
					bool added = p.Stars.Add(user);
					result = new { star = p.Stars.Count.ToString() };
					return added ? 200 : 409;
				}
				case "mylist":
				{
					string user = (string)JObject.Parse(text)["id"];
					result = _products.Where(p => p.UserId == user).Select(p => new MyPostedProductModel
					{
						rpg_id = p.Id.ToString(), author = p.Author, title = p.Title, date = Date(p), star = p.Stars.Count.ToString(),
						report = "0", download = p.Downloads.ToString(), access_code = p.AccessCode
					}).ToList();
					return 200;
				}
				case "delete":
				{
					Product p = Find(query["rpg_id"]);
					if (p == null) return 404;
					if (p.UserId != (string)JObject.Parse(text)["id"]) return 403;
					_products.Remove(p);
					return 200;
				}
				case "register":
				{
					JObject body = JObject.Parse(text);
					string title = (string)body["title"];
					if (_products.Any(p => p.Title == title)) return 503;
					var product = new Product
					{
						Id = ++_lastId, UserId = (string)body["id"], Title = title, Author = (string)body["author"],
						Description = (string)body["description"], Binary = (string)body["binary"], AccessCode = NewAccessCode(),
						Screenshots = new[] { (string)body["screenshot1"], (string)body["screenshot2"], (string)body["screenshot3"] },
						Posted = DateTime.Now
					};
					_products.Add(product);
					result = new { rpg_id = product.Id.ToString(), access_code = product.AccessCode };
					return 200;
				}
			}
			return 404;
		}

		/// <summary>The data file of the data folder, else the one beside the program.</summary>
		private JObject ReadData()
		{
			string path = Path.Combine(Folder, DataFile);
			if (!File.Exists(path)) path = Path.Combine(AppContext.BaseDirectory, DataFile);
			return JObject.Parse(File.ReadAllText(path));
		}

		private static RequestListType? ListType(string value)
		{
			int t;
			if (!int.TryParse(value, out t) || t < 0 || t >= (int)RequestListType.Dummy) return null;
			return (RequestListType)t;
		}

		/// <summary>
		/// The products of a sort type in its order, newest first among equals: Hot by stars and
		/// downloads together, Recent by date, Star, Download, and Hours24 only those posted in the
		/// last 24 hours, by stars and downloads.
		/// </summary>
		private IEnumerable<Product> Sorted(RequestListType type)
		{
			IEnumerable<Product> newest = _products.OrderByDescending(p => p.Id);
			switch (type)
			{
				case RequestListType.Recent:
					return newest;
				case RequestListType.Star:
					return newest.OrderByDescending(p => p.Stars.Count);
				case RequestListType.Download:
					return newest.OrderByDescending(p => p.Downloads);
				case RequestListType.Hours24:
					return newest.Where(p => p.Posted > DateTime.Now.AddHours(-24)).OrderByDescending(p => p.Stars.Count + p.Downloads);
				default:
					return newest.OrderByDescending(p => p.Stars.Count + p.Downloads);
			}
		}

		private Product Find(string id)
		{
			int n;
			return int.TryParse(id, out n) ? _products.FirstOrDefault(p => p.Id == n) : null;
		}

		private static string Date(Product p) { return p.Posted.ToString("yyyy/MM/dd HH:mm"); }

		private string NewAccessCode()
		{
			const string chars = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
			string code;
			do
			{
				code = new string(Enumerable.Range(0, 8).Select(_ => chars[_random.Next(chars.Length)]).ToArray());
			} while (_products.Any(p => p.AccessCode == code));
			return code;
		}
	}
}
