/*
 * Shows one of the user's own posted games as a row, reusing the buttons, labels and screenshot
 * texture of DownloadedGameListItemView. SetData must run before any button is pressed, because
 * the handlers wired in Start read the model and parsed id that it stores. It fills the labels,
 * marks the good button if the id is in MyStars, and fetches screenshot 1, which SNS sharing then
 * uses. Delete requests are passed up to the list view; stars are sent from here.
 */
using GALTETOR.API;
using GALTETOR.DataModels;
using GALTETOR.Pages;
using System.Collections;
using System.Linq;
using UnityEngine;

namespace GALTETOR.Views
{
    /// <summary>
    /// 自身が投稿したゲーム情報リストアイテムビュー
    /// GALTETOR.Views.DownloadedGameListItemViewを継承
    /// </summary>
    public class MyPostedProductListItemView : DownloadedGameListItemView
    {
        /// <summary>
        /// DL数ラベル表示用UILabel
        /// </summary>
        [SerializeField]
        UILabel _downloadsLabel;

        /// <summary>
        /// スターラベル表示用UILabel
        /// </summary>
        [SerializeField]
        UILabel _starLabel;

        /// <summary>
        /// 投稿日付ラベル表示用UILabel
        /// </summary>
        [SerializeField]
        UILabel _postDateLabel;

        /// <summary>
        /// プロダクト情報リスト削除ボタン押下時コールバック
        /// </summary>
        public OnDeleteMyProductButton onDeleteMyProductButton;

        /// <summary>
        /// プロダクト情報リスト削除ボタン押下時コールバックの型
        /// </summary>
        public delegate void OnDeleteMyProductButton(MyPostedProductModel m);

        /// <summary>
        /// このビューで扱うデータ構造
        /// </summary>
        private MyPostedProductModel CurrentModel;

        /// <summary>
        /// RPGはPK
        /// </summary>
        int RpgId;

        /// <summary>
        /// SNSボタン用スクリーンショット
        /// </summary>
        string Screenshot1;

        void Start()
        {
            // プロダクト情報のリストから削除ボタン押下時イベント
            EventDelegate.Add(_deleteButton.onClick, () =>
            {
                if (onDeleteMyProductButton != null)
                {
                    // Passes up the model that SetData last stored.
                    onDeleteMyProductButton(CurrentModel);
                }
            });

            // グッドボタン押下時イベント
            EventDelegate.Add(_goodButton.onClick, () =>
            {
                StartCoroutine(SendStar());
            });

            // SNSボタン押下時イベント
            EventDelegate.Add(_snsButton.onClick, () =>
            {
                // Screenshot1 stays null until the screenshot request succeeds, so sharing before
                // then passes null.
                SNSPost.StartShare(this, CurrentModel.title, CurrentModel.access_code, Screenshot1);
            });
        }

        
        /// <summary>
        /// ビューで扱うデータをセットするメソッド
        /// </summary>
        /// <param name="m"></param>
        public void SetData (MyPostedProductModel m)
        {
            CurrentModel = m;

            // 各ラベル表示のセット
            _titleLabel.text = m.title;
            _authorLabel.text = m.author;
            _starLabel.text = m.star;
            _downloadsLabel.text = m.download;
            _postDateLabel.text = m.date;

            // rpg_id arrives as a string. int.Parse turns "42" into 42, but it throws
            // FormatException for non-numeric text, and that ends SetData before the star check
            // and the screenshot fetch.
            RpgId = int.Parse(m.rpg_id);

			// グッドボタンの書き換え
			if (TitlePage.UserProfile.MyStars.Any(x => x == RpgId)) {
				// The sprite is only ever switched to star; a row whose id is not in MyStars keeps
				// the prefab's sprites.
				_goodButton.normalSprite = "star";
				_goodButton.pressedSprite = "star";
			}

            StartCoroutine(Screenshot(RpgId));
        }

        /// <summary>
        /// 他者のプロダクト情報のビューと同様のメソッドを用いる
        /// </summary>
        /// <returns></returns>
        IEnumerator Screenshot (int rpg_id)
        {
            var ss = CreatorWebAPIs.ScreenShot(rpg_id, 1);
            var ld = _screenShot.LoadingOnMini();
            // Panel depth 120 makes NGUI draw the loader above panels with a lower depth.
            ld.GetComponent<UIPanel>().depth = 120;
            yield return ss;
            ld.Close();
            // On error no texture is set.
            if (ss.error == null)
            {
                // On success the image string is kept for sharing and also applied to the texture.
                // On error the loader still closes and nothing else changes.
                var ss_data = JsonFx.Json.JsonReader.Deserialize<GetScreenShotResponse>(ss.text);
                Screenshot1 = ss_data.screenshot;
                _screenShot.SetTexture(ss_data.screenshot);
            }
        }

        /// <summary>
        /// 他者のプロダクト情報のビューと同様のメソッドを用いる
        /// </summary>
        /// <returns></returns>
        IEnumerator SendStar ()
        {
            // Web上に送信
            var star = CreatorWebAPIs.Star(RpgId);
            yield return star;
            if (star.error == null)
            {
                // グッドボタンの表示変更
                _goodButton.normalSprite = "star";
                _goodButton.pressedSprite = "star";

                // 通知ダイアログを表示
                var al = CommonAlertViewModel.ShowMessageSingle(this.transform.parent.parent.parent.gameObject, _alertView,
                    null, string.Format(UILocalize.GetLocalizedString("Creator_Web_Good_Send"), CurrentModel.title));
                // The alert is parented three levels up from this row. The id is added to MyStars,
                // and Apply is called, only after the alert is dismissed.
                yield return al.AwaitResponse();

                // リストに追加
                TitlePage.UserProfile.MyStars.Add(RpgId);
                TitlePage.UserProfile.Apply();

            }
        }

    }

}
