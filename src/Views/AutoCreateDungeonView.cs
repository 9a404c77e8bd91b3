/*
 * Runs the dialog that sets room count, room size, generation mode, floor tilt and theme for
 * automatic dungeon generation, aimed at either a whole dungeon or one floor. A caller picks the
 * target by calling one of the Set overloads, and Start wires the widgets. After that, every
 * widget change runs SettingSave, which copies the fields into the target's model and hands that
 * model to onFinishCreate or onFinishCreateSingle. Pressing create runs a confirm-then-generate
 * coroutine. On success it stores the new floors and pushes them through the same save path.
 */
using GALTETOR.DataModels;
using TELVOBEX.Views;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GALTETOR.Views
{
	/// <summary>
	/// Dungeon-wide settings plus the generated floor list. Save passes this to onFinishCreate when
	/// the target is a whole dungeon.
	/// </summary>
	public class AutoDungeonResponse
	{
		public List<FloorModel> Model;
		public FloorMakeMode Mode;
		public int RoomNumMin;
		public int RoomNumMax;
		public int RoomSizeMin;
		public int RoomSizeMax;
		public bool TileFloorsMake;
		public int DungeonTheme;
	}

	public class AutoMakeFloorDialog : MonoBehaviour
	{
		/// <summary>
		/// Hosts subscribe to these to receive the edited settings. They fire on every setting
		/// change, not only when the dialog closes.
		/// </summary>
		public delegate void OnFinishCreate(AutoDungeonResponse Model);
		public delegate void OnFinishCreateSingle(FloorModel Model);

		[SerializeField]
		RadioButtonGroup _autoModeSelect;

		[SerializeField]
		UIInputCustom _roomNumberMin;
		[SerializeField]
		UIInputCustom _roomNumberMax;

		[SerializeField]
		UIInputCustom _roomSizeMin;
		[SerializeField]
		UIInputCustom _roomSizeMax;

		[SerializeField]
		UIButton _createButton;
		[SerializeField]
		UIButton _cancelButton;

		[SerializeField]
		ToggleButton _floorTiltButton;
		[SerializeField]
		GameObject _tiltSettingWidget;

		[SerializeField]
		UIButton _dungeonThemeButton;
		[SerializeField]
		UISprite _dungeonTheme;

		[SerializeField]
		GameObject _alertView;
		[SerializeField]
		GameObject _dungeonThemeSelectPrefab;

		/// <summary>
		/// The theme index picked in the theme selector. It also builds the preview sprite name, so
		/// theme 3 shows "dungeontheme3".
		/// </summary>
		int _dungeonThemeNum;

		public OnFinishCreate onFinishCreate;
		public OnFinishCreateSingle onFinishCreateSingle;

		/// <summary>
		/// The number of floors asked of the generator in dungeon mode. The create coroutine forces
		/// it to 1 for a single floor.
		/// </summary>
		public int CreateNumber { get; set; }

		/// <summary>
		/// Set by the Set overloads. It decides which model SettingSave fills and which callback
		/// Save fires.
		/// </summary>
		CreateTarget CreateTarget;

		AutoDungeonResponse CurrentModel = new AutoDungeonResponse();

		FloorModel CurrentFloorModel = new FloorModel();
		/// <summary>
		/// The room values from the last successful generation, starting at 6–12 rooms of size 4–7.
		/// They are written back into the inputs when generation yields no floors.
		/// </summary>
		int roomNumMin_memory = 6;
		int roomNumMax_memory = 12;
		int roomSizeMin_memory = 4;
		int roomSizeMax_memory = 7;

		void Start()
		{
			EventDelegate.Add(_createButton.onClick, Create);
			EventDelegate.Add(_cancelButton.onClick, Close);

			// The selected radio index is cast straight to FloorMakeMode and written to both
			// models, whatever the current target is.
			EventDelegate.Add(_autoModeSelect.onSelect, () =>
			{
				CurrentModel.Mode = (FloorMakeMode)_autoModeSelect.Current;
				CurrentFloorModel.MakeMode = (FloorMakeMode)_autoModeSelect.Current;
				SettingSave();
			});

			// Each room field saves on every edit. Text that does not parse leaves the stored
			// value unchanged.
			EventDelegate.Add(_roomNumberMin.onChange, () =>
			{
				SettingSave();
			});
			EventDelegate.Add(_roomNumberMax.onChange, () =>
			{
				SettingSave();
			});
			EventDelegate.Add(_roomSizeMin.onChange, () =>
			{
				SettingSave();
			});
			EventDelegate.Add(_roomSizeMax.onChange, () =>
			{
				SettingSave();
			});

			EventDelegate.Add(_floorTiltButton.onClick, () =>
			{
				SettingSave();
			});

			EventDelegate.Add(_dungeonThemeButton.onClick, () =>
			{
				DungeonTheme();
			});
		}

		/// <summary>
		/// Builds a fresh response holding the dungeon's floors and mode. Its room fields stay at
		/// their defaults until the first SettingSave reads them back from the inputs.
		/// </summary>
		public void Set(DungeonModel m)
		{
			CreateTarget = CreateTarget.Dungeon;
			_tiltSettingWidget.SetActive(true);
			_autoModeSelect.Set((int)m.MakeMode);
			CurrentModel = new AutoDungeonResponse();
			CurrentModel.Mode = m.MakeMode;
			CurrentModel.Model = m.DungeonFloors;

			_roomNumberMin.Text = m.RoomNumMin.ToString();
			_roomNumberMax.Text = m.RoomNumMax.ToString();

			_roomSizeMin.Text = m.RoomSizeMin.ToString();
			_roomSizeMax.Text = m.RoomSizeMax.ToString();

			_dungeonThemeNum = m.DungeonTheme;
			_dungeonTheme.spriteName = "dungeontheme" + _dungeonThemeNum;
		}

		/// <summary>
		/// Keeps m itself as the working floor model and hides the tilt option, which SettingSave
		/// ignores for single floors.
		/// </summary>
		public void Set(FloorModel m)
		{
			CreateTarget = CreateTarget.Single;
			_tiltSettingWidget.SetActive(false);
			_autoModeSelect.Set((int)m.MakeMode);

			CurrentFloorModel = m;

			_roomNumberMin.Text = m.RoomNumMin.ToString();
			_roomNumberMax.Text = m.RoomNumMax.ToString();

			_roomSizeMin.Text = m.RoomSizeMin.ToString();
			_roomSizeMax.Text = m.RoomSizeMax.ToString();

			_dungeonThemeNum = m.DungeonTheme;
			_dungeonTheme.spriteName = "dungeontheme" + _dungeonThemeNum;
		}

		private void Close()
		{
			this.FadeClose();
		}

		private void Create()
		{
			// Radio index 0 closes the dialog without generating. The settings have already been
			// saved by the change handlers.
			if (_autoModeSelect.Current == 0)
			{
				this.FadeClose();
			}
			else
			{
				StartCoroutine(CreateConfirmIterator());
			}
		}

		private IEnumerator CreateConfirmIterator()
		{
			// A dungeon target shows no title and warns that all floors will be replaced. A single
			// floor gets a title and a softer notice.
			string alTitle = (CreateTarget == CreateTarget.Dungeon) ? null : UILocalize.GetLocalizedString("Auto_Dungeon_Create_Confirm_Title");
			string alBody = (CreateTarget == CreateTarget.Dungeon) ? UILocalize.GetLocalizedString("Dungeon_Floor_All_Replace") : UILocalize.GetLocalizedString("Auto_Dungeon_Create_Confirm_Notice");

			AlertView al = CommonAlertViewModel.ShowMessageDouble(gameObject, _alertView, alTitle, alBody);
			yield return al.AwaitResponse();
			Loading ld = null;
			if (al.Response == true)
			{
				// Empty or non-numeric text reads as 0, which the check below rejects.
				int.TryParse(_roomNumberMin.Text, out int roomNumMin);
				int.TryParse(_roomNumberMax.Text, out int roomNumMax);

				int.TryParse(_roomSizeMin.Text, out int roomSizeMin);
				int.TryParse(_roomSizeMax.Text, out int roomSizeMax);

				List<FloorModel> models = new List<FloorModel>();

				// Any value below 1 shows an alert and ends the coroutine before the loading view
				// opens, so ld is never closed here.
				if (roomNumMin < 1 || roomNumMax < 1 || roomSizeMin < 1 || roomSizeMax < 1)
				{
					CommonAlertViewModel.ShowMessageSingle(gameObject, _alertView, null, UILocalize.GetLocalizedString("Auto_Dungeon_Parameter_Zero"));
					yield break;
				}

				//順序修正
				if (roomNumMin > roomNumMax)
				{
					// For example, a min of 9 and a max of 3 become 3 and 9, and the inputs are
					// rewritten to match.
					int cache = roomNumMax;
					roomNumMax = roomNumMin;
					roomNumMin = cache;

					_roomNumberMin.Text = roomNumMin.ToString();
					_roomNumberMax.Text = roomNumMax.ToString();

				}
				if (roomSizeMin > roomSizeMax)
				{
					int cache = roomSizeMax;
					roomSizeMax = roomSizeMin;
					roomSizeMin = cache;

					_roomSizeMin.Text = roomSizeMin.ToString();
					_roomSizeMax.Text = roomSizeMax.ToString();
				}

				ld = this.LoadingOn();
				// A single-floor target always asks for exactly one floor, overriding any
				// CreateNumber set by a host.
				if (CreateTarget == CreateTarget.Single) CreateNumber = 1;
				RoomRequest req = new RoomRequest()
				{
					CreateNumber = CreateNumber,
					RoomNumMin = roomNumMin,
					RoomNumMax = roomNumMax,
					RoomSizeMin = roomSizeMin,
					RoomSizeMax = roomSizeMax,
					Mode = (FloorMakeMode)_autoModeSelect.Current,
				};

				// The generator fills models in place. An empty list after the yield is treated as
				// failure.
				AutoMakeDungeon amd = gameObject.AddComponent<AutoMakeDungeon>();
				yield return amd.MakeFloor(req, models, ld, gameObject, _alertView);

				//失敗したりしたら以前の部屋数、部屋サイズを再入力
				if (models.Count == 0)
				{
					// Restores the last good values rather than leaving inputs that produced
					// nothing.
					_roomNumberMin.Text = roomNumMin_memory.ToString();
					_roomNumberMax.Text = roomNumMax_memory.ToString();
					_roomSizeMin.Text = roomSizeMin_memory.ToString();
					_roomSizeMax.Text = roomSizeMax_memory.ToString();
					ld.Close();
					yield break;
				}

				// Only successful inputs become the fallback values for later failures.
				roomNumMin_memory = roomNumMin;
				roomNumMax_memory = roomNumMax;
				roomSizeMin_memory = roomSizeMin;
				roomSizeMax_memory = roomSizeMax;

				//変更された床を保存
				CurrentModel.Model = models;
				// On a single-floor target the one generated floor replaces the working floor
				// model.
				CurrentFloorModel = models[0];

				SettingSave();
				ld.Close();

				AlertView done = CommonAlertViewModel.ShowMessageSingle(gameObject, _alertView, null, UILocalize.GetLocalizedString("Dungeon_Floor_Create_Success"));
				// Closing happens only when the success alert's button is pressed.
				EventDelegate.Add(done.onOneButton, Close);
			}
		}

		private void DungeonTheme()
		{
			DungeonThemeSelectView dts = this.Create<DungeonThemeSelectView>(gameObject, _dungeonThemeSelectPrefab);
			// The callback updates the index and preview, then saves right away like any other
			// setting.
			dts.onItemSelect = (int r) =>
			{
				_dungeonThemeNum = r;
				_dungeonTheme.spriteName = "dungeontheme" + _dungeonThemeNum;
				SettingSave();
			};
		}

		private void Save()
		{
			// Makes sure the dungeon callback never receives a null floor list.
			if (CurrentModel.Model == null)
			{
				CurrentModel.Model = new List<FloorModel>();
			}

			if (CreateTarget == CreateTarget.Dungeon)
			{
				if (onFinishCreate != null) onFinishCreate(CurrentModel);
			}
			else if (CreateTarget == CreateTarget.Single)
			{
				if (onFinishCreateSingle != null) onFinishCreateSingle(CurrentFloorModel);
			}
		}

		private void SettingSave()
		{
			// A room field that is empty or not a number keeps its last value.
			int n;
			if (CreateTarget == CreateTarget.Dungeon)
			{
				if (int.TryParse(_roomNumberMin.Text, out n)) CurrentModel.RoomNumMin = n;
				if (int.TryParse(_roomNumberMax.Text, out n)) CurrentModel.RoomNumMax = n;
				if (int.TryParse(_roomSizeMin.Text, out n)) CurrentModel.RoomSizeMin = n;
				if (int.TryParse(_roomSizeMax.Text, out n)) CurrentModel.RoomSizeMax = n;
				// Tilt is stored only for dungeon targets, since the single-floor case hides that
				// widget.
				CurrentModel.TileFloorsMake = _floorTiltButton.value;
				CurrentModel.DungeonTheme = _dungeonThemeNum;
			}
			else if (CreateTarget == CreateTarget.Single)
			{
				if (int.TryParse(_roomNumberMin.Text, out n)) CurrentFloorModel.RoomNumMin = n;
				if (int.TryParse(_roomNumberMax.Text, out n)) CurrentFloorModel.RoomNumMax = n;
				if (int.TryParse(_roomSizeMin.Text, out n)) CurrentFloorModel.RoomSizeMin = n;
				if (int.TryParse(_roomSizeMax.Text, out n)) CurrentFloorModel.RoomSizeMax = n;
				CurrentFloorModel.DungeonTheme = _dungeonThemeNum;
			}

			Save();
		}
	}
}
