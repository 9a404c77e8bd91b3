/*
 * Drives the editor's dungeon, floor, town and scene screens by tapping and typing into named UI
 * objects, then checks the project either in the live MainMenuView.SaveData or as read back after
 * a save. Each test starts from Play.Editor. DungeonList can first replace the dungeon list, and
 * it does so before the list screen opens so the rows are built from the new models. Paths ending
 * in "#n" address one of several clones with the same name. Saved returns what was written to slot
 * 1, not the live objects.
 */
using System.Collections.Generic;
using System.Linq;
using GALTETOR.DataModels;
using GALTETOR.Host;
using GALTETOR.Views;
using Xunit;

namespace GALTETOR.Tests
{
	public class EditorDungeonTests
	{
		/// <summary>
		/// Prefixes for the dungeon edit panel and the initial-floor dialog; alerts are looked up
		/// under them so the path says which panel's alert is meant.
		/// </summary>
		const string Edit = "_dungeonEditPrefab(Clone)";
		const string Dialog = "_createInitialFloorsDialog(Clone)";
		const string Floors = "_floorListView";

		/// <summary>
		/// Taps save and reads project slot 1 back, so assertions see the persisted JSON model
		/// rather than the in-memory project.
		/// </summary>
		static ProjectDataJson Saved(Game game)
		{
			game.Tap("_saveButton");
			return SaveFunction.Read<ProjectDataJson>(1);
		}

		/// <summary>The dungeon list of the sample project, or of one with the dungeons named.</summary>
		static Game DungeonList(params string[] names)
		{
			var game = Play.Editor();
			// With no names the sample project's dungeons are kept; with names they are replaced
			// by default models carrying those names, in the given order.
			if (names.Length > 0)
			{
				MainMenuView.SaveData.Dungeon = names.Select(n => { var d = DungeonModel.Default(); d.DungeonName = n; return d; }).ToList();
			}
			game.Tap("_editDungeonButton");
			return game;
		}

		[Fact]
		public void E10_E11_AddDungeonWithRulesAndGeneratedFloors()
		{
			// One existing dungeon, so the dungeon added here is saved at index 1.
			var game = DungeonList("Old");
			game.Tap("_addDungeonButton");
			// An empty name must be refused with the title alert while the edit panel stays open.
			game.Type("_dungeonNameInput", "");
			game.Tap(Edit + "/_acceptButton");
			Assert.Equal("Dungeon_Title_Null_Alert", game.Label(Edit + "/_alertView(Clone)/_textLabel"));
			game.Tap(Edit + "/_alertView(Clone)/_oneButton");
			game.Type("_dungeonNameInput", "Cave");
			// Five floors are asked for here, but 4 is typed before accepting, and the saved
			// FloorCount and floor list are both 4, so the generated floors follow the final
			// count.
			game.Type("_floorsInput", "5");
			// Death penalty, monster cell #2 and item cell #3 are added; the saved ids below are 1
			// and 2.
			game.Tap("_deathPenaltyLineUp/_cell(Clone)#1/CellTap", "_AddDpButton", "_monsterLineUp/_cell(Clone)#2/CellTap", "_AddMonsterButton");
			game.Tap("_itemLineUp/_cell(Clone)#3/CellTap", "_AddItemButton", "_createFloorsButton", "_autoModeSelect/Option2/RadioButton");
			game.Type("_roomNumberMin", "0");
			// Create first asks for confirmation, and only after OK is a room minimum of 0
			// rejected.
			game.Tap("_createButton", Dialog + "/_alertView(Clone)/_okButton");
			Assert.Equal("Auto_Dungeon_Parameter_Zero", game.Label(Dialog + "/_alertView(Clone)/_textLabel"));
			game.Tap(Dialog + "/_alertView(Clone)/_oneButton");
			// An empty room minimum is rejected with the same alert as 0.
			game.Type("_roomNumberMin", "");
			game.Tap("_createButton", Dialog + "/_alertView(Clone)/_okButton");
			Assert.Equal("Auto_Dungeon_Parameter_Zero", game.Label(Dialog + "/_alertView(Clone)/_textLabel"));
			game.Tap(Dialog + "/_alertView(Clone)/_oneButton");
			game.Type("_roomNumberMin", "3");
			game.Type("_roomNumberMax", "5");
			// With 3 to 5 rooms generation goes through; the one-button alert closes the result
			// message.
			game.Tap("_createButton", Dialog + "/_alertView(Clone)/_okButton", Dialog + "/_alertView(Clone)/_oneButton");
			game.Type("_floorsInput", "4");
			game.Tap(Edit + "/_acceptButton", Edit + "/_alertView(Clone)/_okButton");
			var cave = Saved(game).Dungeon[1];
			Assert.Equal("Cave", cave.DungeonName);
			// Sorted before comparing, so only the set of penalties matters, not their order.
			Assert.Equal(new[] { DeathPenalty.Level, DeathPenalty.Item, DeathPenalty.Gold }, cave.DP.OrderBy(d => d));
			Assert.Equal(new List<int> { 1 }, cave.SpawnMonsterIds);
			Assert.Equal(new List<int> { 2 }, cave.DropItemIds);
			Assert.Equal(new[] { 4, 4 }, new[] { cave.FloorCount, cave.DungeonFloors.Count });
			// Every generated floor must carry a non-empty map.
			Assert.All(cave.DungeonFloors, f => Assert.False(string.IsNullOrEmpty(f.Map)));
			Assert.Equal(FloorMakeMode.Auto, cave.MakeMode);
			Assert.Equal(3, cave.RoomNumMin);
		}

