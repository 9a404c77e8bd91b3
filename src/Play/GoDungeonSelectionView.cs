/*
 * Lists the dungeons a player may enter and takes the choice through confirmation dialogs before
 * reporting it. SetDungeon builds one grid item per eligible dungeon, and selecting an item starts
 * GoDungeonConfirmIterator. A choice reaches onDungeonSelect only after every dialog is answered
 * yes. For dungeons marked CantBringing, the inventory is first moved into storage and the
 * equipment slots are cleared.
 */
using System;
using System.Collections.Generic;
using GALTETOR.DataModels;
using UnityEngine;
using TELVOBEX.Views;
using System.Collections;
using System.Linq;

namespace GALTETOR.Play
{
	public class GoDungeonSelectionView : MonoBehaviour 
	{	
		[SerializeField]
		UIButton _closeButton;
		
		[SerializeField]
		UIGrid _grid;

		[SerializeField]
		GameObject _listItemPrefab;

		[SerializeField]
		GameObject _alertView;
		
		/// <summary>
		/// Called with the chosen dungeon only when every dialog is answered yes; the calls check
		/// for null first.
		/// </summary>
		public OnDungeonSelect onDungeonSelect;

		InventoryItemModel _tmpItem;

		public delegate void OnDungeonSelect(DungeonModel model);

		public void SetDungeon(List<DungeonModel> models)
		{
			for(int i = 0; i < models.Count; i++)
			{
				var model = models[i];
				// beforeModel is the previous list entry, whether or not it was shown. Example:
				// for A, B and C with B and C marked ClearToOrder, where A is cleared and B is
				// not, B is listed and C is skipped.
				DungeonModel beforeModel = i > 0 ? models[i -1] : null;
				if(model.ClearToOrder && beforeModel != null)
				{
					// First throws if PlayingData has no clear entry for the previous dungeon.
					var clear = PlayManager.PlayingData.DungeonClearInfo.First(x => x.UniqueId == beforeModel.UniqueId);
					if(!clear.IsClear) continue;
				}

				var obj = this.Create<GoDungeonSelectionItem>(_grid.gameObject, _listItemPrefab);
				obj.SetModel(model);
				obj.onDungeonSelect = () => 
				{
					StartCoroutine(GoDungeonConfirmIterator(model));
				};
			}
		}

		IEnumerator GoDungeonConfirmIterator(DungeonModel d)
		{
			// Answering no here, or to the second dialog, ends the coroutine with no callback.
			AlertView al = CommonAlertViewModel.ShowMessageDouble(gameObject, _alertView, null, string.Format(UILocalize.GetLocalizedString("Play_Dungeon_Select_Confirm"), d.DungeonName));
			yield return al.AwaitResponse();
			if(al.Response == true)
			{
				if(d.CantBringing)
				{
					AlertView al2 = CommonAlertViewModel.ShowMessageDouble(gameObject, _alertView, null, string.Format(UILocalize.GetLocalizedString("Play_Dungeon_Bringing_Confirm"), d.DungeonName));
					yield return al2.AwaitResponse();
					if(al2.Response == true)
					{
						// 持ち物取り上げあり
						int invCount = PlayManager.PlayingData.Inventory.Count;
						// Index 0 is taken invCount times, so the count is read once before the
						// list starts shrinking. Items that arrive once storage holds
						// Town.Storage.Number entries are removed without being stored.
						for(int i = 0; i < invCount; i ++)
						{
							_tmpItem = PlayManager.PlayingData.Inventory[0];
							PlayManager.PlayingData.Inventory.Remove(_tmpItem);
							
							// 倉庫の満杯事案
							int max = PlayManager.ProjectData.Town.Storage.Number;
							if(PlayManager.PlayingData.Storage.Count < max)
							{
								PlayManager.PlayingData.Storage.Add(_tmpItem);
							}
						}
						// 装備品を全部はずす
						PlayManager.PlayingData.PlayerModel.EquippedWeaponId = Guid.NewGuid();
						PlayManager.PlayingData.PlayerModel.EquippedShieldId = Guid.NewGuid();
						PlayManager.PlayingData.PlayerModel.EquippedAccessoryId = Guid.NewGuid();
						
						if(onDungeonSelect != null) onDungeonSelect(d);
					}
				}
				else
				{
					if(onDungeonSelect != null) onDungeonSelect(d);
				}
			}
		}
	
		void Start()
		{
			// The close button only fades this view out; it does not report a choice.
			EventDelegate.Add(_closeButton.onClick, () => 
			{
				this.FadeClose();
			});
		}
	}
}
