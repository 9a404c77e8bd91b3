/*
 * Shows one floor row labelled with its one-based number and name, starred for manual floors.
 * Clicks on its map and detail buttons are forwarded to the listeners in onMapSelect and
 * onDetailSelect.
 */
using System.Collections.Generic;
using GALTETOR.DataModels;
using UnityEngine;

namespace GALTETOR.Views
{
    public class FloorListButton : MonoBehaviour
    {
        [SerializeField] private UILabel _nameLabel;
        [SerializeField] private UIButton _floorMapButton;
        [SerializeField] private UIButton _floorDetailButton;

        public List<EventDelegate> onMapSelect = new List<EventDelegate>();
        public List<EventDelegate> onDetailSelect = new List<EventDelegate>();

        public void SetData(string name, int index, FloorMakeMode mode)
        {
            // Index 0 with the name B gives "1:B", and in Manual mode this becomes "★1:B".
            _nameLabel.text = (index +1).ToString() + ":" + name;
            if (mode == FloorMakeMode.Manual)
                _nameLabel.text = "★" + _nameLabel.text;
        }

        public void Start()
        {
            EventDelegate.Add(_floorMapButton.onClick, () => EventDelegate.Execute(onMapSelect));
            EventDelegate.Add(_floorDetailButton.onClick, () => EventDelegate.Execute(onDetailSelect));
        }
    }
}
