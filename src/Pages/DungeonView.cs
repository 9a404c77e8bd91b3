/*
 * Runs the screen for one dungeon run. Start builds a DungeonPlayModel from
 * PlayManager.PlayingData, either fresh or from DungeonRestoreInfo, wires the gamepad, joystick,
 * minimap button and menu events, fills in a random floor layout when needed, and then starts
 * BuildFloor. Update polls the held cursor, moves the player one tile, and starts TurnControll,
 * which handles pick-ups, traps, the monsters' Turn, the stairs and new spawns in that order.
 * Walking, attacking, shooting, stepping, using and throwing all set DungeonModel.PassTurn while
 * they run and clear it after Turn; MenuOpen blocks input as well. Escaping, clearing and dying
 * all end by loading the "Play" scene.
 */
using System.Linq;
using UnityEngine;
using GALTETOR.Play;
using GALTETOR.Views;
using GALTETOR.DataModels;
using JsonFx.Json;
using System.IO;
using System;
using System.Collections;
using System.Security.Cryptography;
using System.Collections.Generic;
using TELVOBEX.Views;
using Debug = UnityEngine.Debug;
namespace GALTETOR.Pages
{
   public partial class DungeonView : MonoBehaviour
   {
      #region MemberVals

      /// <summary>
      /// Map view that parents every monster, item and trap view created here. Update also uses its
      /// ScrollView and IsScrolling to follow the player.
      /// </summary>
      [SerializeField]
      private DungeonMapView _dungeonView;

      /// <summary>
      /// Minimap that receives the player, monster and item positions. It also handles the map
      /// effects of traps (Reset, ReleaseAll), and the minimap button switches its state.
      /// </summary>
      [SerializeField]
      private DungeonMiniMap _minimap;

      [SerializeField]
      private UIButton _minimapControlButton;

      /// <summary>
      /// Player sprite. It takes facing changes and the attack, arrow, walk, flash and level-up
      /// motions.
      /// </summary>
      [SerializeField]
      private CharacterView _characterView;

      /// <summary>
      /// Source of the attack, arrow, step and menu events. It also supplies the held-cursor state
      /// and direction that Update polls each frame for walking.
      /// </summary>
      [SerializeField]
      private GamePad _gamePad;

      /// <summary>
      /// Joystick that only turns the player. Movement itself comes from _gamePad in Update.
      /// </summary>
      [SerializeField]
      private UIJoystick _directionPad;

      [SerializeField]
      private DungeonMessageWindow _messageWindow;

      [SerializeField]
      private StatusView _statusView;

      /// <summary>
      /// Dialog shown on the stairs. Stair reads its Response as Next, Save or Escape, and Start
      /// sets which of those are allowed.
      /// </summary>
      [SerializeField]
      private ConfirmNextFloorDialog _confirmNextFloorDialog;

      [SerializeField]
      private MenuView _menuView;

      [SerializeField]
      private GameObject _damagePopUpPrefab;
      /// <summary>
      /// Pool of three pop-ups created in Start. ShowDamagePopup cycles through them with
      /// _popUpIndex, so a fourth pop-up in quick succession reuses the oldest one.
      /// </summary>
      private List<DamagePopUpView> _damagePopUps = new List<DamagePopUpView>();
      private int _popUpIndex;

      /// <summary>
      /// Pool of effect panels cycled with _effectIndex. It needs at least one entry before any
      /// attack, shot, throw or book effect plays, because the index is taken modulo Count.
      /// </summary>
      [SerializeField]
      private List<EffectUVPanel> _effectViews;
      private int _effectIndex;

      /// <summary>
      /// State of the whole run. It is created in Start and handed to _menuView, so the menu and
      /// this view work on the same model.
      /// </summary>
      private DungeonPlayModel DungeonModel;

      [SerializeField]
      private GameObject _monsterPrefab;

      [SerializeField]
      private GameObject _itemPrefab;

      [SerializeField]
      private GameObject _trapPrefab;

      [SerializeField]
      private GameObject _alertView;

      [SerializeField]
      private Animation _arrowTrapAnimation;

      [SerializeField]
      private TransitionFadeInOut _fadeInOutScreen;

      [SerializeField]
      private Animation _levelUpAnimation;

      [SerializeField]
      private UIPanel _darkenPanel;

      [SerializeField]
      private DungeonTitleView _titleView;

      [SerializeField]
      private ArrowAnimationView _arrowAnimationView;

      [SerializeField]
      private GameObject _eventManagerPrefab;
      /// <summary>
      /// Created in Start from _eventManagerPrefab under the parent object. FloorEvent hands it the
      /// events to play.
      /// </summary>
      private EventManager _eventManager;
      /// <summary>
      /// Update ignores all input while this is false. GoNextFloor clears it before leaving a
      /// floor, so the player cannot walk during the transition.
      /// </summary>
      private bool _eventEnd;

      /// <summary>
      /// True when the run resumed from DungeonRestoreInfo. It keeps a random floor from being
      /// regenerated and stops FloorEvent from playing events.
      /// </summary>
      private bool isRestore;
      /// <summary>
      /// Makes ShowStairs reveal the stairs only once per floor. It is reset when the player
      /// chooses Next on the stairs dialog.
      /// </summary>
      private bool _showStairs;

      /// <summary>
      /// Turns counted by SpawnNewMonster. Once the count reaches Define.SpawnNewMonsterPerSteps, a
      /// spawn pass runs and the count restarts at zero.
      /// </summary>
      private int _stepsCount;
      #endregion MemberVals

