/*
 * Edits one monster entry of MainMenuView.SaveData.Monster at a time through a form of inputs,
 * pickers and sub-views. Start only wires handlers. SetMonster picks the entry, stores it in
 * CurrentModel and copies its fields into the form, and each handler then writes its control's
 * value back into CurrentModel as the user edits. Every handler dereferences CurrentModel, so
 * SetMonster must run before the first user event. The monster and item pickers, the effect
 * chooser and the graphic chooser each create a view and update CurrentModel from that view's
 * callback.
 */
using System;
using UnityEngine;
using System.IO;
using System.Linq;
using GALTETOR.Views;
using GALTETOR.DataModels;
using GALTETOR.Pages;
using GALTETOR.Play;

namespace GALTETOR.Pages
{
    public class DatabaseMonster : MonoBehaviour
    {
        [SerializeField] UIInput _nameLabel;
        [SerializeField] UIInput _levelLabel;
        [SerializeField] UIInput _expLabel;
        [SerializeField] UIButton _expHelpButton;
        [SerializeField] UILabel _levelNoticeLabel;
        [SerializeField] UIInput _hpInput;
        [SerializeField] UIInput _atkInput;
        [SerializeField] UIInput _defInput;
        [SerializeField] UIInput _agiInput;
        [SerializeField] UIInput _wisInput;
        [SerializeField] ButtonWithLabel _dropItemSelectButton;
        [SerializeField] UIInput _dropRateInput;
        [SerializeField] RadioButtonGroup _attackType;
        [SerializeField] UIButton _imageSetButton;
        [SerializeField] UISprite _monsterSprite;
        [SerializeField] GameObject _monsterSelectPrefab;
        [SerializeField] UIButton _monsterSelectButton;
        [SerializeField] UILabel _selectMonsterNameLabel;
        [SerializeField] UIButton _newMonsterButton;
        [SerializeField] UIButton _effectSelectButton;
        [SerializeField] EffectUVPanel _effectSample;
        [SerializeField] GameObject _picker;
        [SerializeField] GameObject _effectSelectPrefab;
        [SerializeField] UIPanel _dummyPanel;
        [SerializeField] UIInput _dropGoldAmountInput;
        [SerializeField] UIInput _dropGoldRateInput;
        /// <summary>
        /// The entry being edited, taken from SaveData.Monster by SetMonster; null until that first
        /// call.
        /// </summary>
        MonsterModel CurrentModel;
        /// <summary>
        /// Index of CurrentModel in SaveData.Monster, used to place the monster picker's cursor
        /// when it opens.
        /// </summary>
        int _currentMonsterIndex = 0;

