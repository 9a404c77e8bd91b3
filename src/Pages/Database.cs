/*
 * Hosts the database editor page: four tab buttons each hide every editor panel, show one and load
 * it with data. A close button fades the page out and runs the onClose delegates. Start binds all
 * buttons, loads the character editor from MainMenuView.SaveData and then shows the Database
 * simple help. SwitchEdit keeps at most one of the four panels active.
 */
using System.Collections.Generic;
using GALTETOR.Views;
using UnityEngine;

namespace GALTETOR.Pages
{
    public class Database : MonoBehaviour
    {
        [SerializeField]
        private UIButton _closeButton;

        [SerializeField]
        private UIButton _characterButton;

        [SerializeField]
        private UIButton _itemButton;

        [SerializeField]
        private UIButton _monsterButton;

        [SerializeField]
        private UIButton _systemButton;

        [SerializeField]
        private DatabaseCharacter _databaseCharacter;

        [SerializeField]
        private DatabaseItem _databaseItem;

        [SerializeField]
        private DatabaseMonster _databaseMonster;

        [SerializeField]
        private DatabaseSystem _databaseSystem;

        /// <summary>
        /// Callers can add to this public list; it is handed to FadeClose when the close button is
        /// clicked.
        /// </summary>
        public List<EventDelegate> onClose = new List<EventDelegate>();


        void Start()
        {
            EventDelegate.Add(_closeButton.onClick,() => this.FadeClose(onClose));
            EventDelegate.Add(_characterButton.onClick, () =>
            {
                SwitchEdit(DB.Character);
                _databaseCharacter.SetCharacter(MainMenuView.SaveData.Character);
            });

            EventDelegate.Add(_itemButton.onClick, () =>
            {
                SwitchEdit(DB.Item);
                // Item and monster editors always open on index 0, while the character and system
                // editors load what MainMenuView.SaveData holds.
                _databaseItem.SetItem(0);
            });

            EventDelegate.Add(_monsterButton.onClick, () =>
            {
                SwitchEdit(DB.Monster);
                _databaseMonster.SetMonster(0);
            });

            EventDelegate.Add(_systemButton.onClick, () =>
            {
                SwitchEdit(DB.System);
                _databaseSystem.SetSystem(MainMenuView.SaveData.System);
            });

            // Fills the character editor once at start without calling SwitchEdit, so which panel
            // shows first depends on each panel's initial active state.
            _databaseCharacter.SetCharacter(MainMenuView.SaveData.Character);
            SimpleHelpManager.PlaySimpleHelp(this, SimpleHelpTypeKey.Database);
        }

        private void SwitchEdit(DB d)
        {
            // Every panel is deactivated first, so no more than one stays active; a DB value
            // outside the four cases leaves all of them hidden.
            _databaseCharacter.gameObject.SetActive(false);
            _databaseItem.gameObject.SetActive(false);
            _databaseMonster.gameObject.SetActive(false);
            _databaseSystem.gameObject.SetActive(false);

            switch (d)
            {
                case DB.Character:
                    _databaseCharacter.gameObject.SetActive(true);
                    break;
                case DB.Item:
                    _databaseItem.gameObject.SetActive(true);
                    break;
                case DB.Monster:
                    _databaseMonster.gameObject.SetActive(true);
                    break;
                case DB.System:
                    _databaseSystem.gameObject.SetActive(true);
                    break;
            }
        }
    }
}
