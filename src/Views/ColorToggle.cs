/*
 * Makes a button that flips a bool on each click and lets callers choose between a white and a
 * light grey default tint.
 */
using UnityEngine;

namespace GALTETOR.Views
{
    /// <summary>
    /// トグルボタンの色を変更する
    /// </summary>
    public class ColorToggle : UIButton
    {
		#region Inspector 参照

        public bool value;

        Color normalColorToggle;
        Color pressedColorToggle;		
		#endregion


		#region Unity MonoBehaviour
		void Awake()
        {
            // 色の初期化
            normalColorToggle = new Color(1f, 1f, 1f, 1f);
            pressedColorToggle = new Color(0.8f, 0.8f, 0.8f, 1f);
            value = false;
        }
		#endregion
		
		#region Protected Methods
        protected override void OnClick()
        {
            base.OnClick();
            // Flipped after base.OnClick; SetState does not read this value, so the tint changes
            // only when a caller calls SetState.
            value =!value;
        }
		#endregion
        
        #region Public Methods
        public void SetState(bool s)
        {
            if(s)
            {
                defaultColor = pressedColorToggle;
            }
            else
            {
                defaultColor = normalColorToggle;
            }
        }
        #endregion
    }
}
