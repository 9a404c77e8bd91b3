/*
 * Maps an integer effect id, or an inventory item's EffectId, to a new BattleEffect that describes
 * a sprite-sheet animation and its sound. The lookup is a hard-coded switch in which ids 1 to 31
 * each build their own entry. Any other id, including the 0 used for a null item or a missing
 * EffectId, falls to the default, which repeats the values of id 1. Each call returns a fresh
 * instance, so a caller may change the result without affecting later lookups.
 */
using GALTETOR.DataModels;
using UnityEngine;

namespace GALTETOR.Play
{
	/// <summary>
	/// Describes one effect: the texture to load, its frame count, a FrameRate value, the cell size
	/// and the sound to play. Width and Height default to 120 by 120 and FrameRate to 1 unless an
	/// entry overrides them.
	/// </summary>
	public class BattleEffect
	{
		public string TextureName;
		public int FrameRate = 1;
		public int Width = 120;
		public int Height = 120;
		/// <summary>
		/// Frame is set by every entry in the table below, with values from 5 to 15.
		/// </summary>
		public int Frame;
		public SoundEffect SoundId;
	}

	public class EffectIdList
	{
		public static BattleEffect GetEffect(int id)
		{
			// Only ids 26, 27 and 29 override the 120 by 120 default size; ids 28, 30 and 31 keep
			// it.
			switch(id)
			{
			case 1:
				return new BattleEffect()
				{ 
					TextureName = "pipo-btleffect002",
					FrameRate = 4,
					Frame = 9,
					SoundId = SoundEffect.Strike5,
				};
			case 2:
				return new BattleEffect()
				{ 
					TextureName = "pipo-btleffect003",
					FrameRate = 6,
					Frame = 5,
					SoundId = SoundEffect.Strike4,
				};
			case 3:
				return new BattleEffect()
				{ 
					TextureName = "pipo-btleffect004",
					FrameRate = 6,
					Frame = 7,
					SoundId = SoundEffect.Strike2,
				};
			case 4:
				return new BattleEffect()
				{ 
					TextureName = "pipo-btleffect084",
					FrameRate = 4,
					Frame = 9,
					SoundId = SoundEffect.Sword1,
				};
			case 5:
				return new BattleEffect()
				{ 
					TextureName = "pipo-btleffect085",
					FrameRate = 4,
					Frame = 9,
					SoundId = SoundEffect.Sword1,
				};
			case 6:
				return new BattleEffect()
				{ 
					TextureName = "pipo-btleffect086",
					FrameRate = 4,
					Frame = 9,
					SoundId = SoundEffect.Sword1,
				};
			case 7:
				return new BattleEffect()
				{ 
					TextureName = "pipo-btleffect087",
					FrameRate = 4,
					Frame = 9,
					SoundId = SoundEffect.Sword1,
				};
			case 8:
				return new BattleEffect()
				{ 
					TextureName = "pipo-btleffect088",
					FrameRate = 4,
					Frame = 9,
					SoundId = SoundEffect.Sword1,
				};
			case 9:
				return new BattleEffect()
				{ 
					TextureName = "pipo-btleffect089",
					FrameRate = 4,
					Frame = 9,
					SoundId = SoundEffect.Sword1,
				};	
			case 10:
				return new BattleEffect()
				{ 
					TextureName = "pipo-btleffect001",
					FrameRate = 6,
					Frame = 5,
					SoundId = SoundEffect.Sword4,
				};
			case 11:
				return new BattleEffect()
				{ 
					TextureName = "pipo-btleffect005",
					FrameRate = 5,
					Frame = 9,
					SoundId = SoundEffect.Sword4,
				};
			case 12:
				return new BattleEffect()
				{ 
					TextureName = "pipo-btleffect006",
					FrameRate = 5,
					Frame = 7,
					SoundId = SoundEffect.Sword5,
				};
			case 13:
				return new BattleEffect()
				{ 
					TextureName = "pipo-btleffect024",
					FrameRate = 5,
					Frame = 8,
					SoundId = SoundEffect.Sword5,
				};
			case 14:
				return new BattleEffect()
				{ 
					TextureName = "pipo-btleffect026",
					FrameRate = 5,
					Frame = 8,
					SoundId = SoundEffect.Sword5,
				};
			case 15:
				return new BattleEffect()
				{
					TextureName = "pipo-btleffect027",
					FrameRate = 5,
					Frame = 8,
					SoundId = SoundEffect.Sword5,
				};
			case 16:
				return new BattleEffect()
				{ 
					TextureName = "pipo-btleffect029",
					FrameRate = 5,
					Frame = 8,
					SoundId = SoundEffect.Sword5,
				};
			case 17:
				return new BattleEffect()
				{ 
					TextureName = "pipo-btleffect036",
					FrameRate = 5,
					Frame = 7,
					SoundId = SoundEffect.Sword5,
				};
			case 18:
				return new BattleEffect()
				{ 
					TextureName = "pipo-btleffect037",
					FrameRate = 5,
					Frame = 8,
					SoundId = SoundEffect.Sword5,
				};
			case 19:
				return new BattleEffect()
				{ 
					TextureName = "pipo-btleffect038",
					FrameRate = 5,
					Frame = 8,
					SoundId = SoundEffect.Sword5,
				};
			case 20:
				return new BattleEffect()
				{ 
					TextureName = "pipo-btleffect039",
					FrameRate = 5,
					Frame = 8,
					SoundId = SoundEffect.Sword5,
				};
			case 21:
				return new BattleEffect()
				{ 
					TextureName = "pipo-btleffect040",
					FrameRate = 5,
					Frame = 8,
					SoundId = SoundEffect.Sword5,
				};
			case 22:
				return new BattleEffect()
				{ 
					TextureName = "pipo-btleffect042",
					FrameRate = 5,
					Frame = 8,
					SoundId = SoundEffect.Sword5,
				};
			case 23:
				return new BattleEffect()
				{ 
					TextureName = "pipo-btleffect049",
					FrameRate = 5,
					Frame = 10,
					SoundId = SoundEffect.Sword5,
				};
			case 24:
				return new BattleEffect()
				{ 
					TextureName = "pipo-btleffect102a",
					FrameRate = 5,
					Frame = 10,
					SoundId = SoundEffect.Sword5,
				};
			case 25:
				return new BattleEffect()
				{ 
					TextureName = "pipo-btleffect103a",
					FrameRate = 5,
					Frame = 10,
					SoundId = SoundEffect.Sword5,
				};
			case 26:
				return new BattleEffect()
				{ 
					TextureName = "pipo-mapeffect002",
					Width = 156,
					Height = 156,
					FrameRate = 5,
					Frame = 15,
					SoundId = SoundEffect.Sword5,
				};
			case 27:
				// This cell is not square (94 wide by 150 tall), so both Width and Height must be
				// set here.
				return new BattleEffect()
				{ 
					TextureName = "pipo-mapeffect003",
					Width = 94,
					Height = 150,
					FrameRate = 5,
					Frame = 12,
					SoundId = SoundEffect.Sword5,
				};
			case 28:
				return new BattleEffect(){ 
					TextureName = "pipo-mapeffect006",
					FrameRate = 5,
					Frame = 11,
					SoundId = SoundEffect.Sword5,
				};
			case 29:
				return new BattleEffect()
				{ 
					TextureName = "pipo-mapeffect007",
					Width = 210,
					Height = 210,
					FrameRate = 5,
					Frame = 12,
					SoundId = SoundEffect.Sword5,
				};
			case 30:
				return new BattleEffect()
				{ 
					TextureName = "pipo-mapeffect009",
					FrameRate = 5,
					Frame = 12,
					SoundId = SoundEffect.Sword5,
				};
			case 31:
				return new BattleEffect()
				{ 
					TextureName = "pipo-mapeffect010",
					FrameRate = 5,
					Frame = 13,
					SoundId = SoundEffect.Sword5,
				};
			// Unknown ids, including 0 and negative values, get a copy of the id 1 entry instead
			// of null, so the result of GetEffect is never null.
			default:
				return new BattleEffect()
				{ 
					TextureName = "pipo-btleffect002",
					FrameRate = 4,
					Frame = 9,
					SoundId = SoundEffect.Strike5,
				};
			}
		}

		/// <summary>
		/// Resolves the effect for an item. A null item and a null EffectId both become id 0, which
		/// leads to the default entry. For example, an item whose EffectId is 4 yields the
		/// pipo-btleffect084 sheet with 9 frames and the Sword1 sound.
		/// </summary>
		public static BattleEffect GetEffect(InventoryItemModel item)
		{
			if (item == null)
			{
				return GetEffect(0);
			}
			else
			{
				// The null-coalescing operator turns an unset EffectId into 0, which the switch
				// sends to its default case.
				return GetEffect(item.Item.EffectId ?? 0);
				
			}
		}
	}
}
