/*
 * A button that flips between on and off at each click, showing its pressed sprite as the normal
 * sprite while on. The state changes before the base click runs, so click handlers read the new
 * value.
 */
using UnityEngine;
using GALTETOR.DataModels;

namespace GALTETOR.Views
{
	public class ToggleButton : UIButton{

		public bool value;
		string normalSpriteToggle;
		string pressedSpriteToggle;

		void Awake(){
			normalSpriteToggle = this.normalSprite;
			pressedSpriteToggle = this.pressedSprite;
			value = false;
		}

		protected override void OnClick(){
			value = !value;
			this.SetState(value);
			base.OnClick();
		}

		public void SetState(bool s){
			value = s;
			if(s){
				normalSprite = pressedSpriteToggle;
			}else{
				normalSprite = normalSpriteToggle;
			}
		}
	}
}
