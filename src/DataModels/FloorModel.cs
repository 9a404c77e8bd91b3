/*
 * Holds the settings of a single dungeon floor: map data, spawn and drop lists, generation limits,
 * events and room layout, plus a Clone extension that copies a floor field by field.
 */
using System;
using System.Collections.Generic;

namespace GALTETOR.DataModels
{
    public class FloorModel
    {
        public FloorModel()
        { }
        public string Name;
        public string Map;
        public Position InitialPosition;
        public string Object;
        /// <summary>
        /// These initializers give each new floor its own empty lists, so code can add to them
        /// without a null check.
        /// </summary>
        public List<int> SpawnMonsterIds = new List<int>();
        public List<int> DropItemIds = new List<int>();
        public List<TrapType> DropTrap = new List<TrapType>();
        public int ItemCountPerFloor;
        public int TrapCountPerFloor;

        public int DungeonTheme = 1;
        public int? BgmNumber;

        public List<EventModel> FloorEvents = new List<EventModel>();

        public FloorMakeMode MakeMode;
        public int RoomNumMin;
        public int RoomNumMax;
        public int RoomSizeMin;
        public int RoomSizeMax;
        public int FloorWidth;
        public int FloorHeight;
        public bool Boss;
        public List<AutoMakeDungeon.RoomInfo> RoomInfos = new List<AutoMakeDungeon.RoomInfo>();
        public int MonsterHouseProbability;
    }

    public static class FloorModelExtensions
    {
        /// <summary>
        /// Shallow copy: the lists and room infos stay shared with the source floor, so editing
        /// them changes both.
        /// </summary>
        public static FloorModel Clone(this FloorModel m)
        {
            // Every FloorModel field is copied here, MonsterHouseProbability included.
            return new FloorModel()
            {
                Name = m.Name,
                Map = m.Map,
                InitialPosition = m.InitialPosition,
                Object = m.Object,
                SpawnMonsterIds = m.SpawnMonsterIds,
                DropItemIds = m.DropItemIds,
                DropTrap = m.DropTrap,
                ItemCountPerFloor = m.ItemCountPerFloor,
                TrapCountPerFloor = m.TrapCountPerFloor,
                Boss = m.Boss,
                MonsterHouseProbability = m.MonsterHouseProbability,
                BgmNumber = m.BgmNumber,
                FloorEvents = m.FloorEvents,
                MakeMode = m.MakeMode,
                RoomNumMin = m.RoomNumMin,
                RoomNumMax = m.RoomNumMax,
                RoomSizeMin = m.RoomSizeMin,
                RoomSizeMax = m.RoomSizeMax,
                FloorWidth = m.FloorWidth,
                FloorHeight = m.FloorHeight,
                RoomInfos = m.RoomInfos,
                DungeonTheme = m.DungeonTheme,
            };
        }
    }
}
