/*
 * Edits the item entries in MainMenuView.SaveData.Item through one form whose fields are bound to
 * CurrentModel. Start wires every input, picker and button so that each edit is written into
 * CurrentModel, and ends by loading item 0, so the save data needs at least one item. SetItem
 * picks an entry, copies its values into the widgets, rebuilds the icon and replays its effect
 * sample. RefreshType then shows only the rows that apply to the item's type and lays out both
 * tables again.
 */
using GALTETOR.DataModels;
using GALTETOR.Play;
using GALTETOR.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GALTETOR.Pages
{
    /// <summary>
    /// Unity component behind the item database page; the fields are the form's widgets and rows,
    /// plus CurrentModel and _currentItemIndex, which SetItem sets together.
    /// </summary>
    public class DatabaseItem : MonoBehaviour
    {

        //アイテム名入力
        [SerializeField]
        UIInput _nameLabel;
        //アイテムタイプを選択するボタン
        [SerializeField]
        ButtonWithLabel _typeSelectButton;
        //入力する効果のタイプ
        [SerializeField]
        RadioButtonGroup _valueTargetType;
        //入力する効果の符号
        [SerializeField]
        RadioButtonGroup _valueSignType;
        //スペンド価格入力
        [SerializeField]
        UIInput _pricePurchaseInput;
        //売値入力
        [SerializeField]
        UIInput _priceSellingInput;
        //値入力
        [SerializeField]
        UIInput _valueInput;
        //BP入力
        [SerializeField]
        UIInput _bookPowerInput;
        //レベル入力
        [SerializeField]
        UIInput _levelLabel;
        //説明入力
        [SerializeField]
        UIInput _description;
        //ATK入力
        [SerializeField]
        UIInput _atkInput;
        //DEF入力
        [SerializeField]
        UIInput _defInput;
        //AGI入力
        [SerializeField]
        UIInput _agiInput;
        //WIS入力
        [SerializeField]
        UIInput _wisInput;
        //アイコン変更ボタン
        [SerializeField]
        UIButton _imageSetButton;
        //ダンジョン中アイテムアイコン
        DungeonItemView _itemIconView;
        //→HP入力
        [SerializeField]
        UIInput _seedMaxHpInput;
        //→ATK入力
        [SerializeField]
        UIInput _seedAtkInput;
        //→DEF入力
        [SerializeField]
        UIInput _seedDefInput;
        //→AGI入力
        [SerializeField]
        UIInput _seedAgiInput;
        //→WIS入力
        [SerializeField]
        UIInput _seedWisInput;
        //矢の本数の入力
        [SerializeField]
        UIInput _arrowNumMinInput, _arrowNumMaxInput;
        //呪われている確率
        [SerializeField]
        UIInput _cursedProbabilityInput;
        //未識別の確率
        [SerializeField]
        UIInput _unrecognizedProbabilityInput;
        //攻撃種別入力
        [SerializeField]
        RadioButtonGroup _attackType;
        //アイテム選択ボタン
        [SerializeField]
        UIButton _itemSelectButton;
        //アイテム名ラベル
        [SerializeField]
        UILabel _selectItenNameLabel;
        //アイテム新規作成ボタン
        [SerializeField]
        UIButton _newItemButton;
        //ピッカーのプレハブ
        [SerializeField]
        GameObject _picker;
        //値行
        [SerializeField]
        GameObject _valueCell;
        //パラメータ行
        [SerializeField]
        GameObject _parameterCell;
        //魔力行
        [SerializeField]
        GameObject _bookPowerCell;
        //効果行
        [SerializeField]
        GameObject _effectCell;
        //攻撃種別行
        [SerializeField]
        GameObject _attackTypeCell;
        //種効果行
        [SerializeField]
        GameObject _seedParamCell;
        //矢本数行
        [SerializeField]
        GameObject _arrowNumberCell;
        //呪い発生確率行
        [SerializeField]
        GameObject _cursedProbCell;
        //未識別確率行
        [SerializeField]
        GameObject _unrecognizedProbCell;
        //テーブル
        [SerializeField]
        UITable _table;
        //確率器テーブル
        [SerializeField]
        UITable _probTable;
        //エフェクト選択ボタン
        [SerializeField]
        UIButton _effectSelectButton;
        //エフェクトUVPanel
        [SerializeField]
        EffectUVPanel _effectSample;
        //エフェクト選択画面プレハブ
        [SerializeField]
        GameObject _effectSelectPrefab;
        //ダミー
        [SerializeField]
        UIPanel _dummyPanel;
        //アイテムアイコン選択View
        [SerializeField]
        ItemIconSelectView _itemIconSelectView;
        //アイテム表示コンテナ
        [SerializeField]
        GameObject _itemIconContainer;
        //アイテムのプレハブ
        [SerializeField]
        GameObject _itemPrefab;

        //アイテムの型
        ItemModel CurrentModel;
        //選択中のアイテムのインデックス
        int _currentItemIndex;

        //初期化
        void Start()
        {

            //アイテムタイプを選択する
            _typeSelectButton.OnClick.Add(new EventDelegate(() => {
                var picker = Picker.MakePickerModel(ItemModelExtentions.TypeStrings(), gameObject, _picker);
                picker.SetPosition((int)CurrentModel.Type);
                picker.onSelected += (t, i) => {
                    _typeSelectButton.SetText(t);
                    CurrentModel.Type = (ItemType)i;
                    // Changing the type also changes which rows are visible, so the layout is
                    // rebuilt at once rather than on the next SetItem.
                    RefreshType();
                };
            }));

            // A name edit updates the selection label too, so the header stays in step without
            // reloading the item.
            _nameLabel.onChange.Add(new EventDelegate(() => { 
                CurrentModel.Name = _nameLabel.Text;
                _selectItenNameLabel.text = _nameLabel.Text;
            }));

            _itemSelectButton.onClick.Add(new EventDelegate(() => {
                var data = MainMenuView.SaveData.Item;
                // The picker lists the items by name in save order, so the index it returns is the
                // list index that SetItem expects.
                var picker = Picker.MakePickerModel(data.Select(x=>x.Name), gameObject, _picker);
                picker.SetPosition(_currentItemIndex);

                picker.onSelected += (t, i) => {
                    _typeSelectButton.SetText(t);
                    SetItem(i);
                };

            }));

            _imageSetButton.onClick.Add(new EventDelegate(() => {
                // The icon chooser is faded in with its cursor on the current icon; a choice comes
                // back through onIconSelected below.
                TweenAlpha.Begin(_itemIconSelectView.gameObject, 0.2f, 1);
                _itemIconSelectView.SetCursorPosition(CurrentModel.IconId);
            }));

            _itemIconSelectView.onIconSelected += (int x) => { 
                CurrentModel.IconId = x;
                // The icon id is stored first and then the on-page icon view is rebuilt from it,
                // so the preview shows the chosen icon.
                _itemIconView.MakeItem(x);
            };

            _levelLabel.onChange.Add(new EventDelegate(() => { 
                // Each numeric field skips empty text, so clearing a field leaves the model's old
                // number in place until new digits arrive. Any other text goes straight to
                // int.Parse, which throws a FormatException on input that is not a number.
                if(_levelLabel.Text.Length>0) CurrentModel.Level = int.Parse(_levelLabel.Text);
            }));

            _bookPowerInput.onChange.Add(new EventDelegate(() => { 
                // Both the magic-power field and the value field write the same
                // CurrentModel.Value. SetItem fills both from that one number, so the two rows
                // share a single stored value.
                if(_bookPowerInput.Text.Length>0)CurrentModel.Value= int.Parse(_bookPowerInput.Text);
            }));

            _valueInput.onChange.Add(new EventDelegate(() => { 
                if(_valueInput.Text.Length>0)CurrentModel.Value = int.Parse(_valueInput.Text);
            }));

            _description.onChange.Add(new EventDelegate(() => { 
                CurrentModel.Description = _description.Text;
            }));

            _atkInput.onChange.Add(new EventDelegate(() => { 
                if(_atkInput.Text.Length>0) CurrentModel.Atk = int.Parse(_atkInput.Text);
            }));

            _defInput.onChange.Add(new EventDelegate(() => { 
                if(_defInput.Text.Length>0) CurrentModel.Def = int.Parse(_defInput.Text);
            }));

            _agiInput.onChange.Add(new EventDelegate(() => {
                if(_agiInput.Text.Length>0) CurrentModel.Agi = int.Parse(_agiInput.Text);
            }));

            _wisInput.onChange.Add(new EventDelegate(() => { 
                if(_wisInput.Text.Length>0) CurrentModel.Wis = int.Parse(_wisInput.Text);
            }));

            _seedMaxHpInput.onChange.Add(new EventDelegate(() => { 
                // The seed rows write into CurrentModel.SeedEffect, not into the item's own Atk,
                // Def, Agi and Wis fields above.
                if(_seedMaxHpInput.Text.Length>0) CurrentModel.SeedEffect.Hp = int.Parse(_seedMaxHpInput.Text);
            }));

            _seedAtkInput.onChange.Add(new EventDelegate(() => { 
                if(_seedAtkInput.Text.Length>0) CurrentModel.SeedEffect.Atk = int.Parse(_seedAtkInput.Text);
            }));

            _seedDefInput.onChange.Add(new EventDelegate(() => { 
                if(_seedDefInput.Text.Length>0) CurrentModel.SeedEffect.Def = int.Parse(_seedDefInput.Text);
            }));

            _seedAgiInput.onChange.Add(new EventDelegate(() => { 
                if(_seedAgiInput.Text.Length>0) CurrentModel.SeedEffect.Agi = int.Parse(_seedAgiInput.Text);
            }));

            _seedWisInput.onChange.Add(new EventDelegate(() => { 
                if(_seedWisInput.Text.Length>0) CurrentModel.SeedEffect.Wis = int.Parse(_seedWisInput.Text);
            }));

            _arrowNumMinInput.onChange.Add(new EventDelegate(() => { 
                if(_arrowNumMinInput.Text.Length>0) CurrentModel.ArrowNumberMin = int.Parse(_arrowNumMinInput.Text);
            }));

            _arrowNumMaxInput.onChange.Add(new EventDelegate(() => { 
                if(_arrowNumMaxInput.Text.Length>0) CurrentModel.ArrowNumberMax= int.Parse(_arrowNumMaxInput.Text);
            }));

            _pricePurchaseInput.onChange.Add(new EventDelegate(() => { 
                if(_pricePurchaseInput.Text.Length>0)CurrentModel.Price = int.Parse(_pricePurchaseInput.Text);
            }));

            _priceSellingInput.onChange.Add(new EventDelegate(() => { 
                if(_priceSellingInput.Text.Length>0)CurrentModel.SellingPrice = int.Parse(_priceSellingInput.Text);
            }));
            _cursedProbabilityInput.onChange.Add(new EventDelegate(() => {
                if (_cursedProbabilityInput.Text.Length > 0) CurrentModel.CursedProbability = int.Parse(_cursedProbabilityInput.Text);
            }));
            _unrecognizedProbabilityInput.onChange.Add(new EventDelegate(() => {
                if(_unrecognizedProbabilityInput.Text.Length>0)CurrentModel.UnrecognizedProbability = int.Parse(_unrecognizedProbabilityInput.Text);
            }));

            _effectSelectButton.onClick.Add(new EventDelegate(() =>
            {
                // The icon, the effect sample and the dummy panel are switched off while the
                // effect chooser is open. They come back only in the close callback below.
                _itemIconView.gameObject.SetActive(false);
                _effectSample.gameObject.SetActive(false);
                _dummyPanel.gameObject.SetActive(false);

                // The chooser is built under this object's grandparent while the parent panel
                // fades out, so it appears in place of the form.
                var esv = this.Create<EffectSelectView>(transform.parent.parent.gameObject, _effectSelectPrefab);
                TweenAlpha.Begin(transform.parent.gameObject, 0.2f, 0);

                // r is null when no effect is picked; the form fades back in either way.
                esv.onSelect = (int? r) => {
                    TweenAlpha.Begin(transform.parent.gameObject, 0.2f, 1);
                    var afterClose = new List<EventDelegate>();
                    afterClose.Add(new EventDelegate(() =>
                    {
                        _itemIconView.gameObject.SetActive(true);
                        _effectSample.gameObject.SetActive(true);
                        _dummyPanel.gameObject.SetActive(true);

                        // A null result keeps the current EffectId. For example, with EffectId 5,
                        // closing with null leaves 5, and choosing 8 sets 8. This path can never
                        // clear an effect back to none.
                        CurrentModel.EffectId = r == null ? CurrentModel.EffectId : r;

                        if (CurrentModel.EffectId.HasValue)
                        {
                            _effectSample.PlayOnCenter(EffectIdList.GetEffect(CurrentModel.EffectId.Value), true);
                        }
                    }));

                    // The restore step is passed to FadeClose, so the views are switched back on
                    // and the model is updated only through that callback.
                    esv.FadeClose(afterClose);
                };
            }));

            _attackType.onSelect.Add(new EventDelegate(() => {
                // The radio index is cast directly to the enum, so the button order in each group
                // must match the enum values that SetItem uses in Set.
                CurrentModel.AttackType = (AttackType)_attackType.Current;
            }));

            _valueTargetType.onSelect.Add(new EventDelegate(() => {
                CurrentModel.ItemEffectTarget = (ItemEffectTarget)_valueTargetType.Current;
            }));

            _valueSignType.onSelect.Add(new EventDelegate(() => {
                CurrentModel.ItemEffectSign = (ItemEffectSign)_valueSignType.Current;
            }));

            _newItemButton.onClick.Add(new EventDelegate(() => {
                //数が足りない場合、ストアへ誘導する
                if (MainMenuView.SaveData.Item.Count >= Define.DefaultNumberOfItem 
                    && !InduceStore.InductionToStore(this)) {
                    return;
                }
                var model = ItemModel.DefaultModel();
                MainMenuView.SaveData.Item.Add(model);
                // The new default item is appended, so its index is Count - 1 and it becomes the
                // selected item at once.
                SetItem(MainMenuView.SaveData.Item.Count - 1);
            }));

            //0のアイテムをセット
            SetItem(0);
        }



        /// <summary>
        /// Loads item i into the form. i must be a valid index, because ElementAt throws
        /// ArgumentOutOfRangeException otherwise. The model and index are stored before any widget
        /// is filled, so the change handlers target the new item.
        /// </summary>
        public void SetItem(int i)
        {
            var model = MainMenuView.SaveData.Item.ElementAt(i);
            CurrentModel = model;
            _currentItemIndex = i;

            _nameLabel.Text = model.Name;
            _levelLabel.Text = model.Level.ToString();
            _description.Text = model.Description;
            // A null Value is shown as 0 in both the magic-power and value fields.
            _bookPowerInput.Text = (model.Value ?? 0).ToString();
            _valueInput.Text = (model.Value ?? 0).ToString();
            _selectItenNameLabel.text = model.Name;
            _atkInput.Text = (model.Atk ?? 0).ToString();
            _defInput.Text = (model.Def ?? 0).ToString();
            _agiInput.Text = (model.Agi ?? 0).ToString();
            _wisInput.Text = (model.Wis ?? 0).ToString();
            _seedMaxHpInput.Text = model.SeedEffect.Hp.ToString();
            _seedAtkInput.Text = model.SeedEffect.Atk.ToString();
            _seedDefInput.Text = model.SeedEffect.Def.ToString();
            _seedAgiInput.Text = model.SeedEffect.Agi.ToString();
            _seedWisInput.Text = model.SeedEffect.Wis.ToString();
            _arrowNumMinInput.Text = model.ArrowNumberMin.ToString();
            _arrowNumMaxInput.Text = model.ArrowNumberMax.ToString();
            _pricePurchaseInput.Text = model.Price.ToString();
            // With no selling price set, half the purchase price is shown. For example, a price of
            // 301 shows 150 after integer division. The model keeps null until the field itself is
            // edited.
            _priceSellingInput.Text = (model.SellingPrice??(model.Price/2)).ToString();
            // The type button text comes from the same TypeStrings list the type picker uses,
            // indexed by the enum value.
            _typeSelectButton.Text = ItemModelExtentions.TypeStrings().ElementAt((int)CurrentModel.Type);
            _cursedProbabilityInput.Text = model.CursedProbability.ToString();
            _unrecognizedProbabilityInput.Text = model.UnrecognizedProbability.ToString();
            
            // The radio groups are set from the enum values as ints, which are the same indices
            // their onSelect handlers cast back.
            _attackType.Set((int)model.AttackType);
            _valueTargetType.Set((int)model.ItemEffectTarget);
            _valueSignType.Set((int)model.ItemEffectSign);
            // RefreshType reads CurrentModel.Type, so it must run after CurrentModel is assigned
            // above.
            RefreshType();

            //モデルの中身を入れる
            if (_itemIconView != null && _itemIconView.gameObject != null)
            {
                // The previous item's icon view is destroyed before a new one is made, so the
                // container holds only one. On the first call the field is still null and this
                // step is skipped.
                Destroy(_itemIconView.gameObject);
            }
            // A new DungeonItemView is made from the prefab for each item selection, then drawn
            // with the item's icon at a fixed local position.
            _itemIconView = this.Create<DungeonItemView>(_itemIconContainer, _itemPrefab);
            _itemIconView.MakeItem(model.IconId);
            _itemIconView.transform.localPosition = new Vector2(126f, -100f);
            // When the item has no effect, the sample is hidden so the previous item's effect stops.
            _effectSample.gameObject.SetActive(CurrentModel.EffectId.HasValue);
            if (CurrentModel.EffectId.HasValue)
            {
                _effectSample.PlayOnCenter(EffectIdList.GetEffect(CurrentModel.EffectId.Value), true);
            }
        }


        /// <summary>
        /// Switches the form's rows to match CurrentModel.Type. All seven optional rows are first
        /// hidden, then the ones for the type are turned on, so rows from the previous type never
        /// stay visible. For example, Weapon shows the parameter, cursed-chance,
        /// unidentified-chance, effect and attack-type rows. Arrow shows the magic-power,
        /// arrow-count, effect and attack-type rows. A type not tested here shows none of the
        /// seven.
        /// </summary>
        private void RefreshType()
        {
            _bookPowerCell.SetActive(false);
            _parameterCell.SetActive(false);
            _valueCell.SetActive(false);
            _seedParamCell.SetActive(false);
            _arrowNumberCell.SetActive(false);
            _cursedProbCell.SetActive(false);
            _unrecognizedProbCell.SetActive(false);

            //種類に応じて表示を切り替える

            //印ア草は、値と未識別確率
            if (CurrentModel.Type == ItemType.Potion || CurrentModel.Type == ItemType.Food)
            {
                _valueCell.SetActive(true);
                _unrecognizedProbCell.SetActive(true);
            }
            //ホンは魔力入力だけ
            if (CurrentModel.Type == ItemType.Book)
            {
                _bookPowerCell.SetActive(true);
            }
            //剣、盾、アクセ はパラメーター、未識別確率、呪い確率
            if (CurrentModel.Type == ItemType.Weapon || CurrentModel.Type == ItemType.Shield || CurrentModel.Type == ItemType.Accessory)
            {
                _unrecognizedProbCell.SetActive(true);
                _cursedProbCell.SetActive(true);
                _parameterCell.SetActive(true);
            }
            //種はタスネ入力と未識別確率と値
            if (CurrentModel.Type == ItemType.Seed)
            {
                // Seed shows the value row as well as its own stat rows.
                _seedParamCell.SetActive(true);
                _unrecognizedProbCell.SetActive(true);
                _valueCell.SetActive(true);

            }
            //矢は魔力と本数
            if (CurrentModel.Type == ItemType.Arrow)
            {
                _bookPowerCell.SetActive(true);
                _arrowNumberCell.SetActive(true);
            }

            // The effect and attack-type rows are set straight from the type, so they need no
            // reset step above.
            _effectCell.SetActive(CurrentModel.Type == ItemType.Weapon || CurrentModel.Type == ItemType.Book || CurrentModel.Type == ItemType.Arrow);
            _attackTypeCell.SetActive(CurrentModel.Type == ItemType.Weapon || CurrentModel.Type == ItemType.Arrow);


            // Both tables are laid out again after the visibility changes, so their rows are
            // placed for the new set of active cells.
            _table.Reposition();
            _probTable.Reposition();

        }
    }
}
