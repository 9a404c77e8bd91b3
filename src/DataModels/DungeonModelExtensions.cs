/*
 * Adds a Clone extension for DungeonModel that builds the copy through an object initializer.
 */
namespace GALTETOR.DataModels
{
    public static class DungeonModelExtensions
    {
        /// <summary>
        /// Shallow copy: the floors and id lists stay shared, and the copy keeps the dungeon's
        /// UniqueId. MonsterHouseFloor and MonsterHouseProbability are not copied.
        /// </summary>
        public static DungeonModel Clone(this DungeonModel m)
        {
            // Field initializers run before the initializer list, so a fresh Guid is made and then
            // replaced by m.UniqueId, and the lists are replaced by the source's; UniqueId cannot
            // tell the copy from the source. Called on a null model, the first member read throws
            // NullReferenceException.
            return new DungeonModel()
            {
                DungeonName = m.DungeonName,
                UniqueId = m.UniqueId,
                FloorCount = m.FloorCount,
                CantBringing = m.CantBringing,
                ClearToOrder = m.ClearToOrder,
                PassageDarken = m.PassageDarken,
                BgmNumber = m.BgmNumber,
                RecommendLevel = m.RecommendLevel,
                DP = m.DP,
                Escape = m.Escape,
                Save = m.Save,
                SpawnMonsterIds = m.SpawnMonsterIds,
                DropItemIds = m.DropItemIds,
                DropTrap = m.DropTrap,
                DungeonFloors = m.DungeonFloors,
                MakeMode = m.MakeMode,
                RoomNumMin = m.RoomNumMin,
                RoomNumMax = m.RoomNumMax,
                RoomSizeMin = m.RoomSizeMin,
                RoomSizeMax = m.RoomSizeMax,
                TileFloorsMake = m.TileFloorsMake,
                DungeonTheme = m.DungeonTheme,
                ItemCountPerFloor = m.ItemCountPerFloor,
                TrapCountPerFloor = m.TrapCountPerFloor,
            };
        }
    }
}
