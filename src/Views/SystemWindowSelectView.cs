/*
 * Offers four system-window buttons that report choices 0 to 3 through onSelect and then fade the
 * view out. The cancel button fades it out without reporting a choice.
 */
using UnityEngine;

namespace GALTETOR.Views
{
    public class SystemWindowSelectView : MonoBehaviour
    {
        [SerializeField]
        private UIButton _cancelButton;
        [SerializeField]
        private UIButton _system1Button;
        [SerializeField]
        private UIButton _system2Button;
        [SerializeField]
        private UIButton _system3Button;
        [SerializeField]
        private UIButton _system4Button;

        public delegate void OnSelect(int num);
        public OnSelect onSelect;

        void Start()
        {
            EventDelegate.Add(_cancelButton.onClick, Close);
            EventDelegate.Add(_system1Button.onClick, () => { Select(0); });
            EventDelegate.Add(_system2Button.onClick, () => { Select(1); });
            EventDelegate.Add(_system3Button.onClick, () => { Select(2); });
            EventDelegate.Add(_system4Button.onClick, () => { Select(3); });
        }

        /// <summary>
        /// onSelect runs before the fade starts, so a listener receives the choice while the view
        /// is still fully visible.
        /// </summary>
        void Select(int num) {
            if( onSelect != null)
            {
                onSelect(num);
            }            
            Close();
        }

        void Close()
        {
            TweenAlpha.Begin(gameObject, 0.2f, 0);          
        }

    }
}
