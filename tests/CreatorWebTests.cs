/*
 * End-to-end tests of the Creator Web screens against a local game server. StartWithGames fills
 * the server by posting eight games to its register endpoint. Each test then taps named UI
 * objects, changes server state directly through Send (downloads, stars, deletes) and checks
 * labels, the saved user profile and the server's own replies. WriteSettings rewrites only the
 * Settings block of the server data file. To simulate failure, a test points
 * CreatorWebAPIs.BaseURL at an unreachable or failing address for one tap, then restores
 * game.ServerUrl so later taps reach the server again.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using GALTETOR.API;
using GALTETOR.DataModels;
using GALTETOR.Host;
using GALTETOR.Pages;
using GALTETOR.Server;
using GALTETOR.Views;
using JsonFx.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace GALTETOR.Tests
{
	public class CreatorWebTests
	{
		/// <summary>
		/// One shared client with the proxy off, so requests to the local server go straight to it.
		/// </summary>
		private static readonly HttpClient Http = new HttpClient(new HttpClientHandler { UseProxy = false });
		/// <summary>
		/// A 32×48 image, so the detail view's screenshots can be checked by their height of 48.
		/// </summary>
		private static readonly string Png = Convert.ToBase64String(new Texture2D(32, 48).EncodeToPNG());
		private static readonly string[] Titles8 = { "Cave", "Tower", "Forest", "Lake", "Ruins", "Castle", "Swamp", "Desert" };

		/// <summary>
		/// The game with eight games on its server (rpg_id 1–8), posted as the game posts them by
		/// "ann" (odd ids) and "bob" (even ids), with 3, 2, 1, 3, 2, 1… screenshots.
		/// </summary>
		private static Game StartWithGames(Action<string> before = null)
		{
			Game game = Play.Start(before);
			for (int i = 0; i < Titles8.Length; i++)
			{
				var p = new ProjectDataJson();
				p.DefaultProject(false);
				p.ProjectName = Titles8[i];
				// i=0 gives 3 shots, i=1 gives 2, i=2 gives 1, and i=3 starts over at 3; the
				// second and third screenshots are sent only when shots exceeds 1 and 2.
				int shots = 3 - i % 3;
				var r = new RegisterRequest("About " + Titles8[i], Titles8[i], i % 2 == 0 ? "Ann" : "Bob", Png,
					shots > 1 ? Png : null, shots > 2 ? Png : null, CryptedFunction.EncryptString(JsonWriter.Serialize(p)));
				// The owner id is the encrypted lower-case name, separate from the display name;
				// the delete endpoint later checks it against the poster.
				r.id = CryptedFunction.EncryptString(i % 2 == 0 ? "ann" : "bob");
				// Setup stops at the first game the server refuses.
				Assert.Equal(200, Send(game, "register", r).Item1);
			}
			return game;
		}

		private static Tuple<int, string> Send(Game game, string path, object body = null)
		{
			// A null body means GET; anything else is serialized with JsonFx and POSTed as JSON.
			// Blocking on Result keeps each call in order with the taps around it.
			HttpResponseMessage m = body == null ? Http.GetAsync(game.ServerUrl + path).Result
				: Http.PostAsync(game.ServerUrl + path, new StringContent(JsonWriter.Serialize(body), Encoding.UTF8, "application/json")).Result;
			// The status code is returned rather than thrown, so tests can assert on refusals such
			// as 403.
			return Tuple.Create((int)m.StatusCode, m.Content.ReadAsStringAsync().Result);
		}

		private static string[] Titles(Game game)
		{
			// Labels come back in child order, so the array follows the order shown in the grid,
			// and a second page appends to it.
			return game.Find("_grid").GetComponentsInChildren<UILabel>().Where(l => l.name == "_titleLabel").Select(l => l.text).ToArray();
		}

		internal static void WriteSettings(string dir, Action<JObject> change)
		{
			// Starts from the data file copied beside the test binaries, so every setting not
			// touched by change keeps its shipped value.
			JObject data = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, GameServer.DataFile)));
			change((JObject)data["Settings"]);
			File.WriteAllText(Path.Combine(dir, GameServer.DataFile), data.ToString());
		}

		/// <summary>
		/// The first game gets its settings from a rewritten server file. The second points at port
		/// 1 on the loopback address, where nothing answers, so the built-in defaults must stand:
		/// Creator Web on, the default advertisement count and no information notice.
		/// </summary>
		[Fact]
		public void W2_SettingsComeFromTheServerAndDefaultsStandWithoutIt()
		{
			Game game = Play.Start(dir => WriteSettings(dir, s => {
				s["CreatorWebEnabled"] = false;
				s["Advertisement"] = false;
				s["Information"] = new JObject { ["Key"] = "news1", ["Title"] = "News", ["Message"] = "Hello" };
				s["KamcordSettings"]["KamcordEnabled"] = true;
			}));
			Assert.Null(game.Find("_creatorWebButton"));
			Assert.False(TitlePage.Settings.Advertisement);
			Assert.Equal("Hello", TitlePage.Settings.Information.Message);
			Assert.NotNull(GameObject.Find("Kamcord(Clone)"));

			var offline = new Game(Directory.GetCurrentDirectory(), "http://127.0.0.1:1/");
			offline.Start();
			Assert.NotNull(offline.Find("_creatorWebButton"));
			Assert.True(TitlePage.Settings.CreatorWebEnabled);
			Assert.Equal(Define.AdvertisementCount, TitlePage.Settings.AdvertisementCount);
			Assert.Null(TitlePage.Settings.Information);
		}

		/// <summary>
		/// Rpg ids 2 and 5 get two downloads and one download, and id 1 gets a star. With ties in
		/// descending id, the download sort starts Tower (2) and Ruins (5), then Desert 8, Swamp 7,
		/// Castle 6, Lake 4.
		/// </summary>
		[Fact]
		public void W3_BrowsePagesOfSixAndSortByDownloadsOrStars()
		{
			Game game = StartWithGames();
			Send(game, "download?rpg_id=2");
			Send(game, "download?rpg_id=2");
			Send(game, "download?rpg_id=5");
			Send(game, "star", new { id = "someone", rpg_id = 1 });
			game.Tap("_creatorWebButton");
			Assert.Equal(new[] { "Tower", "Ruins", "Desert", "Swamp", "Castle", "Lake" }, Titles(game));
			Assert.Equal("1/2", game.Label("_pageCountLabel"));
			// The first "next page" tap fails against the unreachable address. The second one,
			// after the URL is restored, must still load page two.
			CreatorWebAPIs.BaseURL = "http://127.0.0.1:1/";
			game.Tap("_newPageButton");
			CreatorWebAPIs.BaseURL = game.ServerUrl;
			game.Tap("_newPageButton");
			// Page two holds the remaining two games, Forest (3) and Cave (1). The page button
			// disappears once no further page exists.
			Assert.Equal(new[] { "Forest", "Cave" }, Titles(game).Skip(6));
			Assert.Null(game.Find("_newPageButton"));

			// Download → Hours24 → Hot → Recent → Star.
			game.Tap("_changeSortTypeButton", "_changeSortTypeButton", "_changeSortTypeButton", "_changeSortTypeButton");
			Assert.Equal("Web_Sort_Star", game.Label("_sortTypeLabel"));
			// The star sort lists Cave (id 1, the only starred game) first, then the rest in
			// descending id.
			Assert.Equal(new[] { "Cave", "Desert", "Swamp", "Castle", "Ruins", "Lake" }, Titles(game));
		}

		/// <summary>
		/// With no downloads, the list runs in descending id, so entry #2 is Swamp, rpg_id 7 (i=6,
		/// three screenshots).
		/// </summary>
		[Fact]
		public void W4_DetailWithScreenshots_DownloadAndPlay()
		{
			Game game = StartWithGames();
			game.Tap("_creatorWebButton", "_productionItemPrefab(Clone)#2/_btn");
			Assert.Equal("Swamp", game.Label("_productDetailPrefab(Clone)/_titleLabel"));
			Assert.Equal("About Swamp", game.Label("_productDetailPrefab(Clone)/_descriptionLabel"));
			for (int n = 1; n <= 3; n++)
			{
				Assert.Equal(48, game.Find("_productDetailPrefab(Clone)/_screenShot" + n).GetComponent<UITexture>().height);
			}

			game.Tap("_downloadButton", "_okButton");
			Assert.Equal("Creator_Web_Download_Done", game.Label("_alertView(Clone)/_textLabel"));
			DownloadProductModel saved = TitlePage.UserProfile.DownloadProduct.Single();
			Assert.Equal(7, saved.RpgId);
			Assert.Equal(Png, saved.Screenshot);
			Assert.Equal("Swamp", JsonReader.Deserialize<ProjectDataJson>(CryptedFunction.DecryptString(SaveFunction.Read(saved.FileName))).ProjectName);
			// The server list sorted by downloads now starts with Swamp, so the download was
			// counted on the server.
			Assert.Contains("\"Swamp\"", Send(game, "list?page=0&type=" + (int)RequestListType.Download).Item2.Substring(0, 20));

			game.Tap("_okButton");
			Assert.Equal("Play", Application.loadedLevelName);
		}

		/// <summary>
		/// Entry #1 is Desert, rpg_id 8, posted by "bob". The download against a server answering
		/// 500 saves nothing. Then "ann" is refused the delete with 403 and "bob" gets 200. The
		/// second download finds the game gone and also saves nothing, and no alert stays open.
		/// </summary>
		[Fact]
		public void W4_AGameGoneFromTheServerIsNotDownloaded()
		{
			Game game = StartWithGames();
			game.Tap("_creatorWebButton", "_productionItemPrefab(Clone)#1/_btn");
			CreatorWebAPIs.BaseURL = Play.FailingServer(500);
			game.Tap("_downloadButton", "_okButton");
			CreatorWebAPIs.BaseURL = game.ServerUrl;
			Assert.Equal(403, Send(game, "delete?rpg_id=8", new { id = CryptedFunction.EncryptString("ann") }).Item1);
			Assert.Equal(200, Send(game, "delete?rpg_id=8", new { id = CryptedFunction.EncryptString("bob") }).Item1);
			game.Tap("_downloadButton", "_okButton");
			Assert.Empty(TitlePage.UserProfile.DownloadProduct);
			Assert.Null(game.Find("_alertView(Clone)"));
		}

		/// <summary>
		/// Entry #1 is rpg_id 8. It is starred twice from the same user, yet the server counts one
		/// star and the profile records the id.
		/// </summary>
		[Fact]
		public void W5_StarCountsOncePerUser()
		{
			Game game = StartWithGames();
			game.Tap("_creatorWebButton", "_productionItemPrefab(Clone)#1/_btn", "_goodButton");
			Assert.Equal("Creator_Web_Good_Send", game.Label("_alertView(Clone)/_textLabel"));
			game.Tap("_oneButton", "_goodButton", "_oneButton");
			Assert.Equal("1", JsonReader.Deserialize<GetInfoResponse>(Send(game, "info?rpg_id=8").Item2).star);
			Assert.Contains(8, TitlePage.UserProfile.MyStars);
		}

		/// <summary>
		/// Entry #2 is Swamp. Sharing writes its screenshot to shareImage.png and hands that path
		/// with the share message to SocialConnector; the file holds the PNG bytes unchanged.
		/// </summary>
		[Fact]
		public void W6_ShareWritesTheScreenshotAndHandsItToTheShareSheet()
		{
			Game game = StartWithGames();
			game.Tap("_creatorWebButton", "_productionItemPrefab(Clone)#2/_btn", "_snsButton");
			Assert.Equal("Creator_Web_Share_Mes", SocialConnector.LastUrl);
			Assert.Equal(SaveFunction.ReturnFilePath("/shareImage.png"), SocialConnector.LastImagePath);
			Assert.Equal(Convert.FromBase64String(Png), File.ReadAllBytes(SocialConnector.LastImagePath));
		}

		/// <summary>
		/// Id 3 is Forest (i=2). Opening the same link again must not stack a second detail view. A
		/// non-numeric id and a number beyond the int range both give the scheme-fail alert.
		/// </summary>
		[Fact]
		public void W10_LinkOpensTheGamesDetailOnce_BadIdFails()
		{
			Game game = StartWithGames();
			game.Open("galtetor://dataopen?id=3");
			Assert.Equal("Forest", game.Label("_productDetailPrefab(Clone)/_titleLabel"));
			game.Open("galtetor://dataopen?id=3");
			Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(ProductDetailView)));
			game.Open("galtetor://dataopen?id=x3");
			Assert.Equal("Creator_Web_Url_Scheme_Fail", game.Label("_alertView(Clone)/_textLabel"));
			game.Tap("_oneButton");
			game.Open("galtetor://dataopen?id=99999999999");
			Assert.Equal("Creator_Web_Url_Scheme_Fail", game.Label("_alertView(Clone)/_textLabel"));
		}

		/// <summary>
		/// The download opens Play and closes back to Title, after which the link to id 5 (Ruins)
		/// must still open its detail.
		/// </summary>
		[Fact]
		public void W10_ALinkOpensAGameAfterADownloadedGameWasQuit()
		{
			Game game = StartWithGames();
			game.Tap("_creatorWebButton", "_productionItemPrefab(Clone)#1/_btn", "_downloadButton", "_okButton", "_okButton", "_title/_closeButton");
			Assert.Equal("Title", Application.loadedLevelName);
			game.Open("galtetor://dataopen?id=5");
			Assert.Equal("Ruins", game.Label("_productDetailPrefab(Clone)/_titleLabel"));
		}

		/// <summary>
		/// Id 99 is not on the server and gets the unknown-game alert. After the settings file is
		/// rewritten with Creator Web off, a link to an existing game gets the maintenance alert
		/// instead.
		/// </summary>
		[Fact]
		public void W10_UnknownGameAndCreatorWebOff()
		{
			Game game = StartWithGames();
			game.Open("galtetor://dataopen?id=99");
			Assert.Equal("Creator_Web_Unknown_Game", game.Label("_alertView(Clone)/_textLabel"));
			game.Tap("_oneButton");
			WriteSettings(Directory.GetCurrentDirectory(), s => s["CreatorWebEnabled"] = false);
			game.Open("galtetor://dataopen?id=4");
			Assert.Equal("Creator_Web_Maintenance", game.Label("_alertView(Clone)/_textLabel"));
		}
	}
}
