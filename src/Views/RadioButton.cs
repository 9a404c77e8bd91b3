/*
 * A button whose normal sprite shows its pressed sprite while selected. Awake keeps both original
 * sprites, SetState swaps between them, and the owning group assigns Index.
 */
using UnityEngine;
using GALTETOR.DataModels;

namespace GALTETOR.Views
{
	public class RadioButton : UIButton{

		public bool value;
		string normalSpriteToggle;
		string pressedSpriteToggle;
		public int Index;

		void Awake(){
			normalSpriteToggle = this.normalSprite;
			pressedSpriteToggle = this.pressedSprite;
			value = false;
		}

		protected override void OnClick(){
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
