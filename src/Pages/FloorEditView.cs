/*
 * Edits one floor's map on a cloned copy. SetData copies the floor and draws it after a short
 * wait, the remake dialog overwrites the copy's map and generation settings, and the event editor
 * is given the same copy. Accept passes the copy to onFinishEdit when Save returns true and then
 * closes. Revert closes without calling it, so the caller's floor stays as it was. Closing
 * destroys the map view object before the page fades.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GALTETOR.Views;
using GALTETOR.DataModels;

namespace GALTETOR.Pages
{
    public class FloorEditView : MonoBehaviour
    {
        [SerializeField]
        private UILabel _nameLabel;
        [SerializeField]
        private UILabel _modeNoticeLabel;
        [SerializeField]
        private UIButton _remakeFloorButton;
        [SerializeField]
        private UIButton _editEventButton;

        [SerializeField]
        private UIButton _acceptButton;
        [SerializeField]
        private UIButton _revertButton;
        [SerializeField]
        private GALTETOR.Views.DungeonMapView _dungeonView;
        [SerializeField]
        private GameObject _floorEventEditPrefab;
        [SerializeField]
        private GameObject _autoMakeDungeonDialogPrefab;

        private FloorModel CurrentModel;

        public delegate void OnFinishEdit(FloorModel Model);
        /// <summary>
        /// Set by the caller after creating the view. It receives the edited copy, not the
        /// FloorModel passed to SetData.
        /// </summary>
        public OnFinishEdit onFinishEdit;

        //アクション
        void Accept()
        {
            // onFinishEdit runs before Close, while CurrentModel and the map view still exist.
            if(Save()){
                if (onFinishEdit != null)
                {
                    onFinishEdit(CurrentModel);
                }
                Close();   
            }
        }

        void Revert()
        {
            Close();
        }

        void Close()
        {
            UnityEngine.Object.Destroy(_dungeonView.gameObject);
            this.FadeClose();
        }

        // 保存
        bool Save()
        {
            return true;
        }

        void Start()
        {
            EventDelegate.Add(_acceptButton.onClick, Accept);
            EventDelegate.Add(_revertButton.onClick, Revert);
            EventDelegate.Add(_remakeFloorButton.onClick, RemakeFloorMap);
            EventDelegate.Add(_editEventButton.onClick, EventEdit);
        }

        public void SetData(FloorModel m, string dungeonName)
        {
            // Cloning keeps the caller's floor unchanged until Accept hands back the copy.
            CurrentModel = m.Clone();
            _nameLabel.text = dungeonName + "\n" + m.Name;
            SetNoticeText(m.MakeMode);
            StartCoroutine(ShowMap());
        }

        /// <summary>
        /// Modes other than Auto and Manual leave the label text as it was.
        /// </summary>
        void SetNoticeText(FloorMakeMode m)
        {
            if (m == FloorMakeMode.Auto)
            {
                _modeNoticeLabel.text = UILocalize.GetLocalizedString("Floor_Mode_Notice_Auto");
            }

            if (m == FloorMakeMode.Manual)
            {
                _modeNoticeLabel.text = UILocalize.GetLocalizedString("Floor_Mode_Notice_Manual");
            }
        }

        // マップ表示
        IEnumerator ShowMap()
        {
            //アニメーション待ち
            yield return new WaitForSeconds(0.25f);

            _dungeonView.MakeDungeon(CurrentModel.Map, CurrentModel.Object, CurrentModel.DungeonTheme, false);
            float width = 640f / _dungeonView.MapPanelSize().x;
            float height = 640f / _dungeonView.MapPanelSize().y;

            // Takes the smaller of the two ratios so that the map fits within 640 units on both
            // axes. A 1280 by 640 panel gives 0.5 and 1, so the scale is 0.5.
            float scale = width < height ? width :height;
            _dungeonView.SetPanelScale(scale);
        }

        // マップ再作成
        void RemakeFloorMap()
        {
            GALTETOR.Views.AutoMakeFloorDialog amfd = this.Create<GALTETOR.Views.AutoMakeFloorDialog>(base.gameObject, _autoMakeDungeonDialogPrefab);
            amfd.Set(CurrentModel);
            amfd.onFinishCreateSingle += (r) => {
                // Only the map, the objects and the generation settings assigned below come from
                // the dialog result; the copy's name and any fields not assigned here keep their
                // values.
                CurrentModel.Map = r.Map;
                CurrentModel.Object = r.Object;
                // The view is redrawn with the new map before the settings are copied, then
                // rescaled the same way as in ShowMap.
                _dungeonView.UpdateDungeon(r.Map, r.Object, r.DungeonTheme);
                float width = 640f / _dungeonView.MapPanelSize().x;
                float height = 640f / _dungeonView.MapPanelSize().y;
                float scale = width < height ? width : height;
                _dungeonView.SetPanelScale(scale);

                CurrentModel.MakeMode = r.MakeMode;
                CurrentModel.RoomNumMin = r.RoomNumMin;
                CurrentModel.RoomNumMax = r.RoomNumMax;
                CurrentModel.RoomSizeMin = r.RoomSizeMin;
                CurrentModel.RoomSizeMax = r.RoomSizeMax;
                CurrentModel.DungeonTheme = r.DungeonTheme;
                CurrentModel.InitialPosition = r.InitialPosition;
                CurrentModel.FloorWidth = r.FloorWidth;
                CurrentModel.FloorHeight = r.FloorHeight;
                CurrentModel.RoomInfos = r.RoomInfos;
                SetNoticeText(r.MakeMode);
            };
        }

        void EventEdit()
        {
            GALTETOR.Views.FloorEventEdit fee = this.Create<GALTETOR.Views.FloorEventEdit>(_floorEventEditPrefab);
            fee.Set(CurrentModel);
            // The map view is hidden while the event editor is open and shown again through the
            // editor's back handler.
            fee.backhandler = () =>
            {
                _dungeonView.gameObject.SetActive(true);
            };
            _dungeonView.gameObject.SetActive(false);
        }

    }
}
