/*
 * Wraps an input and its background button so both can be enabled or disabled together, and
 * exposes the input label's text.
 */
using System.Collections.Generic;
using UnityEngine;
using GALTETOR;

namespace GALTETOR.Views{
	public class UIInputCustom : MonoBehaviour {

		[SerializeField] UIInput _input;
		[SerializeField] UIButton _rectSprite;
		public List<EventDelegate> onChange;

		void Awake(){
			// After Awake, onChange is the input's own listener list, so handlers added here are
			// the input's handlers.
			this.onChange = this._input.onChange;
		}

		public string Text {
			set {
				this._input.label.text = value;
			}
			get {
				return this._input.label.text;
			}
		}

		public void SetState(bool s){
			if(s){
				this._input.enabled = true;
				this._rectSprite.enabled = true;
				this._rectSprite.SetState(UIButtonColor.State.Normal, true);
			}else{
				this._input.enabled = false;
				this._rectSprite.enabled = false;
				this._rectSprite.SetState(UIButtonColor.State.Disabled, true);
			}
		}

	}



}
