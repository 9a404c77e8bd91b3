/*
 * Shows a grid of character or monster graphics, lets the user move a cursor over one, and reports
 * the choice through onCharacterSelected when OK is pressed. SetResourceCharacterType rebuilds the
 * grid and CurrentData in the same order, so a grid position and a CurrentData index name the same
 * graphic. SetCursorPosition must follow it, since it looks the graphic up in CurrentData. Both OK
 * and cancel fade the view out and destroy it.
 */
using GALTETOR.DataModels;
using GALTETOR.Pages;
using System.Linq;
using UnityEngine;

namespace GALTETOR.Views
{
    public class CharacterSelectView : MonoBehaviour
    {
        [SerializeField]
        private UIButton _okButton;

        [SerializeField]
        private UIButton _cancelButton;

        [SerializeField]
        private UISprite _cursorSprite;

        [SerializeField]
        private UIGrid _grid;

        [SerializeField]
        private GameObject _characterItemPrefab;

        [SerializeField]
        private GameObject _alertView;

        /// <summary>
        /// Index into CurrentData of the graphic under the cursor, which Ok passes on.
        /// </summary>
        private int CurrentSelectId;

        private System.Collections.Generic.List<CharacterGraphic> CurrentData;

        public OnCharacterSelected onCharacterSelected;

        public delegate void OnCharacterSelected(CharacterGraphic character);

        private void Start()
        {
            EventDelegate.Add(_cancelButton.onClick, Cancel);
            EventDelegate.Add(_okButton.onClick, Ok);
        }

        private void Ok()
        {
            if (this.onCharacterSelected != null)
            {
	            //ここで渡しているのが変更先の画像
                this.onCharacterSelected(this.CurrentData[this.CurrentSelectId]);
            }
            Close();
        }

        private void Cancel()
        {
            Close();
        }

        private void Close()
        {
            // Fades to transparent over 0.2 seconds and destroys after 0.3 seconds, so the fade
            // ends before the object is removed.
            TweenAlpha.Begin(this.gameObject,0.2f,0);
            Destroy(this.gameObject, 0.3f);
        }

        public void SetCursorPosition(CharacterGraphic character)
        {
            // Takes the first entry whose SpriteKey matches; First throws if none does, so the
            // graphic must be in the loaded list.
            CurrentSelectId = CurrentData.Select((v, i) => new { Index = i, Value = v }).First(item => item.Value.SpriteKey == character.SpriteKey).Index;
            var x = CurrentSelectId % 4;
            // Four columns with row 5 at the top: index 6 gives x = 2, y = 4, which places the
            // cursor at (66, 231).
            var y = 5 - CurrentSelectId / 4;

            SetCursorPosition(x, y);
        }

        private void SetCursorPosition(int x, int y)
        {
            _cursorSprite.transform.localPosition = new Vector2(x*134 - 202, y*134 - 305);
        }

        public void SetResourceCharacterType(ResourceCharacterType type)
        {
            _grid.RemoveAll();

            System.Collections.Generic.List<CharacterGraphic> list = null;

            switch (type)
            {
                case ResourceCharacterType.Character:
                    list = ResourceProvider.DefaultPackageCharacterImage().ToList();
                    break;
                case ResourceCharacterType.Monster:
                    list = ResourceProvider.DefaultPackageMonsterImage().ToList();
                    break;
            }

            for (int i = 0; i < list.Count; i++)
            {
                // Clicking an item only moves the cursor; nothing is reported until OK.
                var e = this.Create<CharacterSelectItemView>(_grid.gameObject, _characterItemPrefab);
                e.SetAtlas(list[i]);

                e.onClickItem = d =>
                {
                    SetCursorPosition(d);
                };
            }

            // Monster pack graphics are appended after this list below, in the same order as their
            // grid items.
            CurrentData = list;

            if (type == ResourceCharacterType.Monster)
            {
                var monsterPack1List = ResourceProvider.MonsterPack1Image().ToList();

                for (int i = 0; i < monsterPack1List.Count; i++)
                {
                    var e = this.Create<CharacterSelectItemView>(_grid.gameObject, _characterItemPrefab);
                    e.SetAtlas(monsterPack1List[i]);
                    e.SetLockInfo(TitlePage.UserProfile.PurchaseMonsterPack1, UILocalize.GetLocalizedString("Monster_Pack") + "1");
                    e.onClickItem = d =>
                    {
	                    // The cursor moves only when RecommendMonsterPack1 returns true; the
	                    // callback it receives rebuilds this monster grid.
	                    if (InduceStore.RecommendMonsterPack1(this.transform.parent.GetComponent<MonoBehaviour>(), () => SetResourceCharacterType(ResourceCharacterType.Monster)))
		                    SetCursorPosition(d);
                    };
                }

                CurrentData.AddRange(monsterPack1List);
            }

            _grid.Reposition();
        }
    }
}
