/*
 * Edits the list of events on one floor. Set stores the floor and builds one cell per event. Each
 * cell's edit, delete and move callbacks then change both the table and CurrentModel.FloorEvents.
 * The table's cell order is kept equal to the FloorEvents order, and EditEvent relies on this to
 * find a cell by its event's index. Every event that gets a cell receives a new Guid in Hash,
 * which edits and deletes use to match it.
 */
using System;
using System.Linq;
using GALTETOR.DataModels;
using UnityEngine;

namespace GALTETOR.Views
{
    public class FloorEventEdit : MonoBehaviour
    {
        [SerializeField] private UIButton _doneButton;
        [SerializeField] private UIButton _addButton;
        [SerializeField] private GameObject _addButtonContainer;
        [SerializeField] private UITable _commandsTable;
        [SerializeField] private GameObject _eventCellPrefab;
        [SerializeField] private GameObject _eventEditDialogPrefab;

        public Action backhandler;
        private FloorModel CurrentModel;

        void Start()
        {
            EventDelegate.Add(_doneButton.onClick, () =>
            {
                this.FadeClose();
                if (backhandler != null)
                    backhandler();
            });
        }

        public void Set(FloorModel m)
        {
            CurrentModel = m;
            Create(m.FloorEvents);
        }

        private void Create(System.Collections.Generic.List<EventModel> events)
        {
            foreach (var e in events)
            {
                CreateCell(e);
            }

            EventDelegate.Add(_addButton.onClick, AddEvent);
            // AddChild on the add-button container follows the cells here and again after each add
            // or delete, keeping it after the events in the table.
            _commandsTable.AddChild(_addButtonContainer.transform);
            _commandsTable.Reposition();
        }

        void CreateCell(EventModel e)
        {
            var ec = _commandsTable.Create<EventEditCell>(_eventCellPrefab);
            ec.Set(e);
            // A fresh Guid per cell lets EditEvent and DeleteEvent find the event by Hash when the
            // dialog hands it back.
            e.Hash = Guid.NewGuid();

            ec.onEdit = () => EditEvent(e);
            ec.onDelete = () =>
            {
                // The cell is destroyed and the container re-appended first. After that every
                // event with this Hash is dropped from the model.
                Destroy(ec.gameObject);
                _commandsTable.AddChild(_addButtonContainer.transform);
                _commandsTable.Reposition();
                DeleteEvent(e);
            };
            ec.onUp = () =>
            {
                // The position is found by reference, not by Hash. For example, an event at index
                // 2 is reinserted at 1, and the loop re-parents the children in order with
                // children 1 and 2 exchanged. At index 0 nothing happens.
                var index = CurrentModel.FloorEvents.Select((item, i) => new { Index = i, Value = item }).First(item => item.Value == e).Index;
                if (index > 0)
                {
                    CurrentModel.FloorEvents.Remove(e);
                    CurrentModel.FloorEvents.Insert(index -1 , e);
                    var children = _commandsTable.GetChildList();
                    for (int i = 0; i < children.Count; i++)
                    {
                        if (i == index-1)
                        {
                            children.ElementAt(index).parent = _commandsTable.transform;
                        }
                        else if (i == index)
                        {
                            children.ElementAt(index - 1).parent = _commandsTable.transform;
                        }
                        else
                        {
                            children.ElementAt(i).parent = _commandsTable.transform;
                        }
                    }
                    _commandsTable.Reposition();
                }
            };
            ec.onDown = () =>
            {
                var index = CurrentModel.FloorEvents.Select((item, i) => new { Index = i, Value = item }).First(item => item.Value == e).Index;
                // The last event does nothing. Otherwise the event at index i moves to i+1, and
                // children i and i+1 trade places in the re-parenting pass.
                if (index < CurrentModel.FloorEvents.Count - 1)
                {
                    CurrentModel.FloorEvents.Remove(e);
                    CurrentModel.FloorEvents.Insert(index + 1, e);
                    var children = _commandsTable.GetChildList();
                    for (int i = 0; i < children.Count; i++)
                    {
                        if (i == index + 1)
                        {
                            children.ElementAt(index).parent = _commandsTable.transform;
                        }
                        else if (i == index)
                        {
                            children.ElementAt(index + 1).parent = _commandsTable.transform;
                        }
                        else
                        {
                            children.ElementAt(i).parent = _commandsTable.transform;
                        }
                    }
                    _commandsTable.Reposition();
                }
            };
        }

        void AddEvent()
        {
            var dialog = this.Create<EventEditDialog>(_eventEditDialogPrefab);
            // A new event starts as a talk command fired on entering the floor. It reaches
            // FloorEvents only through onFinishEdit.
            var sample = new Command() {Talk = new Event_Talk()};
            var newModel = new EventModel()
            {
                EventTiming = EventTiming.EnterFloor,
                Command = sample
            };
            dialog.Set(newModel);
            dialog.onFinishEdit += x =>
            {
                // CreateCell gives the event its Hash before it is appended to FloorEvents, so the
                // new cell lines up with the new last list entry.
                CreateCell(x);
                _commandsTable.AddChild(_addButtonContainer.transform);
                _commandsTable.Reposition();
                CurrentModel.FloorEvents.Add(x);
            };
        }

        void EditEvent(EventModel model)
        {
            var dialog = this.Create<EventEditDialog>(_eventEditDialogPrefab);
            dialog.Set(model);
            dialog.onFinishEdit += x =>
            {
                // The cell is fetched at the event's list index, relying on the table children and
                // FloorEvents sharing one order. x must keep the Hash set in CreateCell.
                var found = CurrentModel.FloorEvents.FindIndex(v => v.Hash == x.Hash);
                var ec = _commandsTable.GetChild(found).GetComponent<EventEditCell>();
                ec.Set(x);
            };
        }

        void DeleteEvent(EventModel model)
        {
            CurrentModel.FloorEvents.RemoveAll(v => v.Hash == model.Hash);
        }
    }
}
