/*
 * In-play debug panel that lets the user edit the current player's level and stats and add any
 * project item to the inventory. The panel is shown and hidden by tweening its alpha, and its
 * debug button is hidden when the project was a downloaded play. Stat fields write straight into
 * PlayManager.PlayingData.PlayerModel as they change, and only level and HP edits raise
 * onDebugUpdate. The item picker, Show and GrantItem share _currentItemIndex, an index into
 * PlayManager.ProjectData.Item.
 */
using System.Collections;

using GALTETOR;
using GALTETOR.DataModels;
using UnityEngine;
using GALTETOR.Play;
using TELVOBEX.Views;
using System.Linq;

namespace GALTETOR.Views
{
	public class UserDebugDialogView : MonoBehaviour 
	{
		public delegate void OnDebugUpdate();

		[SerializeField]
		private UIButton _debugButton;

		[SerializeField]
		private UIInput _levelInput;

		[SerializeField]
		private UIInput _hpInput;

		[SerializeField]
		private UIInput _atkInput;

		[SerializeField]
		private UIInput _defInput;

		[SerializeField]
		private UIInput _agiInput;

		[SerializeField]
		private UIInput _wisInput;

		[SerializeField]
		private ButtonWithLabel _itemSelect;

		[SerializeField]
		private UIButton _grantButton;

		[SerializeField]
		private UIButton _closeButton;

		[SerializeField]
		private GameObject _picker;

		[SerializeField]
		private GameObject _alertView;

		/// <summary>
		/// Starts at 0, so Show and GrantItem use the first project item until the user picks
		/// another.
		/// </summary>
		private int _currentItemIndex = 0;

		public OnDebugUpdate onDebugUpdate;

		private void Start()
		{
			_debugButton.gameObject.SetActive(!PlayManager.ProjectData.DownloadedPlay);
			EventDelegate.Add(_debugButton.onClick, ()=> 
			{
				// Opening only fades the alpha to 1 and refreshes the fields; closing fades it to
				// 0 without deactivating the object.
				TweenAlpha.Begin(gameObject, 0.2f, 1);
				Show();
			});

			EventDelegate.Add(_closeButton.onClick, ()=> 
			{
				TweenAlpha.Begin(gameObject, 0.2f, 0);
			});

			EventDelegate.Add(_itemSelect.OnClick, ()=> 
			{
				var itemList = PlayManager.ProjectData.Item;
				var picker = Picker.MakePickerModel(itemList.Select(x => x.Name), gameObject, _picker);
				// The picker opens at the last chosen item, and its selection callback updates
				// both the button text and the shared index.
				picker.SetPosition(_currentItemIndex);
				picker.onSelected += (string name, int index) => {
					_itemSelect.SetText(name);
					_currentItemIndex = index;
				};
			});

			EventDelegate.Add(_grantButton.onClick, ()=> 
			{
				StartCoroutine(GrantItem());
			});

			EventDelegate.Add(_levelInput.onChange, ()=>
			{
				var level = TryParseInput(_levelInput.Text);
				// Values of 0 or below, and text that is not an integer (which TryParseInput
				// returns as -1), are not written, but onDebugUpdate still fires.
				if (level > 0){

					PlayManager.PlayingData.PlayerModel.Level = level;
				}
				if(onDebugUpdate!=null)
				{
					onDebugUpdate();
				}
			});

			EventDelegate.Add(_hpInput.onChange, ()=>
				{
					var hp = TryParseInput(_hpInput.Text);
					if (hp > 0){

						PlayManager.PlayingData.PlayerModel.HpMax = hp;
					}
					if(onDebugUpdate!=null)
					{
						onDebugUpdate();
					}
				});

			EventDelegate.Add(_atkInput.onChange, ()=>
				{
					// Atk, Def, Agi and Wis follow the same positive-only rule but do not raise
					// onDebugUpdate.
					var atk = TryParseInput(_atkInput.Text);
					if (atk > 0){

						PlayManager.PlayingData.PlayerModel.Atk = atk;
					}
				});

			EventDelegate.Add(_defInput.onChange, ()=>
				{
					var def = TryParseInput(_defInput.Text);
					if (def > 0){
						
						PlayManager.PlayingData.PlayerModel.Def = def;
					}
				});

			EventDelegate.Add(_agiInput.onChange, ()=>
				{
					var agi = TryParseInput(_agiInput.Text);
					if (agi > 0){

						PlayManager.PlayingData.PlayerModel.Agi = agi;
					}
				});

			EventDelegate.Add(_wisInput.onChange, ()=>
				{
					var wis = TryParseInput(_wisInput.Text);
					if (wis > 0){

						PlayManager.PlayingData.PlayerModel.Wis = wis;
					}
				});
		}

		private void Show()
		{
			// The fields are refilled from the live model each time the panel opens, so changes
			// made elsewhere appear.
			_levelInput.value = PlayManager.PlayingData.PlayerModel.Level.ToString();
			_hpInput.value = PlayManager.PlayingData.PlayerModel.HpMax.ToString();
			_atkInput.value = PlayManager.PlayingData.PlayerModel.Atk.ToString();
			_defInput.value = PlayManager.PlayingData.PlayerModel.Def.ToString();
			_agiInput.value = PlayManager.PlayingData.PlayerModel.Agi.ToString();
			_wisInput.value = PlayManager.PlayingData.PlayerModel.Wis.ToString();

			_itemSelect.SetText(PlayManager.ProjectData.Item.ElementAt(_currentItemIndex).Name);

		}

		IEnumerator GrantItem()
		{
			var addItem = new InventoryItemModel(PlayManager.ProjectData.Item.ElementAt(_currentItemIndex));
			// Arrows stack. An inventory entry with the same item Id gains 1, with a null Number
			// counted as 0, and only the first arrow is added as a new entry with Number 1. Any
			// other type appends a new entry on each grant, so granting the same item twice gives
			// two entries.
			if (addItem.Item.Type == ItemType.Arrow)
			{
				addItem.Number = 1;
				var arrow = PlayManager.PlayingData.Inventory.FirstOrDefault(x => x.Item.Id == addItem.Item.Id);
				if(arrow!=null)
				{
					arrow.Number = (arrow.Number ?? 0) + 1;
				}
				else
				{
					PlayManager.PlayingData.Inventory.Add(addItem);
				}
			}
			else 
			{
				PlayManager.PlayingData.Inventory.Add(addItem);
			}
			// The coroutine waits on the alert, whose message is the localized
			// Debug_Menu_Item_Done format filled with the item name.
			yield return CommonAlertViewModel.ShowMessageSingle(gameObject, _alertView, null, string.Format(UILocalize.GetLocalizedString("Debug_Menu_Item_Done"), addItem.Item.Name));
		}

		/// <summary>
		/// Returns the parsed value, or -1 when the text is not an integer. For example, "25" gives
		/// 25, while "abc" or an empty string gives -1; "-5" gives -5, which the callers also
		/// reject as not positive.
		/// </summary>
		private int TryParseInput(string text)
		{
			var number = 0;
			if(int.TryParse(text, out number)){
				return int.Parse(text);
			}
			return -1;

		}
	}
}
