/*
 * Holds a damage amount, a death flag and messages; Messages starts as an empty list.
 */
using System.Collections.Generic;

namespace GALTETOR.DataModels
{
    public class TrapResult
    {
        public int Damage;
        public bool IsDeath;
        public List<string> Messages = new List<string>();
    }
}