      #region UnityEvents
      /// <summary>
      /// The order of setup matters. The pools and input handlers come first, then DungeonModel is
      /// chosen, then the status bars and menu are filled from it, and only then is a floor laid
      /// out and BuildFloor started.
      /// </summary>
      private void Start()
      {
         // The manager lives beside this view, under the parent object, and is kept for
         // FloorEvent.
         _eventManager = this.Create<EventManager>(transform.parent.gameObject, _eventManagerPrefab);

         // ゲームパッドイベント
         EventDelegate.Add(_gamePad.onAtk, () => StartCoroutine(Attack()));
         // The handlers only start coroutines. Attack, ArrowShot and Steps check PassTurn and
         // MenuOpen themselves, so pressing a button mid-turn does nothing.
         EventDelegate.Add(_gamePad.onAtk2, () => StartCoroutine(ArrowShot()));
         EventDelegate.Add(_gamePad.onSteps, () => StartCoroutine(Steps()));
         EventDelegate.Add(_gamePad.onNormal, Normal);
         // A null direction, such as when the stick is released, is ignored, and so is any input
         // while the menu is open. Only the facing changes; walking is done by Update from the
         // gamepad cursor.
         _directionPad.onJoyStick += (Direction? d) =>
         {
            if (d.HasValue && DungeonModel.MenuOpen == false)
            {
               DungeonModel.CurrentDirection = d.Value;
               _characterView.ChangeDirection(d.Value);
            }
         };

         // ダメージ表示を用意する
         for (int i = 0; i < 3; i++)
         {
            // Exactly three pop-ups are kept, and ShowDamagePopup reuses them in turn.
            var view = this.Create<DamagePopUpView>(_damagePopUpPrefab);
            _damagePopUps.Add(view);
         }

         // ミニマップコントロールのイベント
         EventDelegate.Add(_minimapControlButton.onClick, () =>
         {
            // The button only toggles the minimap's display state; game state is untouched.
            _minimap.StateControl();
         });

         // If both branches below leave floor null, the last else in Start generates a whole floor
         // from the dungeon's own room settings.
         FloorModel floor = null;
         // チュートリアルとかの復帰処理
         if (PlayManager.PlayingData.DungeonRestoreInfo != null)
         {
            var restoreInfo = PlayManager.PlayingData.DungeonRestoreInfo;
            DungeonModel = new DungeonPlayModel(restoreInfo.DungeonSource);
            DungeonModel.Player = PlayManager.PlayingData.PlayerModel;
            // CurrentHp is set on the DungeonPlayModel type rather than on the instance, so every
            // use in this class reads that one value.
            DungeonPlayModel.CurrentHp = restoreInfo.Hp;
            DungeonModel.CurrentStamina = restoreInfo.Stamina;
            DungeonModel.CurrentFloorIndex = restoreInfo.CurrentFloorIndex;
            // Marks the run as resumed, so the saved layout is kept and floor events are not
            // replayed.
            isRestore = true;
            // With ForceNextFloor the run moves on one floor at once. A null nextFloor means no
            // floor follows, and the run is treated as cleared.
            if (restoreInfo.ForceNextFloor)
            {
               var res = DungeonModel.NextFloor();
               if (res.nextFloor != null)
               {
                  SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(SoundEffect.Stairs);
                  floor = res.nextFloor;
               }
               else
               {
                  // The menu still starts on the saved floor, and the clear message plays as for a
                  // clear played through.
                  DungeonModel.CurrentFloor = restoreInfo.CurrentFloor;
                  // isRestore is cleared here because FloorEvent plays nothing while it is true,
                  // and DungeonClear sends its message through FloorEvent. The return skips the
                  // rest of Start, so no floor is built and no menu item events are wired.
                  _menuView.DungeonModel = DungeonModel;
                  isRestore = false;
                  StartCoroutine(DungeonClear());
                  return;
               }
            }
            else
            {
               // Without a forced advance, the saved floor itself is rebuilt.
               floor = restoreInfo.CurrentFloor;
            }
         }
         else
         {
            // A fresh run starts with full HP, stamina 100 and the first entry of DungeonFloors at
            // index 0.
            DungeonModel = new DungeonPlayModel(PlayManager.PlayingData.EntryDungeonModel);
            DungeonModel.Player = PlayManager.PlayingData.PlayerModel;
            DungeonPlayModel.CurrentHp = DungeonModel.Player.HpMax;
            DungeonModel.CurrentStamina = 100;
            DungeonModel.CurrentFloorIndex = 0;
            floor = DungeonModel.DungeonSource.DungeonFloors.ElementAt(0);
         }

         _characterView.MakeCharacter(PlayManager.ProjectData.Character.Graphic);
         _statusView.SetHp(DungeonPlayModel.CurrentHp, DungeonModel.Player.HpMax);
         _statusView.SetLevel(DungeonModel.Player.Level);
         _statusView.Stamina = DungeonModel.CurrentStamina;
         _statusView.Level = DungeonModel.Player.Level;

         // ユーザーデバッグダイアログの値変更による再描画処理
         if (PlayManager.IsPlaying)
         {
            // Found by its object name. Whenever the debug dialog changes values, the level
            // display is refreshed and HP is refilled to the player's maximum.
            var dialog = GameObject.Find("UserDebugDialog").GetComponent<UserDebugDialogView>();
            dialog.onDebugUpdate = () =>
            {
               _statusView.SetLevel(PlayManager.PlayingData.PlayerModel.Level);
               DungeonPlayModel.CurrentHp = PlayManager.PlayingData.PlayerModel.HpMax;
               _statusView.SetHp(PlayManager.PlayingData.PlayerModel.HpMax,
                         PlayManager.PlayingData.PlayerModel.HpMax);
            };
         }

         // The menu gets the dungeon's rules and the same model instance that this view uses.
         _menuView.SetRule(DungeonModel.DungeonSource);
         _menuView.DungeonModel = DungeonModel;

         // These two handlers keep MenuOpen in step with the menu. Update, the joystick, Attack,
         // ArrowShot and Steps all read that flag.
         EventDelegate.Add(_menuView.OnShow, () => { DungeonModel.MenuOpen = true; });
         EventDelegate.Add(_menuView.OnHide, () => { DungeonModel.MenuOpen = false; });

         // The model applies the item before the coroutine starts. UseItem only shows the results
         // and passes the turn.
         EventDelegate.Add(_menuView.OnUseItem, () =>
         {
            var results = DungeonModel.UseItem(_menuView.SelectedItem);
            StartCoroutine(UseItem(results));
         });

         // PutItem updates the model, and a new floor item is then placed on a fresh Position.
         // That Position copies x and y, so the dropped item does not follow the player's later
         // moves.
         EventDelegate.Add(_menuView.OnPutItem, () =>
         {
            DungeonModel.PutItem(_menuView.SelectedItem);

            SetItem(new DungeonItemModel(_menuView.SelectedItem), new Position(DungeonModel.CurrentPosition.x, DungeonModel.CurrentPosition.y));
         });

         // The menu is hidden before the throw is animated. The selected item is passed in when
         // the coroutine starts.
         EventDelegate.Add(_menuView.OnThrowItem, () =>
         {
            _menuView.Hide();

            DungeonModel.ThrowItem(_menuView.SelectedItem);
            StartCoroutine(ThrowItem(_menuView.SelectedItem));
         });

         EventDelegate.Add(_menuView.OnEscapeDungeon, () => { StartCoroutine(EscapeIterator()); });
         EventDelegate.Add(_menuView.OnSearchFoot, () => { StartCoroutine(SearchFootIterator()); });

         var save = DungeonModel.DungeonSource.Save;
         // Saving at the stairs is offered when the dungeon allows it either only at stairs or
         // always; escape is decided the same way below.
         bool saveFlag = save == Allow.Stairs || save == Allow.Always;

         var escape = DungeonModel.DungeonSource.Escape;
         bool escapeFlag = escape == Allow.Stairs || escape == Allow.Always;

         _confirmNextFloorDialog.SetRule(saveFlag, escapeFlag);

         if (floor != null)
         {
            // Random floors get a new layout on every entry, but a restored run keeps its saved
            // layout. The generated data is copied into the same FloorModel that BuildFloor
            // receives.
            if (floor.MakeMode == FloorMakeMode.Random && isRestore == false)
            {
               FloorModel make;
               try
               {
                  make = AutoMakeDungeon.MakeDungeon(floor.RoomNumMin, floor.RoomNumMax,
                                               floor.RoomSizeMin, floor.RoomSizeMax);
               }
               catch (MeshOverException)
               {
                  // 投げやり調整処置
                  if (floor.RoomNumMin * floor.RoomNumMax >
                       floor.RoomSizeMin * floor.RoomSizeMax)
                  {
                     floor.RoomNumMin = 20;
                     floor.RoomNumMax = 30;
                     floor.RoomSizeMin = 6;
                     floor.RoomSizeMax = 12;
                  }
                  else
                  {
                     floor.RoomNumMin = 6;
                     floor.RoomNumMax = 12;
                     floor.RoomSizeMin = 10;
                     floor.RoomSizeMax = 15;
                  }
                  make = AutoMakeDungeon.MakeDungeon(floor.RoomNumMin, floor.RoomNumMax,
                                               floor.RoomSizeMin, floor.RoomSizeMax);
               }
               floor.Map = make.Map;
               floor.Object = make.Object;
               floor.InitialPosition = make.InitialPosition;
               floor.RoomInfos = make.RoomInfos;
               floor.FloorWidth = make.FloorWidth;
               floor.FloorHeight = make.FloorHeight;
            }
         }
         else
         {
            // No floor model was found, so the whole floor is generated from the room settings on
            // the dungeon source.
            var src = DungeonModel.DungeonSource;
            floor = AutoMakeDungeon.MakeDungeon(src.RoomNumMin, src.RoomNumMax,
                                          src.RoomSizeMin, src.RoomSizeMax);
         }

         // BuildFloor runs as a coroutine, so Start returns before the floor is finished.
         StartCoroutine(BuildFloor(floor));
      }

      /// <summary>
      /// Clearing IsMonsterHouse on the first flagged room means the entry check in Update fires
      /// only once per house. The message is shown only after the flag is cleared.
      /// </summary>
      private void ShowMonsterHouse()
      {
         var house = DungeonModel.CurrentFloor.RoomInfos.FirstOrDefault(x => x.IsMonsterHouse);
         if (house != null)
         {
            house.IsMonsterHouse = false;
         }

         _messageWindow.AddText(UILocalize.GetLocalizedString("Play_Dungeon_Monster_House"));
      }

