using GALTETOR.DataModels;
using UnityEngine;

namespace GALTETOR.Views {
	/// <summary>
	/// Preview of a talk-window theme's frame (0 to 3).
	/// </summary>
	public class WindowFrameTheme : MonoBehaviour {
		[SerializeField]
		UISprite _sprite;

		public void Set(int theme) {
			_sprite.spriteName = ResourceProvider.TalkWindowFrameImage(theme);
		}
	}

	/// <summary>
	/// Preview of a talk-window theme's background (0 to 3).
	/// </summary>
	public class WindowBackgroundTheme : MonoBehaviour {
		[SerializeField]
		UISprite _sprite;

		public void Set(int theme) {
			_sprite.spriteName = ResourceProvider.TalkWindowBackgroundImage(theme);
		}
	}
}
