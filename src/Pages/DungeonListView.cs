/*
 * Lists the saved dungeons as grid buttons followed by an add button, and lets the user edit,
 * delete, add or open the floors of a dungeon. Each handler finds its dungeon when pressed, from
 * the button's current grid position, and reads or writes MainMenuView.SaveData.Dungeon at that
 * index. Grid rows and that list must therefore stay in the same order. Opening floors slides this
 * list out to the left while the shared floor list view slides in from the right, and its back
 * action slides both back.
 */
using UnityEngine;
using System.Collections.Generic;
using GALTETOR.DataModels;
using GALTETOR.Views;

namespace GALTETOR.Pages
{
    public class DungeonListView : MonoBehaviour
    {
        [SerializeField]
        private UIGrid _dungeonGrid;
        [SerializeField]
        private GameObject _dungeonListItemPrefab;
        [SerializeField]
        private GameObject _dungeonEditPrefab;
        [SerializeField]
        private GameObject _dungeonListView;
        [SerializeField]
        private UIButton _addDungeonButton;
        [SerializeField]
        private UIButton _closeButton;
        [SerializeField]
        private DungeonFloorListView _floorListView;
        [SerializeField]
        private GameObject _alertView;

        public List<EventDelegate> onClose = new List<EventDelegate>();

        void Start()
        {
            // Closing destroys the floor list view, when one is set, before fading this page out
            // and running onClose.
            EventDelegate.Add(_closeButton.onClick, () =>
            {
                if (_floorListView != null)
                {
                    UnityEngine.Object.Destroy(_floorListView.gameObject);
                }
                this.FadeClose(onClose);
            });
        }

        public void SetData(List<DungeonModel> dungeons)
        {
            // Button labels are one-based: the dungeon at index 0 shows 1.
            for (int i = 0; i < dungeons.Count; i++)
            {
                DungeonModel model = dungeons[i];
                SetButtonEvent(model, i);
            }

            //ダンジョン追加ボタンの設定
            EventDelegate.Add(_addDungeonButton.onClick, AddDungeon);
            // Added after all dungeon rows so that the add button comes after them in the grid.
            _dungeonGrid.AddChild(_addDungeonButton.transform);
        }

        // ダンジョンのイベントを設定
        void SetButtonEvent(DungeonModel model, int index)
        {
            //リストボタン追加
            GALTETOR.Views.DungeonListButton dlb = this.Create<GALTETOR.Views.DungeonListButton>(base.gameObject, _dungeonListItemPrefab);
            _dungeonGrid.AddChild(dlb.transform);
            dlb.SetData(model, index +1);

            //ボタン押下時の処理を登録
            EventDelegate.Add(dlb.onSelect, () =>
            {
                DungeonEditView dev = this.Create<DungeonEditView>(base.gameObject, _dungeonEditPrefab);
                // The row's place in the grid is its dungeon's current position in the list, also
                // after rows above it were deleted.
                int row = _dungeonGrid.GetIndex(dlb.transform);
                dev.SetData(MainMenuView.SaveData.Dungeon[row]);
                dev.onFinishEdit += (r) => {
                    dlb.SetData(r, row + 1);
                    MainMenuView.SaveData.Dungeon[row] = r;
                };
                dev.onDelete += () =>
                {
                    // Removing the save entry and the grid child at the same row keeps the two in
                    // step, so later presses on rows below this one find their shifted dungeon.
                    MainMenuView.SaveData.Dungeon.RemoveAt(row);
                    _dungeonGrid.RemoveChild(row);
                    _dungeonGrid.Reposition();
                    //番号
                    int num = 0;
                    foreach (Transform c in _dungeonGrid.transform)
                    {
                        num++;
                        Transform nt = c.transform.Find("Label (Num)");
                        if (nt != null)
                        {
                            nt.GetComponent<UILabel>().text = num.ToString();
                        }
                    }
                };
            });

            //ダンジョンの階層一覧を開くイベント
            EventDelegate.Add(dlb.onFloorSelect, () =>
            {
                int row = _dungeonGrid.GetIndex(dlb.transform);
                // A dungeon with no floor list yet gets an alert, and the floor view is not
                // opened.
                if (MainMenuView.SaveData.Dungeon[row].DungeonFloors == null)
                {
                    //未設定時 アラートを表示
                    GALTETOR.DataModels.CommonAlertViewModel.ShowMessageSingle(base.gameObject, _alertView, null, UILocalize.GetLocalizedString("Dungeon_Initial_Create_Notice_Dialog"));
                    return;
                }
                _floorListView.gameObject.SetActive(true);
                _floorListView.SetData(MainMenuView.SaveData.Dungeon[row]);
                // Starts at x 640 so that the tween to 0 over 0.32 s slides it in while the
                // dungeon list moves to -640.
                _floorListView.transform.localPosition = new Vector2(640, 0);
                SimpleHelpManager.PlaySimpleHelp(this, SimpleHelpTypeKey.FloorEdit);
                float duration = 0.32f;
                TweenPosition.Begin(_dungeonListView.gameObject, duration, new Vector2(-640, 0));
                TweenPosition.Begin(_floorListView.gameObject, duration, new Vector2(0, 0));
                // The back handler replaces the one added when the floor list was last opened.
                _floorListView.onBack.Clear();
                EventDelegate.Add(_floorListView.onBack, () =>
                {
                    TweenPosition.Begin(_dungeonListView.gameObject, duration, new Vector2(0, 0));
                    TweenPosition.Begin(_floorListView.gameObject, duration, new Vector2(640, 0));

                });
            });
        }

        // ダンジョン追加
        void AddDungeon()
        {
            // At or above Define.DefaultNumberOfDungeon, adding goes on only when
            // InduceStore.InductionToStore returns true.
            if (MainMenuView.SaveData.Dungeon.Count >= Define.DefaultNumberOfDungeon)
            {
                if (!InduceStore.InductionToStore(this)) {
                    return;
                }
            }

            DungeonEditView dev = this.Create<DungeonEditView>(base.gameObject, _dungeonEditPrefab);
            dev.Create(DungeonModel.Default()); //引数をEmptyなDungeonに
            dev.onFinishEdit += (r) =>
            {
                MainMenuView.SaveData.Dungeon.Add(r);
                // After Add, the new dungeon sits at index Count - 1. With 3 dungeons saved
                // before, it is index 3 and its label shows 4.
                int num = MainMenuView.SaveData.Dungeon.Count;
                SetButtonEvent(r, num - 1);
                // The add button is added to the grid again after the new row.
                _dungeonGrid.AddChild(_addDungeonButton.transform);
            };
        }
    }
}
