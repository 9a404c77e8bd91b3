/*
 * Edits one floor's settings in a panel. SetData loads a floor model into the inputs and into
 * working lists of monsters, items and traps, and wires the add and delete buttons. After that the
 * add and delete handlers change only those lists and rebuild the tables, while BGM picks are
 * written to the model at once. Accept parses the numeric fields through Save and, only if all of
 * them parse, writes everything back, notifies onFinishEdit and closes; Revert restores the BGM
 * number and closes without saving. SetData must run before any button is used, because the
 * handlers read CurrentModel or the working lists.
 */
using System.Collections.Generic;
using System.Linq;
using GALTETOR;
using GALTETOR.DataModels;
using UnityEngine;

namespace GALTETOR.Views
{
    public class FloorEditDetailView : MonoBehaviour
    {
        public delegate void OnFinishEdit(FloorModel Model);
        public OnFinishEdit onFinishEdit;
        public FloorModel CurrentModel { get; private set; }

        [SerializeField] private UIButton _acceptButton;
        [SerializeField] private UIButton _revertButton;
        [SerializeField] private UIInputCustom _dungeonNameInput;
        [SerializeField] private UIInputCustom _itemCountInput;
        [SerializeField] private ToggleButton _bossButton;

        [SerializeField] private SelectTable _monsterSelected;
        [SerializeField] private SelectTable _monsterLineUp;
        [SerializeField] private UIButton _AddMonsterButton;
        [SerializeField] private UIButton _DelMonsterButton;
        /// <summary>
        /// Ids of the chosen monsters. The same id can be stored twice, and RefreshMonsterTables
        /// keeps the list sorted ascending.
        /// </summary>
        private List<int> SelectedMonster;
        [SerializeField] private UIInputCustom _monsterHouseProbability;

        [SerializeField] private SelectTable _itemSelected;
        [SerializeField] private SelectTable _itemLineUp;
        [SerializeField] private UIButton _AddItemButton;
        [SerializeField] private UIButton _DelItemButton;
        private List<int> SelectedItem;

        [SerializeField] private SelectTable _trapSelected;
        [SerializeField] private SelectTable _trapLineUp;
        [SerializeField] private UIButton _AddTrapButton;
        [SerializeField] private UIButton _DelTrapButton;
        /// <summary>
        /// LineupTrap and SelectedTrap split the trap types between them, and each add or delete
        /// moves one type across, so a type sits in one list or the other.
        /// </summary>
        private List<TrapType> LineupTrap;
        private List<TrapType> SelectedTrap;
        [SerializeField] private UIInputCustom _trapCountInput;

        [SerializeField] private RadioButtonGroup _bgmRadioButton;
        [SerializeField] private ButtonWithLabel _bgmSelect;
        [SerializeField] private GameObject _bgmSelectPrefab;
        private int? OriginalBgmNumber;

        public void SetData(FloorModel m)
        {
            CurrentModel = m;

            this._dungeonNameInput.Text = m.Name;
            this._itemCountInput.Text = m.ItemCountPerFloor.ToString();
            _trapCountInput.Text = m.TrapCountPerFloor.ToString();
            _bossButton.SetState(m.Boss);

            // Until the refresh at the end of SetData this is the model's own list.
            // RefreshMonsterTables then replaces it with a sorted copy, so adds and deletes leave
            // the model alone until Save assigns it.
            SelectedMonster = m.SpawnMonsterIds;
            EventDelegate.Add(_AddMonsterButton.onClick, AddMonster);
            EventDelegate.Add(_DelMonsterButton.onClick, DelMonster);
            _monsterHouseProbability.Text = m.MonsterHouseProbability.ToString();

            // As with monsters, the refresh below swaps this for a sorted copy.
            SelectedItem = m.DropItemIds;
            EventDelegate.Add(_AddItemButton.onClick, AddItem);
            EventDelegate.Add(_DelItemButton.onClick, DelItem);

            // Traps not yet on the floor form the lineup and the rest form the selected list, both
            // in TrapTypeModel order. Types moved later go to the end of the other list.
            LineupTrap = DungeonModel.TrapTypeModel().Where(x => m.DropTrap.All(y => y != x)).ToList();
            SelectedTrap = DungeonModel.TrapTypeModel().Where(x => m.DropTrap.Any(y => y == x)).ToList();
            RefreshTrapTables();
            EventDelegate.Add(_AddTrapButton.onClick, AddTrap);
            EventDelegate.Add(_DelTrapButton.onClick, DelTrap);

            // BGM
            OriginalBgmNumber = m.BgmNumber;
            // A stored number selects option 1 and shows its name, looked up by index in BgmList.
            // No number selects option 0.
            if (m.BgmNumber.HasValue)
            {
                _bgmSelect.SetText(Bgm.BgmList()[m.BgmNumber.Value]);
                _bgmRadioButton.Set(1);
            }
            else
            {
                _bgmRadioButton.Set(0);
            }
            _bgmSelect.SetState(m.BgmNumber.HasValue);

            RefreshMonsterTables();
            RefreshItemTables();
        }

