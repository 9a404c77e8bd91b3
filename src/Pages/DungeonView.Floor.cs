using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GALTETOR.DataModels;
using GALTETOR.Play;
using GALTETOR.Views;
using UnityEngine;

namespace GALTETOR.Pages
{
   public partial class DungeonView
   {
      /// <summary>
      /// Turns taken on this visit; the HP and stamina rules count them.
      /// </summary>
      private int _turnCount;

      /// <summary>
      /// Clears the last floor and lays out this one: map, hero, stairs, minimap, items, traps and
      /// monsters, then the title, the music and the enter-floor events. The hero acts only after
      /// all of it (_eventEnd).
      /// </summary>
      private IEnumerator BuildFloor(FloorModel floor)
      {
         _eventEnd = false;
         _showStairs = false;

         foreach (DungeonMonsterModel mons in DungeonModel.Monsters)
         {
            Destroy(mons.View.gameObject);
         }
         foreach (DungeonItemModel item in DungeonModel.Items)
         {
            Destroy(item.View.gameObject);
         }
         foreach (DungeonTrapModel trap in DungeonModel.Traps)
         {
            Destroy(trap.View.gameObject);
         }
         DungeonModel.Monsters = new List<DungeonMonsterModel>();
         DungeonModel.Items = new List<DungeonItemModel>();
         DungeonModel.Traps = new List<DungeonTrapModel>();

         // A floor made at play time gets a new layout on each visit. Start has already made the
         // first floor of a new run (and keeps a restored one), so only later floors are made here.
         if (floor.MakeMode == FloorMakeMode.Random && DungeonModel.CurrentFloor != null)
         {
            FloorModel make = AutoMakeDungeon.MakeDungeon(floor.RoomNumMin, floor.RoomNumMax,
                                                          floor.RoomSizeMin, floor.RoomSizeMax);
            floor.Map = make.Map;
            floor.Object = make.Object;
            floor.InitialPosition = make.InitialPosition;
            floor.RoomInfos = make.RoomInfos;
            floor.FloorWidth = make.FloorWidth;
            floor.FloorHeight = make.FloorHeight;
         }

         DungeonModel.CurrentFloor = floor;
         // A copy: the hero's position moves in place, and the floor keeps its start.
         DungeonModel.CurrentPosition = new Position(floor.InitialPosition);
         DungeonModel.StairsPosition = FindStairs(floor.Object);

         _dungeonView.MakeDungeon(floor);
         _minimap.MakeMiniMap(floor.Map, floor.Object, floor.Boss);
         _minimap.ApplyPlayerPosition(DungeonModel.CurrentPosition);
         _characterView.ChangeDirection(DungeonModel.CurrentDirection);

         var reservePos = new List<Position>
         {
            new Position(DungeonModel.CurrentPosition),
            new Position(DungeonModel.StairsPosition)
         };

         // The floor's own lists and counts, or the dungeon's when the floor names nothing.
         DungeonModel src = DungeonModel.DungeonSource;
         List<int> itemIds = floor.DropItemIds.Count > 0 ? floor.DropItemIds : src.DropItemIds;
         int itemCount = floor.DropItemIds.Count > 0 ? floor.ItemCountPerFloor : src.ItemCountPerFloor;
         for (int i = 0; i < itemCount && itemIds.Count > 0; i++)
         {
            int id = itemIds[Ex.Random().Next(0, itemIds.Count)];
            ItemModel item = PlayManager.ProjectData.Item.FirstOrDefault(x => x.Id == id);
            if (item == null)
            {
               continue;
            }
            var dim = new DungeonItemModel() { OriginalModel = item };
            if (item.Type == ItemType.Arrow)
            {
               dim.Number = Ex.Random().Next(item.ArrowNumberMin, item.ArrowNumberMax + 1);
            }
            SetItem(dim, RoomPosition(floor, reservePos));
         }

         List<TrapType> traps = floor.DropTrap.Count > 0 ? floor.DropTrap : src.DropTrap;
         int trapCount = floor.DropTrap.Count > 0 ? floor.TrapCountPerFloor : src.TrapCountPerFloor;
         for (int i = 0; i < trapCount && traps.Count > 0; i++)
         {
            var trap = new DungeonTrapModel() { Type = traps[Ex.Random().Next(0, traps.Count)] };
            SetTrap(trap, RoomPosition(floor, reservePos));
         }

         if (floor.Boss)
         {
            CreateBossMonster(floor, reservePos);
         }
         else
         {
            CreateMonster(floor, reservePos);
         }
         _minimap.ApplyMonsterPosition(DungeonModel.Monsters);
         _minimap.RegistItemPosition(DungeonModel.Items);

         _statusView.Floor = DungeonModel.CurrentFloorIndex + 1;
         // Reaching a floor raises the dungeon's tidemark.
         DungeonClearInfo clearInfo = DungeonModel.ClearInfo();
         clearInfo.Tidemark = Math.Max(clearInfo.Tidemark, DungeonModel.CurrentFloorIndex + 1);
         Darken();

         yield return _titleView.ShowTitle(floor.Name);
         SingletonMonoBehaviour<AudioManager>.Instance.PlayBGM(floor.BgmNumber ?? src.BgmNumber);

         if (floor.FloorEvents != null)
         {
            var enterEvents = floor.FloorEvents.Where(x => x.EventTiming == EventTiming.EnterFloor).ToList();
            yield return StartCoroutine(FloorEvent(enterEvents));
         }

         // Only the floor a saved run resumes on counts as restored; later floors play their events.
         isRestore = false;
         _eventEnd = true;
      }

