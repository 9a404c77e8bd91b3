/*
 * Checks posting, listing, deleting and downloading games against the local server at
 * game.ServerUrl, together with the purchases that gate posting. StartWithSlots seeds the title
 * with two saved projects and every help marked seen, so taps reach the intended buttons. Buy pays
 * for the next purchase before tapping buy; Register posts a game straight to the server; Post
 * fills the post dialog and returns the message shown. Server state is read back through Get with
 * the response types of GALTETOR.API.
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
using JsonFx.Json;
using UnityEngine;
using Xunit;

namespace GALTETOR.Tests
{
	public class PostingTests
	{
		/// <summary>
		/// No proxy, so requests go directly to the local server.
		/// </summary>
		private static readonly HttpClient Http = new HttpClient(new HttpClientHandler { UseProxy = false });
		private const string Dialog = "_postCreatorWebDialogPrefab(Clone)";

		/// <summary>The title with "Cave" in slot 1 and "Lake" in slot 2, every first-visit help seen.</summary>
		private static Game StartWithSlots()
		{
			return Play.Start(dir => {
				// Marks every public SimpleHelpTypeKey constant visited, read through reflection.
				foreach (var key in typeof(SimpleHelpTypeKey).GetFields()) SimpleHelpManager.SetVisited((string)key.GetValue(null), true);
				for (int slot = 1; slot <= 2; slot++)
				{
					var p = new ProjectDataJson();
					p.DefaultProject(false);
					p.ProjectName = slot == 1 ? "Cave" : "Lake";
					SaveFunction.Write(p, slot);
				}
			});
		}

		/// <summary>Buys the store's item number n, its purchase paid by the billing stand-in's test call.</summary>
		private static void Buy(Game game, string key, int n)
		{
			// The payment is arranged before the tap so the purchase completes and its done alert
			// can be closed.
			BillingService.PayNextPurchase(key);
			game.Tap("_itemPrefab(Clone)#" + n + "/_buyButton", "StorePage(Clone)/_alertView(Clone)/_oneButton");
		}

		/// <summary>A game put on the server through its register call, posted by that user.</summary>
		private static void Register(Game game, string title, string user)
		{
			var p = new ProjectDataJson();
			p.DefaultProject(false);
			p.ProjectName = title;
			// The screenshot is an 8x8 PNG in base64 and the project is sent as an encrypted JSON
			// string.
			var r = new RegisterRequest("About " + title, title, "Ann", Convert.ToBase64String(new Texture2D(8, 8).EncodeToPNG()), null, null,
				CryptedFunction.EncryptString(JsonWriter.Serialize(p)));
			// The poster is the encrypted user id, so the server files the game under that user.
			r.id = CryptedFunction.EncryptString(user);
			Assert.Equal(200, (int)Http.PostAsync(game.ServerUrl + "register", new StringContent(JsonWriter.Serialize(r), Encoding.UTF8, "application/json")).Result.StatusCode);
		}

		private static string Get(Game game, string path)
		{
			return Http.GetStringAsync(game.ServerUrl + path).Result;
		}

		private static string[] Titles(Game game, string list)
		{
			// Title labels under the list, in hierarchy order.
			return game.Find(list).GetComponentsInChildren<UILabel>().Where(l => l.name == "_titleLabel").Select(l => l.text).ToArray();
		}

		/// <summary>Fills the post dialog, taps post and answers OK when it asks; what the alert says.</summary>
		private static string Post(Game game, string title, string description, string author)
		{
			// Type fails if a field is absent, so all three fields must exist.
			Assert.True(game.Type(Dialog + "/_titleInput", title) && game.Type(Dialog + "/_descriptionInput", description) && game.Type(Dialog + "/_authorInput", author));
			game.Tap(Dialog + "/_postButton");
			// Some posts ask for confirmation first; OK is answered and the result message is read
			// after it.
			if (game.Label(Dialog + "/_alertView(Clone)/_textLabel") == "Post_Web_Post_Notice") game.Tap(Dialog + "/_alertView(Clone)/_okButton");
			string said = game.Label(Dialog + "/_alertView(Clone)/_textLabel");
			game.Tap(Dialog + "/_alertView(Clone)/_oneButton");
			return said;
		}

		[Fact]
		public void W7_PostingSpendsATicket_TheSameTitleAgainSpendsNone()
		{
			Game game = StartWithSlots();
			game.Tap("_storeButton");
			Buy(game, "ticket", 3);
			// Two tickets bought, shown as "2" in the dialog.
			Buy(game, "ticket", 3);
			game.Tap("StorePage(Clone)/_backButton", "_openSlot1Button/_postButton");
			Assert.Equal("2", game.Label(Dialog + "/_ticketLabel"));
			CreatorWebAPIs.BaseURL = Play.FailingServer(500);
			// A server error must spend no ticket.
			Assert.Equal("Post_Server_Error", Post(game, "Cave", "Seven floors deep", "Ann"));
			CreatorWebAPIs.BaseURL = game.ServerUrl;
			Assert.Equal("Post_Done", Post(game, "Cave", "Seven floors deep", "Ann"));
			// One ticket spent for the successful post.
			Assert.Equal(1, TitlePage.UserProfile.PostTicket);
			GetInfoResponse info = JsonReader.Deserialize<GetInfoResponse>(Get(game, "info?rpg_id=1"));
			Assert.Equal(new[] { "Cave", "Seven floors deep", "Ann" }, new[] { info.title, info.description, info.author });
			string data = JsonReader.Deserialize<GetDataResponse>(Get(game, "data?rpg_id=1")).data;
			Assert.Equal("Cave", JsonReader.Deserialize<ProjectDataJson>(CryptedFunction.DecryptString(data)).ProjectName);

			game.Tap("_openSlot2Button/_postButton");
			// Reusing a posted title from another slot is refused, keeping the ticket and the
			// server count at 1.
			Assert.Equal("Post_Same_Title", Post(game, "Cave", "Another one", "Bob"));
			Assert.Equal(1, TitlePage.UserProfile.PostTicket);
			Assert.Equal("1", JsonReader.Deserialize<GetCountResponse>(Get(game, "count?type=0")).all_count);
			Assert.Equal("", Play.Errors.ToString());
		}

		[Fact]
		public void W7_NoTicketOpensTheStore_ThenEachFieldIsChecked()
		{
			Game game = StartWithSlots();
			game.Tap("_openSlot1Button/_postButton", Dialog + "/_postButton");
			// With no ticket the post stops at the lack-of-tickets alert; OK leads to the store.
			Assert.Equal("Lack_Of_Ticket_Number", game.Label(Dialog + "/AlertView(Clone)/_textLabel"));
			game.Tap(Dialog + "/AlertView(Clone)/_okButton");
			Buy(game, "ticket", 3);
			Buy(game, "pro", 1);
			game.Tap("StorePage(Clone)/_backButton");
			Assert.Equal("1", game.Label(Dialog + "/_ticketLabel"));

			// Title, description, author and screenshot are checked in that order, each returning
			// its own message.
			Assert.Equal("Post_Web_Title_Invalid", Post(game, "", "Seven floors deep", "Ann"));
			Assert.Equal("Post_Web_Description_Invalid", Post(game, "Cave", "Sevens", "Ann"));
			Assert.Equal("Post_Web_Author_Invalid", Post(game, "Cave", "Seven floors deep", ""));
			game.Tap(Dialog + "/_ssButton1/_removeButton");
			Assert.Equal("Post_Screenshot_Null", Post(game, "Cave", "Seven floors deep", "Ann"));
			Assert.Equal(1, TitlePage.UserProfile.PostTicket);
			// No ticket spent and nothing stored after the refused posts.
			Assert.Equal("0", JsonReader.Deserialize<GetCountResponse>(Get(game, "count?type=0")).all_count);
			Assert.Equal("", Play.Errors.ToString());
		}

		[Fact]
		public void W8_MyPostedListShowsMineNewestFirst_DeleteRemovesFromTheServer()
		{
			Game game = StartWithSlots();
			// Two of three games belong to this user; "Tower" is someone else's.
			Register(game, "Cave", TitlePage.UserProfile.UserId);
			Register(game, "Tower", "bob");
			Register(game, "Lake", TitlePage.UserProfile.UserId);
			game.Tap("_myPostedListButton");
			// Newest first: "Lake" was registered after "Cave".
			Assert.Equal(new[] { "Lake", "Cave" }, Titles(game, "_myPostedProductListPrefab(Clone)"));
			game.Tap("_itemPrefab(Clone)#1/_deleteButton", "_okButton");
			Assert.Equal("My_Posted_Game_Remove_Done", game.Label("_myPostedProductListPrefab(Clone)/_alertView(Clone)/_textLabel"));
			Assert.Equal(new[] { "Cave" }, Titles(game, "_myPostedProductListPrefab(Clone)"));
			// "Lake", the third registered, is gone from the server.
			Assert.Equal("null", Get(game, "info?rpg_id=3"));
			Assert.Equal("", Play.Errors.ToString());
		}

		[Fact]
		public void W9_DownloadTwo_DeleteOneAndItsFile_PlayTheOther()
		{
			Game game = StartWithSlots();
			Register(game, "Cave", "ann");
			Register(game, "Tower", "bob");
			game.Tap("_creatorWebButton");
			foreach (string n in new[] { "#1", "#2" })
			{
				// Each product is downloaded and its dialogs answered before the detail closes.
				game.Tap("_productionItemPrefab(Clone)" + n + "/_btn", "_downloadButton", "_okButton", "_cancelButton", "_oneButton", "_productDetailPrefab(Clone)/_closeButton");
			}
			game.Tap("_backButton", "_playGameButton");
			Assert.Equal(new[] { "Cave", "Tower" }, Titles(game, "_downloadedGameListPrefab(Clone)"));

			// The downloaded file of "Tower", which deleting must remove.
			string file = TitlePage.UserProfile.DownloadProduct.Single(d => d.GameTitle == "Tower").FileName;
			Assert.True(File.Exists(file));
			game.Tap("_itemPrefab(Clone)#2/_deleteButton", "_okButton");
			Assert.False(File.Exists(file));
			Assert.Equal(new[] { "Cave" }, Titles(game, "_downloadedGameListPrefab(Clone)"));
			Assert.Equal("Cave", TitlePage.UserProfile.DownloadProduct.Single().GameTitle);

			// The remaining "Cave" opens in the Play scene under its own title.
			game.Tap("_itemPrefab(Clone)/_playButton", "_okButton");
			Assert.Equal("Play", Application.loadedLevelName);
			Assert.Equal("Cave", game.Label("_title/_titleLabel"));
			Assert.Equal("", Play.Errors.ToString());
		}

		[Fact]
		public void W14_APhotoScreenshotNeedsPro()
		{
			Game game = StartWithSlots();
			// A 20x10 PNG is written as the photo source.
			LCPhotoSelector.SourceImage = Path.GetFullPath("photo.png");
			File.WriteAllBytes(LCPhotoSelector.SourceImage, new Texture2D(20, 10).EncodeToPNG());
			game.Tap("_storeButton");
			Buy(game, "ticket", 3);
			game.Tap("StorePage(Clone)/_backButton", "_openSlot1Button/_postButton", Dialog + "/_ssButton2/_button");
			Assert.Equal("Recommend_Purchase", game.Label("UI Root/AlertView(Clone)/_textLabel"));
			// Without pro no photo is cached.
			Assert.False(File.Exists("select_photo_cache.png"));

			game.Tap("UI Root/AlertView(Clone)/_okButton");
			Buy(game, "pro", 1);
			string photo = LCPhotoSelector.SourceImage;
			// A path with no file makes the picker fail.
			LCPhotoSelector.SourceImage = photo + ".gone";
			game.Tap("StorePage(Clone)/_backButton", Dialog + "/_ssButton2/_button");
			Assert.Equal("Image_Picker_Failed", game.Label("UI Root/AlertView(Clone)/_textLabel"));
			LCPhotoSelector.SourceImage = photo;
			game.Tap("UI Root/AlertView(Clone)/_okButton", Dialog + "/_ssButton2/_button");
			// The picked photo's height 10 shows it is the source image.
			Assert.Equal(10, game.Find(Dialog + "/_ssButton2/_texture").GetComponent<UITexture>().mainTexture.height);
			Assert.Equal("Post_Done", Post(game, "Cave", "Seven floors deep", "Ann"));
			string shot = JsonReader.Deserialize<GetScreenShotResponse>(Get(game, "screenshot?rpg_id=1&number=2")).screenshot;
			// The posted screenshot 2 keeps the photo's width of 20.
			Assert.Equal(20, Ex.TextureFromBase64String(shot).width);
			Assert.Equal("", Play.Errors.ToString());
		}
	}
}
