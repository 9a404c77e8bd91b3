/*
 * Provides a tappable cell with a label and text; in Awake its OnClick list is replaced by the tap
 * button's list, so callbacks added afterward fire on tap.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GALTETOR.Views
{
    public class CommonCell : MonoBehaviour
    {
        #region Inspector

        [SerializeField]
        private UILabel _label;

        [SerializeField]
        private UIButton _cellTapButton;

        string _text;

        #endregion

        #region Properties

        public List<EventDelegate> OnClick = new List<EventDelegate>();

        public UILabel Label
        {
            get { return _label; }
        }

        public string Text
        {
            // Returns the last value set through this property, not the label's current text, so
            // edits made directly through Label are not reflected here.
            get { return _text; }
            set
            {
                _text = value;
                _label.text = value;
            }
        }

        #endregion

        #region Unity Methods

        void Awake()
        {
            OnClick = _cellTapButton.onClick;
        }
        #endregion
    }
}