      /// <summary>
      /// One turn after the hero's action: HP comes back one point every HealHpPerTurn turns and
      /// stamina goes down one every HealStaminaPerTurn turns; with no stamina left HP goes down
      /// one a turn instead. Then every monster acts once: next to the hero it attacks, within
      /// DiscoverPlayerDistance it steps toward the hero, else it wanders unless it stays put
      /// (DontMoveMonster percent). A hero at 0 HP dies.
      /// </summary>
      private IEnumerator Turn()
      {
         _turnCount++;
         if (DungeonModel.CurrentStamina > 0)
         {
            if (_turnCount % Define.HealHpPerTurn == 0 && DungeonPlayModel.CurrentHp < DungeonModel.Player.HpMax)
            {
               DungeonPlayModel.CurrentHp++;
            }
            if (_turnCount % Define.HealStaminaPerTurn == 0)
            {
               DungeonModel.CurrentStamina--;
            }
         }
         else
         {
            DungeonPlayModel.CurrentHp--;
         }
         _statusView.SetHp(DungeonPlayModel.CurrentHp, DungeonModel.Player.HpMax);
         _statusView.SetStamina(DungeonModel.CurrentStamina);

         foreach (DungeonMonsterModel mons in DungeonModel.Monsters.ToList())
         {
            if (DungeonPlayModel.CurrentHp <= 0)
            {
               break;
            }

            int distance = mons.CurrentPosition.Distance(DungeonModel.CurrentPosition);
            if (distance <= 1)
            {
               yield return StartCoroutine(MonsterAttack(mons));
            }
            else if (distance <= Define.DiscoverPlayerDistance)
            {
               Position heroPos = DungeonModel.CurrentPosition;
               int dx = Math.Sign(heroPos.x - mons.CurrentPosition.x);
               int dy = Math.Sign(heroPos.y - mons.CurrentPosition.y);
               // Straight at the hero, or along one axis when that tile is taken.
               MonsterStep(mons, new[] { ToDirection(dx, dy), ToDirection(dx, 0), ToDirection(0, dy) });
            }
            else if (Ex.Random().Next(0, 100) >= Define.DontMoveMonster)
            {
               // A wandering monster keeps its way while it can, else turns somewhere open.
               var ways = ((Direction[])Enum.GetValues(typeof(Direction))).OrderBy(x => Guid.NewGuid()).ToList();
               ways.Insert(0, mons.Direction);
               MonsterStep(mons, ways.Cast<Direction?>().ToArray());
            }
         }

         _minimap.ApplyMonsterPosition(DungeonModel.Monsters);
         ShowStairs();
         StartCoroutine(MonsterPosRefreshAfterDelay(0.3f));

         if (DungeonPlayModel.CurrentHp <= 0)
         {
            DungeonPlayModel.CurrentHp = 0;
            _statusView.SetHp(0, DungeonModel.Player.HpMax);
            yield return StartCoroutine(DeadAnimation());
         }
      }

