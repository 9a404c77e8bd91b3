/*
 * Wraps a shared ItemModel definition as one owned item with its own Guid, stack count,
 * enhancement value, curse flag and an optional disguise name that marks it as unidentified. The
 * DungeonItemModel constructor decides on pickup whether the item stays unidentified and whether
 * it is cursed. Name, Description, the stat properties and SellingPrice then read that state, so a
 * non-null ViewedItemName hides the real name and description everywhere. EquipItem toggles the
 * item's Guid into the matching slot on a PlayerModel and identifies the item, and CompareItem
 * with SortOrderControl orders inventory lists by category and then by Id.
 */
using System;
using System.Linq;

namespace GALTETOR.DataModels
{
	public class InventoryItemModel
	{
		/// <summary>
		/// Per-instance identity; PlayerModel's equipped-slot fields store this value, so two
		/// copies of the same ItemModel stay distinguishable.
		/// </summary>
		public Guid UniqueId = System.Guid.NewGuid();
		public ItemModel Item;
		/// <summary>消耗品や矢、種の場合、この値を使い数量を表す</summary>
		public int? Number;
		
		/// <summary>
		/// Signed enhancement value: it is added to Atk only for weapons and to Def only for
		/// shields, it scales SellingPrice, and it is shown as a "+n" or "-n" name suffix.
		/// </summary>
		public int EquipmentCorrect = 0;
		public bool Curse = false;
		/// <summary>書を読んで分かる名前</summary>
		string _name;
		/// <summary>判別していないときに表示する名前。判別した場合はnullにする</summary>
		public string ViewedItemName = null;
		
		public InventoryItemModel()
		{
		}
		
		/// <summary>
		/// Builds an inventory entry from an item picked up in the dungeon, rolling its
		/// identification and curse state.
		/// </summary>
		public InventoryItemModel(DungeonItemModel item)
		{
			Item = item.OriginalModel;
			ViewedItemName = item.ViewedItemName;
			//見つけた物はViewedItemNameにUnrecognizedNameが入っているのでnullでない
			//床に置いてある物や、投げて壁に刺さったままの物はViewedItemNameにnullが入っている
			if (!item.IsPut && item.ViewedItemName == null && !item.IsRide) 
			{
				// Only a freshly found item is rolled here. GotUnrecognizedName returns null for
				// every type except weapon, shield, accessory, potion, food and seed, so items of
				// other types stay identified.
				ViewedItemName = GotUnrecognizedName(item.OriginalModel.Type);
				// Identification roll: with UnrecognizedProbability 30, Next(0, 100) < 70 clears
				// the disguise, so the item comes out identified 70% of the time and unidentified
				// 30% of the time.
				if (Ex.Random().Next(0, 100) < (100 - item.OriginalModel.UnrecognizedProbability)) 
				{
					ViewedItemName = null;
				}
			}
			// Copied before the curse roll because a curse replaces this value with
			// Define.CurseCorrect.
			EquipmentCorrect = item.EquipmentCorrect;
			//見つけた物かつ確率で呪い付きかつ装備品のみ対象
			if (ViewedItemName != null && !item.IsRide && Ex.Random().Next(0, 100) < item.OriginalModel.CursedProbability) 
			{
				// The curse roll needs the item to still be unidentified after the roll above. Of
				// those items, only weapons, shields and accessories can be cursed, and a cursed
				// one loses its own enhancement value.
				if (Item.Type == ItemType.Weapon || Item.Type == ItemType.Shield || Item.Type == ItemType.Accessory)
				{
					Curse = true;
					EquipmentCorrect = Define.CurseCorrect;
				}
			}
			//道中見つけた未鑑定品でない場合、セットされている呪い状態を引き継ぐ
			if (item.IsPut)
			{
				// This runs last, so for placed items the stored curse flag overrides whatever the
				// roll above set.
				Curse = item.Curse;
			}
		}

        /// <summary>
        /// Builds an identified, uncursed entry with enhancement 0 and a null Number directly from
        /// a definition.
        /// </summary>
        public InventoryItemModel(ItemModel item)
        {
            Item = item;
        }
		
