/*
 * Lets a result screen attach a screenshot picked from the device's photos, with a remove button
 * shown only for Pro users. A tap first passes through the store prompt and then starts the native
 * photo picker. When the picker succeeds, a coroutine PNG-encodes the chosen image to base64 for
 * onScreenshotSelected and displays it. The texture shown at Start is kept as a placeholder that
 * RemoveTexture restores.
 */
using GALTETOR.DataModels;
using GALTETOR.Pages;
using System;
using UnityEngine;

namespace GALTETOR.Views
{
	/// <summary>
	/// リザルト時に、端末にある写真からスクリーンショットをセット可能にする機能
	/// </summary>
	public class SetScreenshotButton : MonoBehaviour
	{

		public delegate void OnScreenshotSelected(string base64Screenshot);
		public delegate void OnRemove();
		public delegate void OnPurchased();


		[SerializeField]
		UIButton _button;
		[SerializeField]
		UITexture _texture;

		[SerializeField]
		UIButton _removeButton;


		public OnScreenshotSelected onScreenshotSelected;
		public OnRemove onRemove;
		public OnPurchased onPurchased;


		public Texture defaultRect;

		void Start()
		{
			EventDelegate.Add(_button.onClick, () =>
			{

				// Runs after a purchase made from the store prompt, turning the remove button on
				// if the profile now has Pro.
				System.Action act = () =>
				{
					if (TitlePage.UserProfile.PurchasePro) SetRemoveButtonState(true);

					if (onPurchased != null) onPurchased();
				};
				// A false result from the store prompt stops the tap before any photo is picked.
				if (!InduceStore.InductionToStore(transform.root.GetComponent<MonoBehaviour>(), null, false, act, null)) return;

				if (LCPhotoSelector.Start(SaveFunction.ReturnFilePath("/select_photo_cache.png")))
				{
					StartCoroutine(PhotoSelectorCallBack());
				}
			});

			EventDelegate.Add(_removeButton.onClick, () =>
			{
				RemoveTexture();
				if (onRemove != null) onRemove();
			});

			SetRemoveButtonState(TitlePage.UserProfile.PurchasePro);

			// Captures the initial texture so that later removals can return to it.
			if (defaultRect == null) defaultRect = _texture.mainTexture;
		}

		/// <summary>
		/// このボタンでのスクリーンショットのリムーブボタンを有効か無効化か
		/// </summary>
		public void SetRemoveButtonState(bool b)
		{
			_removeButton.gameObject.SetActive(b);
		}

		/// <summary>
		/// スクリーンショットをセットし表示する
		/// </summary>
		public void SetTexture(string base64Screenshot)
		{
			// Null or empty data leaves the current image untouched.
			if (base64Screenshot == null || base64Screenshot == string.Empty) return;

			if (defaultRect == null) defaultRect = _texture.mainTexture;
			_texture.SetTexture(base64Screenshot, true);
			_texture.color = Color.white;
		}

		/// <summary>
		/// スクリーンショットを取り除く
		/// </summary>
		public void RemoveTexture()
		{
			_texture.mainTexture = null;
			_texture.mainTexture = defaultRect;
			// The placeholder gets a grey tint, while a real screenshot is drawn in white.
			_texture.color = new Color(0.47f, 0.47f, 0.47f);
		}

		System.Collections.IEnumerator PhotoSelectorCallBack()
		{
			PhotoSelectWrapper ps = new PhotoSelectWrapper();
			yield return ps.BeginSelectPhoto(this.transform.root.GetComponent<MonoBehaviour>());

			// A null result means no photo was chosen, and nothing changes.
			if (ps.Result != null)
			{
				if (onScreenshotSelected != null) onScreenshotSelected(Convert.ToBase64String(ps.Result.EncodeToPNG()));

				_texture.mainTexture = ps.Result;
				_texture.color = Color.white;
			}
		}
	}
}
