/*
 * Defines a dungeon: its rules, generation settings and list of floors, plus static helpers that
 * build a default dungeon, turn death-penalty, trap and allow values into localized text, and list
 * the selectable penalties and trap types. Default generates every floor up front and returns a
 * dungeon whose lists are all new instances, so editing one default never touches another.
 */
using System;
using System.Collections.Generic;

namespace GALTETOR.DataModels
{
    public class DungeonModel
    {
        public DungeonModel()
        { }

        public string DungeonName;
        public int FloorCount;
        public bool CantBringing;
        public bool ClearToOrder;
        public bool PassageDarken;
        public int DungeonTheme = 1;
        public int BgmNumber = 0;
        public int RecommendLevel;
        public List<DeathPenalty> DP;
        /// <summary>
        /// This initializer runs on every construction, so each new dungeon gets a fresh id unless
        /// something like Clone overwrites it.
        /// </summary>
        public Guid UniqueId = Guid.NewGuid();
        public List<int> SpawnMonsterIds;
        public List<int> DropItemIds;
        public List<TrapType> DropTrap;

        public int ItemCountPerFloor;
        public int TrapCountPerFloor;

        public Allow Escape;
        public Allow Save;
        public List<FloorModel> DungeonFloors;

        public FloorMakeMode MakeMode;
        public int RoomNumMin;
        public int RoomNumMax;
        public int RoomSizeMin;
        public int RoomSizeMax;
        public bool TileFloorsMake = false;

        public int MonsterHouseFloor;
        public int MonsterHouseProbability;

        public static DungeonModel Default()
        {
            List<FloorModel> floors = new List<FloorModel>();

            // The loop count matches the FloorCount of 15 set below.
            for (int i = 0; i < 15; i++)
            {
                // Each floor is generated with fixed arguments, independent of the RoomNum and
                // RoomSize values set on the dungeon further down.
                FloorModel model = AutoMakeDungeon.MakeDungeon(7, 12, 4, 8);
                // The floor number is 1-based: the first pass appends 1 to the localized floor
                // label.
                model.Name = UILocalize.GetLocalizedString("Dungeon_Floor") + (i + 1);
                // Every floor gets its own empty lists, replacing whatever the generator left
                // there, with 3 items and 2 traps per floor.
                model.SpawnMonsterIds = new List<int>();
                model.DropItemIds = new List<int>();
                model.DropTrap = new List<TrapType>();
                model.ItemCountPerFloor = 3;
                model.TrapCountPerFloor = 2;

                floors.Add(model);
            }

            // MakeMode, MonsterHouseFloor, MonsterHouseProbability and the bool flags keep their
            // type defaults; DungeonTheme and BgmNumber keep their field initializers of 1 and 0.
            return new DungeonModel()
            {
                DungeonName = UILocalize.GetLocalizedString("Dungeon_Create_default_Name"),
                FloorCount = 15,
                RecommendLevel = 1,
                Escape = Allow.Stairs,
                Save = Allow.Stairs,
                DP = new List<DeathPenalty>() { DeathPenalty.Gold, DeathPenalty.Item },
                SpawnMonsterIds = new List<int>(),
                DropItemIds = new List<int>(),
                DropTrap = new List<TrapType>(),
                DungeonFloors = floors,

                RoomNumMin = 6,
                RoomNumMax = 12,
                RoomSizeMin = 4,
                RoomSizeMax = 6,
                ItemCountPerFloor = 3,
                TrapCountPerFloor = 2
            };
        }

        public static string DPDesplayName(DeathPenalty p)
        {
            switch (p)
            {
                case DeathPenalty.Level:
                    return UILocalize.GetLocalizedString("Death_Penalty_Level");
                case DeathPenalty.Item:
                    return UILocalize.GetLocalizedString("Death_Penalty_Item");
                case DeathPenalty.Gold:
                    return UILocalize.GetLocalizedString("Death_Penalty_Gold");
                case DeathPenalty.Equip:
                    return UILocalize.GetLocalizedString("Death_Penalty_Equip");
                // Any value outside the four handled penalties yields an empty string, as do the
                // unhandled cases of the two methods below.
                default:
                    return string.Empty;
            }
        }

        public static string TrapDesplayName(TrapType t)
        {
            switch (t)
            {
                case TrapType.Arrow:
                    return UILocalize.GetLocalizedString("Trap_Type_Arrow");
                case TrapType.Damage:
                    return UILocalize.GetLocalizedString("Trap_Type_Damage");
                case TrapType.ForgetMap:
                    return UILocalize.GetLocalizedString("Trap_Type_ForgetMap");
                case TrapType.Hungry:
                    return UILocalize.GetLocalizedString("Trap_Type_Hungry");
                case TrapType.Satiety:
                    return UILocalize.GetLocalizedString("Trap_Type_Satiety");
                case TrapType.ReleaseAllMap:
                    return UILocalize.GetLocalizedString("Trap_Type_ReleaseAllMap");
                case TrapType.FullRecovery:
                    return UILocalize.GetLocalizedString("Trap_Type_FullRecovery");
                case TrapType.Pitfall:
                    return UILocalize.GetLocalizedString("Trap_Type_Pitfall");
                case TrapType.Warp:
                    return UILocalize.GetLocalizedString("Trap_Type_Warp");
                default:
                    return string.Empty;
            }
        }

        public static string AllowDesplayName(Allow a)
        {
            switch (a)
            {
                case Allow.Always:
                    return UILocalize.GetLocalizedString("Dungeon_Allow_Always");
                case Allow.Stairs:
                    return UILocalize.GetLocalizedString("Dungeon_Allow_Stairs");
                case Allow.OnlyItem:
                    return UILocalize.GetLocalizedString("Dungeon_Allow_Item");
                case Allow.Disallow:
                    return UILocalize.GetLocalizedString("Dungeon_Allow_Disallow");
                default:
                    return string.Empty;
            }
        }

        public static List<DeathPenalty> DPModel()
        {
            // A new list is built on each call, so a caller may change it without affecting later
            // calls.
            return new List<DeathPenalty>()
            {
                DeathPenalty.Level,
                DeathPenalty.Item,
                DeathPenalty.Gold,
                DeathPenalty.Equip
            };
        }

        public static List<TrapType> TrapTypeModel()
        {
            // Holds the same nine trap types that TrapDesplayName names, in a different order from
            // its switch.
            return new List<TrapType>()
            {
                TrapType.Damage,
                TrapType.Arrow,
                TrapType.FullRecovery,
                TrapType.Hungry,
                TrapType.Satiety,
                TrapType.ForgetMap,
                TrapType.ReleaseAllMap,
                TrapType.Pitfall,
                TrapType.Warp
            };
        }
    }
}
