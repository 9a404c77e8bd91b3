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
        /// Stamina is shown in percent; a new run starts full.
        /// </summary>
        private const int MaxStamina = 100;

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

        /// <summary>
        /// Goes one floor down. Past the last floor nextFloor is null and the dungeon is marked
        /// cleared in its clear record.
        /// </summary>
        public FloorResult NextFloor()
        {
            if (CurrentFloorIndex + 1 >= DungeonSource.DungeonFloors.Count)
            {
                ClearInfo().IsClear = true;
                return new FloorResult();
            }
            CurrentFloorIndex++;
            return new FloorResult { nextFloor = DungeonSource.DungeonFloors[CurrentFloorIndex] };
        }

        /// <summary>
        /// Goes one floor up (a pitfall); on the first floor that floor is laid out again.
        /// </summary>
        public FloorModel PrevFloor()
        {
            if (CurrentFloorIndex > 0)
            {
                CurrentFloorIndex--;
            }
            return DungeonSource.DungeonFloors[CurrentFloorIndex];
        }

        /// <summary>
        /// This dungeon's entry in the playing data's clear records.
        /// </summary>
        public DungeonClearInfo ClearInfo()
        {
            return PlayManager.PlayingData.DungeonClearInfo.First(x => x.UniqueId == DungeonSource.UniqueId);
        }

        /// <summary>
        /// A random monster of the floor's list, or the dungeon's when the floor names none, or the
        /// project's when neither does. Monsters more than OccurrenceMonsterLevelRange levels above
        /// the floor number stay away while any other can come.
        /// </summary>
        public DungeonMonsterModel DetermineMonster()
        {
            List<int> ids = CurrentFloor.SpawnMonsterIds.Count > 0 ? CurrentFloor.SpawnMonsterIds : DungeonSource.SpawnMonsterIds;
            List<MonsterModel> candidates = PlayManager.ProjectData.Monster.Where(x => ids.Contains(x.Id)).ToList();
            if (candidates.Count == 0)
            {
                candidates = PlayManager.ProjectData.Monster;
            }
            List<MonsterModel> fit = candidates.Where(x => x.Level <= CurrentFloorIndex + 1 + Define.OccurrenceMonsterLevelRange).ToList();
            if (fit.Count == 0)
            {
                fit = candidates;
            }

            MonsterModel model = fit[Ex.Random().Next(0, fit.Count)];
            return new DungeonMonsterModel()
            {
                OriginalModel = model,
                Direction = Direction.Down,
                CurrentHp = model.HpMax
            };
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
            return Hit(m, Calculate.CalcDamageToMonster(Player, m.OriginalModel));
        }

        public BattleResult ShotArrowToMonster(DungeonMonsterModel m, ItemModel arrow)
        {
            return Hit(m, Calculate.CalcArrowDamageToMonster(Player, m.OriginalModel, arrow));
        }

        /// <summary>
        /// A thrown item strikes as an arrow of its attack type does.
        /// </summary>
        public BattleResult ThrowItemToMonster(DungeonMonsterModel m, ItemModel item)
        {
            return Hit(m, Calculate.CalcArrowDamageToMonster(Player, m.OriginalModel, item));
        }

        /// <summary>
        /// Takes one arrow off the equipped stack; the last one takes the stack out of the
        /// inventory. Null when no arrow is equipped.
        /// </summary>
        public InventoryItemModel ConsumedArrow()
        {
            InventoryItemModel arrow = Inventory.FirstOrDefault(x => x.UniqueId == Player.EquippedArrowId);
            if (arrow == null)
            {
                return null;
            }
            arrow.Number = (arrow.Number ?? 0) - 1;
            if (arrow.Number <= 0)
            {
                Inventory.Remove(arrow);
            }
            return arrow;
        }

        /// <summary>
        /// Gold goes to the purse; arrows join a stack of the same item; anything else needs a free
        /// place in the inventory (System.MaxInventory), or it stays on the floor.
        /// </summary>
        public GetItemResult GetItem(DungeonItemModel item)
        {
            if (item.Gold.HasValue)
            {
                PlayManager.PlayingData.Gold += item.Gold.Value;
                return new GetItemResult { Message = string.Format(UILocalize.GetLocalizedString("Game_Gold_Get"), item.Gold.Value) };
            }

            if (item.OriginalModel.Type == ItemType.Arrow)
            {
                InventoryItemModel stack = Inventory.FirstOrDefault(x => x.Item.Id == item.OriginalModel.Id);
                if (stack != null)
                {
                    stack.Number = (stack.Number ?? 0) + (item.Number ?? 1);
                    return new GetItemResult { Message = stack.GotString(item.Number ?? 1) };
                }
            }

            var got = new InventoryItemModel(item) { Number = item.Number };
            if (Inventory.Count >= PlayManager.ProjectData.System.MaxInventory)
            {
                return new GetItemResult
                {
                    IsFail = true,
                    Message = string.Format(UILocalize.GetLocalizedString("Game_Item_Full"), got.Name)
                };
            }

            Inventory.Add(got);
            return new GetItemResult { Message = got.Number.HasValue ? got.GotString(got.Number.Value) : got.GotString() };
        }

        /// <summary>
        /// Damage and arrow traps take DamageTrapDamagePercent / ArrowTrapDamagePercent of the
        /// maximum HP; recovery fills HP, satiety fills stamina and hunger empties it; a warp
        /// moves the hero to a random room tile. The map traps and the pitfall act in the view.
        /// </summary>
        public TrapResult TakeTrap(TrapType type)
        {
            var result = new TrapResult();
            result.Messages.Add(string.Format(UILocalize.GetLocalizedString("Game_Trap_Message"), DungeonModel.TrapDesplayName(type)));
            switch (type)
            {
                case TrapType.Damage:
                    result.Damage = Player.HpMax * Define.DamageTrapDamagePercent / 100;
                    break;
                case TrapType.Arrow:
                    result.Damage = Player.HpMax * Define.ArrowTrapDamagePercent / 100;
                    break;
                case TrapType.FullRecovery:
                    result.Damage = Player.HpMax - CurrentHp;
                    CurrentHp = Player.HpMax;
                    break;
                case TrapType.Hungry:
                    result.Damage = CurrentStamina;
                    CurrentStamina = 0;
                    break;
                case TrapType.Satiety:
                    result.Damage = MaxStamina - CurrentStamina;
                    CurrentStamina = MaxStamina;
                    break;
                case TrapType.Warp:
                    Position to = RandomRoomTile();
                    CurrentPosition.x = to.x;
                    CurrentPosition.y = to.y;
                    break;
            }

            if (type == TrapType.Damage || type == TrapType.Arrow)
            {
                CurrentHp -= result.Damage;
                result.Messages.Add(string.Format(UILocalize.GetLocalizedString("Game_Trap_Damage"), result.Damage));
                if (CurrentHp <= 0)
                {
                    CurrentHp = 0;
                    result.IsDeath = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Equipment and arrows are put on or taken off. Potions, food and seeds take their Value
        /// to HP or stamina (up or down by ItemEffectSign), a seed also raises the stats for good,
        /// and a book strikes every monster within DiscoverPlayerDistance, one result each. These
        /// are used up. Identify, strengthen and uncurse pick their target in the menu.
        /// </summary>
        public List<ItemResult> UseItem(InventoryItemModel item)
        {
            var results = new List<ItemResult>();
            ItemModel model = item.Item;
            if (item.EquipItem(Player))
            {
                return results;
            }

            if (model.Type == ItemType.Potion || model.Type == ItemType.Food || model.Type == ItemType.Seed)
            {
                int value = (model.Value ?? 0) * (model.ItemEffectSign == ItemEffectSign.Heal ? 1 : -1);
                if (model.ItemEffectTarget == ItemEffectTarget.Hp)
                {
                    CurrentHp = Math.Max(0, Math.Min(Player.HpMax, CurrentHp + value));
                }
                else
                {
                    CurrentStamina = Math.Max(0, Math.Min(MaxStamina, CurrentStamina + value));
                }
                results.Add(new ItemResult { Damage = model.Value ?? 0 });
                if (model.Type == ItemType.Seed)
                {
                    results.AddRange(UseSeed(item));
                }
                Inventory.Remove(item);
            }

            if (model.Type == ItemType.Book)
            {
                foreach (DungeonMonsterModel m in Monsters.Where(x => x.CurrentPosition.Distance(CurrentPosition) <= Define.DiscoverPlayerDistance).ToList())
                {
                    int damage = Calculate.CalcBookDamageToMonster(Player, m.OriginalModel, model.Value ?? 0);
                    var result = new ItemResult { Target = m, Damage = damage };
                    result.Messages.Add(string.Format(UILocalize.GetLocalizedString("Game_Attack_Damage"), m.OriginalModel.Name, damage));
                    result.IsDeath = Wound(m, damage, result.Messages, out result.IsLevelUp);
                    results.Add(result);
                }
                Inventory.Remove(item);
            }
            return results;
        }

        /// <summary>
        /// Adds the seed's SeedEffect to the playing hero's stats for good, one message per stat
        /// it changes.
        /// </summary>
        public static List<ItemResult> UseSeed(InventoryItemModel item)
        {
            var player = PlayManager.PlayingData.PlayerModel;
            var seed = item.Item.SeedEffect;
            player.HpMax += seed.Hp;
            player.Atk += seed.Atk;
            player.Def += seed.Def;
            player.Agi += seed.Agi;
            player.Wis += seed.Wis;

            var result = new ItemResult();
            int[] gains = { seed.Hp, seed.Atk, seed.Def, seed.Agi, seed.Wis };
            string[] names = TextHelper.ParameterTexts();
            for (int i = 0; i < gains.Length; i++)
            {
                if (gains[i] != 0)
                {
                    result.Messages.Add(string.Format(UILocalize.GetLocalizedString("Game_Seed_Message"), names[i], gains[i].ToString("+#;-#;0")));
                }
            }
            return new List<ItemResult> { result };
        }

        /// <summary>
        /// The dungeon's death penalties, taken when the hero dies: Level sends the hero back to
        /// the character's starting level (losing what the level-ups gave, exp 0), Item loses the
        /// items not equipped, Gold loses all gold, Equip loses the equipped items.
        /// </summary>
        public void TakeDeathPenalty()
        {
            foreach (DeathPenalty penalty in DungeonSource.DP)
            {
                if (penalty == DeathPenalty.Level)
                {
                    int lost = Player.Level - PlayManager.ProjectData.Character.Level;
                    if (lost > 0)
                    {
                        Player.Level -= lost;
                        Player.HpMax -= lost * Define.HpGrowthPerLevelup;
                        Player.Atk -= lost * Define.AtkGrowthPerLevelup;
                        Player.Def -= lost * Define.DefGrowthPerLevelup;
                        Player.Agi -= lost * Define.AgiGrowthPerLevelup;
                        Player.Wis -= lost * Define.WisGrowthPerLevelup;
                    }
                    Player.CurrentExp = 0;
                }
                if (penalty == DeathPenalty.Item)
                {
                    Inventory.RemoveAll(x => IsEquipped(x) == false);
                }
                if (penalty == DeathPenalty.Gold)
                {
                    PlayManager.PlayingData.Gold = 0;
                }
                if (penalty == DeathPenalty.Equip)
                {
                    Inventory.RemoveAll(IsEquipped);
                    Player.EquippedWeaponId = Guid.NewGuid();
                    Player.EquippedShieldId = Guid.NewGuid();
                    Player.EquippedAccessoryId = Guid.NewGuid();
                    Player.EquippedArrowId = Guid.NewGuid();
                }
            }
        }

        private bool IsEquipped(InventoryItemModel item)
        {
            return item.UniqueId == Player.EquippedWeaponId || item.UniqueId == Player.EquippedShieldId ||
                   item.UniqueId == Player.EquippedAccessoryId || item.UniqueId == Player.EquippedArrowId;
        }

        /// <summary>
        /// Leaves the inventory; the view lays it on the hero's tile.
        /// </summary>
        public void PutItem(InventoryItemModel item)
        {
            Inventory.Remove(item);
        }

        /// <summary>
        /// Leaves the inventory; the view flies it and lays it where it lands.
        /// </summary>
        public void ThrowItem(InventoryItemModel item)
        {
            Inventory.Remove(item);
        }

        /// <summary>
        /// Whether an item lies on the hero's tile.
        /// </summary>
        public bool Underfoot()
        {
            return Items.Any(x => x.CurrentPosition.Equal(CurrentPosition));
        }

        /// <summary>
        /// Applies a hit to the monster: a miss says so, a hit takes HP, and a kill follows Wound.
        /// </summary>
        private BattleResult Hit(DungeonMonsterModel m, CalcDamageResult calc)
        {
            var result = new BattleResult { Damage = calc.Damage, Miss = calc.Miss };
            string name = m.OriginalModel.Name;
            if (calc.Miss)
            {
                result.Messages.Add(string.Format(UILocalize.GetLocalizedString("Game_Attack_Miss"), name));
                return result;
            }
            if (calc.Critical)
            {
                result.Messages.Add(UILocalize.GetLocalizedString("Game_Attack_Critical"));
            }
            result.Messages.Add(string.Format(UILocalize.GetLocalizedString("Game_Attack_Damage"), name, calc.Damage));
            result.IsDeath = Wound(m, calc.Damage, result.Messages, out result.IsLevelUp);
            return result;
        }

        /// <summary>
        /// Takes damage off the monster. A monster at 0 HP leaves the floor and its Exp goes to
        /// the hero; true when it died.
        /// </summary>
        private bool Wound(DungeonMonsterModel m, int damage, List<string> messages, out bool levelUp)
        {
            levelUp = false;
            m.CurrentHp -= damage;
            if (m.CurrentHp > 0)
            {
                return false;
            }
            m.CurrentHp = 0;
            Monsters.Remove(m);
            messages.Add(string.Format(UILocalize.GetLocalizedString("Game_Monster_Defeat"), m.OriginalModel.Name));
            messages.Add(string.Format(UILocalize.GetLocalizedString("Game_Exp_Get"), m.OriginalModel.Exp));
            levelUp = GainExp(m.OriginalModel.Exp);
            return true;
        }

        /// <summary>
        /// Adds exp; each NextExp of the curve passed is a level with the Define growths, and a
        /// level-up fills HP. True when the level rose.
        /// </summary>
        private bool GainExp(int exp)
        {
            Player.CurrentExp += exp;
            bool levelUp = false;
            while (Player.Level < Player.ExpGrowthCurve.Count &&
                   Player.CurrentExp >= Player.ExpGrowthCurve[Player.Level - 1].NextExp)
            {
                Player.Level++;
                Player.HpMax += Define.HpGrowthPerLevelup;
                Player.Atk += Define.AtkGrowthPerLevelup;
                Player.Def += Define.DefGrowthPerLevelup;
                Player.Agi += Define.AgiGrowthPerLevelup;
                Player.Wis += Define.WisGrowthPerLevelup;
                levelUp = true;
            }
            if (levelUp)
            {
                CurrentHp = Player.HpMax;
            }
            return levelUp;
        }

        /// <summary>
        /// A free floor tile in a random room, picked as the monsters' places are.
        /// </summary>
        private Position RandomRoomTile()
        {
            List<AutoMakeDungeon.RoomInfo> rooms = CurrentFloor.RoomInfos.Where(x => x.Empty == false).ToList();
            Position pos;
            do
            {
                AutoMakeDungeon.RoomInfo info = rooms[Ex.Random().Next(0, rooms.Count)];
                int x = Ex.Random().Next(info.StartX, info.EndX);
                int y = Ex.Random().Next(info.StartY + 1, info.EndY + 1);
                pos = new Position(x, CurrentFloor.FloorHeight - y);
            } while (WhetherPassable(pos) == false);
            return pos;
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
