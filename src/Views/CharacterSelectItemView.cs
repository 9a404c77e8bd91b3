/*
 * Shows one character portrait in a selection list. The sprite comes from an atlas loaded from
 * Resources at "Atlases/{AtlasName}/{AtlasName}", so "Hero" maps to "Atlases/Hero/Hero". A lock
 * overlay hides when the item is purchased, and a button click reports the character last passed
 * to SetAtlas.
 */
using GALTETOR.DataModels;
using UnityEngine;

namespace GALTETOR.Views
{
	/// <summary>
	/// ストーリーでキャラを設定する際の各キャラクターを表示
	/// </summary>
	public class CharacterSelectItemView : MonoBehaviour
	{
		public delegate void OnClickItem(CharacterGraphic data);

		[SerializeField]
		UISprite _sprite;
		[SerializeField]
		GameObject _lockObject;
		[SerializeField]
		UIButton _button;
		[SerializeField]
		UILabel _packName;

		CharacterGraphic CurrentData;


		public OnClickItem onClickItem;

		/// <summary>
		/// アトラスから該当スプライトをセット
		/// </summary>
		public void SetAtlas(CharacterGraphic data)
		{
			UIAtlas atlas = Resources.Load<UIAtlas>("Atlases/" + data.AtlasName + "/" + data.AtlasName);
			_sprite.atlas = atlas;
			_sprite.spriteName = data.SpriteKey;
			CurrentData = data;
		}

		/// <summary>
		/// キャラ立ち絵アイテムのロック状態をセットする
		/// </summary>
		public void SetLockInfo(bool purchased, string packName)
		{
			_lockObject.gameObject.SetActive(!purchased);
			if (purchased) return;

			// The pack name label is only refreshed while the item is locked. A purchased item
			// keeps whatever text it had.
			_packName.text = packName;
		}

		void Start()
		{
			EventDelegate.Add(_button.onClick, () =>
			{
				if (onClickItem != null) onClickItem(CurrentData);
			});
		}
	}
}