		[Fact]
		public void E10_AThirdDungeonWithoutProOnlyOpensTheStorePrompt()
		{
			// The sample project already has two dungeons, so adding a third must stop at the
			// purchase prompt and never open the edit panel.
			var game = DungeonList();
			game.Tap("_addDungeonButton");
			Assert.Equal("Recommend_Purchase", game.Label("AlertView(Clone)/_textLabel"));
			Assert.Null(game.Find(Edit));
		}

		[Fact]
		public void E10_ARowActsOnItsOwnDungeonAfterADeleteAndKeepsItsId()
		{
			var game = DungeonList("A", "B", "C");
			// UniqueId of "C" before the delete; it must follow "C" to index 1.
			var id = MainMenuView.SaveData.Dungeon[2].UniqueId;
			// Row 1 is "A", which is deleted through its own edit panel.
			game.Tap("_dungeonListItemPrefab(Clone)#1/_dungeonButton", Edit + "/_deleteButton", Edit + "/_alertView(Clone)/_okButton");
			var row = game.Find("_dungeonListItemPrefab(Clone)#1").GetComponent<DungeonListButton>();
			// The private number label is read by reflection; the first remaining row must be
			// renumbered to 1.
			Assert.Equal("1", ((UILabel)typeof(DungeonListButton).GetField("_numberLabel", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(row)).text);
			// Row 2 must now open "C", the dungeon at that position after the delete.
			game.Tap("_dungeonListItemPrefab(Clone)#2/_dungeonButton");
			Assert.Equal("C", game.Label(Edit + "/_dungeonNameInput/_input/label"));
			game.Type("_dungeonNameInput", "C2");
			game.Tap(Edit + "/_acceptButton");
			// Renaming edits in place: the list becomes B, C2 and C2 keeps the id captured before.
			Assert.Equal(new[] { "B", "C2" }, MainMenuView.SaveData.Dungeon.Select(d => d.DungeonName));
			Assert.Equal(id, MainMenuView.SaveData.Dungeon[1].UniqueId);
		}

		[Fact]
		public void E11_DecliningTheRegenerationKeepsTheFloors()
		{
			var game = DungeonList("Old");
			// The floor list object itself is kept so identity, not just contents, can be checked.
			var floors = MainMenuView.SaveData.Dungeon[0].DungeonFloors;
			game.Tap("_dungeonButton", Edit + "/_createFloorsButton", "_autoModeSelect/Option2/RadioButton", "_createButton", Dialog + "/_alertView(Clone)/_cancelButton");
			// Cancelling the regeneration must not log any error.
			Assert.Equal("", Play.Errors.ToString());
			game.Tap(Edit + "/_acceptButton");
			// Assert.Same proves the floors were neither regenerated nor replaced by a copy.
			Assert.Same(floors, MainMenuView.SaveData.Dungeon[0].DungeonFloors);
		}

		[Fact]
		public void E12_E13_RegenerateAFloorAndFloorDetailsSurviveTheMap()
		{
			var game = DungeonList();
			var dungeon = MainMenuView.SaveData.Dungeon[0];
			// Map of the second floor, compared after it is regenerated.
			string oldMap = dungeon.DungeonFloors[1].Map;
			var floor = dungeon.DungeonFloors[2];
			// Duplicate ids are seeded so removing one entry leaves a list that still holds the
			// id.
			floor.SpawnMonsterIds = new List<int> { 2, 2, 3 };
			floor.DropItemIds = new List<int> { 2, 2, 3 };
			game.Tap("_dungeonListItemPrefab(Clone)#1/_floorButton", "_floorListItemPrefab(Clone)#3/_floorDetailButton", "_bossButton");
			game.Tap("_monsterSelected/_cell(Clone)#2/CellTap", "_DelMonsterButton", "_itemSelected/_cell(Clone)#2/CellTap", "_DelItemButton");
			game.Type("_floorDetailPrefab(Clone)/_trapCountInput", "4");
			// An empty item count makes the accept fail, and the floor's lists stay as seeded, so
			// the detail edits are applied only on a successful accept.
			game.Type("_floorDetailPrefab(Clone)/_itemCountInput", "");
			game.Tap("_floorDetailPrefab(Clone)/_acceptButton");
			Assert.Equal(new List<int> { 2, 2, 3 }, floor.SpawnMonsterIds);
			game.Type("_floorDetailPrefab(Clone)/_itemCountInput", "3");
			// After a valid count the map editor is opened and accepted, and the detail changes
			// must survive it.
			game.Tap("_floorDetailPrefab(Clone)/_acceptButton", "_floorListItemPrefab(Clone)#3/_floorMapButton", "_floorEditPrefab(Clone)/_acceptButton");
			Assert.True(dungeon.DungeonFloors[2].Boss);
			Assert.Equal(4, dungeon.DungeonFloors[2].TrapCountPerFloor);
			// Monsters and items each end with two entries of id 2, one fewer than seeded.
			Assert.Equal(new[] { 2, 2, 2, 2 }, dungeon.DungeonFloors[2].SpawnMonsterIds.Concat(dungeon.DungeonFloors[2].DropItemIds));
			// The second floor is regenerated in the mode picked by Option2.
			game.Tap("_floorListItemPrefab(Clone)#2/_floorMapButton", "_remakeFloorButton", "_autoModeSelect/Option2/RadioButton", "_createButton");
			game.Tap("_autoMakeDungeonDialogPrefab(Clone)/_alertView(Clone)/_okButton", "_autoMakeDungeonDialogPrefab(Clone)/_alertView(Clone)/_oneButton", "_floorEditPrefab(Clone)/_acceptButton");
			Assert.NotEqual(oldMap, dungeon.DungeonFloors[1].Map);
			// The saved floor records the automatic make mode.
			Assert.Equal(FloorMakeMode.Auto, Saved(game).Dungeon[0].DungeonFloors[1].MakeMode);
		}

		[Fact]
		public void E14_FloorEventsAddReorderDelete()
		{
			var game = DungeonList();
			// First event: a talk command, the kind a new event opens with.
			game.Tap("_dungeonListItemPrefab(Clone)#1/_floorButton", "_floorListItemPrefab(Clone)#2/_floorMapButton", "_editEventButton", "_addButton");
			game.Type("_ceTalkPrefab(Clone)/_textField", "Hello");
			// Kind element #4 gives an item command; picker element #3 gives item id 2 and the
			// number is 2.
			game.Tap("_eventEditDialogPrefab(Clone)/_doneButton", "_addButton", "_commandKindInput/_btn", "_element(Clone)#4", "_closeColider");
			game.Tap("_ceItemPrefab(Clone)/_itemName/_btn", "_ceItemPrefab(Clone)/_picker(Clone)/_grid/_element(Clone)#3", "_ceItemPrefab(Clone)/_picker(Clone)/_closeColider");
			game.Type("_ceItemPrefab(Clone)/_numberInput", "2");
			// Kind element #6 gives a shop; line-up cell #5 gives item id 4.
			game.Tap("_eventEditDialogPrefab(Clone)/_doneButton", "_addButton", "_commandKindInput/_btn", "_element(Clone)#6", "_closeColider");
			game.Type("_ceShopPrefab(Clone)/_messageField", "Welcome");
			game.Tap("_itemLineUp/_cell(Clone)#5/CellTap", "_addItemButton", "_eventEditDialogPrefab(Clone)/_doneButton");
			// Moving event 3 up makes the order talk, shop, item; deleting event 1 removes the
			// talk, leaving shop then item.
			game.Tap("_eventCellPrefab(Clone)#3/_upButton", "_eventCellPrefab(Clone)#1/_deleteButton", "_floorEditPrefab(Clone)/_alertView(Clone)/_okButton");
			game.Tap("_floorEventEditPrefab(Clone)/_doneButton", "_floorEditPrefab(Clone)/_acceptButton");
			var events = Saved(game).Dungeon[0].DungeonFloors[1].FloorEvents;
			Assert.Equal(new[] { CommandName.Shop, CommandName.Item }, events.Select(e => e.Command.Name));
			Assert.Equal(new List<int> { 4 }, events[0].Command.Shop.LineUpItemIds);
			Assert.Equal(2, events[1].Command.Item.ItemId);
			Assert.Equal(2, events[1].Command.Item.Number);
		}

		[Fact]
		public void E14_EditingAShopEventKeepsItsFace()
		{
			var game = DungeonList();
			// A shop with a face set in the model, opened and closed in the event dialog without
			// changes.
			var shop = new EventModel { Command = new Command { Name = CommandName.Shop, Shop = new Event_Shop { Message = "Hi", FaceId = 5 } } };
			MainMenuView.SaveData.Dungeon[0].DungeonFloors[0].FloorEvents = new List<EventModel> { shop };
			game.Tap("_dungeonListItemPrefab(Clone)#1/_floorButton", "_floorListItemPrefab(Clone)#1/_floorMapButton", "_editEventButton", "_editButton", "_eventEditDialogPrefab(Clone)/_doneButton");
			Assert.Equal(5, shop.Command.Shop.FaceId);
		}

		[Fact]
		public void E15_TownShopBlacksmithStorage()
		{
			var game = Play.Editor();
			// Background item #3 is saved as "town3".
			game.Tap("_editTownButton", "_generalEdit/_graphicSetButton", "_townBackgroundSelectPregab(Clone)/_table/_itemPrefab(Clone)#3");
			// Line-up cell #2 adds item id 1 to the town shop.
			game.Tap("_shopButton", "_itemLineUp/_cell(Clone)#2/CellTap", "_addItemButton");
			game.Type("_shopEdit/_messageInput", "Buy!");
			game.Tap("_blacksmithButton");
			game.Type("_exercisePrice", "120");
			game.Tap("_shopButton");
			// Returning to the shop, the line-up has no 28th cell.
			Assert.Null(game.Find("_itemLineUp/_cell(Clone)#28"));
			// Tapping available turns storage off; the number typed is still saved.
			game.Tap("_storageButton", "_storageEdit/_availableButton");
			game.Type("_numberInput", "30");
			// Closing the town editor applies the edits before the save reads them.
			game.Tap("_townEditorPrefab(Clone)/_closeButton");
			var town = Saved(game).Town;
			Assert.Equal("town3", town.General.Background);
			Assert.Contains(1, town.Shop.LineUpItemIds);
			Assert.Equal("Buy!", town.Shop.Message);
			Assert.Equal(120, town.Blacksmith.ExercisePrice);
			Assert.Equal(30, town.Storage.Number);
			Assert.False(town.Storage.Available);
		}

		[Fact]
		public void E16_OpeningAndEndingEvents()
		{
			// An empty project, so each scene list starts with no events.
			var game = Play.Editor(sample: false);
			// Opening event: kind element #2 gives a message command.
			game.Tap("_editSceneButton", "_openingButton", "_addButton", "_commandKindInput/_btn", "_element(Clone)#2", "_closeColider");
			game.Type("_ceMessagePrefab(Clone)/_textField", "Long ago");
			// No kind is picked for the ending, so the new command opens as talk.
			game.Tap("_eventEditDialogPrefab(Clone)/_doneButton", "_eventEditPrefab(Clone)/_doneButton", "_endingButton", "_addButton");
			game.Type("_ceTalkPrefab(Clone)/_textField", "The end");
			game.Tap("_eventEditDialogPrefab(Clone)/_doneButton", "_eventEditPrefab(Clone)/_doneButton", "_sceneEditorPrefab(Clone)/_closeButton");
			var scene = Saved(game).Scene;
			Assert.Equal("Long ago", scene.Opening.OpeningEvents.Single().Command.Message.Text);
			Assert.Equal("The end", scene.Ending.EndingEvents.Single().Command.Talk.Text);
		}
	}
}
