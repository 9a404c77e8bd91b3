/*
 * Runs the in-town storage, which moves items between the player's inventory and the storage list
 * in PlayingData. A mode button picks depositing or withdrawing, which sets the action and
 * rebuilds the item grid from the matching list. Clicking a cell selects it and enables or
 * disables the execute button, and Execute moves the selected object straight from one list to the
 * other with no confirm dialog, then redraws the source list. SetStorage must run before any mode
 * button, because ChangeList and the deposit check read the message and capacity from its
 * settings.
 */
using System.Collections.Generic;
using GALTETOR.DataModels;
using System;
using GALTETOR.Views;
using TELVOBEX.Views;
using UnityEngine;
using Object = UnityEngine.Object;

namespace GALTETOR.Play
{
    /// <summary>
    /// プレイ時のストレージアイテムクラス。
    /// </summary>
    public class Storage : MonoBehaviour
    {

        #region フィールド

        /// <summary>
        /// Reset to null by every rebuild, so each move needs a fresh click.
        /// </summary>
        public InventoryItemModel SelectedItem { get; private set; }

        [SerializeField]
        UISprite _faceSprite;
        [SerializeField]
        UILabel _messageLabel;

        [SerializeField]
        UIPanel _welcomePanel;
        [SerializeField]
        UIButton _getOutButton;
        [SerializeField]
        UIButton _leaveButton;
        [SerializeField]
        UIButton _closeButton;

        [SerializeField]
        ButtonWithLabel _executeButton;
        [SerializeField]
        UIButton _leaveAndGetOutCancelButton;

        [SerializeField]
        UIPanel _itemListPanel;
        [SerializeField]
        GameObject _itemListItemPrefab;
        [SerializeField]
        UIGrid _itemGrid;
        [SerializeField]
        UIPanel _inventorySubPanel;
        [SerializeField]
        UILabel _inventoryCountLabel;

        [SerializeField]
        UIButton _sortButton;

        [SerializeField]
        UILabel _itemDescriptionLabel;

        List<ItemListItemView> _allItemButton;

        /// <summary>
        /// Supplies the greeting, the face and, through Number, the storage capacity used in the
        /// deposit check.
        /// </summary>
        private StorageSettings Settings;
        private StorageAction Action;

        #endregion

        #region 初期化メソッド

        void Start()
        {
            EventDelegate.Add(_closeButton.onClick, () =>
            {
                // Unlike the shop, there is no token to cancel when closing here.
                this.FadeClose();
            });
            EventDelegate.Add(_leaveButton.onClick, () => ChangeList(StorageAction.Leave));
            EventDelegate.Add(_getOutButton.onClick, () => ChangeList(StorageAction.GetOut));
            EventDelegate.Add(_leaveAndGetOutCancelButton.onClick, () => ChangeList(StorageAction.Close));
            EventDelegate.Add(_executeButton.OnClick, Execute);
            // The sort applies to the list shown: the storage while withdrawing, else the inventory.
            EventDelegate.Add(_sortButton.onClick, () =>
            {
                var items = Action == StorageAction.GetOut ? PlayManager.PlayingData.Storage : PlayManager.PlayingData.Inventory;
                items.Sort(
                    (a, b) => InventoryItemModel.CompareItem(a, b));
                ShowItem(items);
            });
        }

        /// <summary>
        /// ストレージを譲るぜ。
        /// </summary>
        /// <param name="storage">ストレージモデル。</param>
        public void SetStorage(StorageSettings storage)
        {
            Settings = storage;
            _messageLabel.text = storage.Message;
            // FaceId 3 gives the sprite name face03.
            _faceSprite.spriteName = string.Format("face" + storage.FaceId.ToString("00"));
        }

        void ChangeList(StorageAction action)
        {
            // Each mode change restores the greeting, replacing any done message from the last
            // move.
            _messageLabel.text = Settings.Message;

            TweenAlpha.Begin(_welcomePanel.gameObject, 0.2f, action == StorageAction.Close ? 1 : 0);
            TweenAlpha.Begin(_itemListPanel.gameObject, 0.2f, action == StorageAction.Close ? 0 : 1);
            // Only depositing shows the count panel.
            TweenAlpha.Begin(_inventorySubPanel.gameObject, 0.2f, action == StorageAction.Leave ? 1 : 0);

            if (action == StorageAction.GetOut)
            {
                _executeButton.Text = UILocalize.GetLocalizedString("Play_Storage_Get_Out");
                ShowItem(PlayManager.PlayingData.Storage);
            }
            if (action == StorageAction.Leave)
            {
                _executeButton.Text = UILocalize.GetLocalizedString("Play_Storage_Leave");
                ShowItem(PlayManager.PlayingData.Inventory);
            }

            Action = action;
        }