      /// <summary>
      /// The monster-house chance comes from the floor itself. The dungeon-wide rule replaces it on
      /// every MonsterHouseFloor-th floor, counted from 1: with MonsterHouseFloor 5, floor indexes
      /// 4 and 9 qualify. Next(0,100) yields 0..99, so a probability of 30 gives a 30% chance.
      /// </summary>
      private void CreateMonster(FloorModel floor, List<Position> reservePos)
      {
         // モンスターハウスの知らせ
         bool showMonsterHouse = floor.MonsterHouseProbability > 0;
         int probability = floor.MonsterHouseProbability;
         if (DungeonModel.DungeonSource.MonsterHouseFloor != 0
             && DungeonModel.DungeonSource.MonsterHouseProbability > 0
             && (DungeonModel.CurrentFloorIndex + 1) % DungeonModel.DungeonSource.MonsterHouseFloor == 0)
         {
            showMonsterHouse = true;
            probability = DungeonModel.DungeonSource.MonsterHouseProbability;
         }
         if (showMonsterHouse && Ex.Random().Next(0, 100) < probability)
         {
            // Ordering by new GUIDs shuffles the non-empty rooms, and the first one becomes the
            // house. ElementAt(0) throws if every room is empty.
            var makeRooms = floor.RoomInfos.Where(x => x.Empty == false).OrderBy(x => Guid.NewGuid());
            AutoMakeDungeon.RoomInfo info = makeRooms.ElementAt(0);
            info.IsMonsterHouse = true;
         }

         foreach (AutoMakeDungeon.RoomInfo info in floor.RoomInfos)
         {
            // Each room normally gets one attempt, or two when the Define roll succeeds. A monster
            // house gets Width*Height/3+1 attempts instead, for example 6*4/3+1 = 9, and every one
            // of them succeeds because p is 100.
            int max = 1;
            if (Ex.Random().Next(0, 100) < Define.ProbabilityOccurrenceMonsterDouble)
            {
               max = 2;
            }
            if (info.IsMonsterHouse)
            {
               max = info.Width * info.Height / 3 + 1;
            }
            for (int i = 0; i < max; i++)
            {
               // Empty rooms get no monsters; the loop still runs but skips every attempt.
               if (info.Empty)
               {
                  continue;
               }

               int p = info.IsMonsterHouse ? 100 : Define.ProbabilityOccurrenceMonster;
               if (Ex.Random().Next(0, 100) < p)
               {
                  var monsView = _dungeonView.Create<MonsterView>(_monsterPrefab);

                  // Next excludes its upper bound, so x runs StartX..EndX-1 and y runs
                  // StartY+1..EndY. That y is then flipped: with FloorHeight 40 and StartY..EndY
                  // 10..15, the map y is 29 down to 25.
                  int x = Ex.Random().Next(info.StartX, info.EndX);
                  int y = Ex.Random().Next(info.StartY + 1, info.EndY + 1); // 座標軸が下になる
                  var pos = new Position(x, floor.FloorHeight - y);

                  // The tile is re-rolled up to 10 times while it collides with a reserved tile.
                  // After the tenth re-roll the last roll is used as it is, even if it still
                  // collides.
                  int count = 10;
                  while (reservePos.Any(a => a.Equal(pos)))
                  {
                     x = Ex.Random().Next(info.StartX, info.EndX);
                     y = Ex.Random().Next(info.StartY + 1, info.EndY + 1); // 座標軸が下になる
                     pos = new Position(x, floor.FloorHeight - y);
                     count--;
                     if (count == 0)
                     {
                        break;
                     }
                  }

                  // The tile is reserved before the model is made, so later monsters and callers
                  // that share reservePos avoid it.
                  reservePos.Add(pos);
                  DungeonMonsterModel mons = DungeonModel.DetermineMonster();
                  mons.View = monsView;
                  monsView.MakeCharacter(mons.OriginalModel.Graphic);
                  // The second argument tells SetPosition whether the monster stands higher on the
                  // map than the player.
                  mons.SetPosition(pos, pos.y > DungeonModel.CurrentPosition.y);
                  DungeonModel.Monsters.Add(mons);
               }
            }
         }

         // Monster positions reach the minimap only after every room has been filled.
         _minimap.ApplyMonsterPosition(DungeonModel.Monsters);
      }

      /// <summary>
      /// All bosses are placed in one shuffled non-empty room, one per id in SpawnMonsterIds. Each
      /// id is looked up in ProjectData.Monster, and the boss faces down with full HP. An id that
      /// is not found leaves monsModel null, and reading HpMax then throws.
      /// </summary>
      private void CreateBossMonster(FloorModel floor, List<Position> reservePos)
      {
         AutoMakeDungeon.RoomInfo info = floor.RoomInfos.Where(x => x.Empty == false)
                              .OrderBy(x => Guid.NewGuid()).ElementAt(0);

         foreach (int monsNum in floor.SpawnMonsterIds)
         {
            var monsView = _dungeonView.Create<MonsterView>(_monsterPrefab);

            int x = Ex.Random().Next(info.StartX, info.EndX);
            int y = Ex.Random().Next(info.StartY + 1, info.EndY + 1); // 座標軸が下になる
            var pos = new Position(x, floor.FloorHeight - y);

            // This is the same retry rule as in CreateMonster: up to 10 re-rolls, after which the
            // last roll is kept.
            int count = 10;
            while (reservePos.Any(a => a.Equal(pos)))
            {
               x = Ex.Random().Next(info.StartX, info.EndX);
               y = Ex.Random().Next(info.StartY + 1, info.EndY + 1); // 座標軸が下になる
               pos = new Position(x, floor.FloorHeight - y);
               count--;
               if (count == 0)
               {
                  break;
               }
            }

            reservePos.Add(pos);
            MonsterModel monsModel = PlayManager.ProjectData.Monster.FirstOrDefault(
               monster => monster.Id == monsNum);
            var mons = new DungeonMonsterModel()
            {
               OriginalModel = monsModel,
               Direction = Direction.Down,
               CurrentHp = monsModel.HpMax
            };
            mons.View = monsView;
            monsView.MakeCharacter(mons.OriginalModel.Graphic);
            mons.SetPosition(pos, pos.y > DungeonModel.CurrentPosition.y);
            DungeonModel.Monsters.Add(mons);
         }
      }

      /// <summary>
      /// The event hashes already run on this floor are kept per floor index in the clear info. A
      /// listed event runs if its hash is new, or if it is recorded but marked
      /// NumberOfExecution.Many. New hashes are added after that choice, so an event runs on its
      /// first visit either way.
      /// </summary>
      private IEnumerator FloorEvent(List<EventModel> events)
      {
         DungeonClearInfo clearInfo = DungeonModel.ClearInfo();

         // DigestedEventFlag needs an entry for the current floor index, or ElementAt throws.
         var digestedEventFlag = clearInfo.DigestedEventFlag.ElementAt(DungeonModel.CurrentFloorIndex);

         var executeEvent = new List<EventModel>();
         foreach (var e in events)
         {
            if (digestedEventFlag.Any(x => x == e.Hash))
            {
               if (e.NumberOfExecution == NumberOfExecution.Many)
               {
                  executeEvent.Add(e);
               }
            }
            else
            {
               executeEvent.Add(e);
            }

            if (digestedEventFlag.Any(x => x == e.Hash) == false)
            {
               digestedEventFlag.Add(e.Hash);
            }
         }

         // The check uses the full event list, not executeEvent, so when every event has already
         // been consumed, EventProcess still receives an empty list. While isRestore is set,
         // nothing plays, but hashes are still recorded.
         if (events.Count != 0 && isRestore == false)
         {
            yield return new WaitForSeconds(0.3f);
            yield return _eventManager.EventProcess(executeEvent);
            yield return new WaitForSeconds(0.3f);
         }

         yield break;
      }

      // アイテムを生成する
      private void SetItem(DungeonItemModel item, Position pos,
                     int? iconId = default(int?))
      {
         var itemView = _dungeonView.Create<DungeonItemView>(_itemPrefab);
         item.View = itemView;
         item.SetPosition(pos);
         item.MakeItem(iconId.HasValue ? iconId.Value : item.OriginalModel.IconId);
         DungeonModel.Items.Add(item);

         _minimap.ApplyItemPosition(DungeonModel.Items);
      }

      // トラップを生成する
      private void SetTrap(DungeonTrapModel t, Position pos)
      {
         var trapView = _dungeonView.Create<DungeonTrapView>(_trapPrefab);
         t.View = trapView;
         t.SetPosition(pos);
         t.MakeTrap();
         DungeonModel.Traps.Add(t);
      }

