/*
 * Edits a dungeon model through a form. SetData or Create clones the given model into CurrentModel
 * and fills the controls. Toggles, radio groups and the BGM picker write straight into that clone.
 * Text fields and the monster, item, death penalty and trap selections are copied in only by Save.
 * Accept runs SaveIterator, which checks the name, trims or grows the floor list to match the
 * floor count field, saves, raises onFinishEdit and closes. Revert only closes, and delete raises
 * onDelete after confirmation.
 */
using GALTETOR.DataModels;
using GALTETOR.Views;
using TELVOBEX.Views;
using System.Collections;
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using GALTETOR.Pages;

namespace GALTETOR.Pages
{
  public class DungeonEditView : MonoBehaviour
  {
    /// <summary>
    /// The working copy that every handler edits; it is set from a clone in SetData and passed to
    /// onFinishEdit once Save has copied the form into it.
    /// </summary>
    public DungeonModel CurrentModel { get; private set; }
    [SerializeField] private UILabel _titleLabel;
    [SerializeField] private UIButton _acceptButton;
    [SerializeField] private UIButton _revertButton;
    [SerializeField] private UIInputCustom _dungeonNameInput;
    [SerializeField] private UIInputCustom _floorsInput;
    [SerializeField] private UIButton _createFloorsButton;
    [SerializeField] private ToggleButton _bringingButton;
    [SerializeField] private ToggleButton _occurrenceButton;
    [SerializeField] private ToggleButton _passageDarkenButton;
    [SerializeField] private ButtonWithLabel _bgmButton;
    [SerializeField] private UIInputCustom _recommendLevelInput;
    [SerializeField] private UIButton _levelHelpButton;
    [SerializeField] private RadioButtonGroup _escape;
    [SerializeField] private RadioButtonGroup _save;
    [SerializeField] private UIButton _deleteButton;
    [SerializeField] private SelectTable _monsterSelected;
    [SerializeField] private SelectTable _monsterLineUp;
    [SerializeField] private UIButton _AddMonsterButton;
    [SerializeField] private UIButton _DelMonsterButton;
    /// <summary>
    /// Chosen monster IDs, kept in ascending order by RefreshMonsterTables; AddMonster does not
    /// check for an ID already present, so one ID can appear more than once.
    /// </summary>
    private List<int> SelectedMonster;
    [SerializeField] private UIInputCustom _monsterHouseFloor;
    [SerializeField] private UIInputCustom _monsterHouseProbability;
    [SerializeField] private SelectTable _itemSelected;
    [SerializeField] private SelectTable _itemLineUp;
    [SerializeField] private UIButton _AddItemButton;
    [SerializeField] private UIButton _DelItemButton;
    private List<int> SelectedItem;
    [SerializeField] private UIInputCustom _itemCountInput;
    [SerializeField] private SelectTable _deathPenaltySelected;
    [SerializeField] private SelectTable _deathPenaltyLineUp;
    [SerializeField] private UIButton _AddDpButton;
    [SerializeField] private UIButton _DelDpButton;
    /// <summary>
    /// LineUpDP and SelectedDP split the options from DungeonModel.DPModel() between the two
    /// tables. AddDp and DelDp move one entry across, and table rows match list positions because
    /// RefreshTables builds each table from its list in order.
    /// </summary>
    private List<DeathPenalty> LineUpDP;
    private List<DeathPenalty> SelectedDP;
    [SerializeField] private SelectTable _trapSelected;
    [SerializeField] private SelectTable _trapLineUp;
    [SerializeField] private UIButton _AddTrapButton;
    [SerializeField] private UIButton _DelTrapButton;
    /// <summary>
    /// Same split as the death penalty lists, taken over DungeonModel.TrapTypeModel().
    /// </summary>
    private List<TrapType> LineupTrap;
    private List<TrapType> SelectedTrap;
    [SerializeField] private UIInputCustom _trapCountInput;
    [SerializeField] private GameObject _createInitialFloorsDialog;
    [SerializeField] private GameObject _alertView;
    [SerializeField] private GameObject _bgmSelectPrefab;

    /// <summary>
    /// Raised by SaveIterator with CurrentModel after Save, just before the view closes.
    /// </summary>
    public delegate void OnFinishEdit(DungeonModel Model);
    public OnFinishEdit onFinishEdit;

    /// <summary>
    /// Raised only after the user confirms the delete dialog; this view removes nothing itself.
    /// </summary>
    public delegate void OnDelete();
    public OnDelete onDelete;

