/*
 * Central lists of the image and sprite names the editor offers. Talk window frames and
 * backgrounds are looked up by index into fixed four-entry arrays. Town and title backgrounds and
 * character and monster graphics are returned as whole arrays, built anew on each call, so a
 * caller may change one without affecting later calls. FindTexture loads a texture by key from the
 * character folder first, then from the monster folder.
 */
using UnityEngine;

namespace GALTETOR.DataModels
{
	public class ResourceProvider : MonoBehaviour {
		/// <summary>
		/// num must be 0 to 3; any other value throws IndexOutOfRangeException. For example, 0
		/// gives system_frame.
		/// </summary>
		public static string TalkWindowFrameImage(int num) {
			string[] lineup = TalkWindowFrameImageLineup ();
			return lineup[num];
		}
		
		/// <summary>
		/// Uses the same 0 to 3 range as the frame lookup, and the same index pairs the two, so 1
		/// gives brown_back to match brown_frame.
		/// </summary>
		public static string TalkWindowBackgroundImage(int num) {
			string[] lineup = TalkWindowBuckgroundImageLineup();
			return lineup[num];
		}
		
		static string[] TalkWindowFrameImageLineup() {
			return new [] {
				"system_frame",
				"brown_frame",
				"green_frame",
				"gloss_frame",
			};
		}
		
		static string[] TalkWindowBuckgroundImageLineup() {
			return new [] {
				"system_blue",
				"brown_back",
				"green_back",
				"gray_back",
			};
		}
		
		/// <summary>
		/// Five names, town1 to town5; town1 is also the initializer of GeneralSettings.Background.
		/// </summary>
		public static string[] TownBackgroundLineup()
		{
			return new [] {
				"town1",
				"town2",
				"town3",
				"town4",
				"town5",
			};
		}
		
		/// <summary>
		/// Six names; title2 is the one DefaultProject puts into SystemModel.TitleBackground.
		/// </summary>
		public static string[] TitleBackgroundLineup()
		{
			return new [] {
				"title1",
				"title2",
				"title3",
				"title4",
				"title5",
				"title6",
			};
		}

		/// <summary>
		/// Twelve monster graphics, all in MonsterAtlas, covering every sprite that the default
		/// project's monsters use.
		/// </summary>
		public static CharacterGraphic[] DefaultPackageMonsterImage()
		{
			return new CharacterGraphic[] {
				new CharacterGraphic ("MonsterAtlas", "slime"),
				new CharacterGraphic ("MonsterAtlas", "bat"),
				new CharacterGraphic ("MonsterAtlas", "turtle"),
				new CharacterGraphic ("MonsterAtlas", "rat"),
				new CharacterGraphic ("MonsterAtlas", "fairy"),
				new CharacterGraphic ("MonsterAtlas", "mouseman"),
				new CharacterGraphic ("MonsterAtlas", "ghost"),
				new CharacterGraphic ("MonsterAtlas", "hound"),
				new CharacterGraphic ("MonsterAtlas", "flyinggob"),
				new CharacterGraphic ("MonsterAtlas", "skeleton"),
				new CharacterGraphic ("MonsterAtlas", "unicornbird"),
				new CharacterGraphic ("MonsterAtlas", "behamath"),
			};
		}

		/// <summary>
		/// Eight more MonsterAtlas graphics, returned separately from the default package.
		/// </summary>
		public static CharacterGraphic[] MonsterPack1Image()
		{
			return new CharacterGraphic[] {
				new CharacterGraphic ("MonsterAtlas", "fish"),
				new CharacterGraphic ("MonsterAtlas", "swordgob"),
				new CharacterGraphic ("MonsterAtlas", "mummy"),
				new CharacterGraphic ("MonsterAtlas", "rockbird"),
				new CharacterGraphic ("MonsterAtlas", "lionsoldier"),
				new CharacterGraphic ("MonsterAtlas", "creature"),
				new CharacterGraphic ("MonsterAtlas", "darkknight"),
				new CharacterGraphic ("MonsterAtlas", "cloakknight"),
			};
		}

		/// <summary>
		/// Seventeen graphics in CharacterAtlas, character00 to character16; the default character
		/// uses character00.
		/// </summary>
		public static CharacterGraphic[] DefaultPackageCharacterImage()
		{
			return new CharacterGraphic[] {
				new CharacterGraphic ("CharacterAtlas", "character00"),
				new CharacterGraphic ("CharacterAtlas", "character01"),
				new CharacterGraphic ("CharacterAtlas", "character02"),
				new CharacterGraphic ("CharacterAtlas", "character03"),
				new CharacterGraphic ("CharacterAtlas", "character04"),
				new CharacterGraphic ("CharacterAtlas", "character05"),
				new CharacterGraphic ("CharacterAtlas", "character06"),
				new CharacterGraphic ("CharacterAtlas", "character07"),
				new CharacterGraphic ("CharacterAtlas", "character08"),
				new CharacterGraphic ("CharacterAtlas", "character09"),
				new CharacterGraphic ("CharacterAtlas", "character10"),
				new CharacterGraphic ("CharacterAtlas", "character11"),
				new CharacterGraphic ("CharacterAtlas", "character12"),
				new CharacterGraphic ("CharacterAtlas", "character13"),
				new CharacterGraphic ("CharacterAtlas", "character14"),
				new CharacterGraphic ("CharacterAtlas", "character15"),
				new CharacterGraphic ("CharacterAtlas", "character16"),
			};
		}

		/// <summary>
		/// Tries Textures/Characters first, so a key found in both folders resolves to the
		/// character texture. Returns null when neither load finds a texture.
		/// </summary>
		public static Texture FindTexture (string key)
		{
			var tex = Resources.Load<Texture> ("Textures/Characters/" + key);
			if (tex == null) {
				tex = Resources.Load<Texture> ("Textures/Monsters/" + key);
			}
			return tex;
		}
	}

}
