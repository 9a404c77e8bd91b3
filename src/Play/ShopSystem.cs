/*
 * Runs the in-town shop: a welcome panel with buy, sell and close buttons, an item list that
 * switches between the shop's lineup and the player's inventory, and a confirm dialog for each
 * trade. The caller gets a coroutine that keeps running until the close button cancels its
 * CancelToken, so the caller can wait on it for the visit to end. A mode button picks the list,
 * clicking a cell selects and prices it, and the execute button confirms the trade and applies it
 * to PlayManager.PlayingData before the list is rebuilt. SetShop must be called before buying,
 * because the lineup and the message come from its settings.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GALTETOR.DataModels;
using System;
using GALTETOR.Views;
using TELVOBEX.Views;
using UnityEngine;
using Object = UnityEngine.Object;

namespace GALTETOR.Play
{
    /// <summary>
    /// キャンセルトークンクラス。キャンセルリクエストの受け渡しに用いる。
    /// </summary>
    public class CancelToken
    {
        /// <summary>
        /// One-way flag: once Cancel is called it never resets, which is why ShopProccess makes a
        /// fresh token for each visit.
        /// </summary>
        private bool _cancel;

        /// <summary>
        /// キャンセルリクエストが送信されているかを確認する。
        /// </summary>
        /// <returns></returns>
        public bool IfThrowCancelRequest()
        {
            return _cancel;
        }

        /// <summary>
        /// キャンセルリクエストを送信する。
        /// </summary>
        public void Cancel()
        {
            _cancel = true;
        }
    }

    /// <summary>
    /// プレイ時のショッピングアイテムクラス。
    /// </summary>
    public class Shop : MonoBehaviour
    {

        #region フィールド

        public InventoryItemModel SelectedItem { get; private set; }

        [SerializeField]
        UISprite _faceSprite;
        [SerializeField]
        UILabel _messageLabel;

        [SerializeField]
        UIPanel _welcomePanel;
        [SerializeField]
        UIButton _buyButton;
        [SerializeField]
        UIButton _sellButton;
        [SerializeField]
        UIButton _closeButton;
        [SerializeField]
        UILabel _goldLabel;

        [SerializeField]
        ButtonWithLabel _executeButton;
        [SerializeField]
        UIButton _sellAndBuyCancelButton;
        [SerializeField]
        UILabel _priceLabel;
        /// <summary>
        /// Multiplier for the displayed buy price. ChangeList sets it to 1 for buying and 0.5 for
        /// selling.
        /// </summary>
        private double _priceRate;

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
        GameObject _alertView;

        [SerializeField]
        UILabel _itemDescriptionLabel;

        List<ItemListItemView> _allItemButton;

        private ShopSettings Settings;
        private ListAction Action;
        private CancelToken _token;

        #endregion

        #region 初期化メソッド

        void Start()
        {
            // Closing cancels the running token so that the coroutine from ShopProccess ends. The
            // null check covers a close before ShopProccess was ever called.
            EventDelegate.Add(_closeButton.onClick, () =>
            {
                this.FadeClose();
                if (_token != null)
                {
                    _token.Cancel();
                }
            });
            EventDelegate.Add(_sellButton.onClick, () => ChangeList(ListAction.Sell));
            EventDelegate.Add(_buyButton.onClick, () => ChangeList(ListAction.Buy));
            EventDelegate.Add(_sellAndBuyCancelButton.onClick, () => ChangeList(ListAction.Close));
            EventDelegate.Add(_executeButton.OnClick, Execute);
            // Sorting reorders the stored inventory list in place, so the new order persists after
            // the shop closes.
            EventDelegate.Add(_sortButton.onClick, () =>
            {
                PlayManager.PlayingData.Inventory.Sort(
                    (a, b) => InventoryItemModel.CompareItem(a, b));
                ShowItem(PlayManager.PlayingData.Inventory);
            });
        }

        /// <summary>
        /// ショップを譲るぜ。
        /// </summary>
        /// <param name="shop">ショップモデル。</param>
        public void SetShop(ShopSettings shop)
        {
            Settings = shop;
            _messageLabel.text = shop.Message;
            _goldLabel.text = PlayManager.PlayingData.Gold + " G";
            // FaceId is padded to two digits, so FaceId 3 gives the sprite name face03.
            _faceSprite.spriteName = string.Format("face" + shop.FaceId.ToString("00"));
        }

        /// <summary>
        /// 購入メニュー、売却メニューへの遷移時に処理を行うメソッド。
        /// </summary>
        /// <param name="action"></param>
        void ChangeList(ListAction action)
        {
            _priceLabel.text = string.Empty;
            // Close fades the welcome panel in and the list out; Buy and Sell do the reverse. Only
            // Sell shows the inventory count panel.
            TweenAlpha.Begin(_welcomePanel.gameObject, 0.2f, action == ListAction.Close ? 1 : 0);
            TweenAlpha.Begin(_itemListPanel.gameObject, 0.2f, action == ListAction.Close ? 0 : 1);
            TweenAlpha.Begin(_inventorySubPanel.gameObject, 0.2f, action == ListAction.Sell ? 1 : 0);

            if (action == ListAction.Buy)
            {
                _priceRate = 1;
                _executeButton.Text = UILocalize.GetLocalizedString("Play_Shop_Buy");
                // The lineup is every project item whose Id appears in LineUpItemIds, each wrapped
                // in a new InventoryItemModel, so a bought entry is a fresh object.
                var items =
                    PlayManager.ProjectData.Item.Where(x => Settings.LineUpItemIds.Any(y => y == x.Id))
                    .Select(x => new InventoryItemModel(x)).ToList();
                ShowItem(items);
            }
            if (action == ListAction.Sell)
            {
                // The cast comes before the division, which gives 0.5; 1/2 in integers would be 0.
                _priceRate = (double) 1/2;
                _executeButton.Text = UILocalize.GetLocalizedString("Play_Shop_Sell");
                ShowItem(PlayManager.PlayingData.Inventory);
            }

            Action = action;
        }

        void ShowItem(List<InventoryItemModel> items)
        {
            _itemGrid.RemoveAll();
            _allItemButton = new List<ItemListItemView>();
            // The count reads entries over capacity, for example 7/20 with seven entries and
            // MaxInventory 20. In buy mode it counts lineup entries.
            _inventoryCountLabel.text = items.Count + "/" + PlayManager.ProjectData.System.MaxInventory;
            // Called before the cells are built, so the cells follow whatever order the list has
            // after this call.
            MenuView.TakeEquipmentTop(items, PlayManager.PlayingData.PlayerModel);
            // アイテムリストの作成
            foreach (var item in items)
            {
                var itemCell = _itemGrid.Create<ItemListItemView>(_itemListItemPrefab);
                _allItemButton.Add(itemCell);

                var disp = item.Name;
                // Items whose UniqueId matches any of the four equipped slots, arrows included,
                // get a yellow [E] prefix in NGUI colour markup.
                if (item.UniqueId.CompareTo(PlayManager.PlayingData.PlayerModel.EquippedWeaponId) == 0 ||
                   item.UniqueId.CompareTo(PlayManager.PlayingData.PlayerModel.EquippedShieldId) == 0 ||
                   item.UniqueId.CompareTo(PlayManager.PlayingData.PlayerModel.EquippedAccessoryId) == 0 ||
                   item.UniqueId.CompareTo(PlayManager.PlayingData.PlayerModel.EquippedArrowId) == 0)
                    disp = "[ffff00][E][-] " + disp ;

                itemCell.SetData(disp, item.Number);
                // Each handler selects its own item, then unhighlights every cell before
                // highlighting the clicked one, so only one cell stays lit.
                EventDelegate.Add(itemCell.OnClick, () =>
                {
                    SelectItem(item);
                    foreach (var x in _allItemButton)
                    {
                        x.Hilight(false);
                    }
                    itemCell.Hilight(true);
                });
            }

            _itemGrid.Reposition();
            _itemGrid.transform.parent.GetComponent<UIScrollView>().ResetPosition();
            SelectedItem = null;
            _priceLabel.text = string.Empty;

        }

        void SelectItem(InventoryItemModel item)
        {
            SelectedItem = item;
            _itemDescriptionLabel.text = item.Description;

            // The button is enabled first and then turned off by the checks below, so each
            // selection starts from an enabled state.
            _executeButton.SetStateOnlyLabel(true);
            if (Action == ListAction.Buy)
            {
                // The shown price is the list price times _priceRate, which is 1 here: Price 120
                // gives "120 G".
                _priceLabel.text = (item.Item.Price*_priceRate) + " G";
                // The execute button is disabled when gold is below the list price or the inventory is full.
                if (PlayManager.PlayingData.Gold < item.Item.Price || PlayManager.PlayingData.Inventory.Count >= PlayManager.ProjectData.System.MaxInventory) _executeButton.SetStateOnlyLabel(false);
            }
            if (Action == ListAction.Sell)
            {
                _priceLabel.text = item.SellingPrice + " G";

                // Equipped weapons, shields and accessories cannot be sold; an equipped arrow is
                // not part of this check.
                if (item.UniqueId.CompareTo(PlayManager.PlayingData.PlayerModel.EquippedWeaponId) == 0 ||
                    item.UniqueId.CompareTo(PlayManager.PlayingData.PlayerModel.EquippedShieldId) == 0 ||
                    item.UniqueId.CompareTo(PlayManager.PlayingData.PlayerModel.EquippedAccessoryId) == 0)
                    _executeButton.SetStateOnlyLabel(false);
            }
        }

        void Execute()
        {
            if (SelectedItem == null) return;
            StartCoroutine(ExecuteIterator());
        }

        IEnumerator ExecuteIterator()
        {
            if (Action == ListAction.Buy)
            {
                var mes = string.Format(UILocalize.GetLocalizedString("Play_Shop_Buy_Confirm"), SelectedItem.Item.Name,  SelectedItem.Item.Price);
                var al = CommonAlertViewModel.ShowDialog(gameObject, _alertView, null, mes);
                // Waits for the dialog. Only a Response of true goes ahead, so a refusal leaves
                // gold and inventory untouched.
                yield return al.AwaitResponse();
                if (al.Response == true)
                {
                    PlayManager.PlayingData.Inventory.Add(SelectedItem);
                    // Gold drops by the list price; with Gold 500 and Price 120, 380 remains.
                    PlayManager.PlayingData.Gold -= SelectedItem.Item.Price;

                    _messageLabel.text = string.Format(UILocalize.GetLocalizedString("Play_Shop_Buy_Message"), SelectedItem.Item.Name);
                    // The buy list is built afresh, so the next purchase is a new item with its own gold check.
                    ChangeList(ListAction.Buy);

                }

            }

            if (Action == ListAction.Sell)
            {
                // The price is read before the item is changed or removed, so the amount credited
                // matches the one confirmed.
                var sellingPrice = SelectedItem.SellingPrice;

                var mes = string.Format(UILocalize.GetLocalizedString("Play_Shop_Sell_Confirm"), SelectedItem.Name, sellingPrice);
                var al = CommonAlertViewModel.ShowDialog(gameObject, _alertView, null, mes);
                yield return al.AwaitResponse();
                if (al.Response == true)
                {
                    // Arrowの場合は個数減らすだけ
                    if (SelectedItem.Item.Type == ItemType.Arrow)
                    {
                        // A null Number is left as it is, and since null never equals 0 that arrow
                        // entry stays. Otherwise one arrow goes per sale, and the entry is removed
                        // when the count reaches 0, so a count of 1 drops to 0 and the entry is
                        // removed.
                        if (SelectedItem.Number != null)
                            SelectedItem.Number = SelectedItem.Number - 1;
                        if (SelectedItem.Number == 0)
                            PlayManager.PlayingData.Inventory.Remove(SelectedItem);
                    }
                    // Arrow以外はインベントリから削除
                    else
                    {
                        PlayManager.PlayingData.Inventory.Remove(SelectedItem);
                        
                    }
					
					PlayManager.PlayingData.Gold += sellingPrice;
					
                    _messageLabel.text = string.Format(UILocalize.GetLocalizedString("Play_Shop_Sell_Message"), SelectedItem.Item.Name);
                    ShowItem(PlayManager.PlayingData.Inventory);

                    SelectedItem = null;
                }
            }
            // Runs after every path, declined dialogs included, so the gold label matches
            // PlayingData.
            _goldLabel.text = PlayManager.PlayingData.Gold + " G";
        }
        #endregion
        #region ショッピングにかかわるメソッド


        /// <summary>
        /// The returned Coroutine finishes when the close button fires, so a caller can yield on it
        /// to wait for the visit to end.
        /// </summary>
        public Coroutine ShopProccess()
        {
            _token = new CancelToken();
            return StartCoroutine(ShopProccessIterator());
        }

        IEnumerator ShopProccessIterator()
        {
            while (!_token.IfThrowCancelRequest())
            {
                yield return null;
            }
            yield break;
        }

        #endregion

    }
}