		public int SellingPrice
		{
			get
			{
				// Uses the explicit SellingPrice when it is set, otherwise half of Price with
				// integer division, so a Price of 75 gives 37.
				int price = Item.SellingPrice ?? Item.Price / 2;
				// With price 100, enhancement +3 adds (int)(100 * 0.6) = 60 for a total of 160,
				// and -2 subtracts 40 for a total of 60.
				return price + (int)(price * (EquipmentCorrect * 0.2f));	//「price * EquipmentCorrect * 0.2f」だとpriceが0の時に無料になってしまうので
			}
		}
		
		public int Atk
		{
			get
			{
				int atk = (Item.Atk ?? 0);
				// Only a weapon's enhancement counts toward attack; shields and accessories report
				// their base Atk.
				return (Item.Type == ItemType.Weapon) ? atk + EquipmentCorrect : atk;
			}
		}

		public int Def
		{
			get
			{
				int def = (Item.Def ?? 0);
				// Enhancement raises defense only for shields, mirroring Atk for weapons.
				return (Item.Type == ItemType.Shield) ? def + EquipmentCorrect : def;
			}
		}

		public int Agi
		{
			get
			{
				return (Item.Agi ?? 0);
			}
		}
			
		public int Wis
		{
			get
			{
				return (Item.Wis ?? 0);
			}
		}
		
		public string Name
		{
			get
			{
				_name = Item.Name;
				//書をよんで未回収だったら未回収用の名前に
				if (ViewedItemName != null)
				{
					// An unidentified item shows only its disguise name, with no curse mark and no
					// enhancement suffix.
					return ViewedItemName;
				}
				var heading = Curse == true ? UILocalize.GetLocalizedString("Play_Curse_Mark") : "";
					
				// The format "+#;-#;0" forces a sign, so 3 gives "+3" and -2 gives "-2"; zero is
				// skipped, so no "0" is appended.
				var suffix = EquipmentCorrect == 0 ? "":(EquipmentCorrect).ToString("+#;-#;0");
				return heading + _name + suffix;
			}
			set
			{
				//ロードして修正したときに、修正値が付いていて、文字数固定の判別していないときの表示で表示しきれなくなってしまうので、
				//既成の名前+修正値で持っていた時は修正値を削ってセットするようにする
				int separatedIndex = value.IndexOf("+");
				var text = value;
				// Cuts the text at the first '+' unless that '+' is the very first character, so
				// "Sword+3" stores "Sword" while "+3" is kept whole.
				if(separatedIndex > 0)
				{
					text = value.Remove(separatedIndex);
				}
				_name = text;
			}
		}
		
		public string Description
		{
			get
			{
				//書をよんでいないため未判別
				if (ViewedItemName != null)
				{
					// Unidentified items show a fixed placeholder instead of the definition's
					// description.
					return Define.UnrecognizedNameDefault;
				}
				return Item.Description;
			}
		}
		/// <summary>
		/// ソート順決定用メソッド。
		/// ソード、盾、アクセ、矢で並んだのち、番号順になる
		/// </summary>
		/// <returns>リストのソートの第一引数。第二引数のほうが先になるならマイナスの値を返す</returns>
		public static int CompareItem(InventoryItemModel a, InventoryItemModel b)
		{
			// Category rank is compared first. For example, a weapon (1) against a potion (5)
			// gives -4, so the weapon comes first.
			int sortOrderResult = InventoryItemModel.SortOrderControl(a.Item.Type) - InventoryItemModel.SortOrderControl(b.Item.Type);
			if(sortOrderResult == 0)
			{
				// Within one category, identified items sort by ascending Id. Every unidentified
				// item takes 99999, so it sorts after them, and two unidentified items compare as
				// equal.
				var aId = a.ViewedItemName == null ? a.Item.Id : 99999;	//ViewedItemNameが非nullなら未判別
				var bId = b.ViewedItemName == null ? b.Item.Id : 99999;	//ViewedItemNameが非nullなら未判別
				return aId - bId;
			}
			return sortOrderResult;
		}
		/// <summary>
		/// アイテムソートの値を返すメソッド
		/// </summary>
		/// <returns>アイテムソートの値</returns>
		public static int SortOrderControl(ItemType type)
		{
			// Only the difference between two ranks is used, so gaps in the numbering do no harm;
			// any type not listed gets 14 and sorts last.
			switch(type)
			{
			case ItemType.Weapon: return 1;
			case ItemType.Shield: return 2;
			case ItemType.Accessory: return 3;
			case ItemType.Arrow: return 4;
			case ItemType.Potion: return 5;
			case ItemType.Food: return 6;
			case ItemType.Identification: return 9;
			case ItemType.Seed: return 10;
			case ItemType.Book: return 11;
			case ItemType.Strengthening: return 12;
			case ItemType.SolveCurse: return 13;
			default: return 14;
			}
		}
		        