    private void Start()
    {
      EventDelegate.Add(_acceptButton.onClick, Accept);
      EventDelegate.Add(_revertButton.onClick, Revert);
      EventDelegate.Add(_createFloorsButton.onClick, CreateFloors);

      // Opens a BGM picker seeded with the model's current number; a pick updates both the model
      // and this button's label.
      EventDelegate.Add(_bgmButton.OnClick, () =>
      {
        var BGMSelect = this.Create<BgmSelect>(gameObject, _bgmSelectPrefab);
        BGMSelect.SetTable(CurrentModel.BgmNumber, BgmOrSe.Bgm);
        //現在再生している曲で開始したいのでBGMSelectに再生している曲名を渡す
        //初めて来た場合はSelectのほうで独自に開始する
        if (SingletonMonoBehaviour<AudioManager>.Instance.AttachBGMSource.isPlaying)
          BGMSelect.ResumeBgm = SingletonMonoBehaviour<AudioManager>.Instance.AttachBGMSource.clip.name;
        else
          BGMSelect.ResumeBgm = GALTETOR.Views.MainMenuView.RandomBgmName();

        BGMSelect.onSelect = (int x, string name) =>
        {
          CurrentModel.BgmNumber = x;
          _bgmButton.SetText(name);
        };
      });

      // These toggles write into CurrentModel on every click, unlike the text fields, which are
      // read only in Save.
      EventDelegate.Add(_bringingButton.onClick, () =>
      {
        CurrentModel.CantBringing = _bringingButton.value;
      });
      EventDelegate.Add(_occurrenceButton.onClick, () =>
      {
        CurrentModel.ClearToOrder = _occurrenceButton.value;
      });

      EventDelegate.Add(_passageDarkenButton.onClick, () =>
      {
        CurrentModel.PassageDarken = _passageDarkenButton.value;
      });

      EventDelegate.Add(_levelHelpButton.onClick, () =>
      {
        SimpleTipsDialogView.ShowTips(this, "DungeonLevel");
      });


      SimpleHelpManager.PlaySimpleHelp(this, SimpleHelpTypeKey.DungeonEdit);
    }

    private void Accept()
    {
      StartCoroutine(SaveIterator());
    }

    /// <summary>
    /// Closes without raising onFinishEdit, so the edits held in CurrentModel are never handed
    /// back.
    /// </summary>
    private void Revert()
    {
      Close();
    }

    private void Close()
    {
      this.FadeClose();
    }


    /// <summary>
    /// Controls are filled from the argument, while all later edits go to CurrentModel. The
    /// handlers added here use lists that are built here, so this must run before the user acts.
    /// </summary>
    public void SetData(DungeonModel dungeon)
    {
      CurrentModel = dungeon.Clone();

      _titleLabel.text = UILocalize.GetLocalizedString("Dungeon_Edit");
      _dungeonNameInput.Text = dungeon.DungeonName;
      _floorsInput.Text = dungeon.FloorCount.ToString();
      _bgmButton.SetText(Bgm.BgmList()[dungeon.BgmNumber]);
      _recommendLevelInput.Text = dungeon.RecommendLevel.ToString();

      // The radio index is the Allow value cast to int, and the onSelect handlers below cast it
      // back.
      _escape.Set((int)dungeon.Escape);
      _save.Set((int)dungeon.Save);
      _itemCountInput.Text = dungeon.ItemCountPerFloor.ToString();
      _trapCountInput.Text = dungeon.TrapCountPerFloor.ToString();
      _bringingButton.SetState(dungeon.CantBringing);
      _occurrenceButton.SetState(dungeon.ClearToOrder);
      _passageDarkenButton.SetState(dungeon.PassageDarken);
      //モンスターハウスの確率設定
      _monsterHouseFloor.Text = dungeon.MonsterHouseFloor.ToString();
      _monsterHouseProbability.Text = dungeon.MonsterHouseProbability.ToString();

      //死に方設定
      LineUpDP = DungeonModel.DPModel().Where(x => dungeon.DP.All(y => y != x)).ToList();
      SelectedDP = DungeonModel.DPModel().Where(x => dungeon.DP.Any(y => y == x)).ToList();
      RefreshTables();
      EventDelegate.Add(_AddDpButton.onClick, AddDp);
      EventDelegate.Add(_DelDpButton.onClick, DelDp);

      EventDelegate.Add(_escape.onSelect, () =>
      {
        CurrentModel.Escape = (Allow)_escape.Current;
      });

      EventDelegate.Add(_save.onSelect, () =>
      {
        CurrentModel.Save = (Allow)_save.Current;
      });

      EventDelegate.Add(_deleteButton.onClick, DeleteDungeon);


      //Monster
      SelectedMonster = dungeon.SpawnMonsterIds;
      EventDelegate.Add(_AddMonsterButton.onClick, AddMonster);
      EventDelegate.Add(_DelMonsterButton.onClick, DelMonster);


      //Item
      SelectedItem = dungeon.DropItemIds;
      EventDelegate.Add(_AddItemButton.onClick, AddItem);
      EventDelegate.Add(_DelItemButton.onClick, DelItem);

      //罠設定
      LineupTrap = DungeonModel.TrapTypeModel().Where(x => dungeon.DropTrap.All(y => y != x)).ToList();
      SelectedTrap = DungeonModel.TrapTypeModel().Where(x => dungeon.DropTrap.Any(y => y == x)).ToList();
      RefreshTrapTables();
      EventDelegate.Add(_AddTrapButton.onClick, AddTrap);
      EventDelegate.Add(_DelTrapButton.onClick, DelTrap);

      // The monster and item tables are first built here, after SelectedMonster and SelectedItem
      // are set.
      RefreshMonsterTables();
      RefreshItemTables();
    }