        /// <summary>
        /// An empty or non-numeric count or probability makes Accept write nothing and keep the
        /// panel open.
        /// </summary>
        private bool Save()
        {
            int trapCount, itemCount, probability;
            if (!int.TryParse(_trapCountInput.Text, out trapCount) || !int.TryParse(_itemCountInput.Text, out itemCount) || !int.TryParse(_monsterHouseProbability.Text, out probability)) return false;
            // Past the parse check every field is written, and the working lists themselves are
            // handed to the model.
            CurrentModel.Name = _dungeonNameInput.Text;
            CurrentModel.DropItemIds = SelectedItem;
            CurrentModel.SpawnMonsterIds = SelectedMonster;
            CurrentModel.DropTrap = SelectedTrap;
            CurrentModel.TrapCountPerFloor = trapCount;
            CurrentModel.ItemCountPerFloor = itemCount;
            CurrentModel.Boss = _bossButton.value;
            // With option 1 chosen, BgmNumber stays as the picker last set it, or as it was
            // loaded.
            if (_bgmRadioButton.Current == 0) CurrentModel.BgmNumber = null;
            CurrentModel.MonsterHouseProbability = probability;
            return true;
        }

        private void Start()
        {
            EventDelegate.Add(_acceptButton.onClick, Accept);
            EventDelegate.Add(_revertButton.onClick, Revert);

            // Choosing option 0 clears the model's BGM at once, not just on Save, and the select
            // button's state follows whether option 1 is chosen.
            EventDelegate.Add(_bgmRadioButton.onSelect, () =>
            {
                if (_bgmRadioButton.Current == 0) CurrentModel.BgmNumber = null;
                _bgmSelect.SetState(_bgmRadioButton.Current == 1);
            });
            EventDelegate.Add(_bgmSelect.OnClick, () =>
            {
                // The picker opens on the current number, or 0 when none is set. ResumeBgm gets
                // the clip playing on the BGM source, or MainMenuView.RandomBgmName when nothing
                // is playing.
                var bgmSelect = this.Create<BgmSelect>(gameObject, _bgmSelectPrefab);
                bgmSelect.SetTable(CurrentModel.BgmNumber ?? 0, BgmOrSe.Bgm);
                bgmSelect.ResumeBgm = AudioManager.Instance.AttachBGMSource.isPlaying
                    ? AudioManager.Instance.AttachBGMSource.clip.name
                    : MainMenuView.RandomBgmName();
                // A pick writes the number to the model immediately, before Accept, and shows the
                // picked name on the button.
                bgmSelect.onSelect = (int x, string name) =>
                {
                    CurrentModel.BgmNumber = x;
                    _bgmSelect.SetText(name);
                };
            });
        }

        private void Accept()
        {
            // The listener gets the same model object SetData received, now changed in place,
            // before the panel fades out.
            if (Save())
            {
                if (onFinishEdit != null) onFinishEdit(CurrentModel);
                Close();
            }
        }

        private void Revert()
        {
            // The BGM choice is written to the model as it is made, so Revert puts it back.
            CurrentModel.BgmNumber = OriginalBgmNumber;
            Close();
        }

        private void Close()
        {
            this.FadeClose(null);
        }

        void AddMonster()
        {
            if (!_monsterLineUp.Current.HasValue)
                return;
            // The lineup lists every saved monster in save-data order, so the row index maps
            // straight into SaveData.Monster. A monster that is already chosen gets its id added a
            // second time.
            var monster = MainMenuView.SaveData.Monster.ElementAt(_monsterLineUp.Current.Value);
            SelectedMonster.Add(monster.Id);
            RefreshMonsterTables();
        }

