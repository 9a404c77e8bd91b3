/*
 * Runs a blacksmith screen where the player pays gold for one of three jobs: raising a piece's
 * correction by one, folding a second piece of the same type into a base piece, or lifting a
 * curse. SetBlacksmith stores the shop data first, because ChangeList, SelectItem and
 * ExecuteIterator read prices and the greeting from it. A tab button goes through ChangeList,
 * which records Action, resets the selection and rebuilds the list with ShowItem. Cell clicks go
 * to SelectItem, which fills SelectedMainItem and SelectedSubItem and enables the execute button
 * when gold suffices. Execute confirms in a dialog, changes inventory and gold in
 * PlayManager.PlayingData, then rebuilds the list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GALTETOR.Views;
using GALTETOR.DataModels;

namespace GALTETOR.Play
{
	public class Blacksmith : MonoBehaviour
	{
		[SerializeField]
		private UISprite _faceSprite;

		[SerializeField]
		private UILabel _messageLabel;

		[SerializeField]
		private UIPanel _welcomePanel;

		[SerializeField]
		private UIButton _exerciseButton;

		[SerializeField]
		private UIButton _synthesisButton;

		[SerializeField]
		private UIButton _curseButton;

		[SerializeField]
		private UIButton _closeButton;

		[SerializeField]
		private UILabel _goldLabel;

		[SerializeField]
		private ButtonWithLabel _executeButton;

		[SerializeField]
		private UIButton _sellAndBuyCancelButton;

		[SerializeField]
		private UILabel _priceLabel;

		[SerializeField]
		private UIPanel _itemListPanel;

		[SerializeField]
		private GameObject _itemListItemPrefab;

		[SerializeField]
		private UIGrid _itemGrid;

		[SerializeField]
		private UILabel _inventoryCountLabel;

		[SerializeField]
		private UIButton _sortButton;

		[SerializeField]
		private GameObject _alertView;

		[SerializeField]
		private UILabel _itemDescriptionLabel;

		/// <summary>
		/// Cells of the current list, rebuilt by each ShowItem; it is null until the first list is
		/// shown, which is why ResetSelectedItemLabels checks it.
		/// </summary>
		private List<ItemListItemView> _allItemButton;

		[SerializeField]
		private UILabel _selectedMainItemLabel;

		[SerializeField]
		private UILabel _selectedSubItemLabel;

		[SerializeField]
		private UILabel _selectedResultItemLabel;

		[SerializeField]
		private UIButton _removeBaseEquipmentButton;

		/// <summary>
		/// 武器屋データ
		/// </summary>
		private BlacksmithSettings Settings;

		/// <summary>
		/// 現在の処理
		/// </summary>
		private BlacksmithAction Action;

		/// <summary>
		/// Base piece for the current action; set back to null whenever the list is rebuilt or
		/// ResetSelectedItemLabels runs.
		/// </summary>
		public InventoryItemModel SelectedMainItem { get; private set; }

		/// <summary>
		/// Second piece, set only in Synthesis and only after a base has been chosen.
		/// </summary>
		public InventoryItemModel SelectedSubItem { get; private set; }

		private void Start()
		{
			// Every tab button and the cancel button route through ChangeList, and cancel passes
			// Close to bring the welcome panel back.
			EventDelegate.Add(_closeButton.onClick, () =>
			{
				this.FadeClose();
			});

			// Button Events.
			EventDelegate.Add(_exerciseButton.onClick, () =>
			{
				ChangeList(BlacksmithAction.Exercise);
			});

			EventDelegate.Add(_synthesisButton.onClick, () =>
			{
				ChangeList(BlacksmithAction.Synthesis);
			});

			EventDelegate.Add(_curseButton.onClick, () =>
			{
				ChangeList(BlacksmithAction.Curse);
			});

			EventDelegate.Add(_sellAndBuyCancelButton.onClick, () =>
			{
				ChangeList(BlacksmithAction.Close);
			});

			EventDelegate.Add(_executeButton.OnClick, Execute);

			// Sort
			EventDelegate.Add(_sortButton.onClick, () =>
			{
				// Sort rebuilds the list with the same curse filter as the current tab; with no
				// tab open (Close), every weapon and shield is listed whether cursed or not.
				var playerItems = PlayManager.PlayingData.Inventory
					.Where(x => x.Item.Type == ItemType.Weapon || x.Item.Type == ItemType.Shield)
					.ToList();
				if (Action == BlacksmithAction.Exercise || Action == BlacksmithAction.Synthesis)
				{
					playerItems = playerItems.Where(x => x.Curse == false).ToList();
				}
				else if (Action == BlacksmithAction.Curse)
				{
					playerItems = playerItems.Where(x => x.Curse == true).ToList();
				}
				playerItems.Sort((a, b) => InventoryItemModel.CompareItem(a, b));
				ShowItem(playerItems);

				// ShowItem clears the selection fields but not the labels or the button, so this
				// restores the placeholders and disables execution as well.
				ResetSelectedItemLabels();
			});

			EventDelegate.Add(_removeBaseEquipmentButton.onClick, () =>
			{
				ResetSelectedItemLabels();
			});
		}

		/// <summary>
		/// ショップを設定する
		/// </summary>
		/// <param name="blacksmith"></param>
		public void SetBlacksmith(BlacksmithSettings blacksmith)
		{
			// データを保存
			Settings = blacksmith;

			// UI の設定
			_messageLabel.text = blacksmith.Message;
			_goldLabel.text = PlayManager.PlayingData.Gold + " G";
			// Pads the face id to two digits, so FaceId 3 gives the sprite "face03".
			_faceSprite.spriteName = string.Format("face" + blacksmith.FaceId.ToString("00"));
		}

        /// <summary>
        /// メニューを切り替える
        /// </summary>
		private void ChangeList(BlacksmithAction action)
		{
			// Panel
			TweenAlpha.Begin(_welcomePanel.gameObject, 0.2f, (action == BlacksmithAction.Close) ? 1 : 0);
			// The two panels cross-fade over 0.2 seconds: Close shows the welcome panel and hides
			// the list, and any other action does the opposite.
			TweenAlpha.Begin(_itemListPanel.gameObject, 0.2f, (action == BlacksmithAction.Close) ? 0 : 1);

			// Action の保存
			Action = action;

			// Runs after Action is stored, because the placeholder labels it writes depend on the
			// new action.
			ResetSelectedItemLabels();
			// タブに応じてアイテムの表示をする
			if (action == BlacksmithAction.Exercise)
			{
				_priceLabel.text = Settings.ExercisePrice + " G";
				_executeButton.Text = UILocalize.GetLocalizedString("Play_Blacksmith_Exercise");
				ShowItem(PlayManager.PlayingData.Inventory
					.Where(x => (x.Item.Type == ItemType.Weapon || x.Item.Type == ItemType.Shield) && x.Curse == false).ToList());
			}
			if (action == BlacksmithAction.Synthesis)
			{
				_priceLabel.text = Settings.SynthesisPrice + " G";
				_executeButton.Text = UILocalize.GetLocalizedString("Play_Blacksmith_Synthesis");
				ShowItem(PlayManager.PlayingData.Inventory
					.Where(x => (x.Item.Type == ItemType.Weapon || x.Item.Type == ItemType.Shield) && x.Curse == false).ToList());
			}
			if (action == BlacksmithAction.Curse)
			{
				_priceLabel.text = Settings.CursePrice + " G";
				_executeButton.Text = UILocalize.GetLocalizedString("Play_Blacksmith_Curse");
				ShowItem(PlayManager.PlayingData.Inventory
					.Where(x => (x.Item.Type == ItemType.Weapon || x.Item.Type == ItemType.Shield) && x.Curse == true).ToList());
			}
			// Close only restores the shop greeting, replacing any completion message left by
			// ExecuteIterator; the list keeps its old content but is faded out.
			if (action == BlacksmithAction.Close)
			{
				_messageLabel.text = Settings.Message;
			}
		}

        /// <summary>
        /// アイテムリストの表示
        /// </summary>
		private void ShowItem(List<InventoryItemModel> items)
		{
			_itemGrid.RemoveAll();
			_itemDescriptionLabel.text = string.Empty;

			_allItemButton = new List<ItemListItemView>();
			// Shows the filtered count against the inventory limit, e.g. 4 eligible pieces with a
			// limit of 20 gives "4/20".
			_inventoryCountLabel.text = items.Count + "/" + PlayManager.ProjectData.System.MaxInventory;

			// 装備品を先頭に持ってくる
			MenuView.TakeEquipmentTop(items, PlayManager.PlayingData.PlayerModel);

			foreach (var item in items)
			{
				var itemCell = _itemGrid.Create<ItemListItemView>(_itemListItemPrefab);
				_allItemButton.Add(itemCell);
				var itemName = item.Name;
				if (item.UniqueId.CompareTo(PlayManager.PlayingData.PlayerModel.EquippedWeaponId) == 0 ||
				    item.UniqueId.CompareTo(PlayManager.PlayingData.PlayerModel.EquippedShieldId) == 0 ||
				    item.UniqueId.CompareTo(PlayManager.PlayingData.PlayerModel.EquippedAccessoryId) == 0)
				{
					// NGUI colour markup puts a yellow [E] in front of the name of an equipped
					// piece.
					itemName = "[ffff00][E][-] " + itemName;
				}
				itemCell.SetData(itemName, item.Number);

				// SelectItem runs first, so the highlight code below sees the updated
				// SelectedMainItem and SelectedSubItem.
				EventDelegate.Add(itemCell.OnClick, () => {
					SelectItem(item);

					if(Action==BlacksmithAction.Synthesis)
					{
						// Hash is stored only when a cell is clicked in Synthesis; the lookup
						// below finds the base cell by this value, which that cell received on its
						// own earlier click.
						itemCell.Hash = item.UniqueId;

						if(SelectedMainItem != null)
						{
							// A piece of a different type from the base was ignored by SelectItem,
							// so its cell is not highlighted either.
							if(SelectedMainItem.Item.Type != item.Item.Type)
							{
								return;
							}
						}

						// Once a second piece is chosen, all highlights are cleared and only the
						// base and the clicked cell are lit, so a new second piece replaces the
						// previous one.
						if (SelectedSubItem != null)
						{
							foreach (ItemListItemView button in _allItemButton)
							{
								button.Hilight(false);
							}
							_allItemButton.First(x => x.Hash==SelectedMainItem.UniqueId).Hilight(true);
						}
						itemCell.Hilight(true);
					}
					else
					{
						// Actions that use a single piece keep exactly one cell highlighted.
						foreach(ItemListItemView button in _allItemButton)
						{
							button.Hilight(false);
						}
						itemCell.Hilight(true);
					}

				});
			}
			_itemGrid.Reposition();
			_itemGrid.transform.parent.GetComponent<UIScrollView>().ResetPosition();

			// Rebuilding the list drops any selection, since the cells it referred to are gone.
			SelectedMainItem = null;
			SelectedSubItem = null;
		}

		private void SelectItem(InventoryItemModel item)
		{
			// Clicking the current base again changes nothing; the check compares references.
			if (SelectedMainItem == item)
			{
				return;
			}

			if (Action == BlacksmithAction.Exercise)
			{
				SelectedMainItem = item;
				_selectedMainItemLabel.text = item.Name;

				int modifiedCorrection = SelectedMainItem.EquipmentCorrect;
				modifiedCorrection++;
				// Previews the result of one upgrade: a correction of 2 shows "+3", -3 shows "-2",
				// and -1 reaches 0 and shows no suffix.
				_selectedResultItemLabel.text = "[FFFF00]" + SelectedMainItem.Item.Name + (modifiedCorrection == 0 ? "" : modifiedCorrection.ToString("+#;-#;0"));

				// 選択したら可能かどうかチェック
				_executeButton.SetStateOnlyLabel(Settings.ExercisePrice <= PlayManager.PlayingData.Gold);
			}


			if (Action == BlacksmithAction.Synthesis)
			{
				// The first click picks the base; later clicks of the same type replace the second
				// piece.
				if (SelectedMainItem == null)
				{
					SelectedMainItem = item;
					_selectedMainItemLabel.text = item.Name;
				}
				else
				{
					// 同じ種類でないなら無視
					if(SelectedMainItem.Item.Type != item.Item.Type)
					{
						return;
					}

					SelectedSubItem = item;
					_selectedSubItemLabel.text = item.Name;

					// Previews the sum of both corrections, e.g. +2 and +1 show "+3"; a sum of
					// zero or below adds no suffix.
					int modifiedCorrection = SelectedMainItem.EquipmentCorrect + SelectedSubItem.EquipmentCorrect;
					_selectedResultItemLabel.text = "[FFFF00]" + SelectedMainItem.Item.Name;
                    if (modifiedCorrection > 0)
                    {
                        _selectedResultItemLabel.text += "+" + modifiedCorrection;
                    }

					// 選択したら可能かどうかチェック
					// An equipped sub item can't be merged away, as the shop won't sell one.
					_executeButton.SetStateOnlyLabel(Settings.SynthesisPrice <= PlayManager.PlayingData.Gold &&
						item.UniqueId != PlayManager.PlayingData.PlayerModel.EquippedWeaponId && item.UniqueId != PlayManager.PlayingData.PlayerModel.EquippedShieldId);
				}
			}


			if (Action == BlacksmithAction.Curse)
			{
				SelectedMainItem = item;
				_selectedMainItemLabel.text = item.Name;
				// Shows the current correction through the three-section format, e.g. 0 gives "0"
				// and -2 gives "-2".
				_selectedResultItemLabel.text = item.Item.Name + item.EquipmentCorrect.ToString("+#;-#;0");

				// 選択したら可能かどうかチェック
				_executeButton.SetStateOnlyLabel(Settings.CursePrice <= PlayManager.PlayingData.Gold);
			}

			// Reached only when no branch returned early, so a piece rejected for its type leaves
			// the description unchanged.
			_itemDescriptionLabel.text = item.Description;
		}

		private void Execute()
		{
			// Runs as a coroutine because each action waits for the player's answer in a
			// confirmation dialog.
			StartCoroutine(ExecuteIterator());
		}


		private IEnumerator ExecuteIterator()
		{
			// Waits one frame before building the confirmation message.
			yield return null;
	
			if (Action == BlacksmithAction.Exercise)
			{
				string mes = string.Format(UILocalize.GetLocalizedString("Play_Blacksmith_Exercise_Confirm"), SelectedMainItem.Name, Settings.ExercisePrice);
				var al = CommonAlertViewModel.ShowDialog(this.gameObject, _alertView, null, mes);
				// Suspends until the dialog answers; a refusal leaves inventory, gold and
				// selection as they were.
				yield return al.AwaitResponse();
				if (al.Response == true)
				{
					// Taken before the upgrade so that the done message can show the name both
					// before and after.
					string beforeName = SelectedMainItem.Name;

					// Changes the inventory entry found by UniqueId. Gold is not rechecked here,
					// because SelectItem enabled the button only when the price was affordable.
					PlayManager.PlayingData.Inventory.First(x => x.UniqueId == SelectedMainItem.UniqueId).EquipmentCorrect += 1;
					PlayManager.PlayingData.Gold -= Settings.ExercisePrice;

					// 錬成終了メッセージ
					_messageLabel.text = string.Format(UILocalize.GetLocalizedString("Play_Blacksmith_Exercise_Done"), beforeName, SelectedMainItem.Name);

					// Applies the same curse filter as ChangeList, so cursed pieces stay out after an
					// upgrade.
					ShowItem(PlayManager.PlayingData.Inventory.Where(x => (x.Item.Type == ItemType.Weapon || x.Item.Type == ItemType.Shield) && x.Curse == false).ToList());
					ResetSelectedItemLabels();
				}
			}
			if (Action == BlacksmithAction.Synthesis)
			{
				string mes =string.Format(UILocalize.GetLocalizedString("Play_Blacksmith_Synthesis_Confirm"), SelectedMainItem.Name, SelectedSubItem.Name);
				var al = CommonAlertViewModel.ShowDialog(this.gameObject, _alertView, null, mes);
				yield return al.AwaitResponse();
				if (al.Response == true)
				{
					// The sum is computed before the second piece is removed, e.g. +2 and +1 leave
					// the base at +3 and take the second piece out of the inventory.
					int afterCor = SelectedMainItem.EquipmentCorrect + SelectedSubItem.EquipmentCorrect;
					PlayManager.PlayingData.Inventory.First(x => x.UniqueId == SelectedMainItem.UniqueId).EquipmentCorrect = afterCor;

					PlayManager.PlayingData.Inventory.Remove(SelectedSubItem);

					PlayManager.PlayingData.Gold -= Settings.SynthesisPrice;

					// 錬成終了メッセージ
					_messageLabel.text = string.Format(UILocalize.GetLocalizedString("Play_Blacksmith_Synthesis_Done"), SelectedMainItem.Name);

					// Lists the uncursed pieces again, now without the second piece that was
					// merged away.
					ShowItem(PlayManager.PlayingData.Inventory.Where(x => (x.Item.Type == ItemType.Weapon || x.Item.Type == ItemType.Shield) && x.Curse == false).ToList());
					ResetSelectedItemLabels();
				}
			}

			if (Action == BlacksmithAction.Curse)
			{

				string mes = string.Format(UILocalize.GetLocalizedString("Play_Blacksmith_Curse_Off_Confirm"), SelectedMainItem.Name);
				var al = CommonAlertViewModel.ShowDialog(this.gameObject, _alertView, null, mes);
				yield return al.AwaitResponse();
				if (al.Response == true)
				{
					// Only the curse flag changes; the correction stays as it was.
					PlayManager.PlayingData.Inventory.First(x => x.UniqueId == SelectedMainItem.UniqueId).Curse = false;

					PlayManager.PlayingData.Gold -= Settings.CursePrice;

					_messageLabel.text = string.Format(UILocalize.GetLocalizedString("Play_Blacksmith_Curse_Off_Done"), SelectedMainItem.Name);

					// Lists only cursed pieces again, so the piece just freed drops out of the
					// list.
					ShowItem(PlayManager.PlayingData.Inventory.Where(x => (x.Item.Type == ItemType.Weapon || x.Item.Type == ItemType.Shield) && x.Curse == true).ToList());
					ResetSelectedItemLabels();
				}
			}

			// Refreshed whether or not the player confirmed.
			_goldLabel.text = PlayManager.PlayingData.Gold + " G";
		}

		private void ResetSelectedItemLabels()
		{
			// Execution stays disabled until a new selection passes the gold check in SelectItem.
			_executeButton.SetStateOnlyLabel(false);
			SelectedMainItem = null;
			SelectedSubItem = null;
			if(_allItemButton!=null)
			{
				foreach (ItemListItemView button in _allItemButton)
				{
					button.Hilight(false);
				}
			}

			// Grey placeholders prompt for the pieces each action needs. Exercise and Curse clear
			// the sub and result labels because they use a single piece, and Close leaves every
			// label unchanged.
			if (Action == BlacksmithAction.Exercise)
			{
				_selectedSubItemLabel.text = string.Empty;
				_selectedMainItemLabel.text = "[AAAAAA]" + UILocalize.GetLocalizedString("Play_Blacksmith_Base_Exercise");
				_selectedResultItemLabel.text = string.Empty;
			}
			if (Action == BlacksmithAction.Synthesis)
			{
				_selectedMainItemLabel.text = "[AAAAAA]" + UILocalize.GetLocalizedString("Play_Blacksmith_Base_Equip");
				_selectedSubItemLabel.text = "[AAAAAA]" + UILocalize.GetLocalizedString("Play_Blacksmith_Add_Equip");
				_selectedResultItemLabel.text = "[AAAAAA]" + UILocalize.GetLocalizedString("Play_Blacksmith_Result_Synthesis");

			}
			if (Action == BlacksmithAction.Curse)
			{
				_selectedSubItemLabel.text = string.Empty;
				_selectedMainItemLabel.text = "[AAAAAA]" + UILocalize.GetLocalizedString("Play_Blacksmith_Curse_Off_Equip");
				_selectedResultItemLabel.text = string.Empty;
			}
		}
	}
}