    // 死に方追加
    private void AddDp()
    {
      if (_deathPenaltyLineUp.Current == null) return;
      // Current is the row index, which equals the list position because RefreshTables lists
      // LineUpDP in order; the moved entry goes to the end of SelectedDP.
      var dp = LineUpDP[_deathPenaltyLineUp.Current.Value];
      LineUpDP.Remove(dp);
      SelectedDP.Add(dp);
      RefreshTables();
    }
    // 死に方削除
    private void DelDp()
    {
      if (_deathPenaltySelected.Current == null) return;
      var dp = SelectedDP[_deathPenaltySelected.Current.Value];
      SelectedDP.Remove(dp);
      LineUpDP.Add(dp);
      RefreshTables();
    }
    /// <summary>
    /// Rebuilds both tables from scratch so their rows match the lists after every move.
    /// </summary>
    private void RefreshTables()
    {
      _deathPenaltyLineUp.ResetAll();
      _deathPenaltyLineUp.Create(LineUpDP.Select(x => DungeonModel.DPDesplayName(x)).ToArray());
      _deathPenaltySelected.ResetAll();
      _deathPenaltySelected.Create(SelectedDP.Select(x => DungeonModel.DPDesplayName(x)).ToArray());
    }

    /// <summary>
    /// Same as SetData except for the title, which is overwritten with the create string.
    /// </summary>
    public void Create(DungeonModel dungeon)
    {
      SetData(dungeon);
      _titleLabel.text = UILocalize.GetLocalizedString("Dungeon_Create");
    }

    private void DeleteDungeon()
    {
      var alert = CommonAlertViewModel.ShowDialog(gameObject, _alertView, null, UILocalize.GetLocalizedString("Dungeon_Remove_Confirm"));
      EventDelegate.Add(alert.onOkButton, () =>
      {
        if (onDelete != null) onDelete();
        Close();
      });
    }


    // 別画面開いて作成。
    private void CreateFloors()
    {
      // An empty field does nothing, and any other text that is not a number makes int.Parse
      // throw.
      if (_floorsInput.Text.Length < 1) return;

      int floorNum = int.Parse(_floorsInput.Text);
      var d = this.Create<AutoMakeFloorDialog>(_createInitialFloorsDialog);
      d.Set(CurrentModel);
      d.CreateNumber = floorNum;
      // Generation replaces the floor list as a whole, and FloorCount follows it, so SaveIterator
      // adds or trims floors only when the floor count field differs from the generated count.
      d.onFinishCreate += (r) =>
      {
        CurrentModel.DungeonFloors = r.Model;
        CurrentModel.FloorCount = r.Model.Count;
        CurrentModel.MakeMode = r.Mode;
        CurrentModel.RoomNumMin = r.RoomNumMin;
        CurrentModel.RoomNumMax = r.RoomNumMax;
        CurrentModel.RoomSizeMin = r.RoomSizeMin;
        CurrentModel.RoomSizeMax = r.RoomSizeMax;
        CurrentModel.DungeonTheme = r.DungeonTheme;
        // Copies the generation settings onto every generated floor, so each floor carries the
        // same values as the model.
        foreach (var t in CurrentModel.DungeonFloors)
        {
          t.MakeMode = CurrentModel.MakeMode;
          t.RoomNumMin = CurrentModel.RoomNumMin;
          t.RoomNumMax = CurrentModel.RoomNumMax;
          t.RoomSizeMin = CurrentModel.RoomSizeMin;
          t.RoomSizeMax = CurrentModel.RoomSizeMax;
          t.DungeonTheme = CurrentModel.DungeonTheme;
        }

      };
    }

