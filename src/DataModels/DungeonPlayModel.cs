using System;
using System.Collections.Generic;
using System.Linq;
using GALTETOR.Play;

namespace GALTETOR.DataModels
{
    /// <summary>
    /// State of one run through a dungeon: the hero, the floor being played and the monsters,
    /// items and traps on it. Positions are map tiles, x to the right and y upward.
    /// </summary>
    public class DungeonPlayModel
    {
        public enum PassageCondition
        {
            Passage,
            Room
        }

        /// <summary>
        /// AutoMakeDungeon writes 2 for every room and corridor tile; every other tile is wall.
        /// </summary>
        private const int FloorTile = 2;

        /// <summary>
        /// Static, unlike the stamina, which belongs to the instance.
        /// </summary>
        public static int CurrentHp;

        public PlayerModel Player;
        public int CurrentStamina;
        public int CurrentFloorIndex;

        public DungeonModel DungeonSource { get; private set; }
        public FloorModel CurrentFloor;

        /// <summary>
        /// Moved in place with Apply when the hero walks.
        /// </summary>
        public Position CurrentPosition;
        public Position StairsPosition;

        /// <summary>
        /// Down, as the hero's view starts.
        /// </summary>
        public Direction CurrentDirection = Direction.Down;

        public List<DungeonMonsterModel> Monsters = new List<DungeonMonsterModel>();
        public List<DungeonItemModel> Items = new List<DungeonItemModel>();
        public List<DungeonTrapModel> Traps = new List<DungeonTrapModel>();

        /// <summary>
        /// The same list as PlayManager.PlayingData.Inventory, which Calculate reads.
        /// </summary>
        public List<InventoryItemModel> Inventory;

        public bool PassTurn;
        public bool MenuOpen;

        /// <summary>
        /// Seconds to wait after the hero's action before the monsters' turn.
        /// </summary>
        public float TurnDelay = 0.2f;

        private string _parsedMap;
        private string[][] _mapCells;

        public DungeonPlayModel(DungeonModel source)
        {
            DungeonSource = source;
            Inventory = PlayManager.PlayingData.Inventory;
        }

        public FloorResult NextFloor()
        {
            // PENDING: D7
            throw new NotImplementedException();
        }

        public FloorModel PrevFloor()
        {
            // PENDING: D5
            throw new NotImplementedException();
        }

        public DungeonClearInfo ClearInfo()
        {
            // PENDING: D10
            throw new NotImplementedException();
        }

        public DungeonMonsterModel DetermineMonster()
        {
            // PENDING: D1
            throw new NotImplementedException();
        }

        /// <summary>
        /// Whether the hero can step from CurrentPosition in CurrentDirection.
        /// </summary>
        public bool MoveDetermination()
        {
            return WhetherPassable(Front());
        }

        /// <summary>
        /// Room when the hero stands inside a room of the floor, otherwise Passage. Room rows count
        /// from the top of the map, so they are flipped against FloorHeight as DungeonView does.
        /// </summary>
        public PassageCondition IsPassage()
        {
            int height = CurrentFloor.FloorHeight;
            foreach (AutoMakeDungeon.RoomInfo room in CurrentFloor.RoomInfos)
            {
                if (room.Empty)
                {
                    continue;
                }
                if (room.StartX <= CurrentPosition.x && CurrentPosition.x <= room.EndX &&
                    height - room.EndY - 1 <= CurrentPosition.y && CurrentPosition.y < height - room.StartY)
                {
                    return PassageCondition.Room;
                }
            }
            return PassageCondition.Passage;
        }

        public DungeonMonsterModel IsFacingMonster()
        {
            return IsFacingMonster(Front());
        }

        public DungeonMonsterModel IsFacingMonster(Position pos)
        {
            return Monsters.FirstOrDefault(x => x.CurrentPosition.Equal(pos));
        }

        public DungeonTrapModel IsFacingTrap()
        {
            Position front = Front();
            return Traps.FirstOrDefault(x => x.CurrentPosition.Equal(front));
        }

        /// <summary>
        /// A tile can be entered when it is floor and no monster stands on it.
        /// </summary>
        public bool WhetherPassable(Position pos)
        {
            return Tile(pos) == FloorTile && IsFacingMonster(pos) == null;
        }

        public BattleResult Attack(DungeonMonsterModel m)
        {
            // PENDING: D2
            throw new NotImplementedException();
        }

        public BattleResult ShotArrowToMonster(DungeonMonsterModel m, ItemModel arrow)
        {
            // PENDING: D3
            throw new NotImplementedException();
        }

        public BattleResult ThrowItemToMonster(DungeonMonsterModel m, ItemModel item)
        {
            // PENDING: D3
            throw new NotImplementedException();
        }

        public InventoryItemModel ConsumedArrow()
        {
            // PENDING: D3
            throw new NotImplementedException();
        }

        public GetItemResult GetItem(DungeonItemModel item)
        {
            // PENDING: D4
            throw new NotImplementedException();
        }

        public TrapResult TakeTrap(TrapType type)
        {
            // PENDING: D5
            throw new NotImplementedException();
        }

        public List<ItemResult> UseItem(InventoryItemModel item)
        {
            // PENDING: D6
            throw new NotImplementedException();
        }

        public static List<ItemResult> UseSeed(InventoryItemModel item)
        {
            // PENDING: D6
            throw new NotImplementedException();
        }

        public void PutItem(InventoryItemModel item)
        {
            // PENDING: D4
            throw new NotImplementedException();
        }

        public void ThrowItem(InventoryItemModel item)
        {
            // PENDING: D3
            throw new NotImplementedException();
        }

        /// <summary>
        /// Whether an item lies on the hero's tile.
        /// </summary>
        public bool Underfoot()
        {
            return Items.Any(x => x.CurrentPosition.Equal(CurrentPosition));
        }

        /// <summary>
        /// The tile in front of the hero.
        /// </summary>
        private Position Front()
        {
            var front = new Position(CurrentPosition);
            front.Apply(CurrentDirection);
            return front;
        }

        /// <summary>
        /// The map number at pos; tiles outside the map read as 0. The map is comma-separated rows,
        /// top row first, so y counts rows from the last one.
        /// </summary>
        private int Tile(Position pos)
        {
            string map = CurrentFloor.Map;
            if (!ReferenceEquals(map, _parsedMap))
            {
                _mapCells = map.Split('\n').Select(row => row.Split(',')).ToArray();
                _parsedMap = map;
            }

            int row = _mapCells.Length - 1 - pos.y;
            if (row < 0 || row >= _mapCells.Length || pos.x < 0 || pos.x >= _mapCells[row].Length)
            {
                return 0;
            }
            return int.Parse(_mapCells[row][pos.x]);
        }
    }
}