      /// <summary>
      /// Counts how often c occurs by removing it and comparing lengths: "a,b,c" with ',' gives 5 −
      /// 3 = 2.
      /// </summary>
      private int CountChar(string s, char c)
      {
         return s.Length - s.Replace(c.ToString(), string.Empty).Length;
      }

      /// <summary>
      /// The walking turn. Movement is refused while events are running, a turn is in progress or
      /// the menu is open, and the same frame's input is dropped while the map is still scrolling.
      /// </summary>
      private void Update()
      {
         if (_eventEnd == false)
         {
            return;
         }
         
         //Gamepad
         if (_gamePad.CursorPressed == true
             && DungeonModel.PassTurn == false
             && DungeonModel.MenuOpen == false)
         {
            // PassTurn is left unchanged here, so the held cursor retries on the next frame once
            // the scroll ends.
            if (_dungeonView.IsScrolling)
            {
               return;
            }

            DungeonModel.CurrentDirection = _gamePad.CurrentDirection;
            _characterView.ChangeDirection(DungeonModel.CurrentDirection);

            // A blocked move still turns the player to face the pressed direction, but no turn
            // passes.
            if (DungeonModel.MoveDetermination() == false)
            {
               return;
            }

            // PassTurn is set before the coroutine starts, so the next frames cannot start a
            // second move. TurnControll clears it at its end.
            DungeonModel.PassTurn = true;

            DungeonModel.CurrentPosition.Apply(DungeonModel.CurrentDirection);
            _minimap.ApplyPlayerPosition(DungeonModel.CurrentPosition);

            float duration = 0.2f;
            // A diagonal step covers about √2 times the distance, and 0.2 × 1.414 ≈ 0.28, so the
            // scroll keeps roughly the same speed.
            if (DungeonModel.CurrentDirection == Direction.UpLeft ||
                DungeonModel.CurrentDirection == Direction.UpRight ||
                DungeonModel.CurrentDirection == Direction.DownLeft ||
                DungeonModel.CurrentDirection == Direction.DownRight)
            {
               duration = 0.28f;
            }

            _dungeonView.ScrollView(DungeonModel.CurrentPosition, duration);

            // モンスターハウスへの侵入確認
            bool intoMonsterHouse = false;
            var house = DungeonModel.CurrentFloor.RoomInfos.FirstOrDefault(x => x.IsMonsterHouse);
            if (house != null)
            {
               // Room bounds are in generator rows and are flipped here. With FloorHeight 40 and
               // StartY..EndY 10..15, y 24..29 counts as inside, which covers the rows 25..29
               // where CreateMonster places house monsters. x is inclusive of both StartX and
               // EndX.
               if (house.StartX <= DungeonModel.CurrentPosition.x &&
                    DungeonModel.CurrentPosition.x <= house.EndX &&
                    DungeonModel.CurrentFloor.FloorHeight - house.EndY - 1 <= DungeonModel.CurrentPosition.y &&
                    DungeonModel.CurrentPosition.y < DungeonModel.CurrentFloor.FloorHeight - house.StartY)
               {
                  ShowMonsterHouse();
                  // On the step that reveals a house, TurnControll skips the monsters' Turn.
                  intoMonsterHouse = true;
               }
            }

            Darken();
            StartCoroutine(TurnControll(intoMonsterHouse));
         }
      }

      /// <summary>
      /// Each turn runs in a fixed order: pick up items, trigger traps, let monsters act, offer the
      /// stairs, then roll for new spawns. The one-frame wait comes before PassTurn is released, so
      /// Update cannot start a move in the same frame.
      /// </summary>
      private IEnumerator TurnControll(bool intoMonsterHouse = false)
      {
         yield return StartCoroutine(ItemGet());
         yield return StartCoroutine(TakeTrap());
         if (intoMonsterHouse == false)
         {
            yield return StartCoroutine(Turn());
         }
         yield return StartCoroutine(Stair());

         SpawnNewMonster();

         yield return null;

         DungeonModel.PassTurn = false;
      }

      /// <summary>
      /// Only dungeons with PassageDarken fade the panel. It goes fully dark in passages and clear
      /// in rooms; any other PassageCondition leaves the current alpha as it is.
      /// </summary>
      private void Darken()
      {
         if (DungeonModel.DungeonSource.PassageDarken == false)
         {
            return;
         }

         if (DungeonModel.IsPassage() == DungeonPlayModel.PassageCondition.Passage)
         {
            TweenAlpha.Begin(_darkenPanel.gameObject, 0.2f, 1);
         }
         else if (DungeonModel.IsPassage() == DungeonPlayModel.PassageCondition.Room)
         {
            TweenAlpha.Begin(_darkenPanel.gameObject, 0.2f, 0);
         }
      }

      /// <summary>
      /// Runs only when the player stands on the stairs. On a boss floor the dialog stays hidden
      /// until every monster is gone.
      /// </summary>
      private IEnumerator Stair()
      {
         if (DungeonModel.CurrentPosition.Equal(DungeonModel.StairsPosition))
         {
            if (DungeonModel.CurrentFloor.Boss && DungeonModel.Monsters.Count > 0)
            {
               yield break;
            }
            yield return new WaitForSeconds(0.2f);

            TweenAlpha.Begin(_confirmNextFloorDialog.gameObject, 0.1f, 1);
            yield return _confirmNextFloorDialog.AwaitResponse();
            TweenAlpha.Begin(_confirmNextFloorDialog.gameObject, 0.1f, 0);

            if (_confirmNextFloorDialog.Response == ConfirmNextFloorDialogResponse.Next)
            {
               _showStairs = false;
               yield return StartCoroutine(GoNextFloor());
            }
            if (_confirmNextFloorDialog.Response == ConfirmNextFloorDialogResponse.Save)
            {
               // The callback starts GoNextFloor without waiting on it, so Stair, and with it
               // TurnControll, can finish before the floor changes.
               yield return StartCoroutine(_menuView.SaveConfirmIterator(true, () =>
               {
                  StartCoroutine(GoNextFloor());
               }));
            }
            if (_confirmNextFloorDialog.Response == ConfirmNextFloorDialogResponse.Escape)
            {
               // If the confirmation is declined, nothing happens and the player stays on the
               // stairs.
               AlertView al = CommonAlertViewModel.ShowMessageDouble(gameObject, _alertView, null,
                                     UILocalize.GetLocalizedString("Dungeon_Escape_Confirm"));
               yield return al.AwaitResponse();
               if (al.Response == true)
               {
                  yield return StartCoroutine(EscapeIterator());
                  yield break;
               }
            }
         }
      }

      /// <summary>
      /// Used by the pitfall trap. It fades out, turns the player down and rebuilds the floor from
      /// PrevFloor, without playing exit events and without touching _eventEnd.
      /// </summary>
      private IEnumerator GoPrevFloor()
      {
         yield return _fadeInOutScreen.FadeOutScreen();
         // 主人公の向きを下に
         DungeonModel.CurrentDirection = Direction.Down;
         _characterView.ChangeDirection(DungeonModel.CurrentDirection);
         yield return new WaitForSeconds(1f);

         // フロアの読み込み
         yield return StartCoroutine(BuildFloor(DungeonModel.PrevFloor()));
         yield return _fadeInOutScreen.FadeInScreen();
      }

      /// <summary>
      /// Exit events play before NextFloor is called, so they are read and recorded against the
      /// floor being left.
      /// </summary>
      private IEnumerator GoNextFloor()
      {
         yield return _fadeInOutScreen.FadeOutScreen();
         // 主人公の向きを下に
         DungeonModel.CurrentDirection = Direction.Down;
         _characterView.ChangeDirection(DungeonModel.CurrentDirection);
         // Blocks Update's walking until the new floor is ready.
         _eventEnd = false;


         if (DungeonModel.CurrentFloor.FloorEvents != null)
         {
            var exitEvents = DungeonModel.CurrentFloor.FloorEvents.Where(x =>
                x.EventTiming == EventTiming.ExitFloor).ToList();
            yield return StartCoroutine(FloorEvent(exitEvents));
         }

         FloorResult res = DungeonModel.NextFloor();
         if (res.nextFloor != null)
         {
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(SoundEffect.Stairs);
            yield return new WaitForSeconds(1f);
            
            yield return StartCoroutine(BuildFloor(res.nextFloor));
            yield return _fadeInOutScreen.FadeInScreen();
         }
         else
         {
            // When no floor follows, the clear sequence runs. The screen is not faded back in on
            // this branch before the scene changes.
            yield return StartCoroutine(DungeonClear());
         }
      }

