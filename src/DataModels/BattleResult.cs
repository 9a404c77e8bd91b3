using System.Collections.Generic;

namespace GALTETOR.DataModels
{
    /// <summary>
    /// Outcome of the hero hitting a monster, with the lines for the message window.
    /// </summary>
    public class BattleResult
    {
        public int Damage;
        public bool Miss;
        public bool IsDeath;
        public bool IsLevelUp;
        public List<string> Messages = new List<string>();
    }
}
