/*
 * Supplies the display lists for music and sound-effect pickers: Bgm.BgmList returns 25 names and
 * Se.SeList returns 78. Each name is looked up through UILocalize.GetLocalizedString at call time,
 * so the text follows the current language while the position of each entry stays fixed. A
 * selection should therefore be kept as an index, since the same entry returns different text in
 * different languages. Se.Sword1 is a plain identifier string rather than a localized entry.
 */
using UnityEngine;

namespace GALTETOR.DataModels
{	
	/// <summary>
	/// BGM再生で使用するList
	/// </summary>
	public class Bgm
	{
		/// <summary>
		/// BGM再生で使用するList
		/// 順番が大切
		/// </summary>
		public static string[] BgmList ()
		{
			// Stored choices are indexes into this array, so inserting or reordering entries
			// changes what saved data plays. Add new tracks only at the end. A new array is built
			// on every call, so the names follow the current language.
			return new string[]{
				UILocalize.GetLocalizedString ("Bgm_Name_Battle1"),
				UILocalize.GetLocalizedString ("Bgm_Name_Battle2"),
				UILocalize.GetLocalizedString ("Bgm_Name_Battle3"),
				UILocalize.GetLocalizedString ("Bgm_Name_China"),
				UILocalize.GetLocalizedString ("Bgm_Name_Dungeon1"),
				UILocalize.GetLocalizedString ("Bgm_Name_Dungeon2"),
				UILocalize.GetLocalizedString ("Bgm_Name_Dungeon3"),
				UILocalize.GetLocalizedString ("Bgm_Name_Field1"),
				UILocalize.GetLocalizedString ("Bgm_Name_Field2"),
				UILocalize.GetLocalizedString ("Bgm_Name_Field3"),
				UILocalize.GetLocalizedString ("Bgm_Name_Field4"),
				UILocalize.GetLocalizedString ("Bgm_Name_Forest"),
				UILocalize.GetLocalizedString ("Bgm_Name_Illusion1"),
				UILocalize.GetLocalizedString ("Bgm_Name_Illusion2"),
				UILocalize.GetLocalizedString ("Bgm_Name_Parade"),
				UILocalize.GetLocalizedString ("Bgm_Name_Peaceful1"),
				UILocalize.GetLocalizedString ("Bgm_Name_Peaceful2"),
				UILocalize.GetLocalizedString ("Bgm_Name_Shop1"),
				UILocalize.GetLocalizedString ("Bgm_Name_Shop2"),
				UILocalize.GetLocalizedString ("Bgm_Name_Stately"),
				UILocalize.GetLocalizedString ("Bgm_Name_Title"),
				UILocalize.GetLocalizedString ("Bgm_Name_Town1"),
				UILocalize.GetLocalizedString ("Bgm_Name_Town2"),
				UILocalize.GetLocalizedString ("Bgm_Name_Town3"),
				UILocalize.GetLocalizedString ("Bgm_Name_Winter"),
			};
		}
	}
	
	/// <summary>
	/// SE再生で使用するList
	/// </summary>
	public class Se
	{
		// イベントで使うSEの名称を探して参照すると良い
		public static string Sword1 = "sword1";
		
