using UnityEngine;
using System;
using System.Linq;
using GALTETOR.Views;

namespace GALTETOR.DataModels {
	/// <summary>
	/// アイテムデータに関するクラス
	/// </summary>
	public class ItemModel
	{
		/// <summary>
		/// 管理用名称
		/// </summary>
		private string _name;
		
		/// <summary>
		/// 本体名称
		/// </summary>
		public string Name;
		
		/// <summary>
		/// 管理用Id
		/// </summary>
		public int Id;
		
		/// <summary>
		/// 種類
		/// </summary>
		public ItemType Type;
		
		/// <summary>
		/// アイコンのId
		/// </summary>
		public int IconId;
		
		/// <summary>
		/// 説明
		/// </summary>
		public string Description;

		/// <summary>
		/// 効果対象
		/// </summary>
		public ItemEffectTarget ItemEffectTarget;

		/// <summary>
		/// プラスかマイナスか
		/// </summary>
		public ItemEffectSign ItemEffectSign;

		/// <summary>
		/// 効果値
		/// </summary>
		public int? Value;

		/// <summary>
		/// Level is a plain int, so an unset value is 0, not null.
		/// </summary>
		public int Level;

		/// <summary>
		/// 購入値段
		/// </summary>
		public int Price;

		/// <summary>
		/// 売値
		/// </summary>
		public int? SellingPrice;

		
		//装備には以下の値がある
		
		/// <summary>
		/// 攻撃値
		/// </summary>
		public int? Atk;
		
		/// <summary>
		/// 防御値
		/// </summary>
		public int? Def;
		
		/// <summary>
		/// 敏捷値
		/// </summary>
		public int? Agi;
		
		/// <summary>
		/// 知力値
		/// </summary>
		public int? Wis;

		/// <summary>
		/// エフェクトのId
		/// </summary>
		public int? EffectId;
		
		public AttackType AttackType;

		/// <summary>
		/// 呪われる確率
		/// </summary>
		public int CursedProbability;

		
		/// <summary>
		/// Defaults to 0 like CursedProbability; only explicit values make an item unidentified.
		/// </summary>
		public int UnrecognizedProbability;

		/// <summary>
		/// 種の効果
		/// </summary>
		public SeedEffect SeedEffect = new SeedEffect ();

		/// <summary>
		/// 矢の最小本数
		/// </summary>
		public int ArrowNumberMin = 1;

		/// <summary>
		/// 矢の最大本数
		/// </summary>
		public int ArrowNumberMax = 15;

		/// <summary>
		/// デフォルトモデルデータを作成
		/// </summary>
		/// <param name="forceZero">IDを必ず0にするか</param>
		public static ItemModel DefaultModel (bool forceZero = false) {
			
			int id = 0;
			
			if (MainMenuView.SaveData != null && MainMenuView.SaveData.Item.Count > 0) {
				// Next id is the current highest id plus one, e.g. ids 0, 3, 7 give 8; gaps are
				// never reused.
				id = MainMenuView.SaveData.Item.OrderByDescending (x => x.Id).ElementAt(0).Id + 1;
			}
			
			// forceZero overrides the computed id even when items already exist.
			if (forceZero) {
				id = 0;
			}

			// Fields not set here keep their defaults: arrows 1 to 15, zero seed effect, null
			// stats.
			return new ItemModel() {
				Name = UILocalize.GetLocalizedString ("Default_New_Item_Name"),
				Type = ItemType.Potion, 
				Description = UILocalize.GetLocalizedString ("Default_New_Item_Description"),
				Id = id,
				Value = 20,
				IconId = 16,
				Price = 100,
			};
		}
	}

	public class SeedEffect {
		public int Hp;
		public int Atk;
		public int Def;
		public int Agi;
		public int Wis;
		
		public SeedEffect () {
			Hp = 0;
			Atk = 0;
			Def = 0;
			Agi = 0;
			Wis = 0;
		}
	}

	public static class ItemModelExtentions {
		/// <summary>
		/// Copies only the name, id, type, icon, description and value; price, stats, seed effect
		/// and the rest fall back to defaults.
		/// </summary>
		public static ItemModel Clone(this ItemModel m) {
			return new ItemModel(){
				Name = m.Name,
				Id = m.Id,
				Type = m.Type, 
				IconId = m.IconId,
				Description = m.Description, 
				Value = m.Value
			};
		}

		/// <summary>
		/// The order is assumed to match ItemType, so each type's index picks its label.
		/// </summary>
		public static string[] TypeStrings () {
			return new string[]{
				UILocalize.GetLocalizedString ("Database_Item_Type_Weapon"),
				UILocalize.GetLocalizedString ("Database_Item_Type_Shield"),
				UILocalize.GetLocalizedString ("Database_Item_Type_Accessory"),
				UILocalize.GetLocalizedString ("Database_Item_Type_Potion"),
				UILocalize.GetLocalizedString ("Database_Item_Type_Strengthening"),
				UILocalize.GetLocalizedString ("Database_Item_Type_Identification"),
				UILocalize.GetLocalizedString ("Database_Item_Type_Food"),
				UILocalize.GetLocalizedString ("Database_Item_Type_Book"),
				UILocalize.GetLocalizedString ("Database_Item_Type_Solve_Curse"),
				UILocalize.GetLocalizedString ("Database_Item_Type_Seed"),
				UILocalize.GetLocalizedString ("Database_Item_Type_Arrow"),
			};
		}
	}
}