        public string GotString()
        {
            // Uses the disguise name when the item is unidentified, then inserts the name into the
            // localized pickup message.
            var name = (ViewedItemName != null) ? ViewedItemName : Name;
            return string.Format(UILocalize.GetLocalizedString("Game_Item_Get_Format"), name);
        }
		
		/// <summary>
		/// 矢など1件で複数拾う場合や、見たことあって数のわかるアイテムを拾った場合用
		/// </summary>
		public string GotString(int number)
		{
			string name = (ViewedItemName != null) ? ViewedItemName : Name;
            // The localized format receives the name as its first argument and the count as its
            // second.
            return string.Format(UILocalize.GetLocalizedString("Game_Item_Get_Format_With_Number"), name, number);
		}
		
		/// <summary>
		/// 判別していない状態になる時、ViewedItemNameがnullにならないように入れる名称
		/// </summary>
		/// <param name="type">名称を取得するアイテムの種類</param>
		public string GotUnrecognizedName(ItemType type) 
		{
			// An adjective is drawn for every type; the noun chosen afterwards decides whether the
			// result is used at all.
			string adjective = string.Empty;
			if (type == ItemType.Weapon || type == ItemType.Shield || type == ItemType.Accessory)
			{
				//前半の形容詞+装備品の後半になる名詞 => 例、[00AAFF]輝く片刃の剣[-]
				string[] adjectives = new string[]{
					UILocalize.GetLocalizedString("Unrecognized_Name_Adjective_Equip_1"),
					UILocalize.GetLocalizedString("Unrecognized_Name_Adjective_Equip_2"),
					UILocalize.GetLocalizedString("Unrecognized_Name_Adjective_Equip_3"),
					UILocalize.GetLocalizedString("Unrecognized_Name_Adjective_Equip_4"),
					UILocalize.GetLocalizedString("Unrecognized_Name_Adjective_Equip_5"),
					UILocalize.GetLocalizedString("Unrecognized_Name_Adjective_Equip_6"),
					UILocalize.GetLocalizedString("Unrecognized_Name_Adjective_Equip_7"),
					UILocalize.GetLocalizedString("Unrecognized_Name_Adjective_Equip_8"),
					UILocalize.GetLocalizedString("Unrecognized_Name_Adjective_Equip_9"),
					UILocalize.GetLocalizedString("Unrecognized_Name_Adjective_Equip_10"),
					UILocalize.GetLocalizedString("Unrecognized_Name_Adjective_Equip_11"),
					UILocalize.GetLocalizedString("Unrecognized_Name_Adjective_Equip_12"),
					UILocalize.GetLocalizedString("Unrecognized_Name_Adjective_Equip_13"),
					UILocalize.GetLocalizedString("Unrecognized_Name_Adjective_Equip_14"),
					UILocalize.GetLocalizedString("Unrecognized_Name_Adjective_Equip_15")
				};
				// Ordering by fresh Guids shuffles the array, so First picks one entry at random
				// with roughly equal chance.
				adjective = adjectives.OrderBy(i => Guid.NewGuid()).First();
			}
			else
			{
				string[] adjectives = new string[]{
					UILocalize.GetLocalizedString("Unrecognized_Name_Adjective_Item_1"),
					UILocalize.GetLocalizedString("Unrecognized_Name_Adjective_Item_2"),
					UILocalize.GetLocalizedString("Unrecognized_Name_Adjective_Item_3"),
					UILocalize.GetLocalizedString("Unrecognized_Name_Adjective_Item_4"),
					UILocalize.GetLocalizedString("Unrecognized_Name_Adjective_Item_5"),
					UILocalize.GetLocalizedString("Unrecognized_Name_Adjective_Item_6"),
					UILocalize.GetLocalizedString("Unrecognized_Name_Adjective_Item_7"),
					UILocalize.GetLocalizedString("Unrecognized_Name_Adjective_Item_8"),
					UILocalize.GetLocalizedString("Unrecognized_Name_Adjective_Item_9"),
					UILocalize.GetLocalizedString("Unrecognized_Name_Adjective_Item_10"),
					UILocalize.GetLocalizedString("Unrecognized_Name_Adjective_Item_11"),
					UILocalize.GetLocalizedString("Unrecognized_Name_Adjective_Item_11"),
					UILocalize.GetLocalizedString("Unrecognized_Name_Adjective_Item_12"),
					UILocalize.GetLocalizedString("Unrecognized_Name_Adjective_Item_13"),
					UILocalize.GetLocalizedString("Unrecognized_Name_Adjective_Item_14"),
					UILocalize.GetLocalizedString("Unrecognized_Name_Adjective_Item_15"),
					UILocalize.GetLocalizedString("Unrecognized_Name_Adjective_Item_16"),
					UILocalize.GetLocalizedString("Unrecognized_Name_Adjective_Item_17"),
					UILocalize.GetLocalizedString("Unrecognized_Name_Adjective_Item_18")
				};
				adjective = adjectives.OrderBy(i => Guid.NewGuid()).First();
			}
			string noun = string.Empty;
			if(type == ItemType.Weapon)
			{
				noun = UILocalize.GetLocalizedString("Unrecognized_Name_Noun_Sword");
			}
			else if (type == ItemType.Shield)
			{
				noun = UILocalize.GetLocalizedString("Unrecognized_Name_Noun_Shield");
			}
			else if (type == ItemType.Accessory)
			{
				noun = UILocalize.GetLocalizedString("Unrecognized_Name_Noun_Accessory");
			}
			else if (type == ItemType.Potion)
			{
				noun = UILocalize.GetLocalizedString("Unrecognized_Name_Noun_Potion");
			}
			else if (type == ItemType.Food)
			{
				noun = UILocalize.GetLocalizedString("Unrecognized_Name_Noun_Food");
			}
			else if (type == ItemType.Seed)
			{
				noun = UILocalize.GetLocalizedString("Unrecognized_Name_Noun_Seed");
			}
			else
			{
				// A type with no noun yields null, which leaves the constructor's ViewedItemName
				// null, meaning the item counts as identified.
				return null;
			}
			
			// The adjective and noun are joined with no space and wrapped in the same fixed
			// markers shown in the example above.
			return "[00AAFF]" + adjective + noun + "[-]";
		}
		