      /// <summary>
      /// The clear text is a single message event formatted with the dungeon name and played
      /// through FloorEvent. It therefore uses the same event manager and obeys isRestore. After
      /// that the run ends through EscapeIterator.
      /// </summary>
      private IEnumerator DungeonClear()
      {
         yield return new WaitForSeconds(1);

         var endMessage = new List<EventModel>();
         var mes = new EventModel()
         {
            Command = new Command()
            {
               Name = CommandName.Message,
               Message = new Event_Message()
               {
                  Text = string.Format(UILocalize.GetLocalizedString("Play_Dungeon_Clear"), DungeonModel.DungeonSource.DungeonName),
               }
            }
         };
         endMessage.Add(mes);
         yield return StartCoroutine(FloorEvent(endMessage));
         yield return new WaitForSeconds(0.4f);

         yield return StartCoroutine(EscapeIterator());
      }

      /// <summary>
      /// An attack always passes a turn, even into empty air. The effect and damage apply only when
      /// a monster is faced, and a faced trap is revealed either way.
      /// </summary>
      private IEnumerator Attack()
      {
         if (DungeonModel.PassTurn || DungeonModel.MenuOpen)
         {
            yield break;
         }

         DungeonModel.PassTurn = true;
         _characterView.AttackMotion(0.2f);
         DungeonMonsterModel mons = DungeonModel.IsFacingMonster();
         if (mons != null)
         {
            // This looks up the inventory entry matching EquippedWeaponId. With nothing matching,
            // weapon is null, and that null is what GetEffect receives.
            InventoryItemModel weapon =
               PlayManager.PlayingData.Inventory.FirstOrDefault(
                  x => x.UniqueId == DungeonModel.Player.EquippedWeaponId);

            EffectUVPanel effectView = _effectViews[_effectIndex];
            // The effect panels are used round-robin. With 3 panels the index goes 0, 1, 2, 0.
            _effectIndex = (_effectIndex + 1) % _effectViews.Count;
            Vector3 pos = effectView.Play(DungeonModel.CurrentDirection,
                                           EffectIdList.GetEffect(weapon));

            BattleResult damageModel = DungeonModel.Attack(mons);
            ShowBattleResult(damageModel, mons, pos);
         }

         DungeonTrapModel trap = DungeonModel.IsFacingTrap();
         if (trap != null)
         {
            trap.View.ShowTrap();
         }

         yield return new WaitForSeconds(DungeonModel.TurnDelay);
         yield return StartCoroutine(Turn());
         DungeonModel.PassTurn = false;
      }

      /// <summary>
      /// Fails without passing a turn when ConsumedArrow finds no arrow. Otherwise the arrow flies
      /// up to 10 tiles, and the animation waits for the distance Throwing reports.
      /// </summary>
      private IEnumerator ArrowShot()
      {
         if (DungeonModel.PassTurn || DungeonModel.MenuOpen)
         {
            yield break;
         }

         InventoryItemModel arrow = DungeonModel.ConsumedArrow();

         if (arrow == null)
         {
            _messageWindow.AddText(UILocalize.GetLocalizedString("Game_Arrow_None"));
            yield break;
         }

         DungeonModel.PassTurn = true;
         _characterView.ArrowMotion(0.15f);
         SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(SoundEffect.Whip);
         _messageWindow.AddText(string.Format(UILocalize.GetLocalizedString("Game_Arrow_Shot"), arrow.Name));

         int reached = 0;
         var pos = new Position(DungeonModel.CurrentPosition);
         // Throwing moves pos to where the arrow stops: the monster's tile on a hit, otherwise the
         // last passable tile.
         DungeonMonsterModel hitMons = Throwing(10, pos, out reached);
         yield return _arrowAnimationView.Shoot(DungeonModel.CurrentDirection, reached);

         bool miss = false;
         if (hitMons != null)
         {
            Vector3 monsPos = hitMons.View.transform.localPosition;
            Vector3 rootPos = _dungeonView.transform.localPosition;
            Vector3 posCalc = monsPos + rootPos;
            // The effect is offset by 20 and 10 from the monster's map-relative position.
            Vector3 effectPos = new Vector3(posCalc.x + 20, posCalc.y + 10, posCalc.z);
            EffectUVPanel effectView = _effectViews[_effectIndex];
            _effectIndex = (_effectIndex + 1) % _effectViews.Count;
            Vector3 tarPos = effectView.Play(DungeonModel.CurrentDirection,
                                                    EffectIdList.GetEffect(
                                                       arrow.Item.EffectId ?? 0), effectPos);
            BattleResult damageModel = DungeonModel.ShotArrowToMonster(hitMons, arrow.Item);
            ShowBattleResult(damageModel, hitMons, tarPos);
            miss = damageModel.Miss;
         }
         // On a miss or when nothing is hit, a single arrow is dropped at pos. After a miss, pos
         // is the monster's own tile.
         if (hitMons == null || miss == true)
         {
            // 命中しなかった場合の矢の生成
            _messageWindow.AddText(string.Format(UILocalize.GetLocalizedString("Game_Arrow_Fell"),
                                                 arrow.Name));

            var dataModel = new DungeonItemModel(arrow); 
            dataModel.Number = 1;
            var itemView = _dungeonView.Create<DungeonItemView>(_itemPrefab);
            dataModel.View = itemView;
            dataModel.SetPosition(pos);
            dataModel.MakeItem();
            DungeonModel.Items.Add(dataModel);
         }

         yield return new WaitForSeconds(DungeonModel.TurnDelay);
         yield return StartCoroutine(Turn());
         DungeonModel.PassTurn = false;
      }

      /// <summary>
      /// Waits a turn in place: two short walk animations 0.08 s apart, then Turn.
      /// </summary>
      private IEnumerator Steps()
      {
         if (DungeonModel.PassTurn || DungeonModel.MenuOpen)
         {
            yield break;
         }

         DungeonModel.PassTurn = true;
         _characterView.Walk(0.08f);

         yield return new WaitForSeconds(0.08f);
         _characterView.Walk(0.08f);

         yield return StartCoroutine(Turn());
         DungeonModel.PassTurn = false;
      }

      /// <summary>
      /// Shows the outcome of any hit on a monster: drops, flash, messages, a damage pop-up 60
      /// units to the right of pos, and a level-up when earned.
      /// </summary>
      private void ShowBattleResult(BattleResult damageModel, DungeonMonsterModel mons, Vector3 pos)
      {
         if (damageModel.IsDeath == true)
         {
            // モンスターのドロップ
            mons.View.DeadAnimation();
            bool drop = false;
            // An item drop needs a DropItemId, a roll under DropRate and a matching ItemModel.
            // Gold is rolled only when no item dropped.
            if (mons.OriginalModel.DropItemId != null)
            {
               int p = Ex.Random().Next(0, 100);
               if (p < mons.OriginalModel.DropRate)
               {
                  ItemModel item = PlayManager.ProjectData.Item.FirstOrDefault(
                     x => x.Id == mons.OriginalModel.DropItemId);
                  if (item != null)
                  {
                     var dim = new DungeonItemModel()
                     {
                        OriginalModel = item,
                     };

                     SetItem(dim, mons.CurrentPosition);
                     drop = true;
                  }
               }
            }

            // アイテムなしドロップ
            if (!drop && mons.OriginalModel.DropGoldAmount > 0)
            {
               int p = Ex.Random().Next(0, 100);
               if (p < mons.OriginalModel.DropGoldRate)
               {
                  // ratio is 9.5 to just under 10.5, so the gold is 95–105% of DropGoldAmount,
                  // truncated. For example, 100 × 9.73 / 10 = 97.3, which gives 97.
                  double ratio = 9.5 + Ex.Random().NextDouble();
                  double sum = (mons.OriginalModel.DropGoldAmount * ratio) / 10;

                  var dim = new DungeonItemModel((int)sum);
                  SetItem(dim, mons.CurrentPosition, 9);
               }
            }
         }

         if (damageModel.Damage > 0)
         {
            mons.View.FlashAnimation();
         }

         foreach (string m in damageModel.Messages)
         {
            _messageWindow.AddText(m);
         }

         ShowDamagePopup(new Vector3(pos.x + 60, pos.y, pos.z), damageModel.Damage, PopupType.Damage);

         // レベルアップ処理
         if (damageModel.IsLevelUp == true)
         {
            // Started without waiting, so the level-up shows 0.6 s later while the current action
            // goes on.
            StartCoroutine(PlayerLevelUp());
         }
      }

