/*
 * Builds the sample content of a new project: two dungeons, an opening and an ending. Each dungeon
 * method fixes monster, item and trap id lists and passes them, with room and floor settings, to
 * MakeFloors. MakeFloors asks AutoMakeDungeon for one generated layout per floor and gives every
 * floor its own copy of those lists. The same figures are then repeated on the DungeonModel
 * itself, so the per-floor and dungeon-level settings must be kept in step by hand. The opening
 * and ending are event lists built from localized text through the Talk and Message helpers.
 */
using System.Collections.Generic;

namespace GALTETOR.DataModels
{
    /// <summary>
    /// Sample content of a new project made from the sample. Monster and item ids refer to the
    /// sample monsters (0-9) and items (0-26) that ProjectDataJson.DefaultProject builds.
    /// </summary>
    public static class DefaultModel
    {
        /// <summary>
        /// A short first dungeon with the weakest monsters and basic items.
        /// </summary>
        public static DungeonModel InitialDungeon1()
        {
            var monsters = new List<int>() { 0, 1, 2, 3 };
            var items = new List<int>() { 0, 2, 3, 8, 9, 13, 16, 17, 19, 21, 24, 26 };
            var traps = new List<TrapType>() { TrapType.Damage, TrapType.Arrow, TrapType.Hungry };
            // Five floors, four to seven rooms of size four to six, theme 1, four items and one
            // trap per floor. These match the RoomNum, RoomSize and per-floor counts set on the
            // model below.
            var floors = MakeFloors(5, 4, 7, 4, 6, 1, monsters, items, traps, 4, 1);

            return new DungeonModel()
            {
                DungeonName = UILocalize.GetLocalizedString("Default_Dungeon_Beginer"),
                FloorCount = floors.Count,
                RecommendLevel = 1,
                DungeonTheme = 1,
                BgmNumber = 4,
                Escape = Allow.Always,
                Save = Allow.Stairs,
                DP = new List<DeathPenalty>() { DeathPenalty.Gold },
                SpawnMonsterIds = monsters,
                DropItemIds = items,
                DropTrap = traps,
                DungeonFloors = floors,

                RoomNumMin = 4,
                RoomNumMax = 7,
                RoomSizeMin = 4,
                RoomSizeMax = 6,
                ItemCountPerFloor = 4,
                TrapCountPerFloor = 1
            };
        }

        /// <summary>
        /// A longer dungeon that opens after the first one, with stronger monsters and the last
        /// sample monster alone on the boss floor at the bottom.
        /// </summary>
        public static DungeonModel InitialDungeon2()
        {
            var monsters = new List<int>() { 4, 5, 6, 7, 8 };
            var items = new List<int>() { 1, 4, 5, 6, 7, 10, 11, 12, 14, 15, 17, 18, 19, 20, 22, 23, 24, 25, 26 };
            // Unlike the first dungeon, the trap list is whatever DungeonModel.TrapTypeModel()
            // returns rather than a fixed list.
            var traps = DungeonModel.TrapTypeModel();
            var floors = MakeFloors(10, 7, 12, 4, 8, 3, monsters, items, traps, 3, 3);

            // The last generated floor becomes the boss floor. With ten floors that is floors[9],
            // whose name ends in 10. MakeFloors must return at least one floor here.
            FloorModel boss = floors[floors.Count - 1];
            boss.Boss = true;
            // This replaces only the boss floor's list. MakeFloors gave each floor its own copy,
            // so the other nine floors keep monsters 4 to 8.
            boss.SpawnMonsterIds = new List<int>() { 9 };
            // The boss floor plays BGM 0 instead of the dungeon's 5.
            boss.BgmNumber = 0;

            return new DungeonModel()
            {
                DungeonName = UILocalize.GetLocalizedString("Default_Dungeon_Dragon"),
                FloorCount = floors.Count,
                ClearToOrder = true,
                RecommendLevel = 5,
                DungeonTheme = 3,
                BgmNumber = 5,
                Escape = Allow.Stairs,
                Save = Allow.Stairs,
                DP = new List<DeathPenalty>() { DeathPenalty.Gold, DeathPenalty.Item },
                SpawnMonsterIds = monsters,
                DropItemIds = items,
                DropTrap = traps,
                DungeonFloors = floors,

                RoomNumMin = 7,
                RoomNumMax = 12,
                RoomSizeMin = 4,
                RoomSizeMax = 8,
                ItemCountPerFloor = 3,
                TrapCountPerFloor = 3
            };
        }

        public static OpeningModel InitialOpening()
        {
            return new OpeningModel()
            {
                OpeningEvents = new List<EventModel>()
                {
                    Message("Default_Opening_1"),
                    Talk("Default_Opening_2", 15, FaceSide.Left),
                    Talk("Default_Opening_3", 15, FaceSide.Left),
                    Message("Default_Opening_4")
                }
            };
        }

        public static EndingModel InitialEnding()
        {
            return new EndingModel()
            {
                EndingEvents = new List<EventModel>()
                {
                    Message("Default_Ending_1"),
                    Talk("Default_Ending_2", 15, FaceSide.Left),
                    Message("Default_Ending_3")
                }
            };
        }

        /// <summary>
        /// Floors from the project's generator, named as DungeonModel.Default() names them. Each
        /// floor gets its own copy of the dungeon's monster, item and trap lists and counts.
        /// </summary>
        private static List<FloorModel> MakeFloors(int count, int roomsMin, int roomsMax, int sizeMin, int sizeMax, int theme,
                                                   List<int> monsters, List<int> items, List<TrapType> traps, int itemCount, int trapCount)
        {
            var floors = new List<FloorModel>();
            for (int i = 0; i < count; i++)
            {
                FloorModel model = AutoMakeDungeon.MakeDungeon(roomsMin, roomsMax, sizeMin, sizeMax);
                // Floor numbers start at one: i = 0 yields the localized floor word followed by 1.
                model.Name = UILocalize.GetLocalizedString("Dungeon_Floor") + (i + 1);
                model.DungeonTheme = theme;
                // These are copies rather than shared references, so editing one floor's spawn,
                // drop or trap list leaves the other floors and the dungeon's lists unchanged.
                model.SpawnMonsterIds = new List<int>(monsters);
                model.DropItemIds = new List<int>(items);
                model.DropTrap = new List<TrapType>(traps);
                model.ItemCountPerFloor = itemCount;
                model.TrapCountPerFloor = trapCount;

                floors.Add(model);
            }
            return floors;
        }

        private static EventModel Talk(string key, int faceId, FaceSide side)
        {
            // The text is looked up when the project is built, so the sample stays in whatever
            // language is active at that moment.
            return new EventModel()
            {
                Command = new Command()
                {
                    Name = CommandName.Talk,
                    Talk = new Event_Talk()
                    {
                        Text = UILocalize.GetLocalizedString(key),
                        FaceId = faceId,
                        FaceSide = side
                    }
                }
            };
        }

        private static EventModel Message(string key)
        {
            return new EventModel()
            {
                Command = new Command()
                {
                    Name = CommandName.Message,
                    Message = new Event_Message()
                    {
                        Text = UILocalize.GetLocalizedString(key)
                    }
                }
            };
        }
    }
}
