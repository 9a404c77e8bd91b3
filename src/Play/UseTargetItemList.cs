/*
 * Picker that lists candidate target items for an item being used and reports the chosen one
 * through onSelectTargetItem. Show fades the panel in, keeps the used item and builds one cell per
 * candidate. Clicking a cell asks for confirmation, and a yes fades the panel out and passes the
 * item to the callback. The close button passes null instead. The panel fades out only when a
 * callback is set.
 */
using System;
using System.Collections.Generic;
using GALTETOR.DataModels;
using UnityEngine;
using TELVOBEX.Views;
using GALTETOR.Views;
using System.Collections;

namespace GALTETOR.Play
{
	public class UseTargetItemList : MonoBehaviour
	{
		[SerializeField]
		UIPanel _itemPanel;

		[SerializeField]
		UIButton _closeButton;

		[SerializeField]
		GameObject _itemListItemPrefab;
		
		[SerializeField]
		UIGrid _itemGrid;
		
		List<ItemListItemView> _allItemButton;
		
		[SerializeField]
		GameObject _alertView;
		
		/// <summary>
		/// The caller replaces this for each use; it receives the confirmed item, or null when the
		/// picker is closed.
		/// </summary>
		public OnSelectTargetItem onSelectTargetItem;
		
		public InventoryItemModel UseItem
		{
			get;
			private set;
		}
		
		void Start()
		{
			EventDelegate.Add(_closeButton.onClick, () => 
			{
				Cancel();
			});
		}
		
		public void Show(List<InventoryItemModel> items, InventoryItemModel useItem)
		{
			TweenAlpha.Begin(_itemPanel.gameObject, 0.2f, 1f);
			// Kept so the confirmation text can name both the used item and the target.
			UseItem = useItem;
			ShowList(items);
		}
		
		void ShowList(List<InventoryItemModel> items)
		{
			_itemGrid.RemoveAll();
			_allItemButton = new List<ItemListItemView>();
			
			
			foreach(var item in items)
			{
				var itemCell = _itemGrid.Create<ItemListItemView>(_itemListItemPrefab);
				_allItemButton.Add(itemCell);
				var itemName = item.Name;
				// Marks an item as equipped when its id matches the equipped weapon, shield or
				// accessory.
				if(item.UniqueId.CompareTo(PlayManager.PlayingData.PlayerModel.EquippedWeaponId) == 0 ||
					item.UniqueId.CompareTo(PlayManager.PlayingData.PlayerModel.EquippedShieldId) == 0 ||
					item.UniqueId.CompareTo(PlayManager.PlayingData.PlayerModel.EquippedAccessoryId) == 0) 
				{
					itemName = "[ffff00][E][-] " + itemName;
				}
				
				itemCell.SetData(itemName, item.Number);
				
				// Each handler captures its own item and cell; a click highlights only that cell
				// and then asks for confirmation.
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
			_itemGrid.transform.parent.GetComponent<UIScrollView>().ResetPosition();
			
		}

		
		void Cancel()
		{
			// With no callback set, close neither fades the panel nor reports anything.
			if(onSelectTargetItem != null)
			{
				TweenAlpha.Begin(_itemPanel.gameObject, 0.2f, 0f);
				onSelectTargetItem(null);
			}
		}
		
		void SelectItem(InventoryItemModel item)
		{
			StartCoroutine(SelectConfirm(item));
		}
		
		IEnumerator SelectConfirm(InventoryItemModel item)
		{
			TELVOBEX.Views.AlertView al = CommonAlertViewModel.ShowMessageDouble(gameObject, _alertView, null, string.Format(UILocalize.GetLocalizedString("Play_Menu_Use_Item"), UseItem.Name, item.Name));
			yield return al.AwaitResponse();
			if(al.Response == true)
			{
				if(onSelectTargetItem != null)
				{
					TweenAlpha.Begin(_itemPanel.gameObject, 0.2f, 0f);
					onSelectTargetItem(item);
				}
			}
			else
			{
				// Answering no clears every highlight and leaves the picker open for another
				// choice.
				foreach(var cell in _allItemButton)
				{
					cell.Hilight(false);
				}
			}
		}
		
		
		public delegate void OnSelectTargetItem(InventoryItemModel tar);
	}
}
