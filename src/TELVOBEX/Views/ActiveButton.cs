/*
 * Swaps a button's sprite between its original name and that name with an "_Active" suffix as the
 * button's press, hover and normal events fire, and resizes the sprite to its pixel size after
 * each swap.
 */
using UnityEngine;

namespace TELVOBEX.Views
{
    public class ActiveButton : MonoBehaviour
    {
        #region Inspector
        
        [SerializeField]
        private UIButton _btn;

        [SerializeField]
        private UISprite _btnSprite;

        string BtnOriginName;
        #endregion
        
        #region Unity Methods
        
        void Start()
        {
            // The base name is read once in Start, and every handler rebuilds the sprite name from
            // it, so any other change to the sprite name is replaced on the next event.
            BtnOriginName = _btnSprite.spriteName;
      
            EventDelegate.Add(_btn.onPressed, () =>
            {
                _btnSprite.spriteName = BtnOriginName + "_Active";
                _btnSprite.MakePixelPerfect();
            });
            
            EventDelegate.Add(_btn.onHover, () =>
            {
                _btnSprite.spriteName = BtnOriginName;
                _btnSprite.MakePixelPerfect();
            });
                     
            EventDelegate.Add(_btn.onNormal, () =>
            {                
                _btnSprite.spriteName = BtnOriginName;
                _btnSprite.MakePixelPerfect();
            });

        }
        #endregion
    }    
}
