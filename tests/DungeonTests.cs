/*
 * Dungeon play tests. Floor turns a text drawing into a boss floor, and Enter puts those floors
 * into the sample project's first dungeon, starts a test play and walks in from town. The tests
 * then drive the hero with taps and joystick holds and check DungeonPlayModel, PlayingData and the
 * labels. Model reads the live DungeonPlayModel from the scene's DungeonView by reflection, so it
 * only works once a dungeon is loaded. Monster edits the project's monster 0 in place, and items,
 * traps and monsters all land in the one 'R' region, which keeps positions predictable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GALTETOR.DataModels;
using GALTETOR.Host;
using GALTETOR.Pages;
using GALTETOR.Play;
using GALTETOR.Views;
using UnityEngine;
using Xunit;

namespace GALTETOR.Tests
{
	/// <summary>Every test ends with nothing logged as an error by the game.</summary>
	public class DungeonTests : IDisposable
	{
		/// <summary>
		/// xUnit disposes the class after every fact, so any error the game logged during a test
		/// fails that test here.
		/// </summary>
		public void Dispose() { Assert.Equal("", Play.Errors.ToString()); }

		static PlayingData Data { get { return PlayManager.PlayingData; } }
		static List<InventoryItemModel> Inv { get { return Data.Inventory; } }
		static DungeonPlayModel Model
		{
			// Reads the private DungeonModel field of the one DungeonView in the scene. Each call
			// looks it up again, and tests hold the result across steps.
			get { return (DungeonPlayModel)typeof(DungeonView).GetField("DungeonModel", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(UnityEngine.Object.FindObjectOfType<DungeonView>()); }
		}

		/// <summary>
		/// A floor drawn in text: '#' wall, '@' the hero's start, '>' the stairs, 'R' the room where the
		/// floor's items, traps and monsters go; a boss floor, so its monsters are exactly monsterIds.
		/// </summary>
		static FloorModel Floor(string[] rows, params int[] monsterIds)
		{
			int h = rows.Length;
			// Each character becomes one map cell: '#' is "0", any other character "2". Cells are
			// comma-joined per row and rows newline-joined.
			var cells = rows.Select(r => r.Select(c => c == '#' ? "0" : "2")).Select(r => string.Join(",", r));
			// The object layer marks only '>' as "1", so the stairs are the only placed object.
			var objs = rows.Select(r => string.Join(",", r.Select(c => c == '>' ? "1" : "0")));
			// Room bounds use text row indices and exclusive ends. In Corridor the single R at
			// x=3, y=1 gives StartX 3, EndX 4, StartY 1, EndY 2.
			var room = Enumerable.Range(0, h).SelectMany(y => Enumerable.Range(0, rows[y].Length).Where(x => rows[y][x] == 'R').Select(x => new { x, y })).ToList();
			// Works because all rows have the same width. In Corridor, '@' is at index 9 of the
			// joined rows, so x = 9 % 8 = 1 and y = 3 − 1 − 9 / 8 = 1, which puts the bottom text
			// row at y 0.
			int start = string.Concat(rows).IndexOf('@');
			return new FloorModel
			{
				Name = "F", Map = string.Join("\n", cells), Object = string.Join("\n", objs), FloorWidth = rows[0].Length, FloorHeight = h,
				InitialPosition = new Position(start % rows[0].Length, h - 1 - start / rows[0].Length), Boss = true, SpawnMonsterIds = monsterIds.ToList(),
				RoomInfos = new List<AutoMakeDungeon.RoomInfo> { new AutoMakeDungeon.RoomInfo { StartX = room.Min(p => p.x), EndX = room.Max(p => p.x) + 1, StartY = room.Min(p => p.y), EndY = room.Max(p => p.y) + 1 } },
			};
		}

		/// <summary>
		/// Hero at (1,1), room cell (3,1), stairs (6,1): two steps right reach the room and five
		/// reach the stairs.
		/// </summary>
		static readonly string[] Corridor = { "########", "#@.R..>#", "########" };

		/// <summary>A sample monster made harmless and easy to hit (index 0), with these changes.</summary>
		static int Monster(ProjectData p, int hp = 30, int agi = 0, int atk = 0, int exp = 10)
		{
			// Changes the shared project data, so every spawn of this id in the test gets these
			// stats; the id is returned for SpawnMonsterIds.
			MonsterModel m = p.Monster[0];
			m.HpMax = hp; m.Agi = agi; m.Atk = atk; m.Def = 0; m.Wis = 0; m.Exp = exp; m.DropItemId = null; m.DropGoldAmount = 0;
			return m.Id;
		}

		/// <summary>
		/// A new game of the sample project whose first dungeon is these floors (nothing from the
		/// dungeon's own lists), entered from the town with the sample items of these ids.
		/// </summary>
		static Game Enter(Action<ProjectData, DungeonModel> shape, params int[] itemIds)
		{
			var game = Play.Editor();
			DungeonModel d = MainMenuView.SaveData.Dungeon[0];
			// The dungeon-wide lists are emptied so that only what each floor names can appear.
			d.SpawnMonsterIds.Clear(); d.DropItemIds.Clear(); d.DropTrap.Clear();
			shape(MainMenuView.SaveData, d);
			game.Tap("_testPlayButton", "_newGameButton", "_skipButton");
			// Items go straight into the inventory in the given order. Arrows come as a stack of
			// 3, everything else with no count.
			foreach (int id in itemIds) Inv.Add(new InventoryItemModel(PlayManager.ProjectData.Item[id]) { Number = PlayManager.ProjectData.Item[id].Type == ItemType.Arrow ? 3 : (int?)null });
			game.Tap("_goDungeonButton", "_listItemPrefab(Clone)/_button", "_okButton");
			game.Wait(5);
			Assert.Equal("Dungeon", Application.loadedLevelName);
			return game;
		}

		/// <summary>
		/// Steps on the joystick (dx, dy: -1, 0 or 1), one short hold a step; the finger is at the
		/// rim (50 px), as diagonals need.
		/// </summary>
		static void Go(Game game, int dx, int dy, int steps = 1)
		{
			// With a 50 px offset, (1,0) holds at (51,1) and (1,1) at (51,51). Each 0.05 hold
			// makes one step.
			for (int i = 0; i < steps; i++) game.Hold("_stick", dx * 50 + 1, dy * 50 + 1, 0.05f);
		}

		/// <summary>
		/// The direction pad only turns the hero, which D1 checks by its unchanged position.
		/// </summary>
		static void Face(Game game, int dx, int dy) { game.Hold("_directionPad", dx * 50 + 1, dy * 50 + 1, 0.02f); }

		static string Log(Game game) { return game.Label("_messageWindow/_label"); }

		static string Menu(int n) { return "_menuGrid/_menuButtonPrefab(Clone)#" + n + "/_btn"; }
		static string Stairs(int n) { return "_selectGrid/_menuButtonPrefab(Clone)#" + n + "/_btn"; }
		/// <summary>
		/// The first clone has no "#n" suffix, so Cell(1) omits it.
		/// </summary>
		static string Cell(int n) { return "_itemMenu/_itemGrid/_itemListItemPrefab(Clone)" + (n > 1 ? "#" + n : "") + "/_btn"; }

		/// <summary>Opens the item list and uses (or equips) its n-th item.</summary>
		static void UseItem(Game game, int n, string button = "_itemUseButton/_btn")
		{
			game.Tap("_normalButton", Menu(1), Cell(n), button);
			// Some actions, such as equipping, leave the menu open; closing it lets the next tap
			// or step act on the field.
			if (Model.MenuOpen) game.Tap("_normalButton");
		}

		/// <summary>
		/// Floor 1 puts item 0 and a satiety trap on (3,1). Floor 2 is random, so it is rebuilt
		/// when entered and its map differs from the one stored here.
		/// </summary>
		[Fact]
		public void D1_TheFloorIsLaidOutAndTheHeroWalksAndTurnsOnTheGrid()
		{
			string stored = null;
			var game = Enter((p, d) => {
				FloorModel f1 = Floor(Corridor);
				f1.DropItemIds.Add(0); f1.ItemCountPerFloor = 1; f1.DropTrap.Add(TrapType.Satiety); f1.TrapCountPerFloor = 1;
				FloorModel f2 = AutoMakeDungeon.MakeDungeon(4, 7, 4, 6);
				f2.MakeMode = FloorMakeMode.Random;
				stored = f2.Map;
				d.DungeonFloors = new List<FloorModel> { f1, f2 };
			});
			DungeonPlayModel m = Model;
			Assert.Equal("1F", game.Label("_floorLabel"));
			var room = new Position(3, 1);
			Assert.True(m.StairsPosition.Equal(new Position(6, 1)) && m.Items.Single().CurrentPosition.Equal(room) && m.Traps.Single().CurrentPosition.Equal(room));
			Go(game, 0, 1);
			// Stepping up into the wall changes only the facing.
			Assert.True(m.CurrentPosition.Equal(new Position(1, 1)) && m.CurrentDirection == Direction.Up);
			// Near the centre, a lower diagonal's sector splits between its two straight directions.
			game.Hold("_directionPad", -20, -35, 0.02f);
			Assert.Equal(Direction.Down, m.CurrentDirection);
			game.Hold("_directionPad", 35, -20, 0.02f);
			Assert.Equal(Direction.Right, m.CurrentDirection);
			Face(game, 1, 0);
			Assert.True(m.CurrentPosition.Equal(new Position(1, 1)) && m.CurrentDirection == Direction.Right);
			Go(game, 1, 0, 2);
			Assert.True(m.CurrentPosition.Equal(new Position(3, 1)));
			Assert.Contains("Game_Trap_Message", Log(game));
			Go(game, 1, 0, 3);
			game.Tap(Stairs(1));
			game.Wait(6);
			Assert.Equal("2F", game.Label("_floorLabel"));
			Assert.NotEqual(stored, m.CurrentFloor.Map);
			Assert.True(m.WhetherPassable(m.CurrentPosition) && m.WhetherPassable(m.StairsPosition));
		}

		/// <summary>
		/// With room for one item and item 0 carried, stepping onto the weapon on (3,1) is refused
		/// and the weapon stays. After item 0 is put down on (2,1), the next step picks the weapon
		/// up, leaving (3,1) empty underfoot.
		/// </summary>
		[Fact]
		public void D4_PickUpPutDownAndLookUnderfootWithAFullInventoryRefusing()
		{
			var game = Enter((p, d) => {
				p.System.MaxInventory = 1;
				FloorModel f = Floor(Corridor);
				f.DropItemIds.Add(2); f.ItemCountPerFloor = 1;
				d.DungeonFloors = new List<FloorModel> { f };
			}, 0);
			Go(game, 1, 0, 2);
			Assert.Equal("Game_Item_Full", Log(game));
			Assert.Single(Model.Items);
			Go(game, -1, 0);
			UseItem(game, 1, "_itemPutButton/_btn");
			Assert.Empty(Inv);
			Assert.True(Model.Underfoot());
			Go(game, 1, 0);
			Assert.Equal(ItemType.Weapon, Inv.Single().Item.Type);
			game.Tap("_normalButton", Menu(2));
			Assert.EndsWith("Game_None_Foot", Log(game));
		}

		[Fact]
		public void D5_ADamageTrapTakesItsShareOfHp()
		{
			var game = Enter((p, d) => {
				FloorModel f = Floor(Corridor);
				f.DropTrap.Add(TrapType.Damage); f.TrapCountPerFloor = 1;
				d.DungeonFloors = new List<FloorModel> { f };
			});
			Go(game, 1, 0, 2);
			// 14 − 14 × 15 / 100 in integers is 14 − 2 = 12.
			Assert.Equal(14 - 14 * 15 / 100, DungeonPlayModel.CurrentHp);
			Assert.Equal("Hp  12/14", game.Label("_hpLabel"));
			Assert.Equal("Game_Trap_Message\nGame_Trap_Damage", Log(game));
		}

		/// <summary>
		/// The trap is on floor 2. There, item 0 is put down on (1,1) and then the trap on (3,1) is
		/// sprung, after which the cells of the put item (x 1) and of the stairs (x 6) must both
		/// show tile 0.
		/// </summary>
		[Fact]
		public void D5_AForgetMapTrapHidesTheStairsAndAPutItemAgain()
		{
			var game = Enter((p, d) => {
				FloorModel f = Floor(Corridor);
				f.DropTrap.Add(TrapType.ForgetMap); f.TrapCountPerFloor = 1;
				d.DungeonFloors = new List<FloorModel> { Floor(Corridor), f };
			}, 0);
			// Tiles a tenth of the sheet wide, so a cell's tile can be read back from its UV.
			var map = UnityEngine.Object.FindObjectOfType<DungeonMiniMap>();
			map.tipSize = new Vector2(0.1f, 0.1f);
			Go(game, 1, 0, 5);
			game.Tap(Stairs(1));
			game.Wait(6);
			UseItem(game, 1, "_itemPutButton/_btn");
			Go(game, 1, 0, 2);
			// Tile index = (u − 0.003) / 0.1, rounded. For example u 0.103 gives tile 1 and u
			// 0.003 gives tile 0.
			Func<int, int> tile = x => (int)Math.Round((map.GetComponent<MeshFilter>().mesh.uv[(x * 3 + 1) * 4].x - 0.003f) / 0.1f);
			Assert.Equal(new[] { 0, 0 }, new[] { tile(1), tile(6) });
		}

		/// <summary>
		/// On "#@&gt;R#" the stairs are one step right. They are refused while the 1-HP monster
		/// lives. After it is killed, the hero steps off and back to reopen the stairs menu. Option
		/// 3 on floor 2 escapes and clears the restore info.
		/// </summary>
		[Fact]
		public void D7_BossStairsRefuseWhileMonstersLiveThenNextFloorAndEscape()
		{
			var game = Enter((p, d) => {
				d.DungeonFloors = new List<FloorModel> { Floor(new[] { "#####", "#@>R#", "#####" }, Monster(p, hp: 1)), Floor(Corridor) };
			});
			Go(game, 1, 0);
			game.Tap(Stairs(1));
			Assert.Equal("1F", game.Label("_floorLabel"));
			game.Tap("_atkButton");
			Assert.Contains("Game_Monster_Defeat", Log(game));
			Go(game, -1, 0);
			Go(game, 1, 0);
			game.Tap(Stairs(1));
			game.Wait(6);
			Assert.Equal("2F", game.Label("_floorLabel"));
			Go(game, 1, 0, 5);
			game.Tap(Stairs(3), "_alertView(Clone)/_okButton");
			game.Wait(2);
			Assert.Equal("Play", Application.loadedLevelName);
			Assert.Null(Data.DungeonRestoreInfo);
		}

		/// <summary>
		/// Option 2 saves and then descends. The restarted game loads slot 1 back on floor index 1,
		/// that is 2F.
		/// </summary>
		[Fact]
		public void P2_ASaveAtTheStairsResumesOnTheNextFloor()
		{
			var game = Enter((p, d) => {
				FloorModel f3 = Floor(Corridor);
				f3.FloorEvents.Add(Message("Third", NumberOfExecution.Once));
				d.DungeonFloors = new List<FloorModel> { Floor(Corridor), Floor(Corridor), f3 };
			});
			Go(game, 1, 0, 5);
			game.Tap(Stairs(2), "_menuView/_alertView(Clone)/_okButton", "_menuView/_alertView(Clone)/_oneButton");
			game.Wait(6);
			Assert.Equal("2F", game.Label("_floorLabel"));

			game = Play.Restart(game);
			game.Tap("_openSlot1Button/_button", "_testPlayButton", "_loadGameButton");
			game.Wait(8);
			Assert.Equal("Dungeon", Application.loadedLevelName);
			Assert.Equal("2F", game.Label("_floorLabel"));
			Assert.Equal(1, Model.CurrentFloorIndex);
			// Only the resumed floor counts as restored: the next floor plays its events.
			Go(game, 1, 0, 5);
			game.Tap(Stairs(1));
			game.Wait(6);
			Assert.Equal("Third", game.Label("_messageLabel"));
		}

		/// <summary>
		/// A stairs save on the only floor has no next floor, so loading it shows the dungeon's
		/// clear screen and marks it cleared.
		/// </summary>
		[Fact]
		public void P2_AStairsSaveOnTheLastFloorResumesAsItsClear()
		{
			var game = Enter((p, d) => d.DungeonFloors = new List<FloorModel> { Floor(Corridor) });
			Go(game, 1, 0, 5);
			game.Tap(Stairs(2), "_menuView/_alertView(Clone)/_okButton", "_menuView/_alertView(Clone)/_oneButton");
			game = Play.Restart(game);
			game.Tap("_openSlot1Button/_button", "_testPlayButton", "_loadGameButton");
			game.Wait(3);
			Assert.Equal("Play_Dungeon_Clear", game.Label("_messageLabel"));
			game.Tap("_tapRect");
			game.Wait(3);
			Assert.Equal("Play", Application.loadedLevelName);
			Assert.True(Data.DungeonClearInfo[0].IsClear);
		}

		/// <summary>
		/// Clearing the only floor sets IsClear and Tidemark 1 and lists a second dungeon in town.
		/// </summary>
		[Fact]
		public void D9_TheLastStairsClearTheDungeonAndOpenTheNextOne()
		{
			var game = Enter((p, d) => d.DungeonFloors = new List<FloorModel> { Floor(Corridor) });
			Go(game, 1, 0, 5);
			game.Tap(Stairs(1));
			game.Wait(3);
			Assert.Equal("Play_Dungeon_Clear", game.Label("_messageLabel"));
			game.Tap("_tapRect");
			game.Wait(3);
			Assert.Equal("Play", Application.loadedLevelName);
			DungeonClearInfo clear = Data.DungeonClearInfo[0];
			Assert.True(clear.IsClear);
			Assert.Equal(1, clear.Tidemark);
			game.Tap("_goDungeonButton");
			Assert.NotNull(game.Find("_listItemPrefab(Clone)#2/_button"));
		}

		static EventModel Message(string text, NumberOfExecution times)
		{
			return new EventModel { EventTiming = EventTiming.EnterFloor, NumberOfExecution = times, Command = new Command { Name = CommandName.Message, Message = new Event_Message { Text = text } } };
		}

		/// <summary>
		/// On the first entry both events play, Once first. After leaving for town through menu 4
		/// and coming back, only the Many event plays.
		/// </summary>
		[Fact]
		public void D10_EnterFloorEventsPlayOnceOrEveryTime()
		{
			var game = Enter((p, d) => {
				FloorModel f = Floor(Corridor);
				f.FloorEvents = new List<EventModel> { Message("Once", NumberOfExecution.Once), Message("Many", NumberOfExecution.Many) };
				d.DungeonFloors = new List<FloorModel> { f };
			});
			Assert.Equal("Once", game.Label("_messageLabel"));
			game.Tap("_tapRect");
			Assert.Equal("Many", game.Label("_messageLabel"));
			game.Tap("_tapRect", "_normalButton", Menu(4), "_menuView/_alertView(Clone)/_okButton");
			game.Wait(3);
			game.Tap("_goDungeonButton", "_listItemPrefab(Clone)/_button", "_okButton");
			game.Wait(5);
			Assert.Equal("Many", game.Label("_messageLabel"));
		}

		/// <summary>
		/// The monster has agility 60, a magic weapon (item 2 with Wis 20) is equipped, and the
		/// monster drops 100 gold every time.
		/// </summary>
		[Fact]
		public void D2_MissesThenAMagicWeaponKillsTheMonsterForExpALevelAndItsGold()
		{
			var game = Enter((p, d) => {
				// 20 times the hero's agility: bare hands always miss, a magic weapon always hits.
				int id = Monster(p, agi: 60);
				p.Monster[0].DropGoldAmount = 100; p.Monster[0].DropGoldRate = 100;
				p.Item[2].AttackType = AttackType.Magic; p.Item[2].Wis = 20;
				d.DungeonFloors = new List<FloorModel> { Floor(new[] { "#####", "#@R>#", "#####" }, id) };
			}, 2);
			Face(game, 1, 0);
			game.Tap("_atkButton");
			Assert.StartsWith("Game_Attack_Miss\nGame_Monster_Attack_Miss", Log(game));
			// Slower than the hero (2 against 3), a monster is still missed now and then, by hand or
			// arrow, and it misses too.
			var slow = new MonsterModel { Agi = 2 };
			// Each loop rolls 1000 times. The ranges only allow a miss rate of about 0.5–8% for
			// the hero and 2–9% for the monster.
			Assert.InRange(Enumerable.Range(0, 1000).Count(i => Calculate.CalcDamageToMonster(Data.PlayerModel, slow).Miss), 5, 80);
			Assert.InRange(Enumerable.Range(0, 1000).Count(i => Calculate.CalcArrowDamageToMonster(Data.PlayerModel, slow, new ItemModel()).Miss), 5, 80);
			Assert.InRange(Enumerable.Range(0, 1000).Count(i => Calculate.CalcDamageToPlayer(Data.PlayerModel, slow).Miss), 20, 90);
			UseItem(game, 1);
			Assert.Equal(Inv[0].UniqueId, Data.PlayerModel.EquippedWeaponId);
			while (Model.Monsters.Count > 0) game.Tap("_atkButton");
			Assert.Contains("Game_Attack_Damage\nGame_Monster_Defeat\nGame_Exp_Get", Log(game));
			Assert.Equal(2, Data.PlayerModel.Level);
			// Level 2 leaves 10 exp, HpMax 17, Atk 6 and Def 4.
			Assert.Equal(new[] { 10, 17, 6, 4 }, new[] { Data.PlayerModel.CurrentExp, Data.PlayerModel.HpMax, Data.PlayerModel.Atk, Data.PlayerModel.Def });
			Assert.Equal("LV.2", game.Label("_levelLabel"));
			Go(game, 1, 0);
			// The drop lies on the monster's cell (2,1), so one step right collects it.
			Assert.InRange(Data.Gold, 95, 104);
		}

		/// <summary>
		/// Inventory is arrows (26) then item 0. Before equipping, the arrow attack reports no
		/// arrows and does no damage. After equipping, the taps leave 2 of the 3 arrows.
		/// </summary>
		[Fact]
		public void D3_ArrowsFlyOnceEquippedAndAThrownPotionHits()
		{
			var game = Enter((p, d) => d.DungeonFloors = new List<FloorModel> { Floor(new[] { "#######", "#@..R>#", "#######" }, Monster(p, hp: 100)) }, 26, 0);
			DungeonMonsterModel mons = Model.Monsters.Single();
			Face(game, 1, 0);
			game.Tap("_atk2Button");
			Assert.EndsWith("Game_Arrow_None", Log(game));
			Assert.Equal(100, mons.CurrentHp);
			UseItem(game, 1);
			game.Tap("_normalButton", "_atk2Button", "_normalButton", "_atk2Button");
			Assert.Equal(2, Inv[0].Number);
			Assert.True(mons.CurrentHp < 100);
			int hp = mons.CurrentHp;
			// A step pressed while the potion flies waits for the throw's turn.
			game.Tap("_normalButton", Menu(1), Cell(2));
			game.Find("_itemThrowButton/_btn").SendMessage("OnClick");
			// Three frames put the throw under way before the step is pressed.
			for (int i = 0; i < 3; i++) EngineLoop.Frame();
			Go(game, 1, 0);
			Assert.True(Model.CurrentPosition.Equal(new Position(1, 1)));
			// The thrown item is used up: only the arrows remain, and nothing lies on the floor.
			Assert.Single(Inv);
			Assert.True(mons.CurrentHp < hp);
			Assert.Empty(Model.Items);
		}

		/// <summary>
		/// Items 0, 21, 19 and 24 are carried, in that order. Item 0 heals 4 → 14 and item 21 kills
		/// the monster. Item 3 on (4,1) is always unidentified and cursed, and once picked up it
		/// sits at index 2. Items 19 and 24 then identify it and lift its curse, each used up, so
		/// only it remains.
		/// </summary>
		[Fact]
		public void D6_DrinkAPotionWhenHurtReadABookIdentifyAndUncurseAnUnknownItem()
		{
			var game = Enter((p, d) => {
				p.Item[3].UnrecognizedProbability = 100; p.Item[3].CursedProbability = 100;
				FloorModel f = Floor(new[] { "#######", "#@.RR>#", "#######" }, Monster(p));
				f.DropItemIds.Add(3); f.ItemCountPerFloor = 1;
				d.DungeonFloors = new List<FloorModel> { f };
			}, 0, 21, 19, 24);
			DungeonPlayModel.CurrentHp = 4;
			UseItem(game, 1);
			Assert.Equal("Hp  14/14", game.Label("_hpLabel"));
			UseItem(game, 1);
			Assert.Empty(Model.Monsters);
			Assert.Contains("Game_Monster_Defeat", Log(game));
			Go(game, 1, 0, 3);
			InventoryItemModel unknown = Inv[2];
			Assert.True(unknown.ViewedItemName != null && unknown.Curse);
			game.Tap("_normalButton", Menu(1), Cell(1), "_itemUseButton/_btn", "_targetList/_itemGrid/_itemListItemPrefab(Clone)#3/_btn", "_targetList/_alertView(Clone)/_okButton");
			Assert.Null(unknown.ViewedItemName);
			game.Tap(Cell(1), "_itemUseButton/_btn", "_targetList/_itemGrid/_itemListItemPrefab(Clone)/_btn", "_targetList/_alertView(Clone)/_okButton");
			Assert.False(unknown.Curse);
			Assert.Equal(new[] { unknown }, Inv);
		}

		/// <summary>
		/// The monster's attack of 200 kills the hero on the first waited turn. The gold penalty
		/// takes all 50 gold, and the item penalty takes item 0 and leaves the equipped weapon.
		/// </summary>
		[Fact]
		public void D8_DeathTakesTheDungeonsGoldAndItemPenaltiesOnTheWayToTown()
		{
			var game = Enter((p, d) => {
				d.DP = new List<DeathPenalty> { DeathPenalty.Gold, DeathPenalty.Item };
				d.DungeonFloors = new List<FloorModel> { Floor(new[] { "#####", "#@R>#", "#####" }, Monster(p, atk: 200)) };
			}, 2, 0);
			Data.Gold = 50;
			UseItem(game, 1);
			game.Tap("_stepsButton");
			game.Wait(6);
			Assert.Equal("Play", Application.loadedLevelName);
			Assert.Equal(0, Data.Gold);
			Assert.Equal(ItemType.Weapon, Inv.Single().Item.Type);
			Assert.Equal("0 G", game.Label("_playerInfoView/_moneyLabel"));
		}

		[Fact]
		public void AMonsterPlacedOnTheHerosTileAttacksToo()
		{
			var game = Enter((p, d) => {
				FloorModel f = Floor(new[] { "#####", "#@R>#", "#####" }, Monster(p, atk: 4));
				// Starting on the room cell puts the hero on the monster's spawn tile.
				f.InitialPosition = new Position(2, 1);
				d.DungeonFloors = new List<FloorModel> { f };
			});
			Assert.True(Model.Monsters.Single().CurrentPosition.Equal(Model.CurrentPosition));
			game.Tap("_stepsButton");
			Assert.Contains("Game_Monster_Attack", Log(game));
		}

		[Fact]
		public void FoundEquipmentIsCursedAtAboutItsRate()
		{
			var sword = new ItemModel { Type = ItemType.Weapon, UnrecognizedProbability = 35, CursedProbability = 15 };
			int cursed = Enumerable.Range(0, 1000).Count(i => new InventoryItemModel(new DungeonItemModel { OriginalModel = sword }).Curse);
			// 1000 tries at 35% and 15% give about 52 if both rates apply together. The range
			// 20–100 allows that, but not the 150 that 15% alone gives.
			Assert.InRange(cursed, 20, 100);
		}

		[Fact]
		public void MonstersApproachThenAttackEveryTurn()
		{
			// The monster starts on (4,1). It moves to x 3 and x 2 on the first two waits without
			// attacking, then stays adjacent and attacks.
			var game = Enter((p, d) => d.DungeonFloors = new List<FloorModel> { Floor(new[] { "#######", "#@..R>#", "#######" }, Monster(p, atk: 4)) });
			DungeonMonsterModel mons = Model.Monsters.Single();
			game.Tap("_stepsButton");
			Assert.Equal(3, mons.CurrentPosition.x);
			game.Tap("_stepsButton");
			Assert.Equal(2, mons.CurrentPosition.x);
			Assert.Equal(14, DungeonPlayModel.CurrentHp);
			game.Tap("_stepsButton");
			Assert.Equal(2, mons.CurrentPosition.x);
			Assert.True(DungeonPlayModel.CurrentHp < 14);
			Assert.Contains("Game_Monster_Attack_Damage", Log(game));
		}

		[Fact]
		public void HpComesBackEveryTenTurnsAndStaminaFallsEveryFourteenUntilStarvingCostsHp()
		{
			var game = Enter((p, d) => d.DungeonFloors = new List<FloorModel> { Floor(Corridor) });
			DungeonPlayModel.CurrentHp = 10;
			// Over 14 waits, HP regains 1 (10 → 11) and stamina drops 1%.
			for (int i = 0; i < 14; i++) game.Tap("_stepsButton");
			Assert.Equal(11, DungeonPlayModel.CurrentHp);
			Assert.Equal("99%", game.Label("_staminaLabel"));
			// With stamina at 0, the next turn costs 1 HP instead of regaining.
			Model.CurrentStamina = 0;
			game.Tap("_stepsButton");
			Assert.Equal(10, DungeonPlayModel.CurrentHp);
		}

		[Fact]
		public void TrapsTakeTheirShareFillOrEmptyAndAPitfallGoesUpAFloor()
		{
			var game = Enter((p, d) => {
				FloorModel pit = Floor(Corridor);
				pit.DropTrap.Add(TrapType.Pitfall); pit.TrapCountPerFloor = 1;
				d.DungeonFloors = new List<FloorModel> { Floor(Corridor), pit };
			});
			DungeonPlayModel m = Model;
			m.Player.HpMax = 100;
			DungeonPlayModel.CurrentHp = 100;
			// Against 100 HP: damage takes 15 and arrow 10. Full recovery then reports the 25 it
			// restores (75 → 100). Hungry reports 100 and leaves stamina 0, and satiety refills
			// 100.
			Assert.Equal(15, m.TakeTrap(TrapType.Damage).Damage);
			Assert.Equal(10, m.TakeTrap(TrapType.Arrow).Damage);
			Assert.Equal(25, m.TakeTrap(TrapType.FullRecovery).Damage);
			Assert.Equal(100, m.TakeTrap(TrapType.Hungry).Damage);
			Assert.Equal(0, m.CurrentStamina);
			Assert.Equal(100, m.TakeTrap(TrapType.Satiety).Damage);
			m.TakeTrap(TrapType.Warp);
			// Warp lands on (3,1), the only room cell of Corridor.
			Assert.True(m.CurrentPosition.Equal(new Position(3, 1)));
			DungeonPlayModel.CurrentHp = 10;
			// 15% of the 100 HpMax exceeds the 10 HP left, so the trap kills and HP stops at 0.
			Assert.True(m.TakeTrap(TrapType.Damage).IsDeath);
			Assert.Equal(0, DungeonPlayModel.CurrentHp);

			DungeonPlayModel.CurrentHp = 100;
			Go(game, 1, 0, 3);
			game.Tap(Stairs(1));
			game.Wait(6);
			// The pitfall on 2F at (3,1) sends the hero back to 1F.
			Go(game, 1, 0, 2);
			game.Wait(6);
			Assert.Equal("1F", game.Label("_floorLabel"));
			Assert.Equal(0, m.CurrentFloorIndex);
		}

		[Fact]
		public void LevelAndEquipPenaltiesTakeTheLevelsAndTheEquippedItems()
		{
			var game = Enter((p, d) => {
				d.DP = new List<DeathPenalty> { DeathPenalty.Level, DeathPenalty.Equip };
				d.DungeonFloors = new List<FloorModel> { Floor(Corridor) };
			}, 2, 0);
			UseItem(game, 1);
			PlayerModel hero = Data.PlayerModel;
			hero.Level = 3; hero.HpMax += 6; hero.Atk += 2; hero.CurrentExp = 40;
			// Level 3 drops to 1 and the raised HpMax and Atk return to 14 and 5, with exp reset.
			// The equip penalty removes the equipped weapon and keeps only item 0.
			Model.TakeDeathPenalty();
			Assert.Equal(new[] { 1, 14, 5, 0 }, new[] { hero.Level, hero.HpMax, hero.Atk, hero.CurrentExp });
			Assert.Equal(ItemType.Potion, Inv.Single().Item.Type);
			Assert.Null(Model.ConsumedArrow());
		}

	}
}
