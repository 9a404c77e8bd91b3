using System;

namespace GALTETOR.DataModels
{
    /// <summary>
    /// One scripted event of a floor, the opening or the ending.
    /// </summary>
    public class EventModel
    {
        /// <summary>
        /// Identifies the event; the floor event editor finds events by it and the play data
        /// records it once the event has run.
        /// </summary>
        public Guid Hash = Guid.NewGuid();
        public EventTiming EventTiming;
        public NumberOfExecution NumberOfExecution;
        public Command Command;
    }
}
