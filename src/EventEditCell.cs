/*
 * Shows one event as a row in a list: Set turns an event model into label text, and the four
 * buttons forward to the onEdit, onDelete, onUp and onDown callbacks that the owner assigns. Start
 * wires the buttons once. Edit, up and down call their callback directly, while delete first shows
 * a yes/no alert and calls onDelete only on a yes. MakeBody builds the body text for whichever
 * command kind the event holds, using localized strings and item names from the save data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TELVOBEX.Views;
using GALTETOR.Views;

namespace GALTETOR {
    public class EventEditCell : MonoBehaviour {

        [SerializeField]
        UILabel _executeTimingLabel;

        [SerializeField]
        UILabel _numberOfExecutionLabel;

        [SerializeField]
        UILabel _commandKindLabel;

        [SerializeField]
        UILabel _bodyLabel;

        [SerializeField]
        UIButton _editButton;

        [SerializeField]
        UIButton _deleteButton;

        [SerializeField]
        UIButton _upButton;

        [SerializeField]
        UIButton _downButton;

        [SerializeField]
        GameObject _alertView;

        public delegate void OnEdit();

        public OnEdit onEdit;

        public delegate void OnDelete();

        public OnDelete onDelete;

        public delegate void OnUp();

        public OnUp onUp;

        public delegate void OnDown();

        public OnDown onDown;

        /// <summary>
        /// Label prefixes are fixed: timing gets "* ", the execution count is wrapped in brackets,
        /// and the command kind gets "- ". The body text comes from MakeBody.
        /// </summary>
        public void Set(DataModels.EventModel m) {
            this._executeTimingLabel.text = "* " + DataModels.TextHelper.EventTimingText(m.EventTiming);
            this._numberOfExecutionLabel.text = "[" + DataModels.TextHelper.NumberOfExecuteText(m.NumberOfExecution) + "]";
            this._commandKindLabel.text = "- " + DataModels.TextHelper.EventNameText(m.Command.Name);
            this._bodyLabel.text = this.MakeBody(m.Command);
        }

        /// <summary>
        /// Each callback is null-checked at click time, so a cell whose owner never assigned a
        /// handler ignores that button.
        /// </summary>
        void Start() {
            EventDelegate.Add(_editButton.onClick, () => {
                if (this.onEdit != null) {
                    this.onEdit();
                }
            });

            EventDelegate.Add(_deleteButton.onClick, () => {
                StartCoroutine(this.DeleteIterator());
            });

            EventDelegate.Add(_upButton.onClick, () => {
                if (this.onUp != null) {
                    this.onUp();
                }
            });

            EventDelegate.Add(_downButton.onClick, () => {
                if (this.onDown != null) {
                    this.onDown();
                }
            });
        }

        /// <summary>
        /// The alert is attached to the cell's great-grandparent rather than to the cell, and the
        /// coroutine waits on AwaitResponse before reading Response.
        /// </summary>
        private IEnumerator DeleteIterator() {
            var al = DataModels.CommonAlertViewModel.ShowMessageDouble(this.transform.parent.parent.parent.gameObject,
                this._alertView,
                null,
                UILocalize.GetLocalizedString("Floor_Event_Delete_Notice"));
            yield return al.AwaitResponse();

            // Any answer other than true, or a missing handler, leaves the event untouched.
            if (al.Response == true && this.onDelete != null) {
                this.onDelete();
            }
        }

        /// <summary>
        /// At most one branch matches, since every branch compares the same Name; a kind with no
        /// branch yields the empty string. Talk and Message show their stored text as is.
        /// </summary>
        private string MakeBody(DataModels.Command cmd) {
            var str = string.Empty;
            if (cmd.Name == DataModels.CommandName.Talk) {
                str = cmd.Talk.Text;
            }

            if (cmd.Name == DataModels.CommandName.Message) {
                str = cmd.Message.Text;
            }

            if (cmd.Name == DataModels.CommandName.Picture) {
                str += this.Str("Event_Command_Picture_Operation") + ": ";
                if (cmd.Picture.Operation == DataModels.PictureOperation.Show) {
                    str += this.Str("Event_Command_Picture_Show");
                }

                if (cmd.Picture.Operation == DataModels.PictureOperation.Remove) {
                    str += this.Str("Event_Command_Picture_Remove");
                }
            }

            if (cmd.Name == DataModels.CommandName.Item) {
                // ItemId is used as a position in the save data's item list, not matched against
                // an id field.
                var itemName = MainMenuView.SaveData.Item.ElementAt(cmd.Item.ItemId).Name;
                str = this.Str("Item") + ": " + itemName + "\n";
                str += cmd.Item.Number.ToString() + this.Str("Num") + " ";
                if (cmd.Item.Operation == DataModels.ItemOperation.Increase) {
                    str += this.Str("Event_Body_Item_Increase");
                }

                if (cmd.Item.Operation == DataModels.ItemOperation.Decrease) {
                    str += this.Str("Event_Body_Item_Decrease");
                }
            }

            if (cmd.Name == DataModels.CommandName.Status) {
            }
            if (cmd.Name == DataModels.CommandName.Shop) {
                str = this.Str("Event_Command_Shop_Message") + ":「" + cmd.Shop.Message + "」\n";
                str += this.Str("Event_Command_Shop_Lineup") + ": ";
                var list = new List<string>();
                var lu = MainMenuView.SaveData.Item.Select(x => x.Name);
                // Walks the item list by position and keeps the names whose index appears in
                // LineUpItemIds. Names therefore come out in item-list order, and a repeated id
                // adds its name only once; for items A, B, C and ids [2, 0], the lineup reads "A,
                // C".
                for (var i = 0; i < lu.Count(); i++) {
                    if (cmd.Shop.LineUpItemIds.Any(x => x == i)) {
                        list.Add(lu.ElementAt(i));
                    }
                }

                // Aggregate without a seed throws on an empty sequence, so an empty lineup leaves
                // only the label.
                if (list.Count > 0) {
                    str += list.Aggregate((a, b) => a + ", " + b);
                }
            }
            return str;
        }

        private string Str(string key) {
            return UILocalize.GetLocalizedString(key);
        }
    }
}