        void Start()
        {
            // Renaming also refreshes the picker button's caption, so it keeps matching the edited
            // name.
            EventDelegate.Add(_nameLabel.onChange, () =>
                {
                    CurrentModel.Name = _nameLabel.Text;
                    _selectMonsterNameLabel.text = _nameLabel.Text;
                });

            EventDelegate.Add(_monsterSelectButton.onClick, () =>
                {
                    var monsters = MainMenuView.SaveData.Monster;
                    // Picker rows follow SaveData.Monster order, so the selected row index i is
                    // passed straight to SetMonster.
                    var picker = Picker.MakePickerModel(monsters.Select(x=>x.Name), gameObject, _picker);
                    picker.SetPosition(_currentMonsterIndex);
                    picker.onSelected += (t, i) =>
                        {
                            _selectMonsterNameLabel.text = t;
                            SetMonster(i);
                            _currentMonsterIndex = i;
                        };
                });

            // An empty field is skipped, so clearing a box keeps the previous model value until
            // digits are typed; any non-empty text goes through int.Parse and must be a valid int.
            EventDelegate.Add(_hpInput.onChange, () => {if (_hpInput.Text.Length > 0) CurrentModel.HpMax = int.Parse(_hpInput.Text);});
            EventDelegate.Add(_atkInput.onChange, () => {if (_atkInput.Text.Length > 0) CurrentModel.Atk = int.Parse(_atkInput.Text);});
            EventDelegate.Add(_defInput.onChange, () => {if (_defInput.Text.Length > 0) CurrentModel.Def = int.Parse(_defInput.Text);});
            EventDelegate.Add(_agiInput.onChange, () => {if (_agiInput.Text.Length > 0) CurrentModel.Agi = int.Parse(_agiInput.Text);});
            EventDelegate.Add(_wisInput.onChange, () => {if (_wisInput.Text.Length > 0) CurrentModel.Wis = int.Parse(_wisInput.Text);});
            EventDelegate.Add(_dropRateInput.onChange, () => {if (_dropRateInput.Text.Length > 0) CurrentModel.DropRate = int.Parse(_dropRateInput.Text);});

            EventDelegate.Add(_levelLabel.onChange, () => {if (_levelLabel.Text.Length > 0) CurrentModel.Level = int.Parse(_levelLabel.Text);});

            EventDelegate.Add(_dropItemSelectButton.OnClick, () =>
                {
                    var items = MainMenuView.SaveData.Item;
                    var itemList = items.Select(x => x.Name).ToList();
                    // A localized "none" row is prepended, so picker row i maps to item i-1: with
                    // items A, B, C, row 0 is none and row 2 is B.
                    itemList.Insert(0, UILocalize.GetLocalizedString("Database_Monster_Drop_Item_None"));
                    var picker = Picker.MakePickerModel(itemList, gameObject, _picker);

                    // Finds the position of the current drop item. A null DropItemId, or an id
                    // with no match, gives null and leaves the cursor on the none row; otherwise
                    // the cursor sits one past the item's index.
                    var selected = MainMenuView.SaveData.Item.Select((item, i)=> new {Item=item, Index=i}).FirstOrDefault(item => item.Item.Id == CurrentModel.DropItemId);
                    picker.SetPosition(selected != null ? selected.Index + 1 : 0);
                    picker.onSelected += (t, i)=>
                        {
                            _dropItemSelectButton.SetText(t);
                            // Row 0 clears the drop item but leaves DropRate as it is.
                            if(i>0) CurrentModel.DropItemId = items.ElementAt(i-1).Id;
                            else CurrentModel.DropItemId = null;
                        };               
                });

            EventDelegate.Add(_effectSelectButton.onClick, () =>
                {
                    // The sample and the dummy panel stay hidden while the chooser is open and are
                    // shown again by the delegate handed to FadeClose.
                    _effectSample.gameObject.SetActive(false);
                    _dummyPanel.gameObject.SetActive(false);

                    // The chooser is created on this page's grandparent, while the parent is faded
                    // to alpha 0 over 0.2 seconds and faded back to 1 once a choice arrives.
                    var esv = this.Create<EffectSelectView>(transform.parent.parent.gameObject, _effectSelectPrefab);
                    TweenAlpha.Begin(transform.parent.gameObject, 0.2f, 0);
                    esv.onSelect = r =>
                    {
                        TweenAlpha.Begin(transform.parent.gameObject, 0.2f, 1);
                        var elist = new System.Collections.Generic.List<EventDelegate>();
                        EventDelegate.Add(elist, ()=> {
                            _effectSample.gameObject.SetActive(true);
                            _dummyPanel.gameObject.SetActive(true);
                            // A null result comes from the chooser's cancel button and keeps the
                            // previous EffectId; the sample then replays whichever effect is
                            // current.
                            if (r != null) 
                                CurrentModel.EffectId = r.Value;
                            _effectSample.PlayOnCenter(EffectIdList.GetEffect(CurrentModel.EffectId), true);
                        });
                        esv.FadeClose(elist);

                    };
                });

            EventDelegate.Add(_expLabel.onChange, () => {if (_expLabel.Text.Length > 0) CurrentModel.Exp = int.Parse(_expLabel.Text);});

            EventDelegate.Add(_dropGoldAmountInput.onChange, () => {if (_dropGoldAmountInput.Text.Length > 0) CurrentModel.DropGoldAmount = int.Parse(_dropGoldAmountInput.Text);});
            EventDelegate.Add(_dropGoldRateInput.onChange, () => {if (_dropGoldRateInput.Text.Length > 0) CurrentModel.DropGoldRate = int.Parse(_dropGoldRateInput.Text);});

            EventDelegate.Add(_attackType.onSelect, () => 
                {
                    // The radio index is cast directly to AttackType, and SetMonster sets the
                    // radio from the enum value, so the button order must match the enum's
                    // numbering.
                    CurrentModel.AttackType = (AttackType)_attackType.Current;
                });

            EventDelegate.Add(_newMonsterButton.onClick, ()=>
                {
                    var count = MainMenuView.SaveData.Monster.Count;
                    // Once the list holds Define.DefaultNumberOfMonster entries or more, a new
                    // entry is added only if InduceStore.InductionToStore returns true.
                    if (count >= Define.DefaultNumberOfMonster)
                    {
                        if (!InduceStore.InductionToStore(this))
                            return;
                    }

                    var model = MonsterModel.DefaultModel(false);
                    MainMenuView.SaveData.Monster.Add(model);
                    // The new default entry is appended and loaded at once, and SetMonster also
                    // moves _currentMonsterIndex to the last index.
                    SetMonster(MainMenuView.SaveData.Monster.Count - 1);
                });

            EventDelegate.Add(_imageSetButton.onClick, GraphicSelect);

            EventDelegate.Add(_expHelpButton.onClick, ()=>
                {
                    SimpleTipsDialogView.ShowTips(this, "GrowthCurve");
                });
        }

