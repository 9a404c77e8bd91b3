/*
 * Holds a message event's text: Set writes the command's text into the input, and Text reads the
 * label back.
 */
using UnityEngine;
using GALTETOR.DataModels;

namespace GALTETOR.Views
{
	public class CE_Message : MonoBehaviour {
		[SerializeField] UIInput _textField;
	
		public string Text { get { return this._textField.label.text; } }

		void Start(){

		}

		public void Set(Event_Message cmd){
			this._textField.value = cmd.Text;
		}

	}
}
