/*
 * Holds one character's name and stats, starting at level 1 with the character01 graphic from
 * CharacterAtlas.
 */
namespace GALTETOR.DataModels {
	public class CharacterModel {
		public string Name;
		public int HpMax;
		public int Atk;
		public int Def;
		public int Agi;
		public int Wis;

		public CharacterGraphic Graphic = new CharacterGraphic ("CharacterAtlas", "character01");

		public int Level = 1;
		
	}
}
