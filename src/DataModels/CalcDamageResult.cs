/*
 * Holds one attack outcome: the damage and the critical and miss flags, fixed by the constructor
 * since the setters are private.
 */
namespace GALTETOR.DataModels
{
    public class CalcDamageResult
    {
        public CalcDamageResult(int damage, bool critical, bool miss)
        {
            Damage = damage;
            Critical = critical;
            Miss = miss;
        }

        public int Damage { get; private set; }
        public bool Critical { get; private set; }
        public bool Miss { get; private set; }
    }

}
