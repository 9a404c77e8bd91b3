/*
 * A picker of dungeon themes: on Start it creates seven item buttons numbered 1 to 7 in a table,
 * each showing the sprite named "dungeontheme" plus its number. Choosing an item or pressing
 * cancel closes the view, and an item choice also passes its number to onItemSelect.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GALTETOR.Views {
    public class DungeonThemeSelectItemView : MonoBehaviour {

        [SerializeField]
        UIButton _btn;

        [SerializeField]
        UISprite _sprite;

        public List<EventDelegate> OnClick {
            get {
                return _btn.onClick;
            }
        }

        public void Set(int n) {
            _sprite.spriteName = "dungeontheme" + n;
        }
    }

    public class DungeonThemeSelectView : MonoBehaviour {

        [SerializeField]
        UITable _table;

        [SerializeField]
        UIButton _cancelButton;

        [SerializeField]
        GameObject _itemPrefab;

        public delegate void OnItemSelect(int select);

        public OnItemSelect onItemSelect;

        void Start() {
            EventDelegate.Add(_cancelButton.onClick, () => {
                this.FadeClose();
            });

            for (var i = 1; i <= 7; i++) {
                // j copies i because the lambda would otherwise capture the single loop variable,
                // and every button would then report 8.
                var j = i;
                var item = this.Create<DungeonThemeSelectItemView>(_table.gameObject, this._itemPrefab);
                item.Set(j);
                EventDelegate.Add(item.OnClick, () => {
                    this.FadeClose();
                    onItemSelect(j);
                });
            }

            this._table.Reposition();
        }
    }
}
