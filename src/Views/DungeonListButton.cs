/*
 * A list row for one dungeon: SetData shows the dungeon's name and a caller-supplied number. Start
 * makes the two buttons run the onSelect and onFloorSelect delegate lists.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GALTETOR.Views {
    public class DungeonListButton : MonoBehaviour {

        [SerializeField]
        UILabel _nameLabel;

        [SerializeField]
        UILabel _numberLabel;

        [SerializeField]
        UIButton _dungeonButton;

        [SerializeField]
        UIButton _floorButton;

        public List<EventDelegate> onSelect = new List<EventDelegate>();

        public List<EventDelegate> onFloorSelect = new List<EventDelegate>();

        void Start() {
            EventDelegate.Add(_dungeonButton.onClick, () => {
                EventDelegate.Execute(this.onSelect);
            });
            EventDelegate.Add(_floorButton.onClick, () => {
                EventDelegate.Execute(this.onFloorSelect);
            });
        }

        /// <summary>
        /// num is shown exactly as given; the row does not compute it.
        /// </summary>
        public void SetData(DataModels.DungeonModel d, int num) {
            _nameLabel.text = d.DungeonName;
            _numberLabel.text = num.ToString();
        }
    }
}