      private IEnumerator MonsterAttack(DungeonMonsterModel mons)
      {
         Position heroPos = DungeonModel.CurrentPosition;
         Direction? facing = ToDirection(Math.Sign(heroPos.x - mons.CurrentPosition.x),
                                         Math.Sign(heroPos.y - mons.CurrentPosition.y));
         if (facing.HasValue) mons.Facing(facing.Value);
         mons.View.AttackMotion(0.2f);

         string name = mons.OriginalModel.Name;
         CalcDamageResult calc = Calculate.CalcDamageToPlayer(DungeonModel.Player, mons.OriginalModel);
         if (calc.Miss)
         {
            _messageWindow.AddText(string.Format(UILocalize.GetLocalizedString("Game_Monster_Attack_Miss"), name));
         }
         else
         {
            if (calc.Critical)
            {
               _messageWindow.AddText(UILocalize.GetLocalizedString("Game_Attack_Critical"));
            }
            DungeonPlayModel.CurrentHp = Math.Max(0, DungeonPlayModel.CurrentHp - calc.Damage);
            _messageWindow.AddText(string.Format(UILocalize.GetLocalizedString("Game_Monster_Attack_Damage"),
                                                 name, calc.Damage));
            EffectUVPanel effectView = _effectViews[_effectIndex];
            _effectIndex = (_effectIndex + 1) % _effectViews.Count;
            effectView.PlayOnCenter(EffectIdList.GetEffect(mons.OriginalModel.EffectId));
            ShowDamagePopup(new Vector3(0, 120, 0), calc.Damage, PopupType.Damage);
            _characterView.FlashAnimation();
            _statusView.SetHp(DungeonPlayModel.CurrentHp, DungeonModel.Player.HpMax);
         }
         yield return new WaitForSeconds(DungeonModel.TurnDelay);
      }

      /// <summary>
      /// Moves the monster one tile the first open way of ways (floor, no monster, not the hero).
      /// </summary>
      private void MonsterStep(DungeonMonsterModel mons, Direction?[] ways)
      {
         foreach (Direction? way in ways)
         {
            if (way.HasValue == false)
            {
               continue;
            }
            var to = new Position(mons.CurrentPosition);
            to.Apply(way.Value);
            if (DungeonModel.WhetherPassable(to) && to.Equal(DungeonModel.CurrentPosition) == false)
            {
               mons.Move(way.Value, to.y > DungeonModel.CurrentPosition.y);
               mons.Walk(0.2f);
               return;
            }
         }
      }

      /// <summary>
      /// The direction of a step (-1, 0 or 1 on each axis); null for no step.
      /// </summary>
      private static Direction? ToDirection(int dx, int dy)
      {
         if (dx == 0 && dy == 0) return null;
         if (dx == 0) return dy > 0 ? Direction.Up : Direction.Down;
         if (dy == 0) return dx > 0 ? Direction.Right : Direction.Left;
         if (dy > 0) return dx > 0 ? Direction.UpRight : Direction.UpLeft;
         return dx > 0 ? Direction.DownRight : Direction.DownLeft;
      }

      /// <summary>
      /// A tile in a random room that nothing else has taken, picked as CreateMonster picks.
      /// </summary>
      private Position RoomPosition(FloorModel floor, List<Position> reservePos)
      {
         var rooms = floor.RoomInfos.Where(x => x.Empty == false).ToList();
         Position pos;
         int count = 10;
         do
         {
            AutoMakeDungeon.RoomInfo info = rooms[Ex.Random().Next(0, rooms.Count)];
            int x = Ex.Random().Next(info.StartX, info.EndX);
            int y = Ex.Random().Next(info.StartY + 1, info.EndY + 1); // 座標軸が下になる
            pos = new Position(x, floor.FloorHeight - y);
            count--;
         } while (reservePos.Any(a => a.Equal(pos)) && count > 0);
         reservePos.Add(pos);
         return pos;
      }

      /// <summary>
      /// The tile marked 1 in the object layer (rows top first, as the map).
      /// </summary>
      private static Position FindStairs(string obj)
      {
         string[] rows = obj.Split('\n');
         for (int r = 0; r < rows.Length; r++)
         {
            int x = Array.IndexOf(rows[r].Split(','), "1");
            if (x >= 0)
            {
               return new Position(x, rows.Length - 1 - r);
            }
         }
         return null;
      }
   }
}