      /// <summary>
      /// The HP bar is drawn full at the new HpMax for both values.
      /// </summary>
      private IEnumerator PlayerLevelUp()
      {
         yield return new WaitForSeconds(0.6f);
         _messageWindow.AddText(string.Format(UILocalize.GetLocalizedString("Game_LevelUp_Message"),
                                              DungeonModel.Player.Level));

         _statusView.Level = DungeonModel.Player.Level;
         _statusView.SetHp(DungeonModel.Player.HpMax, DungeonModel.Player.HpMax);

         SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(PlayManager.ProjectData.System.Se_Level);
         _levelUpAnimation.Play();
         _characterView.ChangeDirection(Direction.Down);
         _characterView.LevelUpAnimation();

         yield return new WaitForSeconds(0.6f);
      }

      /// <summary>
      /// Picks up every item on the player's tile, pausing 0.15 s for each. Removal is done after
      /// the loop because changing Items inside the foreach would throw.
      /// </summary>
      private IEnumerator ItemGet(bool noMessage = false)
      {
         var delItems = new List<DungeonItemModel>();
         foreach (DungeonItemModel item in DungeonModel.Items)
         {
            if (item.CurrentPosition.Equal(DungeonModel.CurrentPosition))
            {
               yield return new WaitForSeconds(0.15f);

               var result = DungeonModel.GetItem(item);
               // canGet means GetItem did not fail. With noMessage set, failure
               // messages are hidden and only successful pick-ups are reported.
               bool canGet = !result.IsFail;
               if (canGet)
               {
                  Destroy(item.View.gameObject);
                  delItems.Add(item);
               }
               if (noMessage == false || canGet == true)
               {
                  _messageWindow.AddText(result.Message);
               }
            }
         }

         foreach (var delItem in delItems)
         {
            DungeonModel.Items.Remove(delItem);
         }

         _minimap.ApplyItemPosition(DungeonModel.Items);
      }

      /// <summary>
      /// Triggers each trap on the player's tile. Pop-ups appear at the fixed position (0,120,0)
      /// above the player, and the kind of pop-up and flash depends on the trap type.
      /// </summary>
      private IEnumerator TakeTrap()
      {
         foreach (DungeonTrapModel trap in DungeonModel.Traps)
         {
            if (trap.CurrentPosition.Equal(DungeonModel.CurrentPosition))
            {
               yield return new WaitForSeconds(0.15f);
               TrapResult res = DungeonModel.TakeTrap(trap.Type);
               foreach (string mes in res.Messages)
               {
                  _messageWindow.AddText(mes);
               }

               if (trap.Type == TrapType.Arrow || trap.Type == TrapType.Damage)
               {
                  ShowDamagePopup(new Vector3(0, 120, 0), res.Damage, PopupType.Damage);
                  _characterView.FlashAnimation();
                  if (trap.Type == TrapType.Arrow)
                  {
                     _arrowTrapAnimation.Play();
                  }
               }

               if (trap.Type == TrapType.FullRecovery)
               {
                  ShowDamagePopup(new Vector3(0, 120, 0), res.Damage, PopupType.Heal);
                  _characterView.FlashAnimation();
               }

               if (trap.Type == TrapType.ForgetMap)
               {
                  _minimap.Reset(DungeonModel.CurrentPosition);
               }

               if (trap.Type == TrapType.ReleaseAllMap)
               {
                  _minimap.ReleaseAll(DungeonModel.CurrentPosition);
               }

               if (trap.Type == TrapType.Satiety)
               {
                  ShowDamagePopup(new Vector3(0, 120, 0), res.Damage, PopupType.Stamina);
                  _characterView.FlashAnimation();
               }

               if (trap.Type == TrapType.Hungry)
               {
                  ShowDamagePopup(new Vector3(0, 120, 0), res.Damage, PopupType.StaminaDamage);
                  _characterView.FlashAnimation();
               }

               if (trap.Type == TrapType.Pitfall)
               {
                  yield return new WaitForSeconds(0.5f);
                  // Started without waiting, so the loop goes on to the HP refresh and trap reveal
                  // while the fall plays.
                  StartCoroutine(GoPrevFloor());
               }
               if (trap.Type == TrapType.Warp)
               {
                  yield return new WaitForSeconds(0.4f);

                  // Jumps the view with no animation to DungeonModel.CurrentPosition, so any
                  // position change made by TakeTrap is shown.
                  _dungeonView.ScrollView(DungeonModel.CurrentPosition, 0f);
                  yield return new WaitForSeconds(0.3f);
               }

               _statusView.SetHp(DungeonPlayModel.CurrentHp, DungeonModel.Player.HpMax);
               trap.View.ShowTrap();
               yield return new WaitForSeconds(0.5f);

               // On death the game-over sequence runs, and no further traps are checked.
               if (res.IsDeath)
               {
                  yield return StartCoroutine(DeadAnimation());
                  break;
               }
            }
         }
      }

      /// <summary>
      /// After the delay, every monster that is not moving is placed again at its current tile,
      /// with its "above the player" flag worked out afresh against the player's position.
      /// </summary>
      private IEnumerator MonsterPosRefreshAfterDelay(float delay)
      {
         yield return new WaitForSeconds(delay);
         foreach (DungeonMonsterModel mons in DungeonModel.Monsters)
         {
            if (mons.View.OnMoving == false)
            {
               mons.SetPosition(mons.CurrentPosition,
                      mons.CurrentPosition.y > DungeonModel.CurrentPosition.y);
            }
         }
      }

      // ダンジョン内部ロジック系
      private void ShowStairs()
      {
         if (_showStairs == false && DungeonModel.Monsters.Count == 0)
         {
            _showStairs = true;
            _dungeonView.ShowStairs();
            _minimap.ShowStairs();
         }
      }

      private IEnumerator DeadAnimation()
      {
         // Clearing the restore info means this run cannot be resumed after the death.
         PlayManager.PlayingData.DungeonRestoreInfo = null;
         // The dungeon's death penalties, once, on the way back to town.
         DungeonModel.TakeDeathPenalty();
         SingletonMonoBehaviour<AudioManager>.Instance.FadeOutBGM();
         SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(PlayManager.ProjectData.System.Se_GameOver);

         yield return new WaitForSeconds(1);

         yield return _fadeInOutScreen.DeathScreen();
         yield return new WaitForSeconds(1.0f);
         Application.LoadLevel("Play");
      }

      /// <summary>
      /// Boss floors never spawn. Elsewhere, one spawn pass runs every
      /// Define.SpawnNewMonsterPerSteps turns, and the number of monsters is capped at the number
      /// of rooms, empty ones included.
      /// </summary>
      private void SpawnNewMonster()
      {
         if (DungeonModel.CurrentFloor.Boss)
         {
            return;
         }
         _stepsCount++;

         if (_stepsCount < Define.SpawnNewMonsterPerSteps)
         {
            return;
         }
         _stepsCount = 0;

         FloorModel floor = DungeonModel.CurrentFloor;

         if (DungeonModel.Monsters.Count >= floor.RoomInfos.Count)
         {
            return;
         }

         foreach (AutoMakeDungeon.RoomInfo info in floor.RoomInfos)
         {
            if (info.Empty == true)
            {
               continue;
            }

            // Each non-empty room rolls on its own, so several monsters can appear in one pass
            // until the cap is reached.
            if (Ex.Random().Next(0, 100) >= Define.ProbabilityAppearsInRoom)
            {
               continue;
            }

            int x = Ex.Random().Next(info.StartX, info.EndX);
            int y = Ex.Random().Next(info.StartY + 1, info.EndY + 1); // 座標軸が下になる
            var pos = new Position { x = x, y = floor.FloorHeight - y };
            // Tiles closer than Define.DistanceMonsterAppears to the player are skipped for this
            // pass; they are not re-rolled. Other monsters' tiles are not checked here.
            if (pos.Distance(DungeonModel.CurrentPosition) < Define.DistanceMonsterAppears)
            {
               continue;
            }

            var monsView = _dungeonView.Create<MonsterView>(_monsterPrefab);
            DungeonMonsterModel mons = DungeonModel.DetermineMonster();
            mons.View = monsView;
            monsView.MakeCharacter(mons.OriginalModel.Graphic);
            mons.SetPosition(pos, false);
            DungeonModel.Monsters.Add(mons);

            if (DungeonModel.Monsters.Count >= floor.RoomInfos.Count)
            {
               return;
            }
         }
      }