        void DelMonster()
        {
            if (!_monsterSelected.Current.HasValue)
                return;
            // The row index counts the selected table's rows: the selected monsters in save-data
            // order, each once, as RefreshMonsterTables lists them.
            var monsterId = MainMenuView.SaveData.Monster.Where(x => SelectedMonster.Any(y => y == x.Id)).ElementAt(_monsterSelected.Current.Value).Id;
            // Remove drops one copy of the id, so a monster added twice needs two deletes before
            // it leaves the selected table.
            SelectedMonster.Remove(monsterId);
            RefreshMonsterTables();
        }

        void RefreshMonsterTables()
        {
            // Save-data order decides the selected table's rows, not the order of SelectedMonster,
            // and an id stored twice still gives one row.
            var selectedModels = MainMenuView.SaveData.Monster.Where(x => SelectedMonster.Any(y => y == x.Id));

            _monsterSelected.ResetAll();
            // The bracketed hex codes are NGUI color tags, so the level in parentheses and the
            // name are drawn in separate colors.
            _monsterSelected.Create(selectedModels.Select(x => string.Format("[888888]({0})[000000]{1}", x.Level, x.Name)).ToArray());
            _monsterSelected.ColorApply();

            _monsterLineUp.ResetAll();
            _monsterLineUp.Create(MainMenuView.SaveData.Monster.Select(x => string.Format("[888888]({0})[000000]{1}", x.Level, x.Name)).ToArray());
            _monsterLineUp.ColorApply();

            SelectedMonster = SelectedMonster.OrderBy(x => x).ToList();
        }

        void AddItem()
        {
            if (!_itemLineUp.Current.HasValue)
                return;
            // Items follow the monster scheme: lineup rows index SaveData.Item, and adding a
            // chosen item again stores its id twice.
            var item = MainMenuView.SaveData.Item.ElementAt(_itemLineUp.Current.Value);
            SelectedItem.Add(item.Id);
            RefreshItemTables();
        }

        void DelItem()
        {
            if (!_itemSelected.Current.HasValue)
                return;
            // The row index counts the chosen items in save-data order, as RefreshItemTables lists
            // them. Remove drops one copy of the id.
            var itemId = MainMenuView.SaveData.Item.Where(x => SelectedItem.Any(y => y == x.Id)).ElementAt(_itemSelected.Current.Value).Id;
            SelectedItem.Remove(itemId);
            RefreshItemTables();
        }

        void RefreshItemTables()
        {
            var selectedModels = MainMenuView.SaveData.Item.Where(x => SelectedItem.Any(y => y == x.Id));

            _itemSelected.ResetAll();
            _itemSelected.Create(selectedModels.Select(x => string.Format("[888888]({0})[000000]{1}", x.Level, x.Name)).ToArray());
            _itemSelected.ColorApply();

            _itemLineUp.ResetAll();
            _itemLineUp.Create(MainMenuView.SaveData.Item.Select(x => string.Format("[888888]({0})[000000]{1}", x.Level, x.Name)).ToArray());
            _itemLineUp.ColorApply();

            SelectedItem = SelectedItem.OrderBy(x => x).ToList();
        }

        void AddTrap()
        {
            if (!_trapLineUp.Current.HasValue)
                return;
            // Lineup rows are LineupTrap in list order, so the row index reads it directly. The
            // type moves to the end of SelectedTrap.
            var trap = LineupTrap.ElementAt(_trapLineUp.Current.Value);
            LineupTrap.Remove(trap);
            SelectedTrap.Add(trap);
            RefreshTrapTables();
        }

        void DelTrap()
        {
            if (!_trapSelected.Current.HasValue)
                return;
            // Selected rows are SelectedTrap in order. The removed type goes to the end of the
            // lineup, not back to its first place.
            var trap = SelectedTrap.ElementAt(_trapSelected.Current.Value);
            SelectedTrap.Remove(trap);
            LineupTrap.Add(trap);
            RefreshTrapTables();
        }

        void RefreshTrapTables()
        {
            // Both tables are rebuilt from the lists in their current order, so row i of each
            // table is element i of its list, which AddTrap and DelTrap rely on.
            _trapLineUp.ResetAll();
            _trapLineUp.Create(LineupTrap.Select(x => DungeonModel.TrapDesplayName(x)).ToArray());
            _trapSelected.ResetAll();
            _trapSelected.Create(SelectedTrap.Select(x => DungeonModel.TrapDesplayName(x)).ToArray());
        }
    }
}