    /// <summary>
    /// Runs in order: name check, floor trim or growth, then Save and onFinishEdit. Any yield break
    /// leaves CurrentModel unsaved and the view open.
    /// </summary>
    private IEnumerator SaveIterator()
    {
      if (_dungeonNameInput.Text.Length < 1)
      {
        CommonAlertViewModel.ShowMessageSingle(
          gameObject,
          _alertView,
          null,
          UILocalize.GetLocalizedString("Dungeon_Title_Null_Alert"));

        yield break;
      }

      // 生成後の変更で床を減らす場合。データ削除
      if (CurrentModel.FloorCount > int.Parse(_floorsInput.Text))
      {
        var al = CommonAlertViewModel.ShowMessageDouble(gameObject, _alertView, null,
          UILocalize.GetLocalizedString("Dungeon_Reduce_Floor"));
        yield return al.AwaitResponse();
        // オーケー時
        if (al.Response == true)
        {
          ReduceFloor();
        }
        // キャンセル時
        if (al.Response == false)
        {
          yield break;
        }
      }

      // 生成後の変更で床を増やす場合
      if (CurrentModel.FloorCount < int.Parse(_floorsInput.Text))
      {
        // Example: FloorCount 5 with the field at 8 gives addNum 3, and CountOrigin 5 is passed
        // along with it.
        int addNum = int.Parse(_floorsInput.Text) - CurrentModel.FloorCount;
        //生成用の設定を絞り込んで生成
        var req = new RoomRequest
        {
          CreateNumber = addNum,
          RoomNumMin = CurrentModel.RoomNumMin,
          RoomNumMax = CurrentModel.RoomNumMax,
          RoomSizeMin = CurrentModel.RoomSizeMin,
          RoomSizeMax = CurrentModel.RoomSizeMax,
          Mode = CurrentModel.MakeMode,
          CountOrigin = CurrentModel.FloorCount,
        };
        var models = new List<FloorModel>();
        // The generator fills the models list passed in, under a loading view. The new floors are
        // appended after the existing ones once it finishes.
        var amd = gameObject.AddComponent<AutoMakeDungeon>();
        Loading ld = this.LoadingOn();
        yield return amd.MakeFloor(req, models, ld, gameObject, _alertView);
        ld.Close();
        CurrentModel.DungeonFloors.AddRange(models);

        var al = CommonAlertViewModel.ShowMessageSingle(
          gameObject,
          _alertView,
          null,
          UILocalize.GetLocalizedString("Dungeon_Increase_Floor"));
        yield return al.AwaitResponse();
      }

      // FloorCount takes the field value only in Save, after the floor list has been trimmed or
      // grown to match.
      Save();

      if (onFinishEdit != null)
        onFinishEdit(CurrentModel);
      Close();
    }

    /// <summary>
    /// Keeps the first N floors, where N is the field value, counting from the list's actual Count.
    /// FloorCount itself is updated later in Save.
    /// </summary>
    private void ReduceFloor()
    {
      int floorNum = int.Parse(_floorsInput.Text);
      CurrentModel.DungeonFloors.RemoveRange(floorNum, CurrentModel.DungeonFloors.Count - floorNum);
    }

    //配列を保存
    private void Save()
    {
      // Every numeric field goes through int.Parse, so empty or non-numeric text throws before
      // onFinishEdit runs and leaves the later assignments undone.
      CurrentModel.DungeonName = _dungeonNameInput.Text;
      CurrentModel.FloorCount = int.Parse(_floorsInput.Text);
      CurrentModel.RecommendLevel = int.Parse(_recommendLevelInput.Text);
      // The model takes these list objects themselves; assignment copies only the references.
      CurrentModel.DP = SelectedDP;
      CurrentModel.DropItemIds = SelectedItem;
      CurrentModel.SpawnMonsterIds = SelectedMonster;
      CurrentModel.DropTrap = SelectedTrap;
      CurrentModel.ItemCountPerFloor = int.Parse(_itemCountInput.Text);
      CurrentModel.TrapCountPerFloor = int.Parse(_trapCountInput.Text);
      //モンスターハウスの確率設定
      CurrentModel.MonsterHouseFloor = int.Parse(_monsterHouseFloor.Text);
      CurrentModel.MonsterHouseProbability = int.Parse(_monsterHouseProbability.Text);
    }



