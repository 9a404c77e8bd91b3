using System;
using System.Collections.Generic;

namespace GALTETOR.DataModels
{
    /// <summary>
    /// The hero's base stats, experience and equipment slots during play. Equipment bonuses are
    /// not included here; Calculate adds them. A slot whose id matches no inventory item is empty.
    /// </summary>
    public class PlayerModel
    {
        public int Level;
        public int HpMax;
        public int Atk;
        public int Def;
        public int Agi;
        public int Wis;

        public int CurrentExp;

        /// <summary>
        /// Entry Level - 1 holds the exp needed for the next level.
        /// </summary>
        public List<ExpGrowthCurve> ExpGrowthCurve;

        public Guid EquippedWeaponId;
        public Guid EquippedShieldId;
        public Guid EquippedAccessoryId;
        public Guid EquippedArrowId;

        public PlayerModel()
        { }

        /// <summary>
        /// A new game's hero, with the stats of the project's character.
        /// </summary>
        public PlayerModel(CharacterModel character)
        {
            Level = character.Level;
            HpMax = character.HpMax;
            Atk = character.Atk;
            Def = character.Def;
            Agi = character.Agi;
            Wis = character.Wis;
        }
    }
}
