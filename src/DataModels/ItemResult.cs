using System.Collections.Generic;

namespace GALTETOR.DataModels
{
    /// <summary>
    /// Outcome of using an item; a book gives one per monster it hits, in Target.
    /// </summary>
    public class ItemResult
    {
        public DungeonMonsterModel Target;
        public int Damage;
        public bool IsDeath;
        public bool IsLevelUp;
        public List<string> Messages = new List<string>();
    }
}
