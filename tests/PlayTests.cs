/*
 * Plays the sample project through the editor's test play and checks new game, loading, the town
 * menu, shop, blacksmith, storage, dungeon entry, ending, quitting and the debug panel. PlayTitle
 * may edit the editor's project first, so the edit is part of what play loads. Town starts a new
 * game, skips the opening, then sets gold and inventory directly in PlayManager's playing data
 * before opening the item menu. The Data, Project and Inv shortcuts read that static state, which
 * is null when no game is running. Cell builds item-grid paths, so tests address items by their
 * position in a list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GALTETOR.DataModels;
using GALTETOR.Host;
using GALTETOR.Play;
using GALTETOR.Views;
using UnityEngine;
using Xunit;

namespace GALTETOR.Tests
{
	public class PlayTests
	{
		/// <summary>The sample project test-played from the editor, at the play title.</summary>
		static Game PlayTitle(Action<ProjectData> edit = null)
		{
			var game = Play.Editor();
			// Applied to the editor's data before test play, which saves and loads it.
			edit?.Invoke(MainMenuView.SaveData);
			game.Tap("_testPlayButton");
			Assert.Equal("Play", Application.loadedLevelName);
			return game;
		}

		/// <summary>A new game in town (opening skipped), holding the sample items of these ids.</summary>
		static Game Town(int gold = 0, params int[] itemIds)
		{
			var game = PlayTitle();
			game.Tap("_newGameButton", "_skipButton");
			// Gold and items are set after the new game starts; earlier there is no playing data.
			Data.Gold = gold;
			// Item ids index the project's item list; items enter the inventory in the order
			// given.
			foreach (int id in itemIds) Inv.Add(new InventoryItemModel(Project.Item[id]));
			game.Tap("_itemButton/_btn");
			return game;
		}

		static PlayingData Data { get { return PlayManager.PlayingData; } }
		static ProjectData Project { get { return PlayManager.ProjectData; } }
		static List<InventoryItemModel> Inv { get { return Data.Inventory; } }

		/// <summary>
		/// The first cell has no suffix; for example Cell("_townMenu", 2) gives
		/// "_townMenu/_itemGrid/_itemListItemPrefab(Clone)#2/_btn".
		/// </summary>
		static string Cell(string view, int n) { return view + "/_itemGrid/_itemListItemPrefab(Clone)" + (n > 1 ? "#" + n : "") + "/_btn"; }

		/// <summary>
		/// Attack as calculated from the player model, so equipment and uses show in it.
		/// </summary>
		static int Atk() { return Calculate.PlayerAtk(Data.PlayerModel); }

		/// <summary>
		/// Whether the button accepts taps, used to check actions the screen refuses.
		/// </summary>
		static bool Enabled(Game game, string name) { return game.Find(name).GetComponent<UIButton>().isEnabled; }

		[Fact]
		public void P1_NewGamePlaysTheOpeningThenTheTown()
		{
			var game = PlayTitle();
			Assert.Null(game.Find("_town"));
			game.Tap("_newGameButton");
			// The four opening pages each need a tap.
			foreach (string page in new[] { "Default_Opening_1", "Default_Opening_2", "Default_Opening_3", "Default_Opening_4" })
			{
				Assert.Equal(page, game.Label("_messageLabel"));
				game.Tap("_tapRect");
			}
			Assert.Equal(Project.Character.HpMax, Data.PlayerModel.HpMax);
			// One clear record per sample dungeon, two in all.
			Assert.Equal(2, Data.DungeonClearInfo.Count);
			Assert.Equal("0 G", game.Label("_playerInfoView/_moneyLabel"));
			Assert.NotNull(game.Find("_town/_goDungeonButton"));
			Assert.Equal("", Play.Errors.ToString());
			// Without ProjectData the Play scene rebuilds the project from the editor's data,
			// sharing its System object rather than a copy.
			UnityEngine.Object.DestroyImmediate(GameObject.Find("ProjectData"));
			Application.LoadLevel("Play");
			game.Settle();
			Assert.Same(MainMenuView.SaveData.System, Project.System);
		}

		[Fact]
		public void P2_ContinueWithoutSaveShowsLoadErrorAndAStairsSaveResumesInTheDungeon()
		{
			var game = PlayTitle();
			game.Tap("_loadGameButton");
			Assert.Equal("Play_Load_Error", game.Label("_alertView(Clone)/_textLabel"));
			// A failed continue must not create playing data.
			Assert.True(Data == null);

			// A hand-made save holding a dungeon restore record, written under "playdata" plus the
			// project's CreateDate.
			var save = new PlayingDataJson { PlayerModel = new PlayerModel(Project.Character), Inventory = new List<InventoryItemModel>(),
				DungeonClearInfo = Project.Dungeon.Select(d => new DungeonClearInfo { UniqueId = d.UniqueId }).ToList(), DungeonRestoreInfo = new DungeonRestoreInfo { DungeonSource = Project.Dungeon[0] } };
			File.WriteAllText("playdata" + Project.CreateDate, JsonFx.Json.JsonWriter.Serialize(save));
			game.Tap("_alertView(Clone)/_oneButton", "_loadGameButton");
			// With restore info, continue goes straight to the dungeon scene.
			Assert.Equal("Dungeon", Application.loadedLevelName);
		}

		[Fact]
		public void P3_EquipStrengthenSeedAndThrowFromTheTownMenu()
		{
			// Inventory order is items 3, 20, 25, 16.
			var game = Town(0, 3, 20, 25, 16);
			var weapon = Inv[0];
			int atk = Atk();
			// Equipping the weapon in cell 1 raises attack by 5.
			game.Tap(Cell("_townMenu", 1), "_useButton/_btn");
			Assert.Equal(atk + 5, Atk());
			// The item in cell 2 is used on the weapon chosen in the target list, strengthening it
			// by one.
			game.Tap(Cell("_townMenu", 2), "_useButton/_btn", Cell("_targetItemListView", 1), "_alertView(Clone)/_okButton", "_alertView(Clone)/_oneButton");
			Assert.Equal(1, weapon.EquipmentCorrect);
			// Cell 2 is now item 25, as item 20 was used up; the total expected is atk + 2 + 6.
			game.Tap(Cell("_townMenu", 2), "_useButton/_btn");
			Assert.Equal(atk + 2 + 6, Atk());
			// Throwing the last item in cell 2 leaves only the weapon.
			game.Tap(Cell("_townMenu", 2), "_throwButton/_btn", "_alertView(Clone)/_okButton");
			Assert.Equal(new[] { weapon }, Inv);
		}

		[Fact]
		public void P3_CursedEquippedItemCannotBeTakenOff()
		{
			var game = Town(0, 3, 8);
			// The weapon is cursed before being equipped.
			Inv[0].Curse = true;
			game.Tap(Cell("_townMenu", 1), "_useButton/_btn");
			Assert.Equal(string.Format("Play_Dungeon_Take_Curse", Inv[0].Name), game.Label("_townMenu/_itemDescriptionLabel"));
			game.Tap(Cell("_townMenu", 1));
			// Once equipped cursed, it can be neither used (taken off) nor thrown.
			Assert.False(Enabled(game, "_useButton/_btn"));
			Assert.False(Enabled(game, "_throwButton/_btn"));
		}

		[Fact]
		public void P4_SaveQuitAndContinueBringBackTheSameState()
		{
			// The item in cell 1 is equipped and a strengthened item is stored so the snapshot
			// covers equipment and storage.
			var game = Town(1234, 3, 0, 16);
			game.Tap(Cell("_townMenu", 1), "_useButton/_btn");
			Data.Storage.Add(new InventoryItemModel(Project.Item[9]) { EquipmentCorrect = 2 });
			// Snapshot of the playing data as JSON, compared with the loaded game below.
			string before = JsonFx.Json.JsonWriter.Serialize(Data.DataToJson());
			game.Tap("_saveButton/_btn", "_alertView(Clone)/_okButton");
			Assert.Equal("Play_Save_Done", game.Label("_alertView(Clone)/_textLabel"));
			game.Tap("_alertView(Clone)/_oneButton", "_shutdownButton/_btn", "_alertView(Clone)/_okButton");
			// Shutdown clears the playing data, so load must restore all of it from the save.
			Assert.True(Data == null);
			game.Tap("_loadGameButton");
			Assert.Equal(before, JsonFx.Json.JsonWriter.Serialize(Data.DataToJson()));
			Assert.Equal("1234 G", game.Label("_playerInfoView/_moneyLabel"));
		}

		[Fact]
		public void P5_BuyWithinGoldSellAndNotEquipped()
		{
			var game = Town(300, 3, 4);
			// The first item is equipped before opening the shop so the sell list has an equipped
			// entry.
			game.Tap(Cell("_townMenu", 1), "_useButton/_btn", "_shopButton", "_buyButton");
			game.Tap(Cell("_shopPrefab(Clone)", 1), "_executeButton/_btn", "_alertView(Clone)/_okButton");
			// 300 G buys two items and leaves 50; another execute opens no confirmation, as
			// checked below.
			game.Tap(Cell("_shopPrefab(Clone)", 2), "_executeButton/_btn", "_alertView(Clone)/_okButton", "_executeButton/_btn");
			Assert.Null(game.Find("_alertView(Clone)/_okButton"));
			Assert.Equal(50, Data.Gold);
			game.Tap(Cell("_shopPrefab(Clone)", 3));
			// Cell 3 costs more than the gold left.
			Assert.False(Enabled(game, "_executeButton/_btn"));
			game.Tap("_executeButton/_btn");
			// The purchases add ids 0 and 16 after the two owned items.
			Assert.Equal(new[] { 3, 4, 0, 16 }, Inv.Select(x => x.Item.Id));

			// The equipped item cannot be sold.
			game.Tap("_sellButton", Cell("_shopPrefab(Clone)", 1));
			Assert.False(Enabled(game, "_executeButton/_btn"));
			game.Tap(Cell("_shopPrefab(Clone)", 2), "_executeButton/_btn", "_alertView(Clone)/_okButton");
			// Selling item 4 raises gold from 50 to 650.
			Assert.Equal(650, Data.Gold);
			Assert.Equal("650 G", game.Label("_playerInfoView/_moneyLabel"));
			Assert.Equal(new[] { 3, 0, 16 }, Inv.Select(x => x.Item.Id));
			// With the inventory limit at the three items held, buying is disabled.
			Project.System.MaxInventory = 3;
			game.Tap("_buyButton", Cell("_shopPrefab(Clone)", 1));
			Assert.False(Enabled(game, "_executeButton/_btn"));
		}

		[Fact]
		public void P6_UpgradeCostsItsPriceAndNeedsTheGold()
		{
			var game = Town(1500, 3);
			// Upgrading costs 1000 here: 1500 falls to 500.
			game.Tap("_blacksmithButton", "_exerciseButton", Cell("_blacksmithPrefab(Clone)", 1), "_executeButton/_btn", "_alertView(Clone)/_okButton");
			Assert.Equal(500, Data.Gold);
			Assert.Equal(1, Inv[0].EquipmentCorrect);
			// With 500 G left the next upgrade cannot be afforded.
			game.Tap(Cell("_blacksmithPrefab(Clone)", 1));
			Assert.False(Enabled(game, "_executeButton/_btn"));

			Data.Gold += 1000;
			// A cursed and a plain copy of item 2 are added and the first item equipped.
			Inv.Add(new InventoryItemModel(Project.Item[2]) { Curse = true });
			Inv.Add(new InventoryItemModel(Project.Item[2]));
			Inv[0].EquipItem(Data.PlayerModel);
			game.Tap("_exerciseButton", Cell("_blacksmithPrefab(Clone)", 1), "_executeButton/_btn", "_alertView(Clone)/_okButton");
			// The upgrade list has no third cell.
			Assert.Null(game.Find(Cell("_blacksmithPrefab(Clone)", 3)));
			// Picking cell 2 then cell 1 for synthesis is refused; cell 1 then cell 2 goes
			// through.
			game.Tap("_synthesisButton", Cell("_blacksmithPrefab(Clone)", 2), Cell("_blacksmithPrefab(Clone)", 1));
			Assert.False(Enabled(game, "_executeButton/_btn"));
			game.Tap("_synthesisButton", Cell("_blacksmithPrefab(Clone)", 1), Cell("_blacksmithPrefab(Clone)", 2), "_executeButton/_btn", "_alertView(Clone)/_okButton");
			// Synthesis consumes one of the three items.
			Assert.Equal(2, Inv.Count);
			Assert.Null(game.Find(Cell("_blacksmithPrefab(Clone)", 2)));
		}

		[Fact]
		public void P7_DepositAndWithdraw()
		{
			var game = Town(0, 0, 16);
			// Depositing cell 2 moves item 16 into storage.
			game.Tap("_storageButton", "_leaveButton", Cell("_storagePrefab(Clone)", 2), "_executeButton/_btn");
			Assert.Equal(new[] { 16 }, Data.Storage.Select(x => x.Item.Id));
			game.Tap("_getOutButton", Cell("_storagePrefab(Clone)", 1), "_executeButton/_btn");
			Assert.Empty(Data.Storage);
			Assert.Equal(new[] { 0, 16 }, Inv.Select(x => x.Item.Id));

			// Five of item 26 are added and equipped, and storage gets one item.
			Inv.Add(new InventoryItemModel(Project.Item[26]) { Number = 5 });
			Inv[2].EquipItem(Data.PlayerModel);
			Data.Storage.Add(new InventoryItemModel(Project.Item[3]));
			// Depositing cell 1 is refused in this state.
			game.Tap("_leaveButton", Cell("_storagePrefab(Clone)", 1));
			Assert.False(Enabled(game, "_executeButton/_btn"));
			// A storage limit of 1, already reached, disables depositing.
			Project.Town.Storage.Number = 1;
			game.Tap(Cell("_storagePrefab(Clone)", 2));
			Assert.False(Enabled(game, "_executeButton/_btn"));
			// With three items carried and a limit of 3, withdrawing is refused and the sorted
			// list shows one cell.
			Project.System.MaxInventory = 3;
			game.Tap("_getOutButton", "_storagePrefab(Clone)/_sortButton", Cell("_storagePrefab(Clone)", 1));
			Assert.Null(game.Find(Cell("_storagePrefab(Clone)", 2)));
			Assert.False(Enabled(game, "_executeButton/_btn"));
		}

		[Fact]
		public void P8_OnlyUnlockedDungeonsAndCantBringMovesTheBagToStorage()
		{
			// The first dungeon forbids carrying items.
			var game = PlayTitle(p => p.Dungeon[0].CantBringing = true);
			game.Tap("_newGameButton", "_skipButton", "_goDungeonButton");
			Assert.Equal("Default_Dungeon_Beginer", game.Label("_goDungeonPrefab(Clone)/_grid/_listItemPrefab(Clone)/_nameLabel"));
			// Only one unlocked dungeon appears in the list.
			Assert.Null(game.Find("_listItemPrefab(Clone)#2"));
			Inv.Add(new InventoryItemModel(Project.Item[3]));
			Inv[0].EquipItem(Data.PlayerModel);
			// Two confirmations: the dungeon entry, then moving the bag to storage.
			game.Tap("_listItemPrefab(Clone)/_button", "_alertView(Clone)/_okButton", "_alertView(Clone)/_okButton");
			Assert.Equal("Dungeon", Application.loadedLevelName);
			Assert.Empty(Inv);
			Assert.Single(Data.Storage);
			// The stored weapon is no longer the equipped one.
			Assert.NotEqual(Data.Storage[0].UniqueId, Data.PlayerModel.EquippedWeaponId);
			Assert.Equal(Project.Dungeon[0], Data.EntryDungeonModel);
		}

		[Fact]
		public void P9_QuitToTheEditorAndTheEndingPlaysOnce()
		{
			var game = Town();
			// All dungeons cleared, then the scene reloaded to trigger the ending.
			Data.DungeonClearInfo.ForEach(x => x.IsClear = true);
			Application.LoadLevel("Play");
			game.Settle();
			Assert.Equal("Default_Ending_1", game.Label("_messageLabel"));
			game.Tap("_tapRect", "_tapRect", "_tapRect");
			Assert.True(Data.AlreadySeenEnding);
			Application.LoadLevel("Play");
			game.Settle();
			// The ending is not replayed once seen.
			Assert.Null(game.Find("_eventManagerPrefab(Clone)"));
			// Quitting a test play closes back to the editor's main menu.
			game.Tap("_shutdownButton/_btn", "_alertView(Clone)/_okButton", "_title/_closeButton");
			Assert.Equal("MainMenu", Application.loadedLevelName);
		}

		[Fact]
		public void P10_DebugPanelSetsStatsAndIsHiddenInDownloadedGames()
		{
			var game = Town();
			game.Tap("_debugButton");
			game.Type("_levelInput", "7");
			// Non-numeric attack input is ignored and the character's value kept.
			game.Type("_atkInput", "abc");
			Assert.Equal(7, Data.PlayerModel.Level);
			Assert.Equal(Project.Character.Atk, Data.PlayerModel.Atk);
			Assert.Equal("7", game.Label("_playerInfoView/_levelLabel"));
			game.Tap("_grantButton");
			// The grant button adds item id 0.
			Assert.Equal(0, Inv.Single().Item.Id);

			game = Play.Start();
			var json = new ProjectDataJson();
			json.DefaultProject(false);
			// A project loaded as downloaded play, set before the Play scene loads.
			var data = new GameObject("ProjectData");
			UnityEngine.Object.DontDestroyOnLoad(data);
			data.AddComponent<ProjectData>().SetFromJson(json, downloadedPlay: true);
			Application.LoadLevel("Play");
			game.Settle();
			Assert.Null(game.Find("_debugButton"));
			// Type returns false because the debug input is absent.
			Assert.False(game.Type("_levelInput", "9"));
			game.Tap("_title/_closeButton");
			Assert.Equal("Title", Application.loadedLevelName);
		}
	}
}
