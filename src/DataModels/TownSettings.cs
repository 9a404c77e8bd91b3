using System;
using System.Collections.Generic;

namespace GALTETOR.DataModels
{
    /// <summary>
    /// FaceId picks the sprite "face" + FaceId (two digits) shown beside Message.
    /// </summary>
    [Serializable]
    public class ShopSettings
    {
        public bool Available;
        public string Message;
        public List<int> LineUpItemIds;
        public int FaceId;
    }

    [Serializable]
    public class BlacksmithSettings
    {
        public bool Available;
        public string Message;
        public int ExercisePrice;
        public int SynthesisPrice;
        public int CursePrice;
        public int FaceId;
    }

    [Serializable]
    public class StorageSettings
    {
        public bool Available;
        public string Message;
        /// <summary>
        /// How many items the storage holds.
        /// </summary>
        public int Number;
        public int FaceId;
    }
}