      /// <summary>
      /// The menu button toggles the menu, but not while a turn is running.
      /// </summary>
      private void Normal()
      {
         if (DungeonModel.PassTurn == true)
         {
            return;
         }

         if (DungeonModel.MenuOpen == false)
         {
            _menuView.Show();
         }
         else
         {
            _menuView.Hide();
         }
      }

      /// <summary>
      /// Only shows the effect and passes the turn; the caller has already applied the item through
      /// DungeonModel.UseItem. Any type other than Potion, Food, Book or Seed ends at once, without
      /// passing a turn.
      /// </summary>
      private IEnumerator UseItem(List<ItemResult> results)
      {
         ItemType type = _menuView.SelectedItem.Item.Type;
         if (type != ItemType.Potion && type != ItemType.Food &&
              type != ItemType.Book && type != ItemType.Seed)
         {
            yield break;
         }

         if (type == ItemType.Book)
         {
            _messageWindow.AddText(string.Format(UILocalize.GetLocalizedString("Game_Use_Item_Message_Book"),
                                                 _menuView.SelectedItem.Item.Name));
         }
         else if (type == ItemType.Food)
         {
            _messageWindow.AddText(string.Format(UILocalize.GetLocalizedString("Game_Use_Item_Message_Food"),
                         _menuView.SelectedItem.Item.Name));
         }
         else
         {
            _messageWindow.AddText(string.Format(UILocalize.GetLocalizedString("Game_Use_Item_Message"),
                                                 _menuView.SelectedItem.Item.Name));
         }

         DungeonModel.PassTurn = true;
         yield return new WaitForSeconds(0.4f);

         if (type == ItemType.Potion || type == ItemType.Food || type == ItemType.Seed)
         {
            ItemModel item = _menuView.SelectedItem.Item;
            // A null Value counts as 0. The pop-up and message are then skipped, but the flash
            // still plays.
            int value = item.Value ?? 0;

            // Heal items flash green and show heal pop-ups. Any other sign flashes the default
            // colour and shows loss pop-ups for HP or stamina.
            if (item.ItemEffectSign == ItemEffectSign.Heal)
            {
               _characterView.FlashAnimation(new Color(0, 1, 0, 0.4f));
               if (value > 0)
               {
                  if (item.ItemEffectTarget == ItemEffectTarget.Hp)
                  {
                     ShowDamagePopup(new Vector3(0, 120, 0), value, PopupType.Heal);
                     _messageWindow.AddText(string.Format(UILocalize.GetLocalizedString("Game_Heal_Hp_Message"),
                                                          value));
                  }
                  if (item.ItemEffectTarget == ItemEffectTarget.Stamina)
                  {
                     ShowDamagePopup(new Vector3(0, 120, 0), value, PopupType.Stamina);
                     _messageWindow.AddText(string.Format(UILocalize.GetLocalizedString("Game_Heal_Stamina_Message"),
                                                          value));
                  }
               }
            }
            else
            {
               _characterView.FlashAnimation();
               if (value > 0)
               {
                  if (item.ItemEffectTarget == ItemEffectTarget.Hp)
                  {
                     ShowDamagePopup(new Vector3(0, 120, 0), value, PopupType.Damage);
                     _messageWindow.AddText(string.Format(UILocalize.GetLocalizedString("Game_Lose_Hp_Message"),
                                                          value));
                  }
                  if (item.ItemEffectTarget == ItemEffectTarget.Stamina)
                  {
                     ShowDamagePopup(new Vector3(0, 120, 0), value, PopupType.StaminaDamage);
                     _messageWindow.AddText(string.Format(UILocalize.GetLocalizedString("Game_Lose_Stamina_Message"),
                                                          value));
                  }
               }
            }

            _statusView.SetHp(DungeonPlayModel.CurrentHp);
            _statusView.SetStamina(DungeonModel.CurrentStamina);
         }
         else if (type == ItemType.Book)
         {
            // Each book result names a target monster. The effect plays at that monster, and
            // death, flash, messages and a damage pop-up are shown for it.
            foreach (ItemResult res in results)
            {
               Vector3 monsPos = res.Target.View.transform.localPosition;
               Vector3 rootPos = _dungeonView.transform.localPosition;
               Vector3 pos = monsPos + rootPos;
               Vector3 effectPos = new Vector3(pos.x + 20, pos.y + 10, pos.z);
               EffectUVPanel effectView = _effectViews[_effectIndex];
               _effectIndex = (_effectIndex + 1) % _effectViews.Count;
               effectView.Play(
                  DungeonModel.CurrentDirection,
                  EffectIdList.GetEffect(
                     _menuView.SelectedItem),
                  effectPos);
               if (res.IsDeath)
               {
                  res.Target.View.DeadAnimation();
               }
               if (res.Damage > 0)
               {
                  res.Target.View.FlashAnimation();
               }

               foreach (string mes in res.Messages)
               {
                  _messageWindow.AddText(mes);
               }
               ShowDamagePopup(new Vector3(pos.x + 80, pos.y - 30, pos.z), res.Damage, PopupType.Damage);

               // レベルアップ処理
               if (res.IsLevelUp)
               {
                  StartCoroutine(PlayerLevelUp());
               }
            }
         }

         // シードなら
         if (type == ItemType.Seed)
         {
            // A seed refreshes the HP bar together with its maximum, because the seed may have
            // changed HpMax. Only results that carry messages are printed.
            _statusView.SetHp(DungeonPlayModel.CurrentHp, DungeonModel.Player.HpMax);

            var seedResult = results.Where(x => x.Messages.Count != 0);

            foreach (ItemResult res in seedResult)
            {
               foreach (string mes in res.Messages)
               {
                  _messageWindow.AddText(mes);
               }
            }
         }

         yield return new WaitForSeconds(0.4f);
         yield return StartCoroutine(Turn());
         DungeonModel.PassTurn = false;
      }