		/// <summary>
		/// Toggles this item in the player's slot for its type and returns true, or returns false
		/// without changing anything for a type that cannot be equipped.
		/// </summary>
		public bool EquipItem(PlayerModel player)
		{
			if(Item.Type == ItemType.Weapon)
			{
				// Calling this on the item already in the slot removes it, so the same call serves
				// for both equipping and removing.
				if (player.EquippedWeaponId.CompareTo(UniqueId) == 0) 
				{
					//備えていた武器ならnullのUniqueIdで初期化する
					player.EquippedWeaponId = System.Guid.NewGuid();
				} 
				else
				{
					//武器を備える
					player.EquippedWeaponId = UniqueId;
				}
			}
			else if (Item.Type == ItemType.Shield)
			{
				if (player.EquippedShieldId.CompareTo(UniqueId) == 0) 
				{
					//備えていた武器ならnullのUniqueIdで初期化する
					player.EquippedShieldId = System.Guid.NewGuid();
				} 
				else
				{
					//武器を備える
					player.EquippedShieldId = UniqueId;
				}
			}
			else if (Item.Type == ItemType.Accessory)
			{
				if (player.EquippedAccessoryId.CompareTo(UniqueId) == 0) 
				{
					//備えていた武器ならnullのUniqueIdで初期化する
					player.EquippedAccessoryId = System.Guid.NewGuid();
				} 
				else
				{
					//武器を備える
					player.EquippedAccessoryId = UniqueId;
				}
			}
			else if (Item.Type == ItemType.Arrow)
			{
				if (player.EquippedArrowId.CompareTo(UniqueId) == 0) 
				{
					player.EquippedArrowId = System.Guid.NewGuid();
				} 
				else
				{
					player.EquippedArrowId = UniqueId;
				}
			}
			else 
			{
				return false;
			}
			//装備したので必ず正体がわかって名前が変わるようにしておく
			if (ViewedItemName != null)
			{
				// This runs after both equipping and removing, so even taking an item off
				// identifies it.
				ViewedItemName = null;
			}
			return true;
		}
	}
}