		/// <summary>
		/// SE再生で使用するList
		/// 順番が大切
		/// </summary>
		public static string[] SeList ()
		{
			// Positions, numbered 0 to 77, are the stable part of this list. Index 3 is Cancel1
			// now; inserting one entry at the front would make an index of 3 kept from this list
			// resolve to Buzzer2, so new sounds belong at the end. The text of an entry comes from
			// its Se_Name_ key and can change with the language without moving the entry.
			return new string[] 
			{
				UILocalize.GetLocalizedString ("Se_Name_Biyon"),
				UILocalize.GetLocalizedString ("Se_Name_Buzzer1"),
				UILocalize.GetLocalizedString ("Se_Name_Buzzer2"),
				UILocalize.GetLocalizedString ("Se_Name_Cancel1"),
				UILocalize.GetLocalizedString ("Se_Name_Cancel2"),
				UILocalize.GetLocalizedString ("Se_Name_Cancel3"),
				UILocalize.GetLocalizedString ("Se_Name_Cancel4"),
				UILocalize.GetLocalizedString ("Se_Name_Cancel5"),
				UILocalize.GetLocalizedString ("Se_Name_Cancel6"),
				UILocalize.GetLocalizedString ("Se_Name_Cancel7"),
				UILocalize.GetLocalizedString ("Se_Name_Cancel8"),
				UILocalize.GetLocalizedString ("Se_Name_Chain"),
				UILocalize.GetLocalizedString ("Se_Name_Cursor1"),
				UILocalize.GetLocalizedString ("Se_Name_Cursor2"),
				UILocalize.GetLocalizedString ("Se_Name_Cursor3"),
				UILocalize.GetLocalizedString ("Se_Name_Cursor4"),
				UILocalize.GetLocalizedString ("Se_Name_Cursor5"),
				UILocalize.GetLocalizedString ("Se_Name_Cursor6"),
				UILocalize.GetLocalizedString ("Se_Name_Decide1"),
				UILocalize.GetLocalizedString ("Se_Name_Decide2"),
				UILocalize.GetLocalizedString ("Se_Name_Decide3"),
				UILocalize.GetLocalizedString ("Se_Name_Decide4"),
				UILocalize.GetLocalizedString ("Se_Name_Decide5"),
				UILocalize.GetLocalizedString ("Se_Name_Decide6"),
				UILocalize.GetLocalizedString ("Se_Name_Decide7"),
				UILocalize.GetLocalizedString ("Se_Name_Effect"),
				UILocalize.GetLocalizedString ("Se_Name_Explosion1"),
				UILocalize.GetLocalizedString ("Se_Name_Explosion2"),
				UILocalize.GetLocalizedString ("Se_Name_Explosion3"),
				UILocalize.GetLocalizedString ("Se_Name_Explosion4"),
				UILocalize.GetLocalizedString ("Se_Name_Fire1"),
				UILocalize.GetLocalizedString ("Se_Name_Fire2"),
				UILocalize.GetLocalizedString ("Se_Name_Fire3"),
				UILocalize.GetLocalizedString ("Se_Name_Flash"),
				UILocalize.GetLocalizedString ("Se_Name_GameOver"),
				UILocalize.GetLocalizedString ("Se_Name_Hyoshi"),
				UILocalize.GetLocalizedString ("Se_Name_Item1"),
				UILocalize.GetLocalizedString ("Se_Name_Item2"),
				UILocalize.GetLocalizedString ("Se_Name_Item3"),
				UILocalize.GetLocalizedString ("Se_Name_Item4"),
				UILocalize.GetLocalizedString ("Se_Name_Bite"),
				UILocalize.GetLocalizedString ("Se_Name_Kyukyusha"),
				UILocalize.GetLocalizedString ("Se_Name_Magic1"),
				UILocalize.GetLocalizedString ("Se_Name_Magic2"),
				UILocalize.GetLocalizedString ("Se_Name_Magic3"),
				UILocalize.GetLocalizedString ("Se_Name_Magic4"),
				UILocalize.GetLocalizedString ("Se_Name_Magic5"),
				UILocalize.GetLocalizedString ("Se_Name_Magic6"),
				UILocalize.GetLocalizedString ("Se_Name_Miss"),
				UILocalize.GetLocalizedString ("Se_Name_Paf"),
				UILocalize.GetLocalizedString ("Se_Name_Plug"),
				UILocalize.GetLocalizedString ("Se_Name_Shamisen1"),
				UILocalize.GetLocalizedString ("Se_Name_Shamisen2"),
				UILocalize.GetLocalizedString ("Se_Name_Spawn1"),
				UILocalize.GetLocalizedString ("Se_Name_Spawn2"),
				UILocalize.GetLocalizedString ("Se_Name_Stairs"),
				UILocalize.GetLocalizedString ("Se_Name_Stamp"),
				UILocalize.GetLocalizedString ("Se_Name_Star"),
				UILocalize.GetLocalizedString ("Se_Name_Strike1"),
				UILocalize.GetLocalizedString ("Se_Name_Strike2"),
				UILocalize.GetLocalizedString ("Se_Name_Strike3"),
				UILocalize.GetLocalizedString ("Se_Name_Strike4"),
				UILocalize.GetLocalizedString ("Se_Name_Strike5"),
				UILocalize.GetLocalizedString ("Se_Name_Sword1"),
				UILocalize.GetLocalizedString ("Se_Name_Sword2"),
				UILocalize.GetLocalizedString ("Se_Name_Sword3"),
				UILocalize.GetLocalizedString ("Se_Name_Sword4"),
				UILocalize.GetLocalizedString ("Se_Name_Sword5"),
				UILocalize.GetLocalizedString ("Se_Name_Sword6"),
				UILocalize.GetLocalizedString ("Se_Name_Vanish1"),
				UILocalize.GetLocalizedString ("Se_Name_Vanish2"),
				UILocalize.GetLocalizedString ("Se_Name_Water1"),
				UILocalize.GetLocalizedString ("Se_Name_Water2"),
				UILocalize.GetLocalizedString ("Se_Name_Water3"),
				UILocalize.GetLocalizedString ("Se_Name_Water4"),
				UILocalize.GetLocalizedString ("Se_Name_Water5"),
				UILocalize.GetLocalizedString ("Se_Name_Whip"),
				UILocalize.GetLocalizedString ("Se_Name_Whistle")
			};
		}
	}
}
