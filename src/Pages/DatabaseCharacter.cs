/*
 * Edits one CharacterModel through text inputs. SetCharacter stores the model and writes its name,
 * stats and graphic into the widgets, and each input's onChange handler parses the text back into
 * the stored model. The inventory input instead writes to
 * MainMenuView.SaveData.System.MaxInventory. The graphic button opens a CharacterSelectView and
 * applies the picked graphic to both the model and the sprite.
 */
using GALTETOR.DataModels;
using GALTETOR.Views;
using UnityEngine;

namespace GALTETOR.Pages
{
    public class DatabaseCharacter : MonoBehaviour
    {
        [SerializeField]
        private UIInput _nameInput;

        [SerializeField]
        private UIButton _setGraphicButton;

        [SerializeField]
        private UISprite _characterSprite;

        [SerializeField]
        private GameObject _characterSelectPrefab;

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
        private UIInput _inventoryInput;

        /// <summary>
        /// Set only by SetCharacter; every input handler and CharacterSelect dereference it, so
        /// SetCharacter must run before they fire.
        /// </summary>
        private CharacterModel CurrentModel;

        void Start()
        {
            EventDelegate.Add(_nameInput.onChange, () => CurrentModel.Name = _nameInput.Text);
            EventDelegate.Add(_hpInput.onChange, () =>
            {
                // An empty field is skipped, so clearing the box keeps the previous stat instead
                // of parsing an empty string.
                if (_hpInput.Text.Length > 0)
                    CurrentModel.HpMax = int.Parse(_hpInput.Text);
            });
            EventDelegate.Add(_atkInput.onChange,() =>
            {
                if (_atkInput.Text.Length > 0)
                    CurrentModel.Atk = int.Parse(_atkInput.Text);
            });
            EventDelegate.Add(_defInput.onChange,() =>
            {
                if (_defInput.Text.Length > 0)
                    CurrentModel.Def = int.Parse(_defInput.Text);
            });
            EventDelegate.Add(_agiInput.onChange,() =>
            {
                if (_agiInput.Text.Length > 0)
                    CurrentModel.Agi = int.Parse(_agiInput.Text);
            });
            EventDelegate.Add(_wisInput.onChange,() =>
            {
                if (_wisInput.Text.Length > 0)
                    CurrentModel.Wis = int.Parse(_wisInput.Text);
            });
            EventDelegate.Add(_inventoryInput.onChange,() =>
            {
                if (_inventoryInput.Text.Length > 0)
                    MainMenuView.SaveData.System.MaxInventory = int.Parse(_inventoryInput.Text);
            });

            EventDelegate.Add(_setGraphicButton.onClick, CharacterSelect);
        }

        public void SetCharacter(CharacterModel m)
        {
            CurrentModel = m;
            _nameInput.Text = m.Name;
            _hpInput.Text = m.HpMax.ToString();
            _atkInput.Text = m.Atk.ToString();
            _defInput.Text = m.Def.ToString();
            _agiInput.Text = m.Agi.ToString();
            _wisInput.Text = m.Wis.ToString();
            // Shows the save data's inventory limit rather than a value from m, so it is the same
            // whichever character is passed.
            _inventoryInput.Text = MainMenuView.SaveData.System.MaxInventory.ToString();
            _characterSprite.SetAtlas(m.Graphic);
        }

        private void CharacterSelect()
        {
            var selectView = this.Create<CharacterSelectView>(_characterSelectPrefab);
            // The character list must be loaded before SetCursorPosition, because that lookup
            // searches the list this call builds.
            selectView.SetResourceCharacterType(ResourceCharacterType.Character);
            selectView.SetCursorPosition(CurrentModel.Graphic);
            // Assigning replaces any earlier handler; the view invokes it only when OK is pressed,
            // so cancelling leaves the graphic unchanged.
            selectView.onCharacterSelected = x =>
            {
                CurrentModel.Graphic = x;
                _characterSprite.SetAtlas(x);
            };
        }
    }
}