        void ShowItem(List<InventoryItemModel> items)
        {
            _itemGrid.RemoveAll();
            // A new list of cells is built on each rebuild, so the highlight loop covers only the
            // cells now in the grid.
            _allItemButton = new List<ItemListItemView>();
            // The label divides by MaxInventory in both modes; for example, 4 entries with
            // MaxInventory 20 read 4/20.
            _inventoryCountLabel.text = items.Count + "/" + PlayManager.ProjectData.System.MaxInventory;
            MenuView.TakeEquipmentTop(items, PlayManager.PlayingData.PlayerModel);
            // アイテムリストの作成
            foreach (var item in items)
            {
                var itemCell = _itemGrid.Create<ItemListItemView>(_itemListItemPrefab);
                _allItemButton.Add(itemCell);

                var disp = item.Name;
                // Items matching any of the four equipped slots get a yellow [E] in NGUI colour
                // markup.
                if (item.UniqueId.CompareTo(PlayManager.PlayingData.PlayerModel.EquippedWeaponId) == 0 ||
                   item.UniqueId.CompareTo(PlayManager.PlayingData.PlayerModel.EquippedShieldId) == 0 ||
                   item.UniqueId.CompareTo(PlayManager.PlayingData.PlayerModel.EquippedAccessoryId) == 0 ||
                   item.UniqueId.CompareTo(PlayManager.PlayingData.PlayerModel.EquippedArrowId) == 0)
                    disp = "[ffff00][E][-] " + disp ;

                itemCell.SetData(disp, item.Number);
                EventDelegate.Add(itemCell.OnClick, () =>
                {
                    // Unlike the shop, this handler sets the selection inline. It also re-enables
                    // the button for items that may be moved.
                    SelectedItem = item;
                    _itemDescriptionLabel.text = item.Description;
                    foreach (var x in _allItemButton)
                    {
                        x.Hilight(false);
                    }
                    itemCell.Hilight(true);
                    // Equipped weapon, shield and accessory cannot be moved, nor equipped arrows
                    // deposited, and nothing goes into a full storage or inventory.
                    if (item.UniqueId.CompareTo(PlayManager.PlayingData.PlayerModel.EquippedWeaponId) == 0 ||
                        item.UniqueId.CompareTo(PlayManager.PlayingData.PlayerModel.EquippedShieldId) == 0 ||
                        item.UniqueId.CompareTo(PlayManager.PlayingData.PlayerModel.EquippedAccessoryId) == 0 ||
                        (Action == StorageAction.Leave && (item.UniqueId.CompareTo(PlayManager.PlayingData.PlayerModel.EquippedArrowId) == 0 || PlayManager.PlayingData.Storage.Count >= Settings.Number)) ||
                        (Action == StorageAction.GetOut && PlayManager.PlayingData.Inventory.Count >= PlayManager.ProjectData.System.MaxInventory))
                    {
                        // For example, when depositing with Settings.Number 10 and ten items
                        // already stored, the button is disabled.
                        _executeButton.SetStateOnlyLabel(false);
                    }
                    else
                    {
                        _executeButton.SetStateOnlyLabel(true);
                    }
                });
            }

            _itemGrid.Reposition();
            _itemGrid.transform.parent.GetComponent<UIScrollView>().ResetPosition();
            // The execute button keeps the state set by the last click, but Execute returns early
            // until a cell is clicked again.
            SelectedItem = null;
        }

        void Execute()
        {
            if (SelectedItem == null) return;
            if (Action == StorageAction.Leave)
            {
                // The same InventoryItemModel object moves across and keeps its UniqueId, so the
                // equipment checks still recognise it after the move.
                PlayManager.PlayingData.Inventory.Remove(SelectedItem);
				PlayManager.PlayingData.Storage.Add(SelectedItem);
                _messageLabel.text = string.Format(UILocalize.GetLocalizedString("Play_Storage_Leave_Done"), SelectedItem.Item.Name);
                // Redrawing the source list removes the moved entry from view and, through
                // ShowItem, clears the selection.
                ShowItem(PlayManager.PlayingData.Inventory);
            }
            else if (Action == StorageAction.GetOut)
            {
				// Remove takes out the first entry equal to the selected object, and that object
				// is then appended to the end of the inventory.
				PlayManager.PlayingData.Storage.Remove(SelectedItem);
                PlayManager.PlayingData.Inventory.Add(SelectedItem);
                _messageLabel.text = string.Format(UILocalize.GetLocalizedString("Play_Storage_Get_Out_Done"), SelectedItem.Item.Name);
                // Withdrawing redraws the storage list, so the player can keep taking items, and
                // the inventory-full check runs again on each click.
                ShowItem(PlayManager.PlayingData.Storage);
            }
        }
        #endregion

    }
}
