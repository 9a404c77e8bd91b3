using System.Collections.Generic;

namespace GALTETOR.DataModels
{
    /// <summary>
    /// What an event does. Name chooses which of the payloads is used. Every payload exists from
    /// the start, because the event editor opens the editor of any kind on the payload it finds.
    /// </summary>
    public class Command
    {
        public CommandName Name;
        public Event_Talk Talk = new Event_Talk();
        public Event_Message Message = new Event_Message();
        public Event_Picture Picture = new Event_Picture();
        public Event_Item Item = new Event_Item();
        public Event_Status Status = new Event_Status();
        public Event_Shop Shop = new Event_Shop();
    }

    /// <summary>
    /// A line spoken beside the face sprite "face" + FaceId (two digits).
    /// </summary>
    public class Event_Talk
    {
        public string Text;
        public int FaceId;
        public FaceSide FaceSide;
    }

    public class Event_Message
    {
        public string Text;
    }

    /// <summary>
    /// ImageBase64 holds a PNG.
    /// </summary>
    public class Event_Picture
    {
        public PictureOperation Operation;
        public string ImageBase64;
    }

    /// <summary>
    /// ItemId is the position in the project's item list.
    /// </summary>
    public class Event_Item
    {
        public int ItemId;
        public int Number;
        public ItemOperation Operation;
    }

    public class Event_Status
    {
        public StatusOparation Operation;
        public Parameter Parameter;
        public ParameterOperation ParamOperation;
        public int ParameterValue;
    }

    public class Event_Shop
    {
        public string Message;
        public List<int> LineUpItemIds = new List<int>();
        public int FaceId;
    }
}