    private void AddMonster()
    {
      if (_monsterLineUp.Current == null) return;
      // The line-up table lists every monster in SaveData order, so the row index selects straight
      // into SaveData.Monster.
      var monster = MainMenuView.SaveData.Monster[_monsterLineUp.Current.Value];
      // Adding an ID already chosen stores it twice, while the selected table still shows one row
      // for it.
      SelectedMonster.Add(monster.Id);
      RefreshMonsterTables();
    }

    private void DelMonster()
    {
      if (_monsterSelected.Current == null) return;
      // The row index counts the selected table's rows: the selected monsters in SaveData order.
      var monsterId = MainMenuView.SaveData.Monster.Where(x => SelectedMonster.Any(y => y == x.Id)).ElementAt(_monsterSelected.Current.Value).Id;
      SelectedMonster.Remove(monsterId);
      RefreshMonsterTables();
    }

    private void RefreshMonsterTables()
    {
      // The selected table shows chosen monsters in SaveData order, not ID order. The line-up
      // shows all monsters, chosen or not.
      var target = MainMenuView.SaveData.Monster.Where(x => SelectedMonster.Any(y => y == x.Id));
      _monsterSelected.ResetAll();
      // Each row shows the level in parentheses followed by the name, with color markup that
      // ColorApply applies.
      _monsterSelected.Create(target.Select(x => "[888888](" + x.Level + ")[000000]" + x.Name).ToArray());
      _monsterSelected.ColorApply();

      _monsterLineUp.ResetAll();
      _monsterLineUp.Create(MainMenuView.SaveData.Monster.Select(x => "[888888](" + x.Level + ")[000000]" + x.Name).ToArray());
      _monsterLineUp.ColorApply();

      //IDでソートしたモンスターリスト
      SelectedMonster = SelectedMonster.OrderBy(x => x).ToList();

    }

    private void AddItem()
    {
      if (_itemLineUp.Current == null) return;
      // Same pattern as AddMonster, over SaveData.Item.
      var item = MainMenuView.SaveData.Item[_itemLineUp.Current.Value];
      SelectedItem.Add(item.Id);
      RefreshItemTables();
    }

    private void DelItem()
    {
      if (_itemSelected.Current == null) return;
      // The row index counts the selected table's rows: the selected items in SaveData order.
      var itemId = MainMenuView.SaveData.Item.Where(x => SelectedItem.Any(y => y == x.Id)).ElementAt(_itemSelected.Current.Value).Id;
      SelectedItem.Remove(itemId);
      RefreshItemTables();
    }

    /// <summary>
    /// Mirrors RefreshMonsterTables for items; the ID sort at the end does not change row order,
    /// which follows SaveData.Item.
    /// </summary>
    private void RefreshItemTables()
    {
      var target = MainMenuView.SaveData.Item.Where(x => SelectedItem.Any(y => y == x.Id));
      _itemSelected.ResetAll();
      _itemSelected.Create(target.Select(x => "[888888](" + x.Level + ")[000000]" + x.Name).ToArray());
      _itemSelected.ColorApply();

      _itemLineUp.ResetAll();
      _itemLineUp.Create(MainMenuView.SaveData.Item.Select(x => "[888888](" + x.Level + ")[000000]" + x.Name).ToArray());
      _itemLineUp.ColorApply();
      //IDでソートしたアイテムリスト
      SelectedItem = SelectedItem.OrderBy(x => x).ToList();
    }

    // 罠追加
    private void AddTrap()
    {
      if (_trapLineUp.Current == null) return;
      // The row index equals the list position because RefreshTrapTables lists LineupTrap in
      // order.
      var trap = LineupTrap[_trapLineUp.Current.Value];
      LineupTrap.Remove(trap);
      SelectedTrap.Add(trap);
      RefreshTrapTables();
    }
    // 罠削除
    private void DelTrap()
    {
      if (_trapSelected.Current == null) return;
      var trap = SelectedTrap[_trapSelected.Current.Value];
      SelectedTrap.Remove(trap);
      LineupTrap.Add(trap);
      RefreshTrapTables();
    }
    /// <summary>
    /// Rebuilt after every move so the row indexes stay in step with LineupTrap and SelectedTrap.
    /// </summary>
    private void RefreshTrapTables()
    {
      _trapLineUp.ResetAll();
      _trapLineUp.Create(LineupTrap.Select(x => DungeonModel.TrapDesplayName(x)).ToArray());
      _trapSelected.ResetAll();
      _trapSelected.Create(SelectedTrap.Select(x => DungeonModel.TrapDesplayName(x)).ToArray());
    }
  }
}
