/*
 * Makes the children of this object an exclusive choice. Awake finds the child named RadioButton
 * under each, numbers them in child order and routes their clicks to MemberClick.
 */
using UnityEngine;
using GALTETOR.DataModels;
using System.Collections.Generic;
using System.Linq;

namespace GALTETOR.Views
{
	public class RadioButtonGroup : MonoBehaviour{

		public RadioButton[] Buttons;
		public int Current;
		
		public List<EventDelegate> onSelect = new List<EventDelegate>();
	

		public void Awake(){
			// No button index reaches this sentinel, so the first Set or click always selects and
			// fires onSelect.
			this.Current = 99999;
			RadioButton[] buttons = new RadioButton[this.transform.GetChildCount()];
			int index = 0;
			foreach(Transform t in this.transform){
				Transform radioButton = t.Find("RadioButton");
				RadioButton btn = radioButton.gameObject.GetComponent<RadioButton>();
				btn.Index = index;
				btn.onClick.Add(new EventDelegate(() => {
					MemberClick(btn.Index);
				}));
				buttons[index] = btn;
				index++;
			}
			Buttons = buttons;
		}

		void MemberClick(int index){
			// Choosing the current index again is ignored, so onSelect fires only on a change,
			// including through Set.
			if(this.Current == index){
				return;
			}
			this.Current = index;
			
			foreach(RadioButton b in this.Buttons){
				b.SetState(false);
			}
			this.Buttons[index].SetState(true);
			EventDelegate.Execute(this.onSelect);
		}

		public void Set(int index){
			MemberClick(index);
		}

		

	}
}
