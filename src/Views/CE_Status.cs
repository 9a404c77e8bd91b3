/*
 * Edits a status event. A radio group picks the operation. For the Parameter operation, a
 * parameter picker, a value input and an increase/decrease picker become active. Each picker
 * writes its row index back as an enum cast, so picker rows must follow enum order. Set applies
 * the command's operation first, and FieldControl then enables or disables the parameter controls
 * to match.
 */
using UnityEngine;
using GALTETOR.DataModels;

namespace GALTETOR.Views
{
	public class CE_Status : MonoBehaviour{
		[SerializeField] RadioButtonGroup _operationSelect;
		[SerializeField] ButtonWithLabel _paramSelect;
		[SerializeField] UIInputCustom _paramValueInput;
		[SerializeField] ButtonWithLabel _paramOperationBtn;
		[SerializeField] GameObject _picker;
		public StatusOparation Operation{
			get{
				return (StatusOparation)this._operationSelect.Current;
			}
		}
		
		private Parameter _parameter;
		public Parameter Parameter { get { return this._parameter;} }
		/// <summary>
		/// A null text becomes 0, but empty or non-numeric text makes int.Parse throw.
		/// </summary>
		public int ParameterValue { get { return int.Parse(this._paramValueInput.Text ?? "0");} } 
		private ParameterOperation _paramOperation;
		public ParameterOperation ParamOperation { get { return this._paramOperation; } }
		public int StateId { get; private set; }

		private StateOperation _stateOperation;
		public StateOperation StateOperation { get { return this._stateOperation; } }
		
		string[] _paramTexts = TextHelper.ParameterTexts();

		/// <summary>
		/// Row order is increase then decrease, matching the ParameterOperation values the picker
		/// casts its index to.
		/// </summary>
		string[] _paramOpeTexts = { UILocalize.GetLocalizedString("Event_Command_Status_Parameter_Increase"), UILocalize.GetLocalizedString("Event_Command_Status_Parameter_Decrease") };
		string[] _statusOpeTexts = { UILocalize.GetLocalizedString("Event_Command_Status_Cause"), UILocalize.GetLocalizedString("Event_Command_Status_Release")};

		void Start(){
			this._paramSelect.OnClick.Add(new EventDelegate(() =>{
				var picker = Picker.MakePickerModel(this._paramTexts, this.gameObject, this._picker);
				picker.SetPosition((int)this._parameter);
				picker.onSelected = delegate(string r, int i){
					this._paramSelect.SetText(r);
					this._parameter = (Parameter)i;
				};
			}));
			this._paramOperationBtn.OnClick.Add(new EventDelegate(() =>{

				var picker = Picker.MakePickerModel(this._paramOpeTexts, this.gameObject, this._picker);
				picker.SetPosition((int)this._paramOperation);
				picker.onSelected = delegate(string r, int i){
					this._paramOperationBtn.SetText(r);
					this._paramOperation = (ParameterOperation)i;
				};

			}));
			this._operationSelect.onSelect.Add(new EventDelegate(this.FieldControl));
		}
		public void Set(Event_Status cmd){
			this._operationSelect.Set((int)cmd.Operation);
			// Called directly as well, because the group's Set skips onSelect when the operation
			// is already current.
			this.FieldControl();
			
			// Parameter and operation serve as indices into the text arrays, so a value outside
			// them throws.
			this._paramSelect.SetText(this._paramTexts[(int)cmd.Parameter]);
			this._paramValueInput.Text = cmd.ParameterValue.ToString();
			this._paramOperationBtn.SetText(this._paramOpeTexts[(int)cmd.ParamOperation]);
		

			this._parameter = cmd.Parameter;
			this._paramOperation = cmd.ParamOperation;
		}

		/// <summary>
		/// All three parameter controls start disabled. Only the Parameter operation turns them
		/// back on; Heal and any other value leave them off.
		/// </summary>
		void FieldControl(){
			this._paramSelect.SetState(false);
			this._paramValueInput.SetState(false);
			this._paramOperationBtn.SetState(false);
			switch((StatusOparation)this._operationSelect.Current){
			case StatusOparation.Heal:
				break;
			case StatusOparation.Parameter:
				this._paramSelect.SetState(true);
				this._paramValueInput.SetState(true);
				this._paramOperationBtn.SetState(true);
				break;
			}
		}
	}
}
