/*
 * Edits one event: Set takes the model, shows its timing, command kind and execution count on
 * three buttons, and builds the editor panel for its command kind. Timing and execution count are
 * chosen from pickers and written straight into the model. The command fields live in a per-kind
 * editor, and readEdit holds a closure that copies that editor's values back into the model. Done
 * runs readEdit, hands the model to onFinishEdit and closes, while Cancel only closes. Set must
 * run before any input is clicked, because the picker handlers read CurrentModel and
 * CommandLineups.
 */
using TELVOBEX.Views;
using UnityEngine;

namespace GALTETOR.Views {
    public class EventEditDialog : MonoBehaviour {

        /// <summary>
        /// Both setters only forward the flag to the input's SetState; there is no getter.
        /// </summary>
        public bool DontEditTiming {
            set {
                this._timingInput.SetState(value);
            }
        }

        public bool DontEditNumberOfExecution {
            set {
                this._numberOfExecutionInput.SetState(value);
            }
        }

        [SerializeField]
        UIButton _doneButton;

        [SerializeField]
        UIButton _cancelButton;

        [SerializeField]
        ButtonWithLabel _timingInput;

        [SerializeField]
        ButtonWithLabel _commandKindInput;

        [SerializeField]
        ButtonWithLabel _numberOfExecutionInput;

        [SerializeField]
        GameObject _commandContainer;

        [SerializeField]
        GameObject _picker;

        [SerializeField]
        private GameObject _ceTalkPrefab;

        [SerializeField]
        private GameObject _ceMessagePrefab;

        [SerializeField]
        private GameObject _cePicturePrefab;

        [SerializeField]
        private GameObject _ceItemPrefab;

        [SerializeField]
        private GameObject _ceStatusPrefab;

        [SerializeField]
        private GameObject _ceShopPrefab;

        /// <summary>
        /// Holds the model passed to Set; the pickers and readEdit write into it.
        /// </summary>
        private DataModels.EventModel CurrentModel;

        /// <summary>
        /// Nullable, so the first CreateCommandEdit call never matches and always builds an editor.
        /// </summary>
        private DataModels.CommandName? CurrentCommandName;

        /// <summary>
        /// Filled by Set from EventCommandTexts and used as the lines of the command kind picker.
        /// </summary>
        public string[] CommandLineups;

        public delegate void OnFinishEdit(DataModels.EventModel Models);

        public OnFinishEdit onFinishEdit;

        public delegate void ReadEdit();

        public ReadEdit readEdit;

        /// <summary>
        /// readEdit must run first so the open editor's values reach the model before onFinishEdit
        /// sees it.
        /// </summary>
        void Done() {
            if (this.readEdit != null) {
                this.readEdit();
            }

            if (this.onFinishEdit != null) {
                this.onFinishEdit(CurrentModel);
            }

            this.Close();
        }

        /// <summary>
        /// Nothing is copied from the command editor here, but any timing and execution-count
        /// choices were already written into CurrentModel by the pickers.
        /// </summary>
        void Cancel() {
            this.Close();
        }

        void Close() {
            this.FadeClose();
        }

        void Start() {
            EventDelegate.Add(_doneButton.onClick, Done);
            EventDelegate.Add(_cancelButton.onClick, Cancel);

            EventDelegate.Add(_timingInput.OnClick, () => {
                var lineups = DataModels.TextHelper.EventTimingTexts();
                var picker = Picker.MakePickerModel(lineups, this.gameObject, this._picker);
                // The enum value is used as the picker position, and the chosen index is cast back
                // to the enum. The text list's order must therefore match the enum's values: index
                // 2 means enum value 2.
                picker.SetPosition((int)this.CurrentModel.EventTiming);
                picker.onSelected = (r, i) => {
                    this._timingInput.SetText(r);
                    this.CurrentModel.EventTiming = (DataModels.EventTiming)i;
                };
            });

            EventDelegate.Add(_commandKindInput.OnClick, () => {
                var picker = Picker.MakePickerModel(this.CommandLineups, this.gameObject, this._picker);
                picker.SetPosition((int)this.CurrentCommandName);
                // The picked index goes through EventCommandNames to get a command kind.
                picker.onSelected = (r, i) => {
                    this._commandKindInput.SetText(r);
                    this.CreateCommandEdit(DataModels.TextHelper.EventCommandNames(i));
                };
            });

            EventDelegate.Add(_numberOfExecutionInput.OnClick, () => {
                var lineups = DataModels.TextHelper.NumberOfExecuteTexts();
                var picker = Picker.MakePickerModel(lineups, this.gameObject, this._picker);
                picker.SetPosition((int)this.CurrentModel.NumberOfExecution);
                picker.onSelected = (r, i) => {
                    this._numberOfExecutionInput.SetText(r);
                    this.CurrentModel.NumberOfExecution = (DataModels.NumberOfExecution)i;
                };
            });
        }

