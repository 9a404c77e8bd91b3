/*
 * Builds and runs the in-dungeon pause menu: a main button list, an inventory list with a per-item
 * action panel, a sound settings panel, and save and escape confirmations. SetRule fills the main
 * button grid from the dungeon's rules, and Start wires the item action, sort and sound buttons,
 * so DungeonModel must be assigned before Start runs. Use, put and throw report mostly through the
 * public EventDelegate lists and then rebuild or trim the item grid, while identification,
 * strengthening and curse removal change the inventory here directly. SelectedItem and the
 * highlighted cell track which item an action applies to, and panels are shown and hidden only by
 * fading their alpha with TweenAlpha over 0.1 seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace GALTETOR.Views
{
    public class MenuView : MonoBehaviour
    {


        /// <summary>
        /// The dungeon state this menu reads and edits: inventory, player equipment slots, floor,
        /// position and stamina. Start reads its floor and dungeon BGM numbers, so it must be set
        /// before then.
        /// </summary>
        public GALTETOR.DataModels.DungeonPlayModel DungeonModel;

        [SerializeField]
        private UIPanel _mainMenu;
        [SerializeField]
        private UIWidget _mainWidget;
        [SerializeField]
        private InformationView _informationView;
        [SerializeField]
        private UIPanel _informationPanel;

        [SerializeField]
        private UIPanel _itemMenu;
        [SerializeField]
        private UIPanel _itemConfirmPanel;
        [SerializeField]
        private ButtonWithLabel _itemUseButton;
        [SerializeField]
        private ButtonWithLabel _itemPutButton;
        [SerializeField]
        private ButtonWithLabel _itemThrowButton;
        [SerializeField]
        private UILabel _itemTextLabel;
        /// <summary>
        /// Cells of the item list currently shown, rebuilt by every ShowItem; used to keep one cell
        /// highlighted and to find that cell again when the selected item is put or thrown.
        /// </summary>
        List<ItemListItemView> _allItemButton;

        [SerializeField]
        private UIGrid _menuGrid;
        [SerializeField]
        private GameObject _menuButtonPrefab;
        [SerializeField]
        private GameObject _itemListItemPrefab;

        [SerializeField]
        private UIGrid _itemGrid;
        [SerializeField]
        private UILabel _inventoryCountLabel;
        [SerializeField]
        private UIButton _sortButton;

        [SerializeField]
        private UIPanel _settingPanel;
        [SerializeField]
        private ButtonWithLabel _bgmButton;
        [SerializeField]
        private ButtonWithLabel _seButton;
        /// <summary>
        /// Sound toggles loaded from PlayerPrefs in Start and written back on every press, stored
        /// as 1 for on and 0 for off.
        /// </summary>
        bool _bgm;
        bool _se;
        /// <summary>
        /// BGM number to restart when music is switched back on: the current floor's number, or the
        /// dungeon's when the floor has none.
        /// </summary>
        int _bgmMemory;

        /// <summary>
        /// Picker for the target of an identification, strengthening or curse-removal item;
        /// ShowTargetItem fills it and sets its callback.
        /// </summary>
        [SerializeField]
        private GALTETOR.Play.UseTargetItemList _targetList;

        [SerializeField]
        private GameObject _alertView;

        // data
        public GALTETOR.DataModels.InventoryItemModel SelectedItem { get; set; }

        // events
        public List<EventDelegate> OnShow = new List<EventDelegate>();
        public List<EventDelegate> OnHide = new List<EventDelegate>();
        /// <summary>
        /// Fired before the menu chooses the next panel for the used item, so handlers still see
        /// SelectedItem set to it.
        /// </summary>
        public List<EventDelegate> OnUseItem = new List<EventDelegate>();
        /// <summary>
        /// Put and throw are fired before the highlighted cell is removed; the grid reposition that
        /// follows recounts the inventory label from whatever these handlers left in
        /// DungeonModel.Inventory.
        /// </summary>
        public List<EventDelegate> OnPutItem = new List<EventDelegate>();
        public List<EventDelegate> OnThrowItem = new List<EventDelegate>();
        public List<EventDelegate> OnSearchFoot = new List<EventDelegate>();
        public List<EventDelegate> OnEscapeDungeon = new List<EventDelegate>();

        /// <summary>
        /// Adds the main menu buttons in order: item, foot, option, then save and escape only when
        /// the dungeon allows them Always, then close. A null dungeon is replaced by a new
        /// DungeonModel with its default rules. Each call creates a fresh set of buttons in the
        /// grid.
        /// </summary>
        public void SetRule(GALTETOR.DataModels.DungeonModel dungeon)
        {
            if (dungeon == null)
            {
                dungeon = new GALTETOR.DataModels.DungeonModel();
            }

            int extraHeight = 0;

            var itemButton = _menuGrid.Create<ButtonWithLabel>(_menuButtonPrefab);
            itemButton.SetText(UILocalize.GetLocalizedString("Dungeon_Menu_Item"));
            EventDelegate.Add(itemButton.OnClick, OnItemButton);

            var footButton = _menuGrid.Create<ButtonWithLabel>(_menuButtonPrefab);
            footButton.SetText(UILocalize.GetLocalizedString("Dungeon_Menu_Foot"));
            EventDelegate.Add(footButton.OnClick, OnfootBtn);

            var optionButton = _menuGrid.Create<ButtonWithLabel>(_menuButtonPrefab);
            optionButton.SetText(UILocalize.GetLocalizedString("Dungeon_Menu_Option"));
            EventDelegate.Add(optionButton.OnClick, OnOptionButton);

            if (dungeon.Save == GALTETOR.DataModels.Allow.Always)
            {
                var saveButton = _menuGrid.Create<ButtonWithLabel>(_menuButtonPrefab);
                saveButton.SetText(UILocalize.GetLocalizedString("Dungeon_Menu_Save"));
                EventDelegate.Add(saveButton.OnClick, OnSaveButton);

                extraHeight += 50;
            }

            if (dungeon.Escape == GALTETOR.DataModels.Allow.Always)
            {
                var escapeButton = _menuGrid.Create<ButtonWithLabel>(_menuButtonPrefab);
                escapeButton.SetText(UILocalize.GetLocalizedString("Dungeon_Menu_Escape"));
                EventDelegate.Add(escapeButton.OnClick, OnEscapeButton);

                extraHeight += 50;
            }

            var closeButton = _menuGrid.Create<ButtonWithLabel>(_menuButtonPrefab);
            closeButton.SetText(UILocalize.GetLocalizedString("Dungeon_Menu_Close"));
            // Only the close button is assigned a sound effect here, Cancel6.
            closeButton.Se = GALTETOR.DataModels.SoundEffect.Cancel6;
            EventDelegate.Add(closeButton.OnClick, OnCloseButton);

            // Lays the created buttons out before the menu height is fixed.
            _menuGrid.Reposition();

            // Base height 216 plus 50 per optional button: with save and escape both allowed, 216
            // + 50 + 50 = 316; with neither it stays 216.
            _mainWidget.height = 216 + extraHeight;
        }

        /// <summary>
        /// Registers handlers for the item action, sort and sound buttons, then loads the sound
        /// preferences and the BGM number to resume.
        /// </summary>
        void Start()
        {
            EventDelegate.Add(_itemUseButton.OnClick, () =>
                {
                    // Read before OnUseItem runs so Equip can compare the name shown before use
                    // with SelectedItem.Name afterwards; Equip only reports a name change when
                    // this is not null.
                    var unrecognizedName = SelectedItem.ViewedItemName;

                    EventDelegate.Execute(OnUseItem);

                    // Equipment (weapon, shield, accessory, arrow) gets a curse or name message in
                    // the description label after the handlers have run.
                    if (SelectedItem.Item.Type == DataModels.ItemType.Weapon || 
                        SelectedItem.Item.Type == DataModels.ItemType.Shield || 
                        SelectedItem.Item.Type == DataModels.ItemType.Accessory ||
                        SelectedItem.Item.Type == DataModels.ItemType.Arrow)
                    {
                        Equip(unrecognizedName);
                    }

                    // Potions, books, food and seeds close the whole menu; identification,
                    // strengthening and curse-removal items open the target picker; anything else,
                    // equipment included, redraws the item list.
                    if (SelectedItem.Item.Type == DataModels.ItemType.Potion ||
                        SelectedItem.Item.Type == DataModels.ItemType.Book ||
                        SelectedItem.Item.Type == DataModels.ItemType.Food || 
                        SelectedItem.Item.Type == DataModels.ItemType.Seed)
                    {
                        Hide();
                    }
                    else if (SelectedItem.Item.Type == DataModels.ItemType.Identification || 
                        SelectedItem.Item.Type == DataModels.ItemType.Strengthening || 
                        SelectedItem.Item.Type == DataModels.ItemType.SolveCurse)
                    {
                        ShowTargetItem();
                    }
                    else
                    {
                        ShowItem();
                    }
                });

            EventDelegate.Add(_itemPutButton.OnClick, () =>
                {
                    // Handlers run first while the highlighted cell still marks the item, then
                    // that cell is removed from the grid.
                    EventDelegate.Execute(OnPutItem);
                    RemoveSelectedItemAndRefresh();
                });

            EventDelegate.Add(_itemThrowButton.OnClick, () =>
                {
                    // Throwing goes through a coroutine that waits a frame before firing
                    // OnThrowItem.
                    StartCoroutine(ThrowItemConfirmIterator());
                });

            // Every grid reposition rewrites the count label as inventory size over the project's
            // maximum, e.g. "12/20", so removing or rebuilding cells also refreshes the count.
            _itemGrid.onReposition += () =>
            {
                _inventoryCountLabel.text = DungeonModel.Inventory.Count + "/" + GALTETOR.Play.PlayManager.ProjectData.System.MaxInventory;
            };

            EventDelegate.Add(_sortButton.onClick, () =>
            {
                // Sorts DungeonModel.Inventory in place with InventoryItemModel.CompareItem;
                // ShowItem then moves equipped items back to the top.
                DungeonModel.Inventory.Sort((a, b) => GALTETOR.DataModels.InventoryItemModel.CompareItem(a, b));
                ShowItem();
            });

            EventDelegate.Add(_bgmButton.OnClick, () =>
            {
                // Toggles and stores first, then relabels both buttons; turning music off fades
                // the current BGM, turning it on restarts _bgmMemory. The SE flag is only stored
                // and relabelled here.
                _bgm = !_bgm;
                PlayerPrefs.SetInt("BGM", _bgm ? 1 : 0);

                SetPreferenceState();

                if (!_bgm)
                {
                    SingletonMonoBehaviour<AudioManager>.Instance.FadeOutBGM();
                }
                else
                {
                    SingletonMonoBehaviour<AudioManager>.Instance.PlayBGM(_bgmMemory);
                }
            });

            EventDelegate.Add(_seButton.OnClick, () =>
            {
                _se = !_se;
                PlayerPrefs.SetInt("SE", _se ? 1 : 0);

                SetPreferenceState();
            });

            // A missing key defaults to 1, so both sounds start on.
            _bgm = PlayerPrefs.GetInt("BGM", 1) == 1;
            _se = PlayerPrefs.GetInt("SE", 1) == 1;

            // Computed only here, so later changes to the floor do not alter the music the BGM
            // toggle restarts.
            _bgmMemory = DungeonModel.CurrentFloor.BgmNumber ?? DungeonModel.DungeonSource.BgmNumber;

            SetPreferenceState();
        }

        /// <summary>
        /// Relabels the BGM and SE buttons from the current flags with localized on or off text.
        /// </summary>
        void SetPreferenceState()
        {
            _bgmButton.Text = _bgm ? UILocalize.GetLocalizedString("Dungeon_Menu_Setting_Bgm_On") : UILocalize.GetLocalizedString("Dungeon_Menu_Setting_Bgm_Off");
            _seButton.Text = _se ? UILocalize.GetLocalizedString("Dungeon_Menu_Setting_Se_On") : UILocalize.GetLocalizedString("Dungeon_Menu_Setting_Se_Off");
        }

        /// <summary>
        /// Item opens the inventory list and closes settings, and option does the reverse, so
        /// through these two buttons at most one side panel is visible.
        /// </summary>
        void OnItemButton()
        {
            ShowItem();
            HideSettings();
        }

        /// <summary>
        /// Searching underfoot is left entirely to the OnSearchFoot handlers.
        /// </summary>
        void OnfootBtn()
        {
            EventDelegate.Execute(OnSearchFoot);
        }

        void OnOptionButton()
        {
            ShowSettings();
            HideItem();
        }

        /// <summary>
        /// Closes both side panels and asks to save with the ordinary message, no stair flag and no
        /// follow-up callback.
        /// </summary>
        void OnSaveButton()
        {
            HideItem();
            HideSettings();

            StartCoroutine(SaveConfirmIterator(false, null));
        }

        /// <summary>
        /// With stair true it shows the stairs message and saves with ForceNextFloor set. Nothing
        /// is saved unless the player confirms the two-choice alert, and onSaved runs only after a
        /// successful save and after the done message is dismissed. A failed save shows nothing
        /// more.
        /// </summary>
        public IEnumerator SaveConfirmIterator(bool stair, System.Action onSaved)
        {

            var mes = stair ? UILocalize.GetLocalizedString("Dungeon_Stairs_Save_Confirm") : UILocalize.GetLocalizedString("Play_Save_Confirm");
            var al = GALTETOR.DataModels.CommonAlertViewModel.ShowMessageDouble(gameObject, _alertView, null, mes);
            yield return al.AwaitResponse();
            if (al.Response == true)
            {
                // Snapshot of the run: dungeon, floor and floor index, the static current HP,
                // stamina, and the stair flag as ForceNextFloor.
                GALTETOR.Play.PlayManager.PlayingData.DungeonRestoreInfo = new GALTETOR.Play.DungeonRestoreInfo
                {
                    DungeonSource = DungeonModel.DungeonSource,
                    CurrentFloor = DungeonModel.CurrentFloor,
                    CurrentFloorIndex = DungeonModel.CurrentFloorIndex,
                    Hp = GALTETOR.DataModels.DungeonPlayModel.CurrentHp,
                    Stamina = DungeonModel.CurrentStamina,
                    ForceNextFloor = stair
                };

                // Records the player's current position as InitialPosition on the floor object
                // held by the restore info.
                GALTETOR.Play.PlayManager.PlayingData.DungeonRestoreInfo.CurrentFloor.InitialPosition = DungeonModel.CurrentPosition;

                // Save receives the project's CreateDate and reports success as a bool.
                var success = GALTETOR.Play.PlayManager.PlayingData.Save(GALTETOR.Play.PlayManager.ProjectData.CreateDate);

                if (success)
                {
                    var done = GALTETOR.DataModels.CommonAlertViewModel.ShowMessageSingle(gameObject, _alertView, null, UILocalize.GetLocalizedString("Play_Save_Done"));
                    yield return done.AwaitResponse();

                    if (onSaved != null)
                    {
                        onSaved();
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern as saving: close the side panels, then confirm before escaping.
        /// </summary>
        void OnEscapeButton()
        {
            HideItem();
            HideSettings();

            StartCoroutine(EscapeConfirmIterator());
        }

        /// <summary>
        /// OnEscapeDungeon fires only on a confirmed answer; any other answer does nothing further
        /// here.
        /// </summary>
        IEnumerator EscapeConfirmIterator()
        {
            var mes = UILocalize.GetLocalizedString("Dungeon_Escape_Confirm");
            var al = GALTETOR.DataModels.CommonAlertViewModel.ShowMessageDouble(gameObject, _alertView, null, mes);
            yield return al.AwaitResponse();

            if (al.Response == true)
            {
                EventDelegate.Execute(OnEscapeDungeon);
            }
        }

        void OnCloseButton()
        {
            Hide();
        }

        /// <summary>
        /// Refreshes the information view from DungeonModel before fading the main menu and
        /// information panel in, then notifies OnShow listeners.
        /// </summary>
        public void Show()
        {
            _informationView.SetInformation(DungeonModel);

            TweenAlpha.Begin(_mainMenu.gameObject, 0.1f, 1f);
            TweenAlpha.Begin(_informationPanel.gameObject, 0.1f, 1f);
            EventDelegate.Execute(OnShow);
        }

        /// <summary>
        /// Fades only the main menu itself; HideItem and HideSettings fade the side panels, and the
        /// information panel is left as it is.
        /// </summary>
        public void Hide()
        {
            TweenAlpha.Begin(_mainMenu.gameObject, 0.1f, 0f);
            EventDelegate.Execute(OnHide);

            HideItem();
            HideSettings();
        }

        /// <summary>
        /// Rebuilds the inventory list from scratch: removes all old cells, reorders
        /// DungeonModel.Inventory so equipped items lead, then creates one cell per item. The
        /// action panel and information panel are faded out first.
        /// </summary>
        void ShowItem()
        {
            TweenAlpha.Begin(_itemConfirmPanel.gameObject, 0.1f, 0f);
            TweenAlpha.Begin(_informationPanel.gameObject, 0.1f, 0f);

            _itemGrid.RemoveAll();
            _allItemButton = new List<ItemListItemView>();

            // Reorders the inventory list itself, so the equipped-first order stays in
            // DungeonModel.
            TakeEquipmentTop(DungeonModel.Inventory, DungeonModel.Player);

            foreach (var item in DungeonModel.Inventory)
            {
                var itemCell = _itemGrid.Create<ItemListItemView>(_itemListItemPrefab);
                _allItemButton.Add(itemCell);

                string itemName = item.Name;
                // Equipped items, matched by UniqueId against the four equipment slots, get an
                // "[E]" prefix wrapped in NGUI colour markup.
                if (item.UniqueId.CompareTo(DungeonModel.Player.EquippedWeaponId) == 0 ||
                   item.UniqueId.CompareTo(DungeonModel.Player.EquippedShieldId) == 0 ||
                   item.UniqueId.CompareTo(DungeonModel.Player.EquippedAccessoryId) == 0
                   || item.UniqueId.CompareTo(DungeonModel.Player.EquippedArrowId) == 0)
                {
                    itemName = "[ffff00][E][-] " + itemName;
                }
                itemCell.SetData(itemName, item.Number);
                // Each closure captures its own item and cell; a click opens the action panel for
                // that item and leaves exactly this cell highlighted, which
                // RemoveSelectedItemAndRefresh relies on.
                EventDelegate.Add(itemCell.OnClick, () =>
                    {
                        ItemUseConfirm(item);

                        // refresh hilight state
                        foreach (var button in _allItemButton)
                        {
                            button.Hilight(false);
                        }
                        itemCell.Hilight(true);
                    });
            }

            _itemGrid.Reposition();
            // The scroll view is the grid's parent; resetting it returns the list to its start
            // after a rebuild.
            _itemGrid.transform.parent.GetComponent<UIScrollView>().ResetPosition();

            TweenAlpha.Begin(_itemMenu.gameObject, 0.1f, 1f);
        }

        /// <summary>
        /// Closes the inventory list together with its action panel.
        /// </summary>
        void HideItem()
        {
            TweenAlpha.Begin(_itemMenu.gameObject, 0.1f, 0f);
            TweenAlpha.Begin(_itemConfirmPanel.gameObject, 0.1f, 0f);
        }

        /// <summary>
        /// Fills the action panel for one item and sets SelectedItem. Put is disabled whenever
        /// DungeonModel.Underfoot() is true. An equipped item offers take-off, blocked if it is
        /// cursed, and cannot be put or thrown. An unequipped equipment piece offers equip, blocked
        /// if the item now in the same slot is cursed; other items offer use.
        /// </summary>
        void ItemUseConfirm(GALTETOR.DataModels.InventoryItemModel item)
        {
            // show item use buttons
            TweenAlpha.Begin(_itemConfirmPanel.gameObject, 0.1f, 1f);
            SelectedItem = item;

            _itemTextLabel.text = item.Description;

            _itemPutButton.SetStateOnlyLabel(!DungeonModel.Underfoot());

            // Re-enabled on every selection because the same buttons serve each item; the branches
            // below may disable it again.
            _itemUseButton.SetStateOnlyLabel(true);

            if (item.UniqueId.CompareTo(DungeonModel.Player.EquippedWeaponId) == 0 ||
                item.UniqueId.CompareTo(DungeonModel.Player.EquippedShieldId) == 0 ||
                item.UniqueId.CompareTo(DungeonModel.Player.EquippedAccessoryId) == 0 ||
                item.UniqueId.CompareTo(DungeonModel.Player.EquippedArrowId) == 0)
            {
                _itemUseButton.SetText(UILocalize.GetLocalizedString("Dungeon_Menu_Item_Take_Off"));
                _itemPutButton.SetStateOnlyLabel(false);
                _itemThrowButton.SetStateOnlyLabel(false);

                // A cursed equipped item cannot be taken off.
                _itemUseButton.SetStateOnlyLabel(!item.Curse);
            }
            else
            {
                _itemThrowButton.SetStateOnlyLabel(true);

                if (item.Item.Type == DataModels.ItemType.Weapon ||
                    item.Item.Type == DataModels.ItemType.Shield ||
                    item.Item.Type == DataModels.ItemType.Accessory ||
                    item.Item.Type == DataModels.ItemType.Arrow)
                {
                    _itemUseButton.SetText(UILocalize.GetLocalizedString("Dungeon_Menu_Item_Equip"));

                    if (item.Item.Type == DataModels.ItemType.Weapon)
                    {
                        // Finds the item now in this slot; when no inventory item has the slot's
                        // id, equip stays enabled.
                        var armed = DungeonModel.Inventory.FirstOrDefault(x => x.UniqueId == DungeonModel.Player.EquippedWeaponId);
                        if (armed != null)
                        {
                            _itemUseButton.SetStateOnlyLabel(!armed.Curse);
                        }
                    }

                    if (item.Item.Type == DataModels.ItemType.Shield)
                    {
                        var armed = DungeonModel.Inventory.FirstOrDefault(x => x.UniqueId == DungeonModel.Player.EquippedShieldId);
                        if (armed != null)
                        {
                            _itemUseButton.SetStateOnlyLabel(!armed.Curse);
                        }
                    }

                    if (item.Item.Type == DataModels.ItemType.Accessory)
                    {
                        var armed = DungeonModel.Inventory.FirstOrDefault(x => x.UniqueId == DungeonModel.Player.EquippedAccessoryId);
                        if (armed != null)
                        {
                            _itemUseButton.SetStateOnlyLabel(!armed.Curse);
                        }
                    }

                    if (item.Item.Type == DataModels.ItemType.Arrow)
                    {
                        var armed = DungeonModel.Inventory.FirstOrDefault(x => x.UniqueId == DungeonModel.Player.EquippedArrowId);
                        if (armed != null)
                        {
                            _itemUseButton.SetStateOnlyLabel(!armed.Curse);
                        }
                    }
                }
                else
                {
                    _itemUseButton.SetText(UILocalize.GetLocalizedString("Dungeon_Menu_Item_Use"));
                }
            }
        }

        /// <summary>
        /// Waits one frame, then fires OnThrowItem and removes the highlighted cell.
        /// </summary>
        IEnumerator ThrowItemConfirmIterator()
        {
            yield return null;

            EventDelegate.Execute(OnThrowItem);
            RemoveSelectedItemAndRefresh();
        }

        /// <summary>
        /// Writes the curse message into the description label when the item is cursed, then, if
        /// the item had a shown name before use, replaces it with the name-change message from that
        /// name to SelectedItem.Name, so the second message wins when both apply.
        /// </summary>
        void Equip(string unrecognizedName)
        {
            if (SelectedItem.Curse)
            {
                _itemTextLabel.text = string.Format(UILocalize.GetLocalizedString("Play_Dungeon_Take_Curse"), SelectedItem.Name);
            }

            if (unrecognizedName != null)
            {
                _itemTextLabel.text = string.Format(UILocalize.GetLocalizedString("Recognized_Name_Success"), unrecognizedName, SelectedItem.Name);
            }
        }

        /// <summary>
        /// Moves the equipped weapon, shield, accessory and arrow, matched by UniqueId, to the
        /// front in that order; other items keep their relative order. Each is inserted at index 0
        /// in reverse, arrow first and weapon last. Example: [A, W, B, S] with W the weapon and S
        /// the shield becomes [S, A, W, B], then [W, S, A, B]. A slot whose id matches no item is
        /// skipped; if several items share an id, the last one found is moved.
        /// </summary>
        public static void TakeEquipmentTop(List<GALTETOR.DataModels.InventoryItemModel> items, GALTETOR.DataModels.PlayerModel player)
        {
            GALTETOR.DataModels.InventoryItemModel arrow = null;
            foreach (var item in items)
            {
                int r = player.EquippedArrowId.CompareTo(item.UniqueId);
                if (r == 0)
                {
                    arrow = item;
                }
            }

            GALTETOR.DataModels.InventoryItemModel accessory = null;
            foreach (var item in items)
            {
                int r = player.EquippedAccessoryId.CompareTo(item.UniqueId);
                if (r == 0)
                {
                    accessory = item;
                }
            }

            GALTETOR.DataModels.InventoryItemModel shield = null;
            foreach (var item in items)
            {
                int r = player.EquippedShieldId.CompareTo(item.UniqueId);
                if (r == 0)
                {
                    shield = item;
                }
            }

            GALTETOR.DataModels.InventoryItemModel weapon = null;
            foreach (var item in items)
            {
                int r = player.EquippedWeaponId.CompareTo(item.UniqueId);
                if (r == 0)
                {
                    weapon = item;
                }
            }

            if (arrow != null)
            {
                items.Remove(arrow);
                items.Insert(0, arrow);
            }
            if (accessory != null)
            {
                items.Remove(accessory);
                items.Insert(0, accessory);
            }
            if (shield != null)
            {
                items.Remove(shield);
                items.Insert(0, shield);
            }
            if (weapon != null)
            {
                items.Remove(weapon);
                items.Insert(0, weapon);
            }
        }

        /// <summary>
        /// Removes the highlighted cell from the grid and destroys it without touching
        /// DungeonModel.Inventory; a cell must be highlighted, as a cell click ensures.
        /// Repositioning then updates the count label, and the action panel fades out.
        /// </summary>
        void RemoveSelectedItemAndRefresh()
        {
            // get current selected item
            ItemListItemView reservedItem = null;
            foreach (var bt in _allItemButton)
            {
                if (bt.Hilighted)
                {
                    reservedItem = bt;
                }
            }
            // Destroy only takes effect at the end of the frame, so the cell is detached first and
            // the reposition below lays out only the remaining cells.
            _itemGrid.RemoveChild(reservedItem.transform);
            reservedItem.transform.parent = null;
            Destroy(reservedItem.gameObject);

            _itemGrid.Reposition();

            TweenAlpha.Begin(_itemConfirmPanel.gameObject, 0.1f, 0f);
        }

        // あらかじめ対象となるinventoryのアイテムを渡しておく必要がある
        void ShowTargetItem()
        {
            // Each branch opens the picker with its own candidates and replaces
            // onSelectTargetItem, so only the handler for the current item type is active. A null
            // selection means cancel and changes nothing. Otherwise the chosen item is looked up
            // in DungeonModel.Inventory by UniqueId, which must still hold it, and the used item
            // is removed from the inventory.
            if (SelectedItem.Item.Type == GALTETOR.DataModels.ItemType.Identification)
            {
                _targetList.Show(DungeonModel.Inventory, SelectedItem);
                // Clearing ViewedItemName changes what Name returns, and the message shows the
                // name before and after.
                _targetList.onSelectTargetItem = (i) =>
                {
                    if (i == null)
                    {
                        return;
                    }

                    var originalItem = DungeonModel.Inventory.First(x => x.UniqueId == i.UniqueId);
                    var beforeName = originalItem.Name;
                    originalItem.ViewedItemName = null;
                    var afterName = originalItem.Name;
                    DungeonModel.Inventory.Remove(SelectedItem);

                    ShowItem();

                    GALTETOR.DataModels.CommonAlertViewModel.ShowMessageSingle(gameObject, _alertView, null, string.Format(UILocalize.GetLocalizedString("Recognized_Name_Success"), beforeName, afterName));
                };
            }
            if (SelectedItem.Item.Type == GALTETOR.DataModels.ItemType.Strengthening)
            {
                // Only weapons and shields are offered for strengthening.
                var equipments = DungeonModel.Inventory.Where(x => x.Item.Type == DataModels.ItemType.Weapon || x.Item.Type == DataModels.ItemType.Shield).ToList();

                _targetList.Show(equipments, SelectedItem);
                _targetList.onSelectTargetItem = (i) =>
                {
                    if (i == null)
                    {
                        return;
                    }

                    var originalItem = DungeonModel.Inventory.First(x => x.UniqueId == i.UniqueId);

                    var before = originalItem.Name;
                    // Name is read before and after the increment so the message can show both.
                    originalItem.EquipmentCorrect++;
                    var after = originalItem.Name;

                    DungeonModel.Inventory.Remove(SelectedItem);

                    GALTETOR.DataModels.CommonAlertViewModel.ShowMessageSingle(gameObject, _alertView, null, string.Format(UILocalize.GetLocalizedString("Play_Menu_Use_Item_Change"), before, after));

                    ShowItem();
                };
            }
            if (SelectedItem.Item.Type == DataModels.ItemType.SolveCurse)
            {
                // Only cursed items are offered.
                var cursedItems = DungeonModel.Inventory.Where(x => x.Curse).ToList();

                _targetList.Show(cursedItems, SelectedItem);
                _targetList.onSelectTargetItem = (i) =>
                {
                    if (i == null)
                    {
                        return;
                    }

                    var originalItem = DungeonModel.Inventory.First(x => x.UniqueId == i.UniqueId);
                    originalItem.Curse = false;
                    DungeonModel.Inventory.Remove(SelectedItem);
                    // The message uses the base Item.Name rather than the inventory item's Name.
                    var name = originalItem.Item.Name;
                    GALTETOR.DataModels.CommonAlertViewModel.ShowMessageSingle(gameObject, _alertView, null, string.Format(UILocalize.GetLocalizedString("Play_Menu_Solve_Curse"), name));

                    ShowItem();
                };
            }
        }

        /// <summary>
        /// The settings panel fades in and out independently of the main menu.
        /// </summary>
        void ShowSettings()
        {
            TweenAlpha.Begin(_settingPanel.gameObject, 0.1f, 1f);
        }

        void HideSettings()
        {
            TweenAlpha.Begin(_settingPanel.gameObject, 0.1f, 0f);
        }
    }
}
