/*
 * Serializable snapshot of a whole project, with the same fields as ProjectData, plus a builder
 * that fills it with starting content. DefaultProject stamps CreateDate, then sets the character,
 * dungeons, monsters, items, system settings, town facilities and the opening and ending scenes,
 * in that order. With empty false it builds a full sample game. With empty true it keeps one
 * placeholder entry per list and empty event lists. ProjectName and OpenSlot are never touched, so
 * the caller has to set them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using JsonFx.Json;

namespace GALTETOR.DataModels
{
    [Serializable]
    public class ProjectDataJson
    {
        public string ProjectName;
        public string CreateDate;
        public int OpenSlot;
        public CharacterModel Character;
        public List<DungeonModel> Dungeon;
        public List<MonsterModel> Monster;
        public List<ItemModel> Item;
        public List<StateModel> State;
        public SystemModel System;
        public TownModel Town;
        public SceneModel Scene;

        /// <summary>
        /// Overwrites every field except ProjectName and OpenSlot with new objects, so a second
        /// call discards all earlier content. The default character uses character00, the first
        /// entry of ResourceProvider.DefaultPackageCharacterImage.
        /// </summary>
        public void DefaultProject (bool empty = false)
        {
			// The format yields 17 fixed-width digits: four for the year, two each for month, day,
			// hour, minute and second, then three for milliseconds. Because every part has a fixed
			// width, the stamps sort as text in time order.
			var date = DateTime.UtcNow;
			// A 24-hour stamp in UTC, so morning and afternoon times never collide.
			this.CreateDate = date.ToString("yyyyMMddHHmmssfff");

			// キャラクターのメニュー展開
			Character = new CharacterModel()
			{
                Name = UILocalize.GetLocalizedString("Default_Character_Name"),
				HpMax = 14,
				Atk = 5,
				Def = 3,
				Agi = 3,
				Wis = 3,
				Graphic = new CharacterGraphic(){AtlasName="CharacterAtlas", SpriteKey="character00"}
			};

			// ダンジョンのメニュー展開
			if (!empty) {
                // Both sample dungeons come from DefaultModel, and only the non-empty branch loads
                // them; the empty branch uses DungeonModel.Default() instead.
                DungeonModel d1 = DefaultModel.InitialDungeon1();
                DungeonModel d2 = DefaultModel.InitialDungeon2();
	            this.Dungeon = new List<DungeonModel>(){d1,d2};

	            // モンスターのメニュー展開
	            MonsterModel m1 = new MonsterModel()
	            {
                    Name = UL.G("Default_Monster_Name_1"),
	                Level = 1,
	                Exp = 2,
                    HpMax = 8,
	                Atk = 3,
	                Def = 1,
	                Agi = 2,
	                Wis = 2,
	                Graphic = new CharacterGraphic(){AtlasName="MonsterAtlas", SpriteKey="slime"}
	            };
	            // m1 sets no Id, while m2 through m10 set Id 1 to 9, so each monster's Id matches
	            // its index in the list built below. Keep that pairing when inserting or
	            // reordering monsters.
	            MonsterModel m2 = new MonsterModel()
	            {
	            	Name = UL.G("Default_Monster_Name_2"),
	                Level = 1,
	                Exp = 3,
					Id = 1,
	                HpMax = 12,
	                Atk = 5,
	                Def = 3,
	                Agi = 5,
	                Wis = 6,
	                Graphic = new CharacterGraphic(){AtlasName="MonsterAtlas", SpriteKey="bat"}
	            };
	            // Level and Exp rise together down the list: levels 1, 1, 2, 4, 5, 5, 6, 7, 8, 15
	            // give Exp 2, 3, 5, 11, 16, 17, 21, 27, 35, 240.
	            MonsterModel m3 = new MonsterModel()
	            {
	            	Name = UL.G("Default_Monster_Name_3"),
	                Level = 2,
	                Exp = 5,
					Id = 2,
	                HpMax = 15,
	                Atk = 6,
	                Def = 6,
	                Agi = 5,
	                Wis = 1,
	                Graphic = new CharacterGraphic(){AtlasName="MonsterAtlas", SpriteKey="turtle"}
	            };
	            // Every sprite key used by these monsters appears in
	            // ResourceProvider.DefaultPackageMonsterImage. That list also holds fairy and
	            // hound, which no default monster uses.
	            MonsterModel m4 = new MonsterModel()
	            {
	            	Name = UL.G("Default_Monster_Name_4"),
	                Level = 4,
	                Exp = 11,
					Id = 3,
	                HpMax = 17,
	                Atk = 7,
	                Def = 8,
	                Agi = 10,
	                Wis = 2,
	                Graphic = new CharacterGraphic(){AtlasName="MonsterAtlas", SpriteKey="rat"}
	            };	
	            MonsterModel m5 = new MonsterModel()
	            {
	            	Name = UL.G("Default_Monster_Name_5"),
	                Level = 5,
	                Exp = 16,
					Id = 4,
	                HpMax = 18,
	                Atk = 9,
	                Def = 10,
	                Agi = 19,
	                Wis = 4,
	                Graphic = new CharacterGraphic(){AtlasName="MonsterAtlas", SpriteKey="mouseman"}
	            };
	            MonsterModel m6 = new MonsterModel()
	            {
	            	Name = UL.G("Default_Monster_Name_6"),
	                Level = 5,
	                Exp = 17,
					Id = 5,
	                HpMax = 22,
	                Atk = 8,
	                Def = 10,
	                Agi = 16,
	                Wis = 10,
	                Graphic = new CharacterGraphic(){AtlasName="MonsterAtlas", SpriteKey="ghost"}
	            };
	            MonsterModel m7 = new MonsterModel()
	            {
	            	Name = UL.G("Default_Monster_Name_7"),
	                Level = 6,
	                Exp = 21,
					Id = 6,
	                HpMax = 34,
	                Atk = 14,
	                Def = 16,
	                Agi = 25,
	                Wis = 8,
	                Graphic = new CharacterGraphic(){AtlasName="MonsterAtlas", SpriteKey="flyinggob"}
	            };
	            // m8 sets no Wis, unlike the other nine monsters, so its Wis stays at whatever
	            // initial value MonsterModel gives it.
	            MonsterModel m8 = new MonsterModel()
	            {
	            	Name = UL.G("Default_Monster_Name_8"),
	                Level = 7,
	                Exp = 27,
					Id = 7,
	                HpMax = 48,
	                Atk = 19,
	                Def = 8,
	                Agi = 14,
	                Graphic = new CharacterGraphic(){AtlasName="MonsterAtlas", SpriteKey="skeleton"}
	            };		
	            MonsterModel m9 = new MonsterModel()
	            {
	            	Name = UL.G("Default_Monster_Name_9"),
	                Level = 8,
	                Exp = 35,
					Id = 8,
	                HpMax = 50,
	                Atk = 22,
	                Def = 22,
	                Agi = 36,
	                Wis = 14,
	                Graphic = new CharacterGraphic(){AtlasName="MonsterAtlas", SpriteKey="unicornbird"}
	            };	
	            // m10 stands far above the rest: HpMax 8200 against 50 for m9, and Atk 80 against
	            // 22.
	            MonsterModel m10 = new MonsterModel()
	            {
	            	Name = UL.G("Default_Monster_Name_10"),
	                Level = 15,
	                Exp = 240,
					Id = 9,
	                HpMax = 8200,
	                Atk = 80,
	                Def = 33,
	                Agi = 34,
	                Wis = 20,
	                Graphic = new CharacterGraphic(){AtlasName="MonsterAtlas", SpriteKey="behamath"}
	            };
	            // Ten monsters in Id order, so list index and Id agree from 0 to 9.
	            this.Monster = new List<MonsterModel>(){m1, m2, m3, m4, m5, m6, m7, m8, m9, m10};
			
				// アイテムのメニュー展開
			    var item = new List<ItemModel>();
			    // Entry 0 sets no Id, and every later entry sets Id equal to its list index. The
			    // shop's LineUpItemIds further down, 0, 16 and 19, rely on those numbers.
			    item.Add(new ItemModel(){//0
	            	Name = UL.G("Default_Item_Name_0"),
			    	Type = ItemType.Potion,
			    	Description = UL.G("Default_Item_Text_0"),
			    	Value = 20,
			    	IconId = 16,
			    	Price = 100,
			    	UnrecognizedProbability = 30
			    });
			    // The two Potion entries differ in Value, 20 against 100, and in Price, 100
			    // against 400. The stronger one also has the higher UnrecognizedProbability, 50
			    // against 30.
			    item.Add(new ItemModel(){//1
	            	Name = UL.G("Default_Item_Name_1"),
			    	Type = ItemType.Potion,
			    	Description = UL.G("Default_Item_Text_1"),
			    	Id = 1,
			    	Value = 100,
			    	IconId = 16,
			    	Price = 400,
			    	UnrecognizedProbability = 50
			    });
			    // Entries 2 to 7 set no Type, so they keep ItemModel's initial Type. They carry
			    // Atk and an EffectId, and they share CursedProbability 15 and
			    // UnrecognizedProbability 35 with the shields and accessories.
			    item.Add(new ItemModel(){//2
	            	Name = UL.G("Default_Item_Name_2"),
			    	Description = UL.G("Default_Item_Text_2"),
			    	Id = 2,
			    	IconId = 80,
			    	Price = 200,
			    	Atk = 2,
			    	EffectId =  5,
			    	CursedProbability = 15,
			    	UnrecognizedProbability = 35
			    });
			    item.Add(new ItemModel(){//3
	            	Name = UL.G("Default_Item_Name_3"),
			    	Description = UL.G("Default_Item_Text_3"),
			    	Id = 3,
			    	IconId = 81,
			    	Price = 500,
			    	Atk = 5,
			    	EffectId =  5,
			    	CursedProbability = 15,
			    	UnrecognizedProbability = 35
			    });
			    item.Add(new ItemModel(){//4
	            	Name = UL.G("Default_Item_Name_4"),
			    	Description = UL.G("Default_Item_Text_4"),
			    	Id = 4,
			    	IconId = 72,
			    	Price = 1200,
			    	Atk = 8,
			    	EffectId =  8,
			    	CursedProbability = 15,
			    	UnrecognizedProbability = 35
			    });
			    item.Add(new ItemModel(){//5
	            	Name = UL.G("Default_Item_Name_5"),
			    	Description = UL.G("Default_Item_Text_5"),
			    	Id = 5,
			    	IconId = 70,
			    	Price = 1600,
			    	Atk = 12,
			    	EffectId =  11,
			    	CursedProbability = 15,
			    	UnrecognizedProbability = 35
			    });
			    // Only entry 6 sets AttackType.Magic, and it pairs a low Atk of 2 with Wis 15.
			    item.Add(new ItemModel(){//6
	            	Name = UL.G("Default_Item_Name_6"),
			    	Description = UL.G("Default_Item_Text_6"),
			    	Id = 6,
			    	IconId = 58,
			    	Price = 2000,
			    	Atk = 2,
			    	Wis = 15,
			    	AttackType = AttackType.Magic,
			    	EffectId =  21,
			    	CursedProbability = 15,
			    	UnrecognizedProbability = 35
			    });
			    // Entry 7 has the highest Atk, 22, and pays for it with Agi -4, so stat bonuses
			    // here may be negative.
			    item.Add(new ItemModel(){//7
	            	Name = UL.G("Default_Item_Name_7"),
			    	Description = UL.G("Default_Item_Text_7"),
			    	Id = 7,
			    	IconId = 62,
			    	Price = 5000,
			    	Atk = 22,
			    	Agi = -4,
			    	EffectId =  3,
			    	CursedProbability = 15,
			    	UnrecognizedProbability = 35
			    });
			    // Shields 8 to 12 raise Def 1, 3, 5, 10, 18 as Price rises 150, 600, 1200, 2100,
			    // 3500. Entry 11 is the only one that also lowers Agi, by 2.
			    item.Add(new ItemModel(){//8
	            	Name = UL.G("Default_Item_Name_8"),
			    	Type = ItemType.Shield,
			    	Description = UL.G("Default_Item_Text_8"),
			    	Id = 8,
			    	IconId = 40,
			    	Price = 150,
			    	Def = 1,
			    	CursedProbability = 15,
			    	UnrecognizedProbability = 35
			    });
			    item.Add(new ItemModel(){//9
	            	Name = UL.G("Default_Item_Name_9"),
			    	Type = ItemType.Shield,
			    	Description = UL.G("Default_Item_Text_9"),
			    	Id = 9,
			    	IconId = 44,
			    	Price = 600,
			    	Def = 3,
			    	CursedProbability = 15,
			    	UnrecognizedProbability = 35
			    });
			    item.Add(new ItemModel(){//10
	            	Name = UL.G("Default_Item_Name_10"),
			    	Type = ItemType.Shield,
			    	Description = UL.G("Default_Item_Text_10"),
			    	Id = 10,
			    	IconId = 42,
			    	Price = 1200,
			    	Def = 5,
			    	CursedProbability = 15,
			    	UnrecognizedProbability = 35
			    });
			    item.Add(new ItemModel(){//11
	            	Name = UL.G("Default_Item_Name_11"),
			    	Type = ItemType.Shield,
			    	Description = UL.G("Default_Item_Text_11"),
			    	Id = 11,
			    	IconId = 32,
			    	Price = 2100,
			    	Def = 10,
			    	Agi = -2,
			    	CursedProbability = 15,
			    	UnrecognizedProbability = 35
			    });
			    item.Add(new ItemModel(){//12
	            	Name = UL.G("Default_Item_Name_12"),
			    	Type = ItemType.Shield,
			    	Description = UL.G("Default_Item_Text_12"),
			    	Id = 12,
			    	IconId = 47,
			    	Price = 3500,
			    	Def = 18,
			    	CursedProbability = 15,
			    	UnrecognizedProbability = 35
			    });
			    // Accessories 13 to 15 each add one small bonus: Def 1, Def 1 and Atk 2. Their
			    // prices are 500, 2500 and 1500.
			    item.Add(new ItemModel(){//13
	            	Name = UL.G("Default_Item_Name_13"),
			    	Type = ItemType.Accessory,
			    	Description = UL.G("Default_Item_Text_13"),
			    	Id = 13,
			    	IconId = 48,
			    	Price = 500,
			    	Def = 1,
			    	CursedProbability = 15,
			    	UnrecognizedProbability = 35
			    });
			    item.Add(new ItemModel(){//14
	            	Name = UL.G("Default_Item_Name_14"),
			    	Type = ItemType.Accessory,
			    	Description = UL.G("Default_Item_Text_14"),
			    	Id = 14,
			    	IconId = 50,
			    	Price = 2500,
			    	Def = 1,
			    	CursedProbability = 15,
			    	UnrecognizedProbability = 35
			    });
			    item.Add(new ItemModel(){//15
	            	Name = UL.G("Default_Item_Name_15"),
			    	Type = ItemType.Accessory,
			    	Description = UL.G("Default_Item_Text_15"),
			    	Id = 15,
			    	IconId = 53,
			    	Price = 1500,
			    	Atk = 2,
			    	CursedProbability = 15,
			    	UnrecognizedProbability = 35
			    });
			    // Food entries 16 to 18 act through ItemEffectTarget.Stamina with Value 20, 50 and
			    // 70. They set no CursedProbability.
			    item.Add(new ItemModel(){//16
	            	Name = UL.G("Default_Item_Name_16"),
			    	Type = ItemType.Food,
			    	Description = UL.G("Default_Item_Text_16"),
			    	Id = 16,
			    	IconId = 24,
			    	Price = 150,
			    	Value = 20,
			    	ItemEffectTarget = ItemEffectTarget.Stamina,
			    	UnrecognizedProbability = 35
			    });
			    item.Add(new ItemModel(){//17
	            	Name = UL.G("Default_Item_Name_17"),
			    	Type = ItemType.Food,
			    	Description = UL.G("Default_Item_Text_17"),
			    	Id = 17,
			    	IconId = 26,
			    	Price = 400,
			    	Value = 50,
			    	ItemEffectTarget = ItemEffectTarget.Stamina,
			    	UnrecognizedProbability = 35
			    });
			    item.Add(new ItemModel(){//18
	            	Name = UL.G("Default_Item_Name_18"),
			    	Type = ItemType.Food,
			    	Description = UL.G("Default_Item_Text_18"),
			    	Id = 18,
			    	IconId = 25,
			    	Price = 600,
			    	Value = 70,
			    	ItemEffectTarget = ItemEffectTarget.Stamina,
			    	UnrecognizedProbability = 35
			    });
			    // Entries 19, 20 and 24 set only Type, Description, Id, IconId and Price, so Type
			    // alone carries their behaviour in this data.
			    item.Add(new ItemModel(){//19
	            	Name = UL.G("Default_Item_Name_19"),
			    	Type = ItemType.Identification,
			    	Description = UL.G("Default_Item_Text_19"),
			    	Id = 19,
			    	IconId = 5,
			    	Price = 500
			    });
			    item.Add(new ItemModel(){//20
	            	Name = UL.G("Default_Item_Name_20"),
			    	Type = ItemType.Strengthening,
			    	Description = UL.G("Default_Item_Text_20"),
			    	Id = 20,
			    	IconId = 28,
			    	Price = 1500
			    });
			    // The three Book entries share Price 800 and Value 35 and differ only in EffectId:
			    // 25, 22 and 20.
			    item.Add(new ItemModel(){//21
	            	Name = UL.G("Default_Item_Name_21"),
			    	Type = ItemType.Book,
			    	Description = UL.G("Default_Item_Text_21"),
			    	Id = 21,
			    	IconId = 31,
			    	Price = 800,
			    	Value = 35,
			    	EffectId = 25
			    });
			    item.Add(new ItemModel(){//22
	            	Name = UL.G("Default_Item_Name_22"),
			    	Type = ItemType.Book,
			    	Description = UL.G("Default_Item_Text_22"),
			    	Id = 22,
			    	IconId = 19,
			    	Price = 800,
			    	Value = 35,
			    	EffectId = 22
			    });
			    item.Add(new ItemModel(){//23
	            	Name = UL.G("Default_Item_Name_23"),
			    	Type = ItemType.Book,
			    	Description = UL.G("Default_Item_Text_23"),
			    	Id = 23,
			    	IconId = 20,
			    	Price = 800,
			    	Value = 35,
			    	EffectId = 20
			    });
			    item.Add(new ItemModel(){//24
	            	Name = UL.G("Default_Item_Name_24"),
			    	Type = ItemType.SolveCurse,
			    	Description = UL.G("Default_Item_Text_24"),
			    	Id = 24,
			    	IconId = 13,
			    	Price = 600
			    });
			    // The Seed gives its bonus through SeedEffect, here Atk 2, instead of the Atk
			    // field that the weapons use.
			    item.Add(new ItemModel(){//25
	            	Name = UL.G("Default_Item_Name_25"),
			    	Type = ItemType.Seed,
			    	Description = UL.G("Default_Item_Text_25"),
			    	Id = 25,
			    	IconId = 7,
			    	Price = 1200,
			    	SeedEffect = new SeedEffect(){Atk = 2},
			    	UnrecognizedProbability = 35
			    });
			    // The Arrow entry is the cheapest item, at Price 50, with Value 5 and EffectId 1.
			    item.Add(new ItemModel(){//26
	            	Name = UL.G("Default_Item_Name_26"),
			    	Type = ItemType.Arrow,
			    	Description = UL.G("Default_Item_Text_26"),
			    	Id = 26,
			    	IconId = 39,
			    	Price = 50,
			    	Value = 5,
			    	EffectId = 1
			    });

	            // The list is assigned only after all 27 entries, Ids 0 to 26, have been added.
	            this.Item = item;
			} else {
	            // Even the empty branch fills each list with one placeholder from the model's own
	            // default method, so Dungeon, Monster and Item are never null or empty afterwards.
	            this.Dungeon = new List<DungeonModel>(){DungeonModel.Default()};
	            this.Monster = new List<MonsterModel>(){MonsterModel.DefaultModel(true)};
	            // After either branch, the same System and Town are built. That means an inventory
	            // cap of 18 and the title background title2, which is an entry of
	            // ResourceProvider.TitleBackgroundLineup. It also means blacksmith prices of 1000,
	            // 200 and 500 and storage Number 30. GeneralSettings is created without arguments,
	            // so its Background keeps its initializer value, town1.
	            this.Item = new List<ItemModel>(){ItemModel.DefaultModel(true)};
			}

			// データベースの設定:システムメニュー展開
			this.System = new SystemModel()
			{
				MaxInventory = 18,
				TitleBackground = "title2",
				// 音楽系,効果音系だけ入れとく
				Se_Decide = 12,
				Se_Cancel = 8,
				Se_GameOver = 34,
				Se_UseItem = 37,
				Se_Level = 47,
				Bgm_Title = 11,
				Bgm_Town = 21
			};

			// データベースの設定:施設系:ここでFaceIdを設定マスとの相対でパスを通す
			// 女神
			var shop = new ShopSettings()
			{
				Available = true,
				Message = UILocalize.GetLocalizedString("Default_Message_Shop"),
				LineUpItemIds = new List<int>(){0,16,19},
				FaceId = 15
			};
			// じーさん
			var smith = new BlacksmithSettings()
			{
				Available = true,
				Message = UILocalize.GetLocalizedString("Default_Message_Blacksmith"),
				ExercisePrice = 1000,
				SynthesisPrice = 200,
				CursePrice = 500,
				FaceId = 13
			};
			// 猫
			var storage = new StorageSettings()
			{
				Available = true,
				Message = UILocalize.GetLocalizedString("Default_Message_Storage"),
				Number = 30,
				FaceId = 11
			};
			// 町の初期化
			this.Town = new TownModel()
			{
				General = new GeneralSettings(),
				Shop = shop,
				Blacksmith = smith,
				Storage = storage
			};

			// データベースの設定:オープニングの設定（雛形省略のため新規作成選択時はnullを回避）
			this.Scene = new SceneModel();
			if (!empty) {
				// Opening is set before Ending, each from its own DefaultModel call.
				this.Scene.Opening = DefaultModel.InitialOpening();
				// 		データベースの初期化:エンディングの設定（以下、オープニングと同様）
				this.Scene.Ending = DefaultModel.InitialEnding();
			} else {
				// Empty but non-null event lists let code that walks OpeningEvents and
				// EndingEvents simply run zero iterations.
				this.Scene.Opening = new OpeningModel(){OpeningEvents = new List<EventModel>()};
				this.Scene.Ending = new EndingModel(){EndingEvents = new List<EventModel>()};
			}
        }

    }

}
