/*
 * Holds one monster's stats, experience, drop settings, graphic, effect and attack type.
 * DefaultModel returns a starter monster with fixed stats and an id one past the highest in
 * MainMenuView.SaveData, or 0 when forceZero is set.
 */
using UnityEngine;
using System.Linq;
using GALTETOR.Views;

namespace GALTETOR.DataModels
{
	/// <summary>
	/// モンスターデータに関するクラス
	/// </summary>
	public class MonsterModel
	{
		/// <summary>
		/// 名称
		/// </summary>
		public string Name;
		
		public int Id;
		
		public int Level;
		
		public int HpMax;
		public int Atk;
		public int Def;
		public int Agi;
		public int Wis;
		
		public int Exp ;
		public int? DropItemId;
		public int DropGoldAmount ;
		public int DropGoldRate ;
		public int DropRate;
		
		public CharacterGraphic Graphic = new CharacterGraphic ("MonsterAtlas", "turtle");

		public int EffectId = 2;

		public AttackType AttackType;

		/// <summary>
		/// デフォルトモデルデータを作成
		/// </summary>
		public static MonsterModel DefaultModel (bool forceZero = false) {
			
			int id = 0;
			
			if (MainMenuView.SaveData != null && MainMenuView.SaveData.Monster.Count > 0) {
				// The new id is the highest existing Id plus one, so ids 0, 3 and 5 give 6 and
				// gaps are not reused; with no save data or no monsters it stays 0.
				id = MainMenuView.SaveData.Monster.OrderByDescending (x => x.Id).ElementAt(0).Id + 1;
			}
			
			if (forceZero) {
				id = 0;
			}

			return new MonsterModel() {
				Name = UILocalize.GetLocalizedString ("Default_New_Monster_Name"),
				Id = id,
				Graphic = new CharacterGraphic ("MonsterAtlas", "turtle"),
				Level = 1,
				HpMax = 10,
				Atk = 8,
				Def = 3,
				Agi = 4,
				Exp = 4,
				EffectId = 2
			};
		}
		
	}
}