        /// <summary>
        /// Loads entry i of SaveData.Monster into CurrentModel and the form; i must be a valid
        /// index for ElementAt.
        /// </summary>
        public void SetMonster(int i)
        {
            var m = MainMenuView.SaveData.Monster.ElementAt(i);
            _currentMonsterIndex = i;
            CurrentModel = m;
            _nameLabel.Text = m.Name;
            _selectMonsterNameLabel.text = m.Name;
            _levelLabel.Text = m.Level.ToString();
            _expLabel.Text = m.Exp.ToString();
            // The notice is the localized format string with Define.OccurrenceMonsterLevelRange
            // substituted, so it is the same for every monster.
            _levelNoticeLabel.text = string.Format(UILocalize.GetLocalizedString("Database_Monster_Level_Notice"), Define.OccurrenceMonsterLevelRange); 
            _hpInput.Text = m.HpMax.ToString();
            _atkInput.Text = m.Atk.ToString();
            _defInput.Text = m.Def.ToString();
            _agiInput.Text = m.Agi.ToString();
            _wisInput.Text = m.Wis.ToString();
            _dropGoldAmountInput.Text = m.DropGoldAmount.ToString();
            _dropGoldRateInput.Text = m.DropGoldRate.ToString();
            _attackType.Set((int)m.AttackType);
            // A set DropItemId must match an item in SaveData.Item, because First looks up its
            // name. With no drop item, the model's DropRate is forced to 0 before it is shown.
            if (m.DropItemId != null)
            {
                _dropItemSelectButton.SetText(MainMenuView.SaveData.Item.First(x=>x.Id==m.DropItemId).Name);
            }
            else
            {
                _dropItemSelectButton.SetText(UILocalize.GetLocalizedString("Database_Monster_Drop_Item_None"));
                m.DropRate = 0;
            }
            _dropRateInput.Text = m.DropRate.ToString();
            _effectSample.PlayOnCenter(EffectIdList.GetEffect(CurrentModel.EffectId), true);
            _monsterSprite.SetAtlas(m.Graphic);
        }

        /// <summary>
        /// Opens a character chooser limited to monster graphics, with its cursor on the current
        /// graphic; a selection updates both CurrentModel.Graphic and the sprite's atlas.
        /// </summary>
        void GraphicSelect()
        {
            var selectView = this.Create<CharacterSelectView>(_monsterSelectPrefab);
            selectView.SetResourceCharacterType(ResourceCharacterType.Monster);
            selectView.SetCursorPosition(CurrentModel.Graphic);
            selectView.onCharacterSelected = (x) =>
                {
                    CurrentModel.Graphic = x;
                    _monsterSprite.SetAtlas(x);
                };
        }
    }
}
