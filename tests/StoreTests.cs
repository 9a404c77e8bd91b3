/*
 * Drives the store, ad counting, recording and server-settings information through the Play
 * harness, which taps UI objects by path and reads their labels. BillingService.PayNextPurchase
 * arranges for a later purchase of a product id to succeed; a buy with nothing arranged is
 * refused. Play.Restart reloads the game so each test can check what persisted.
 */
using System;
using System.IO;
using System.Linq;
using GALTETOR.Pages;
using GALTETOR.Views;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace GALTETOR.Tests
{
	public class StoreTests
	{
		/// <summary>
		/// Path prefix of the "Pro" store row, used to reach that row's name, price and buy button.
		/// </summary>
		const string Pro = "_itemPrefab(Clone)#1";

		[Fact]
		public void W11_TheStoreShowsTheLineupAndTheBillingRefusesUnlessPaid()
		{
			var game = Play.Start();
			game.Tap("_storeButton");
			Assert.Equal("Pro", game.Label(Pro + "/_nameLabel"));
			Assert.Equal("$4.99", game.Label(Pro + "/_priceLabel"));
			Assert.Equal("$0.99", game.Label("_itemPrefab(Clone)#3/_priceLabel"));
			// No payment is arranged yet, so this buy is refused: the failure alert appears and
			// PurchasePro stays false.
			game.Tap(Pro + "/_buyButton");
			Assert.Equal("Purchase_Failed", game.Label("StorePage(Clone)/_alertView(Clone)/_textLabel"));
			Assert.False(TitlePage.UserProfile.PurchasePro);

			// Both payments are arranged before the tap sequence so the pro and ticket buys in it
			// both succeed.
			BillingService.PayNextPurchase("pro");
			BillingService.PayNextPurchase("ticket");
			// Dismisses the failure alert, buys pro, dismisses its alert, then buys the third row.
			game.Tap("StorePage(Clone)/_alertView(Clone)/_oneButton", Pro + "/_buyButton", "StorePage(Clone)/_alertView(Clone)/_oneButton", "_itemPrefab(Clone)#3/_buyButton");
			Assert.Equal("Purchased", game.Label(Pro + "/_buyButton/Label"));
			// Restarting shows the pro flag and one ticket were persisted, not only held in
			// memory.
			game = Play.Restart(game);
			Assert.True(TitlePage.UserProfile.PurchasePro);
			Assert.Equal(1, TitlePage.UserProfile.PostTicket);
		}

		[Fact]
		public void W11_ProBoughtFromThePromptLetsThe26thItemIn()
		{
			var game = Play.Editor();
			game.Tap("_editDatabaseButton", "_itemButton", "_newItemButton", "_databaseItem/AlertView(Clone)/_okButton");
			BillingService.PayNextPurchase("pro");
			// After buying pro from the store reached through the item prompt, going back and
			// adding an item succeeds.
			game.Tap(Pro + "/_buyButton", "StorePage(Clone)/_alertView(Clone)/_oneButton", "StorePage(Clone)/_backButton", "_newItemButton");
			Assert.Equal(28, GALTETOR.Views.MainMenuView.SaveData.Item.Count);
		}

		[Fact]
		public void W12_AdsAreCountedAndThePlayGoesOn()
		{
			var game = Play.Editor();
			// Starting a test play bumps the "Advertisement" count in PlayerPrefs and still loads
			// the Play level.
			game.Tap("_testPlayButton");
			Assert.Equal("Play", Application.loadedLevelName);
			Assert.Equal(1, PlayerPrefs.GetInt("Advertisement"));
		}

		[Fact]
		public void W13_E4_RecordingAndInformationFromTheServerSettings()
		{
			// The settings file is edited before launch so recording is enabled and an Information
			// entry with no link is served.
			var game = Play.Start(dir => CreatorWebTests.WriteSettings(dir, s => {
				s["KamcordSettings"]["KamcordEnabled"] = true;
				s["Information"] = new JObject { ["Key"] = "news1", ["Title"] = "News", ["Message"] = "Hello" };
			}));
			game.Tap("Kamcord(Clone)/_recordButton", "_recordToggleButton");
			Assert.True(Kamcord.IsRecording());
			Assert.Equal("Kamcord_Stop", game.Label("_recordToggleButton/Label"));
			game.Tap("_recordToggleButton");
			Assert.False(Kamcord.IsRecording());
			Assert.StartsWith("Kamcord_Video", Kamcord.VideoTitle);

			game.Tap("_tapArea");
			Assert.NotNull(game.Find("_infoNoticeMark"));
			game.Tap("_informationButton");
			Assert.Equal("News", game.Label("_informationDialogPrefab(Clone)/_title"));
			// Console output is captured during the touch and restored afterwards, so the
			// assertion can check that no OpenURL was printed.
			var printed = new StringWriter();
			TextWriter stdout = Console.Out;
			Console.SetOut(printed);
			game.Touch(320, 568);
			Console.SetOut(stdout);
			Assert.DoesNotContain("OpenURL", printed.ToString());
			// After a restart the notice mark stays hidden, so the read state of the information
			// survives reloads.
			game = Play.Restart(game);
			game.Tap("_openSlot1Button/_button");
			Assert.Null(game.Find("_infoNoticeMark"));
		}
	}
}
