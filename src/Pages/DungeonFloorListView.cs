/*
 * Shows one dungeon's floors as a grid of buttons and opens a map editor or a detail editor for
 * the chosen floor. SetData must run before any button is pressed, because it stores the
 * DungeonModel that both editors read and write. Each editor hands back a floor when editing
 * finishes. That floor replaces the entry at the same index in the model's floor list, and the
 * matching grid button is relabelled with its name and mode.
 */
using UnityEngine;
using System.Collections.Generic;
using GALTETOR.DataModels;

namespace GALTETOR.Pages
{
    public class DungeonFloorListView : MonoBehaviour
    {
        [SerializeField]
        private UILabel _titleLabel;
        [SerializeField]
        private UIButton _backButton;
        [SerializeField]
        private UIGrid _floorsGrid;
        [SerializeField]
        private GameObject _floorListItemPrefab;
        [SerializeField]
        private GameObject _floorEditPrefab;
        [SerializeField]
        private GameObject _floorDetailPrefab;

        private DungeonModel Model;
        /// <summary>
        /// Run on each back-button press. The dungeon list clears this list and adds a new handler
        /// each time it opens this view.
        /// </summary>
        public List<EventDelegate> onBack = new List<EventDelegate>();

        public void SetData(DungeonModel m) {
            Model = m;
            _titleLabel.text = m.DungeonName + UILocalize.GetLocalizedString("Floor_Edit_Title");
            _floorsGrid.RemoveAll();
            for (int i = 0; i < m.DungeonFloors.Count; i++)
			{
                GALTETOR.Views.FloorListButton flb = this.Create<GALTETOR.Views.FloorListButton>(_floorsGrid.gameObject, _floorListItemPrefab);
                FloorModel f = m.DungeonFloors[i];
                flb.SetData(f.Name, i, f.MakeMode);
                // Copied on each iteration so that each lambda keeps its own index; capturing i
                // directly would give every button the loop's final value.
                int floorIndex = i;
                EventDelegate.Add(flb.onMapSelect, () => {
                    SelectFloorMap(floorIndex);
                });
                EventDelegate.Add(flb.onDetailSelect, () =>
                {
                    SelectFloorDetail(floorIndex);
                });
			}
            _floorsGrid.Reposition();
        }

        void Start()
        {
            EventDelegate.Add(_backButton.onClick, () => {
               EventDelegate.Execute(onBack);
            });
        }

        void SelectFloorMap(int select)
        {
            FloorEditView fev = this.Create<FloorEditView>(gameObject, _floorEditPrefab);
            fev.SetData(Model.DungeonFloors[select], Model.DungeonName);
            fev.onFinishEdit += (r) =>
            {
                Model.DungeonFloors[select] = r;
                // Grid child order matches floor order because SetData adds one button per floor
                // in list order, so the child at select is this floor's button.
                GALTETOR.Views.FloorListButton flb = _floorsGrid.GetChild(select).GetComponent<GALTETOR.Views.FloorListButton>();
                flb.SetData(r.Name, select, r.MakeMode);
            };
        }

        void SelectFloorDetail(int select)
        {
            GALTETOR.Views.FloorEditDetailView fev = this.Create<GALTETOR.Views.FloorEditDetailView>(gameObject, _floorDetailPrefab);
            fev.SetData(Model.DungeonFloors[select]);
            fev.onFinishEdit += (r) =>
            {
                Model.DungeonFloors[select] = r;
                GALTETOR.Views.FloorListButton flb = _floorsGrid.GetChild(select).GetComponent<GALTETOR.Views.FloorListButton>();
                flb.SetData(r.Name, select, r.MakeMode);
            };
        }
    }
}