        /// <summary>
        /// The command editor is built before the button texts are set. CommandLineups is filled
        /// last and is only read when the kind button is clicked.
        /// </summary>
        public void Set(DataModels.EventModel m) {
            this.CurrentModel = m;
            this.CreateCommandEdit(m.Command.Name);
            this._timingInput.SetText(DataModels.TextHelper.EventTimingText(m.EventTiming));
            this._commandKindInput.SetText(DataModels.TextHelper.EventNameText(m.Command.Name));
            this._numberOfExecutionInput.SetText(DataModels.TextHelper.NumberOfExecuteText(m.NumberOfExecution));

            this.CommandLineups = DataModels.TextHelper.EventCommandTexts();
        }

        void CreateCommandEdit(DataModels.CommandName commandName) {
            // Re-selecting the current kind returns early, so the editor is not rebuilt and its
            // unsaved input survives.
            if (commandName == this.CurrentCommandName) {
                return;
            }

            this.CurrentCommandName = commandName;
            // Saves the outgoing editor into the model before that editor is destroyed, so
            // switching from Talk to Message and back restores the typed Talk text through ce.Set.
            // It also sets Command.Name to the outgoing kind.
            if (this.readEdit != null) {
                this.readEdit();
            }

            // Clears every child of the container so that only the new kind's editor remains.
            foreach (Transform t in this._commandContainer.transform) {
                Destroy(t.gameObject);
            }

            if (commandName == DataModels.CommandName.Talk) {
                var ce = this.Create<CE_Talk>(this._commandContainer, this._ceTalkPrefab);
                ce.Set(this.CurrentModel.Command.Talk);
                // Each kind replaces readEdit with a closure over its own editor. The model's Name
                // changes to this kind only when that closure runs, on Done or on the next kind
                // switch.
                this.readEdit = () => {
                    this.CurrentModel.Command.Talk = new DataModels.Event_Talk {
                        Text = ce.Text,
                        FaceId = ce.FaceId,
                        FaceSide = ce.FaceSide
                    };
                    this.CurrentModel.Command.Name = DataModels.CommandName.Talk;
                };
            }

            if (commandName == DataModels.CommandName.Message) {
                var ce = this.Create<CE_Message>(this._commandContainer, this._ceMessagePrefab);
                ce.Set(this.CurrentModel.Command.Message);
                this.readEdit = () => {
                    this.CurrentModel.Command.Message = new DataModels.Event_Message {
                        Text = ce.Text,
                    };
                    this.CurrentModel.Command.Name = DataModels.CommandName.Message;
                };
            }

            if (commandName == DataModels.CommandName.Picture) {
                var ce = this.Create<CE_Picture>(this._commandContainer, this._cePicturePrefab);
                ce.Set(this.CurrentModel.Command.Picture);
                this.readEdit = () => {
                    this.CurrentModel.Command.Picture = new DataModels.Event_Picture {
                        Operation = ce.Operation,
                        ImageBase64 = ce.ImageBase64,
                    };
                    this.CurrentModel.Command.Name = DataModels.CommandName.Picture;
                };
            }

            if (commandName == DataModels.CommandName.Item) {
                var ce = this.Create<CE_Item>(this._commandContainer, this._ceItemPrefab);
                ce.Set(this.CurrentModel.Command.Item);
                this.readEdit = () => {
                    this.CurrentModel.Command.Item = new DataModels.Event_Item {
                        ItemId = ce.ItemId,
                        Number = ce.Number,
                        Operation = ce.ItemOperation,
                    };
                    this.CurrentModel.Command.Name = DataModels.CommandName.Item;
                };
            }

            if (commandName == DataModels.CommandName.Status) {
                var ce = this.Create<CE_Status>(this._commandContainer, this._ceStatusPrefab);
                ce.Set(this.CurrentModel.Command.Status);
                this.readEdit = () => {
                    this.CurrentModel.Command.Status = new DataModels.Event_Status {
                        Operation = ce.Operation,
                        Parameter = ce.Parameter,
                        ParameterValue = ce.ParameterValue,
                        ParamOperation = ce.ParamOperation
                    };
                    this.CurrentModel.Command.Name = DataModels.CommandName.Status;
                };
            }

            if (commandName == DataModels.CommandName.Shop) {
                var ce = this.Create<CE_Shop>(this._commandContainer, this._ceShopPrefab);
                ce.Set(this.CurrentModel.Command.Shop);
                this.readEdit = () => {
                    this.CurrentModel.Command.Shop = new DataModels.Event_Shop {
                        Message = ce.Message,
                        FaceId = ce.FaceId,
                        LineUpItemIds = ce.LineUpItemIds
                    };
                    this.CurrentModel.Command.Name = DataModels.CommandName.Shop;
                };
            }
        }
    }
}
