/*
 * Town menu for viewing and managing the inventory, switching sound options, saving and quitting.
 * Start wires every button. ShowItem rebuilds the item grid from PlayingData.Inventory and clears
 * the selection. SelectItem sets the Use and Throw buttons for the clicked item. UseItem equips
 * the item, opens UseTargetItemList to pick a target, or consumes a seed. SelectedItem is shared
 * state that ShowItem sets to null, so code must read it before calling ShowItem.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using TELVOBEX.Views;
using GALTETOR.DataModels;
using System.Collections;
using GALTETOR.Views;
using System.Linq;

namespace GALTETOR.Play
{
	public class Townmenu : MonoBehaviour
	{
		[SerializeField]
		GALTETOR.Views.ButtonWithLabel _itemButton;
		
		[SerializeField]
		GALTETOR.Views.ButtonWithLabel _optionButton;
		
		[SerializeField]
		GALTETOR.Views.ButtonWithLabel _shutdownButton;
		
		[SerializeField]
		GALTETOR.Views.ButtonWithLabel _saveButton;

		[SerializeField]
		GALTETOR.Views.ButtonWithLabel _useButton;
		
		[SerializeField]
		GALTETOR.Views.ButtonWithLabel _throwButton;
		
		[SerializeField]
		GALTETOR.Views.ButtonWithLabel _closeButton;

		[SerializeField]
		UIPanel _itemPanel;

		[SerializeField]
		GameObject _itemListItemPrefab;
		
		[SerializeField]
		UIGrid _itemGrid;
		
		/// <summary>
		/// Cells of the current grid, recreated by each ShowItem; click handlers loop over them to
		/// clear every highlight.
		/// </summary>
		List<ItemListItemView> _allItemButton;

		
		[SerializeField]
		UIPanel _optionPanel;

		[SerializeField]
		GALTETOR.Views.ButtonWithLabel _bgmButton;
		
		[SerializeField]
		GALTETOR.Views.ButtonWithLabel _seButton;	
		
		[SerializeField]
		PlayerInfoView _playerInfoView;

		
		[SerializeField]
		UseTargetItemList _targetItemListView;
		
		[SerializeField]
		UILabel _inventoryCountLabel;
	
		
		[SerializeField]
		UIButton _sortButton;
		
		[SerializeField]
		GameObject _alertView;
		
		[SerializeField]
		UILabel _itemDescriptionLabel;
		
		/// <summary>
		/// Cancelled when shutdown is confirmed; it is set only through the public ShowItem
		/// overload.
		/// </summary>
		CancelToken _token;
		
		bool _bgm;
		bool _se;
		
		bool _showOption;
		
		
		
		/// <summary>
		/// Item last clicked in the grid; it is null after each ShowItem.
		/// </summary>
		public InventoryItemModel SelectedItem
		{
			get;
			private set;
		}
		
		void Start()
		{
			EventDelegate.Add(_itemButton.OnClick, () => 
			{
				// Fades the item panel in over 0.2 seconds, then fills it.
				TweenAlpha.Begin(_itemPanel.gameObject, 0.2f, 1f);
				ShowItem();
			});
			
			EventDelegate.Add(_optionButton.OnClick, () => 
			{
				OnOptionButton();
			});
			
			EventDelegate.Add(_shutdownButton.OnClick, () =>
			{
				StartCoroutine(ShutdownConfirmIterator());
			});
			
			EventDelegate.Add(_saveButton.OnClick, () => 
			{
				StartCoroutine(SaveConfirmIterator());
			});
			
			EventDelegate.Add(_useButton.OnClick, () => 
			{
				UseItem();
			});
			
			EventDelegate.Add(_throwButton.OnClick, () => 
			{
				StartCoroutine(ThrowItemConfirmIterator());
			});
			
			EventDelegate.Add(_closeButton.OnClick, () => 
			{
				TweenAlpha.Begin(_itemPanel.gameObject, 0.2f, 0f);
			});
			
			
			EventDelegate.Add(_sortButton.onClick, () =>
			{
				// Sorts the inventory list itself, so the new order is kept, then rebuilds the
				// grid.
				PlayManager.PlayingData.Inventory.Sort((a, b) => 
				{
					return InventoryItemModel.CompareItem(a, b);
				});
				
				ShowItem();
			});
			
			
			
			EventDelegate.Add(_bgmButton.OnClick, () => 
			{
				_bgm = !_bgm;
				// Stored as 1 or 0 under the same keys that the end of Start reads.
				PlayerPrefs.SetInt("BGM", _bgm ? 1 : 0);
				SetPreferenceState();
				
				if(!_bgm)
				{
					AudioManager.Instance.FadeOutBGM();
				}
				else
				{
					// Turning music on plays the town track set in the project's System data.
					AudioManager.Instance.PlayBGM(PlayManager.ProjectData.System.Bgm_Town);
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
			SetPreferenceState();
		}
		

		
		void SetPreferenceState()
		{

			_bgmButton.Text = _bgm ?  UILocalize.GetLocalizedString("Dungeon_Menu_Setting_Bgm_On") : UILocalize.GetLocalizedString("Dungeon_Menu_Setting_Bgm_Off");
			_seButton.Text = _se ?  UILocalize.GetLocalizedString("Dungeon_Menu_Setting_Se_On") : UILocalize.GetLocalizedString("Dungeon_Menu_Setting_Se_Off");
		}
		
		public void RefreshPlayerInfo()
		{
			_playerInfoView.SetInfo(PlayManager.PlayingData);
		}
		
		/// <summary>
		/// Keeps the token that a confirmed shutdown cancels, then builds the list.
		/// </summary>
		public void ShowItem(CancelToken token)
		{
			_token = token;
			ShowItem();
		}
		
		
		void ShowItem()
		{
			var inventory = PlayManager.PlayingData.Inventory;
			// Clears the old cells and starts a new button list, so click handlers loop only over
			// current cells.
			_itemGrid.RemoveAll();
			_allItemButton = new List<ItemListItemView>();
			
			// Shows the item count against the limit; for example, 12 items with a limit of 20
			// read "12/20".
			_inventoryCountLabel.text = inventory.Count + "/" + PlayManager.ProjectData.System.MaxInventory;
			
			// Runs before the loop, so the cells follow the inventory order left by this call.
			MenuView.TakeEquipmentTop(inventory, PlayManager.PlayingData.PlayerModel);
			
			foreach(var item in inventory)
			{
				var itemCell = _itemGrid.Create<ItemListItemView>(_itemListItemPrefab);
				_allItemButton.Add(itemCell);
				var itemName = item.Name;
				// An item whose id matches any of the four equipped ids, arrows included, counts
				// as equipped.
				if(item.UniqueId.CompareTo(PlayManager.PlayingData.PlayerModel.EquippedWeaponId) == 0 ||
					item.UniqueId.CompareTo(PlayManager.PlayingData.PlayerModel.EquippedShieldId) == 0 ||
					item.UniqueId.CompareTo(PlayManager.PlayingData.PlayerModel.EquippedAccessoryId) == 0 ||
					item.UniqueId.CompareTo(PlayManager.PlayingData.PlayerModel.EquippedArrowId) == 0) 
				{
					// NGUI color tags draw "[E]" in yellow in front of equipped item names.
					itemName = "[ffff00][E][-] " + itemName;
				}
				
				itemCell.SetData(itemName, item.Number);
				
				// The lambda captures this iteration's item and cell, so each cell selects its own
				// item and only that cell stays highlighted.
				EventDelegate.Add(itemCell.OnClick, () => 
				{
					SelectItem(item);
					foreach(var i in _allItemButton)
					{
						i.Hilight(false);
					}
					itemCell.Hilight(true);
					
				});
			}
			
			_itemGrid.Reposition();
			// Returns the enclosing scroll view to its start position after the content changes.
			_itemGrid.transform.parent.GetComponent<UIScrollView>().ResetPosition();
			
			_itemDescriptionLabel.text = string.Empty;
			// No selection survives a rebuild, so Use and Throw are turned off until a cell is
			// clicked.
			SelectedItem = null;
			
			_useButton.SetStateOnlyLabel(false);
			_throwButton.SetStateOnlyLabel(false);
		}
		
		void SelectItem(InventoryItemModel item)
		{
			SelectedItem = item;
			// For items that are not equipped, the else branch below replaces this with
			// item.Description.
			_itemDescriptionLabel.text = item.Item.Description;
			
			// Sets the starting Use state by item type; the branches below can replace it.
			_useButton.SetStateOnlyLabel(SelectedItem.Item.Type == ItemType.SolveCurse
			                             || SelectedItem.Item.Type == ItemType.Strengthening
			                             || SelectedItem.Item.Type == ItemType.Weapon
			                             || SelectedItem.Item.Type == ItemType.Shield
			                             || SelectedItem.Item.Type == ItemType.Accessory
			                             || SelectedItem.Item.Type == ItemType.Seed
			                             || SelectedItem.Item.Type == ItemType.Arrow
			                             );
			
			// Equipped items get a take-off action and cannot be thrown; a cursed equipped item
			// cannot be taken off either.
			if(item.UniqueId.CompareTo(PlayManager.PlayingData.PlayerModel.EquippedWeaponId) == 0 ||
				item.UniqueId.CompareTo(PlayManager.PlayingData.PlayerModel.EquippedShieldId) == 0 ||
				item.UniqueId.CompareTo(PlayManager.PlayingData.PlayerModel.EquippedAccessoryId) == 0 ||
				item.UniqueId.CompareTo(PlayManager.PlayingData.PlayerModel.EquippedArrowId) == 0) 
			{
				// 装備はずす
				_useButton.SetText(UILocalize.GetLocalizedString("Dungeon_Menu_Item_Take_Off"));
				_throwButton.SetStateOnlyLabel(false);
				
				// 呪われている場合ははずせない
				_useButton.SetStateOnlyLabel(!item.Curse);
				
			}
			else
			{
				_itemDescriptionLabel.text = item.Description;
				
				if(item.Item.Type == ItemType.Weapon || item.Item.Type == ItemType.Shield
					|| item.Item.Type == ItemType.Accessory
					|| item.Item.Type == ItemType.Arrow)
				{
					// 装備する
					_useButton.SetText(UILocalize.GetLocalizedString("Dungeon_Menu_Item_Equip"));
					
					// Equipping is blocked while the item already in that slot is cursed. If the
					// slot is empty, m is null and the type check above decides. Example: with a
					// cursed weapon equipped, selecting any other weapon turns Use off.
					if(item.Item.Type == ItemType.Weapon)
					{
						// 右手が呪われてた場合は装備できない
						var m = PlayManager.PlayingData.Inventory.FirstOrDefault(x => x.UniqueId == PlayManager.PlayingData.PlayerModel.EquippedWeaponId);
						if(m != null) 
						{
							_useButton.SetStateOnlyLabel(!m.Curse);
						}
					}
					if(item.Item.Type == ItemType.Shield)
					{
						var m = PlayManager.PlayingData.Inventory.FirstOrDefault(x => x.UniqueId == PlayManager.PlayingData.PlayerModel.EquippedShieldId);
						if(m != null) 
						{
							_useButton.SetStateOnlyLabel(!m.Curse);
						}
					}
					
					if(item.Item.Type == ItemType.Accessory)
					{
						var m = PlayManager.PlayingData.Inventory.FirstOrDefault(x => x.UniqueId == PlayManager.PlayingData.PlayerModel.EquippedAccessoryId);
						if(m != null) 
						{
							_useButton.SetStateOnlyLabel(!m.Curse);
						}
					}
					
					if(item.Item.Type == ItemType.Arrow)
					{
						var m = PlayManager.PlayingData.Inventory.FirstOrDefault(x => x.UniqueId == PlayManager.PlayingData.PlayerModel.EquippedArrowId);
						if(m != null) 
						{
							_useButton.SetStateOnlyLabel(!m.Curse);
						}
					}
					
				}
				else
				{
					// Other types get the use label; their enabled state stays as the type check
					// set it.
					_useButton.SetText(UILocalize.GetLocalizedString("Dungeon_Menu_Item_Use"));
				}
				
				// Items that are not equipped can be thrown.
				_throwButton.SetStateOnlyLabel(true);
			}
		}

		IEnumerator ThrowItemConfirmIterator()
		{
			AlertView al = CommonAlertViewModel.ShowMessageDouble(gameObject, _alertView, null, string.Format(UILocalize.GetLocalizedString("Dungeon_Throw_Confirm"), SelectedItem.Name));
			yield return al.AwaitResponse();
			if(al.Response == true)
			{
				// Removes the item from the inventory outright; it is not moved to storage.
				PlayManager.PlayingData.Inventory.Remove(SelectedItem);
				SelectedItem = null;
				ShowItem();
			}
		}
		
		void UseItem()
		{
			// When EquipItem returns true, the grid is rebuilt and a curse notice may follow. When
			// it returns false, the type checks below decide what happens.
			var result = SelectedItem.EquipItem(PlayManager.PlayingData.PlayerModel);
			if(result) // アイテムの種類ごとの使い方確認
			{
				// ShowItem clears the description and the selection, so it runs before the notice.
				var equipped = SelectedItem;
				ShowItem();
				
				// 装備した場合
				if(equipped.Curse)
				{
					// 呪いついているよ、お前呪われているけどしてるよ宣告
					_itemDescriptionLabel.text = string.Format(UILocalize.GetLocalizedString("Play_Dungeon_Take_Curse"), equipped.Name);
				}
				
				return;
			}
			
			// The picker offers weapons and shields. Its callback runs when the picker closes,
			// with null if it was cancelled.
			if(SelectedItem.Item.Type == ItemType.Strengthening)
			{
				var tars = PlayManager.PlayingData.Inventory.Where(x => x.Item.Type == ItemType.Weapon || x.Item.Type == ItemType.Shield).ToList();
				_targetItemListView.Show(tars, SelectedItem);
				_targetItemListView.onSelectTargetItem = (i) => 
				{
					// Null means the picker closed without a choice, so nothing is consumed.
					if(i == null) return;
					var t = PlayManager.PlayingData.Inventory.First(x => x.UniqueId == i.UniqueId);
					string tBefore = t.Name;
					// The name is read before and after the increment so the report shows the
					// target as it was and as it is now.
					t.EquipmentCorrect ++;
					string tAfter = t.Name;
					
					// SelectedItem is read when the callback runs; this removal has to come before
					// ShowItem, which sets it to null.
					PlayManager.PlayingData.Inventory.Remove(SelectedItem);
					
					// アラートで報告
					CommonAlertViewModel.ShowMessageSingle(gameObject, _alertView, null,  string.Format(UILocalize.GetLocalizedString("Play_Menu_Use_Item_Change"), tBefore, tAfter));
					ShowItem();
				};
			}
			if(SelectedItem.Item.Type == ItemType.SolveCurse)
			{
				// Only cursed items are offered; a cured item is left out of later lists.
				var tars = PlayManager.PlayingData.Inventory.Where(x => x.Curse).ToList();
				_targetItemListView.Show(tars, SelectedItem);
				_targetItemListView.onSelectTargetItem = (i) => 
				{
					if(i == null) return;
					var t = PlayManager.PlayingData.Inventory.First(x => x.UniqueId == i.UniqueId);
					t.Curse = false;
					string tName = t.Item.Name;
					
					PlayManager.PlayingData.Inventory.Remove(SelectedItem);
					
					// アラートで報告
					CommonAlertViewModel.ShowMessageSingle(gameObject, _alertView, null,  string.Format(UILocalize.GetLocalizedString("Play_Menu_Solve_Curse"), tName));
					ShowItem();
				};
				
			}
			
			if(SelectedItem.Item.Type == ItemType.Seed)
			{
				// UseSeed runs before the coroutine starts, while SelectedItem still refers to the
				// seed.
				StartCoroutine(ShowMessagesItemResult(DungeonPlayModel.UseSeed(SelectedItem)));
			}
			
		}
		
		IEnumerator ShowMessagesItemResult(List<ItemResult> res)
		{
			// Removes the seed before ShowItem clears SelectedItem.
			PlayManager.PlayingData.Inventory.Remove(SelectedItem);
			ShowItem();
			
			// エントリーメッセージを0.2秒ごとに表示
			foreach(var r in res)
			{
				// Each message stays for 0.2 seconds. Two results with three messages each take
				// about 1.2 seconds, and the last message stays on the label.
				foreach(var st in r.Messages)
				{
					_itemDescriptionLabel.text = st;
					yield return new WaitForSeconds(0.2f);
				}
			}
		}

		void OnOptionButton()
		{
			// The option panel and the player info fade in opposite directions over 0.2 seconds,
			// so only one of them is visible.
			_showOption = !_showOption;
			if(_showOption)
			{
				TweenAlpha.Begin(_optionPanel.gameObject, 0.2f, 1f);
				TweenAlpha.Begin(_playerInfoView.gameObject, 0.2f, 0f);
			}
			else
			{
				TweenAlpha.Begin(_optionPanel.gameObject, 0.2f, 0f);
				TweenAlpha.Begin(_playerInfoView.gameObject, 0.2f, 1f);
			}
		}


		/// <summary>
		/// When confirmed, ends the menu by cancelling _token; answering no does nothing.
		/// </summary>
		IEnumerator ShutdownConfirmIterator()
		{
			AlertView al = CommonAlertViewModel.ShowMessageDouble(gameObject, _alertView, null, UILocalize.GetLocalizedString("Play_Shutdown_Confirm"));
			yield return al.AwaitResponse();
			if(al.Response == true)
			{
				// 終了
				_token.Cancel();
			}
		}
		
		IEnumerator SaveConfirmIterator()
		{
			AlertView al = CommonAlertViewModel.ShowMessageDouble(gameObject, _alertView, null, UILocalize.GetLocalizedString("Play_Save_Confirm"));
			yield return al.AwaitResponse();
			if(al.Response == true)
			{
				// Saves using the project's creation date. The done notice appears only when the
				// save succeeds, and the coroutine waits on it.
				bool success = PlayManager.PlayingData.Save(PlayManager.ProjectData.CreateDate);
				if(success)
				{
					yield return CommonAlertViewModel.ShowMessageSingle(gameObject, _alertView, null, UILocalize.GetLocalizedString("Play_Save_Done"));
				}
			}
		}
	}
}