      /// <summary>
      /// The throw passes a turn. The item is added at the player's tile, animated along an arc to
      /// where Throwing stopped, and then either removed on a hit or shown on the minimap.
      /// </summary>
      private IEnumerator ThrowItem(InventoryItemModel throwItem)
      {
         DungeonModel.PassTurn = true;
         int reached = 0;
         var pos = new Position(DungeonModel.CurrentPosition);
         // A thrown item reaches at most 3 tiles, and pos becomes the landing tile.
         DungeonMonsterModel hitMons = Throwing(
            3, pos, out reached);
         _messageWindow.AddText(string.Format(UILocalize.GetLocalizedString("Dungeon_Item_Throw"),
                                              throwItem.Name));

         if (hitMons != null)
         {
            Vector3 monsPos = hitMons.View.transform.localPosition;
            Vector3 rootPos = _dungeonView.transform.localPosition;
            Vector3 posCalc = monsPos + rootPos;
            Vector3 effectPos = new Vector3(posCalc.x + 20, posCalc.y + 10, posCalc.z);
            EffectUVPanel effectView = _effectViews[_effectIndex];
            _effectIndex = (_effectIndex + 1) % _effectViews.Count;
            Vector3 tarPos = effectView.Play(DungeonModel.CurrentDirection,
                                              EffectIdList.GetEffect(0), effectPos);
            BattleResult damageModel = DungeonModel.ThrowItemToMonster(hitMons, throwItem.Item);
            ShowBattleResult(damageModel, hitMons, tarPos);
         }
         var dim = new DungeonItemModel(throwItem);
         var itemView = _dungeonView.Create<DungeonItemView>(_itemPrefab);
         dim.View = itemView;
         dim.SetPosition(DungeonModel.CurrentPosition);
         dim.MakeItem();
         DungeonModel.Items.Add(dim);

         // 座標準備（Z値はアイテムを見えるようにカメラに近づける）
         Vector3 fromPos = new Vector3(
            13 + 81f * DungeonModel.CurrentPosition.x,
            12 + 81f * DungeonModel.CurrentPosition.y, -0.05f);

         Vector3 toPos = new Vector3(
            13 + 81f * pos.x,
            12 + 81f * pos.y, -0.05f);

         // The flight takes 4 frames per tile reached, and reached is at least 1, so moveFrame is
         // never zero. For example, 3 tiles gives 12 frames of 0.016 s each.
         var moveFrame = 4 * reached;
         var deltaX = (fromPos.x - toPos.x) / moveFrame;
         var deltaY = (fromPos.y - toPos.y) / moveFrame;

         int frame = 0;
         while (frame < moveFrame)
         {
            float moveX = deltaX * frame;
            float moveY = deltaY * frame;

            // The arc's sine uses a fixed period of 16 frames. With 12 frames, the peak of 32
            // comes at frame 8, and the last frame still carries about 27, before SetPosition
            // snaps the item to pos.
            const int div = 16;
            switch (DungeonModel.CurrentDirection)
            {
               // Horizontal and diagonal throws lift along y; vertical throws bend along x.
               // Diagonal throws use a taller 40-unit arc.
               case Direction.Left:
                  moveY -= (float)System.Math.Sin(frame / (double)div * Math.PI) * 32;
                  break;

               case Direction.Right:
                  moveY -= (float)System.Math.Sin(frame / (double)div * Math.PI) * 32;
                  break;

               case Direction.Down:
                  moveX += (float)System.Math.Sin(frame / (double)div * Math.PI) * 32;
                  break;

               case Direction.Up:
                  moveX -= (float)System.Math.Sin(frame / (double)div * Math.PI) * 32;
                  break;

               case Direction.DownLeft:
                  moveY -= (float)System.Math.Sin(frame / (double)div * Math.PI) * 40;
                  break;

               case Direction.DownRight:
                  moveY -= (float)System.Math.Sin(frame / (double)div * Math.PI) * 40;
                  break;

               case Direction.UpLeft:
                  moveY -= (float)System.Math.Sin(frame / (double)div * Math.PI) * 40;
                  break;

               case Direction.UpRight:
                  moveY -= (float)System.Math.Sin(frame / (double)div * Math.PI) * 40;
                  break;
            }

            dim.View.gameObject.transform.localPosition =
             new Vector3(fromPos.x - moveX, fromPos.y - moveY, fromPos.z);

            yield return new WaitForSeconds(0.016f);

            frame++;
         }
         dim.SetPosition(pos);
         // On a hit, the thrown item is taken off the floor and its view destroyed. Otherwise it
         // stays where it landed and the minimap is updated.
         if (hitMons != null)
         {
            DungeonModel.Items.Remove(dim);
            Destroy(dim.View.gameObject);
         }
         else
         {
            _minimap.ApplyItemPosition(DungeonModel.Items);
         }

         yield return new WaitForSeconds(0.05f);
         yield return StartCoroutine(Turn());
         DungeonModel.PassTurn = false;
      }

      /// <summary>
      /// Moves pos one tile at a time along the player's facing, up to reach tiles. At the first
      /// impassable tile it stops: on a monster, pos stays on that monster's tile; otherwise pos
      /// steps back to the last passable tile. For example, with reach 3 and a wall on the third
      /// tile, pos ends on tile 2 and reached is 2.
      /// </summary>
      private DungeonMonsterModel Throwing(int reach, Position pos, out int reached)
      {
         var lastPosition = new Position(DungeonModel.CurrentPosition);
         DungeonMonsterModel hitMons = null;

         // Starts at 1, so a throw blocked at the first tile still reports one tile to the
         // animations.
         reached = 1;

         for (int i = 1; i <= reach; i++)
         {
            lastPosition = new Position(pos);
            switch (DungeonModel.CurrentDirection)
            {
               case Direction.Left: pos.x--;
                  break;

               case Direction.Right: pos.x++;
                  break;

               case Direction.Down: pos.y--;
                  break;

               case Direction.Up: pos.y++;
                  break;

               case Direction.DownLeft:
                  pos.x--;
                  pos.y--;
                  break;

               case Direction.DownRight:
                  pos.x++;
                  pos.y--;
                  break;

               case Direction.UpLeft:
                  pos.x--;
                  pos.y++;
                  break;

               case Direction.UpRight:
                  pos.x++;
                  pos.y++;
                  break;
            }

            if (DungeonModel.WhetherPassable(pos) == false)
            {
               hitMons = DungeonModel.IsFacingMonster(pos);
               if (hitMons != null)
               {
                  //モンスター発見!!
               }
               else
               {
                  //モンスターなし通過
                  pos.x = lastPosition.x;
                  pos.y = lastPosition.y;
               }
               break;
            }
            reached = i;
         }
         return hitMons;
      }

      /// <summary>
      /// Clears the restore info so the run is not resumed, fades out, and returns to the "Play"
      /// scene.
      /// </summary>
      private IEnumerator EscapeIterator()
      {
         PlayManager.PlayingData.DungeonRestoreInfo = null;
         yield return new WaitForSeconds(0.2f);
         yield return _fadeInOutScreen.FadeOutScreen();
         Application.LoadLevel("Play");
      }

      /// <summary>
      /// First tries a quiet pick-up. If the inventory grew, nothing else happens. Otherwise any
      /// Book, Food, Potion or Seed left on the tile is used on the spot, one by one, through the
      /// same path as the menu.
      /// </summary>
      private IEnumerator SearchFootIterator()
      {
         _menuView.Hide();

         int current = DungeonModel.Inventory.Count;
         yield return StartCoroutine(ItemGet(true));

         if (DungeonModel.Inventory.Count > current)
         {
            // 拾っていたらここで返却する
            yield break;
         }

         var delItems = new List<DungeonItemModel>();
         // 使用するアイテムか判定
         foreach (DungeonItemModel item in DungeonModel.Items)
         {
            if (item.CurrentPosition.Equal(DungeonModel.CurrentPosition))
            {
               if (item.OriginalModel.Type == ItemType.Book || item.OriginalModel.Type == ItemType.Food ||
                    item.OriginalModel.Type == ItemType.Potion || item.OriginalModel.Type == ItemType.Seed)
               {
                  // The floor item is wrapped as an inventory item so that UseItem and
                  // DungeonModel.UseItem can read it like a menu selection.
                  _menuView.SelectedItem = new InventoryItemModel(item);
                  List<ItemResult> itemResults = DungeonModel.UseItem(_menuView.SelectedItem);
                  yield return StartCoroutine(UseItem(itemResults));
                  Destroy(item.View.gameObject);
                  delItems.Add(item);
               }
            }
         }

         foreach (var delItem in delItems)
         {
            DungeonModel.Items.Remove(delItem);
         }

         _minimap.ApplyItemPosition(DungeonModel.Items);
         // Standing on the stairs brings up the stairs dialog. Otherwise, if nothing was used, a
         // "nothing here" message is shown.
         if (DungeonModel.CurrentPosition.Equal(DungeonModel.StairsPosition))
         {
            yield return StartCoroutine(Stair());
         }
         else if (delItems.Count == 0)
         {
            _messageWindow.AddText(UILocalize.GetLocalizedString("Game_None_Foot"));
         }
      }

      /// <summary>
      /// Takes the next pop-up in the pool, moves it to pos and plays the animation for the given
      /// type. A type not listed here only moves the pop-up.
      /// </summary>
      private void ShowDamagePopup(Vector3 pos, int damage, PopupType type)
      {
         DamagePopUpView damageView = _damagePopUps[_popUpIndex];
         _popUpIndex = (_popUpIndex + 1) % _damagePopUps.Count;

         damageView.transform.localPosition = pos;

         if (type == PopupType.Damage)
         {
            damageView.PlayDamage(damage);
         }

         if (type == PopupType.Heal)
         {
            damageView.PlayHeal(damage);
         }

         if (type == PopupType.Stamina)
         {
            damageView.PlayStaminaHeal(damage);
         }

         if (type == PopupType.StaminaDamage)
         {
            damageView.PlayStaminaDamage(damage);
         }
      }
      #endregion PlayLogic

   }

}
