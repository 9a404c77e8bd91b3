/*
 * Serializable pair of an atlas name and a sprite key that together pick one image.
 */
using System;

namespace GALTETOR.DataModels
{
	[Serializable]
	public class CharacterGraphic
	{
		public string AtlasName;
		public string SpriteKey;

		public CharacterGraphic ()
		{
		}

		public CharacterGraphic (string atlas, string key)
		{
			AtlasName = atlas;
			SpriteKey = key;
		}
	}
}
