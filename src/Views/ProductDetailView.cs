/*
 * Shows the details of one posted product and lets the user star, share or download it, then play
 * it at once if they choose. SetData must run before any button is used. It stores the model,
 * fills the labels, starts three screenshot fetches, marks the good button if the id is in
 * MyStars, and wires the SNS share. Download confirms, fetches the data, records it in
 * DownloadProduct and saves it to a file. If the user agrees, it loads the game into ProjectData
 * and raises onPlayGame, the same play path DownloadedGameListView uses.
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
    /// プロダクト情報詳細ビュー
    /// </summary>
    public class ProductDetailView : MonoBehaviour
    {

        /// <summary>
        /// ゲームタイトル表示用UILabel
        /// </summary>
        [SerializeField]
        UILabel _titleLabel;

        /// <summary>
        /// 作者名表示用UILabel
        /// </summary>
        [SerializeField]
        UILabel _authorLabel;

        /// <summary>
        /// 投稿日表示用UILabel
        /// </summary>
        [SerializeField]
        UILabel _dateLabel;

        /// <summary>
        /// 説明文表示用UILabel
        /// </summary>
        [SerializeField]
        UILabel _descriptionLabel;

        /// <summary>
        /// スター数表示用UILabel
        /// </summary>
        [SerializeField]
        UILabel _starLabel;

        /// <summary>
        /// スクリーンショット1用UITexture
        /// </summary>
        [SerializeField]
        UITexture _screenShot1;

        /// <summary>
        /// スクリーンショット2用UITexture
        /// </summary>
        [SerializeField]
        UITexture _screenShot2;

        /// <summary>
        /// スクリーンショット3用UITexture
        /// </summary>
        [SerializeField]
        UITexture _screenShot3;

        /// <summary>
        /// グッドボタン
        /// </summary>
        [SerializeField]
        UIButton _goodButton;

        /// <summary>
        /// SNSボタン
        /// </summary>
        [SerializeField]
        UIButton _snsButton;

        /// <summary>
        /// ダウンロードボタン
        /// </summary>
        [SerializeField]
        UIButton _downloadButton;

        /// <summary>
        /// 終了ボタン
        /// </summary>
        [SerializeField]
        UIButton _closeButton;

        /// <summary>
        /// アラートオブジェクト
        /// </summary>
        [SerializeField]
        GameObject _alertView;

        /// <summary>
        /// プレイ開始ボタンコールバック
        /// </summary>
        public OnPlayGame onPlayGame;

        /// <summary>
        /// プレイ開始ボタンコールバック型
        /// </summary>
        public delegate void OnPlayGame();

        /// <summary>
        /// このビューで扱うデータ構造
        /// </summary>
        ProductDetailModel CurrentModel;


        void Start()
        {
            // 終了ボタンのクリック時イベント
            EventDelegate.Add(_closeButton.onClick, () =>
            {
                // The close, download and good handlers all depend on CurrentModel, which only
                // SetData fills.
                this.FadeClose();
            });

            // ダウンロードボタンのクリック時イベント
            EventDelegate.Add(_downloadButton.onClick, () =>
            {
                StartCoroutine(Download());
            });

            // グッドボタンのクリック時イベント
            EventDelegate.Add(_goodButton.onClick, () =>
            {
                StartCoroutine(SendStar());
            });
        }

        /// <summary>
        /// ビューで扱うデータをセットするメソッド
        /// </summary>
        /// <param name="m"></param>
        public void SetData (ProductDetailModel m)
        {
            // The coroutines below read CurrentModel, so it is stored before any of them start.
            CurrentModel = m;

            // 各ラベル表示のセット
            _titleLabel.text = m.GameTitle;
            _authorLabel.text = m.Author;
            _dateLabel.text = m.Date;
            _descriptionLabel.text = m.Desctiption;
            _starLabel.text = m.Star;

            // スクリーンショット取得
            StartCoroutine(GetScreenshot(1, _screenShot1));
            // The three fetches run side by side, and only the slot 1 fetch writes back into
            // CurrentModel.
            StartCoroutine(GetScreenshot(2, _screenShot2));
            StartCoroutine(GetScreenshot(3, _screenShot3));

            // グッドボタンの書き換え
            if (TitlePage.UserProfile.MyStars.Any(x => x == m.RpgId))
            {
                _goodButton.normalSprite = "star";
                _goodButton.pressedSprite = "star";
            }

            // SNSボタン
            EventDelegate.Add(_snsButton.onClick, () =>
            {
                // Title and access code come from the captured m. Screenshot1 is read from
                // CurrentModel when the button is clicked, so a share made after screenshot 1
                // arrives includes it.
                SNSPost.StartShare(this, m.GameTitle, m.AccessCode, CurrentModel.Screenshot1);
            });
        }

        /// <summary>
        /// スクリーンショット取得
        /// </summary>
        IEnumerator GetScreenshot (int num, UITexture texture)
        {
            var ss = CreatorWebAPIs.ScreenShot(CurrentModel.RpgId, num);
            var ld = texture.LoadingOnMini();
            // Panel depth 120 makes NGUI draw the mini loader above panels with a lower depth.
            ld.GetComponent<UIPanel>().depth = 120;
            yield return ss;
            ld.Close();
            if (ss.error == null)
            {
                var ss_data = JsonFx.Json.JsonReader.Deserialize<GetScreenShotResponse>(ss.text);
                texture.SetTexture(ss_data.screenshot);
                if (num == 1)
                {
                    // This value is later used for sharing and is copied into the saved download
                    // entry.
                    CurrentModel.Screenshot1 = ss_data.screenshot;
                }
            }
        }

        /// <summary>
        /// ダウンロード
        /// </summary>
        IEnumerator Download()
        {
            const bool RET_OK = true;

            // 確認ダイアログを表示
            var al = CommonAlertViewModel.ShowMessageDouble(this.gameObject, _alertView,
                null, string.Format(UILocalize.GetLocalizedString("Creator_Web_Download_Confirm"), CurrentModel.GameTitle));
            yield return al.AwaitResponse();
            // Any answer other than RET_OK ends the coroutine before any request is made.
            if (al.Response != RET_OK)
            {
                yield break;
            }
            else
            {
                var ld = this.LoadingOn();
                // After the loader opens, 0.2 seconds pass before the Data request is created.
                yield return new WaitForSeconds(0.2f);
                var dl = CreatorWebAPIs.Data(CurrentModel.RpgId);
                yield return GetHelper.GetProgress(this, dl, ld);
                ld.Close();
                // Both a request without error and a 200 in the static GetHelper.HttpStatusCode
                // are needed; otherwise nothing is saved and no alert is shown.
                if (dl.error == null && GetHelper.HttpStatusCode == 200)
                {
                    // This second call is not yielded on, and its result is not checked.
                    CreatorWebAPIs.Download(CurrentModel.RpgId);
                    var data = JsonFx.Json.JsonReader.Deserialize<GetDataResponse>(dl.text);

                    // ダウンロードリストに追記
                    var product = new DownloadProductModel();
                    product.GameTitle = CurrentModel.GameTitle;
                    product.Author = CurrentModel.Author;
                    product.RpgId = CurrentModel.RpgId;
                    // Screenshot holds the fetched first screenshot only if that fetch finished
                    // before now; otherwise it keeps the value SetData was given.
                    product.Screenshot = CurrentModel.Screenshot1;
                    product.AccessCode = CurrentModel.AccessCode;
                    // The list entry and the saved file are linked only through this random
                    // FileName.
                    product.FileName = SaveFunction.RandomFilename(15);
                    TitlePage.UserProfile.DownloadProduct.Add(product);
                    // The entry is added and applied before the file is written.
                    TitlePage.UserProfile.Apply();

                    // ダウンロードしたゲームを保存
                    SaveFunction.Write(data.data, product.FileName);

                    // ダウンロードしたゲームをプレイ
                    al = CommonAlertViewModel.ShowMessageDouble(this.gameObject, _alertView,
                        null, UILocalize.GetLocalizedString("Creator_Web_Download_Done"));
                    yield return al.AwaitResponse();
                    // The file just written is read back and decrypted instead of reusing
                    // data.data, so play follows the same read path as
                    // DownloadedGameListView.PlayGame.
                    if (al.Response == RET_OK)
                    {
                        var playdata = SaveFunction.Read(product.FileName);
                        playdata = GALTETOR.DataModels.CryptedFunction.DecryptString(playdata);

                        var failed = false;
                        ProjectDataJson projectDataJson = null;
                        // Only JsonDeserializationException is caught. Its alert is awaited after
                        // the try because yield return is not allowed inside a try block that has
                        // a catch.
                        try
                        {
                            // JSONに変換
                            projectDataJson = JsonFx.Json.JsonReader.Deserialize<ProjectDataJson>(playdata);
                        }
                        catch (JsonFx.Json.JsonDeserializationException)
                        {
                            failed = true;
                        }

                        // 変換に失敗した時の処理
                        if (failed)
                        {
                            // エラーのアラートを表示
                            al = GALTETOR.DataModels.CommonAlertViewModel.ShowMessageDouble(this.gameObject, _alertView,
                                null, UILocalize.GetLocalizedString("Downloaded_Game_Read_Failed"));
                            yield return al.AwaitResponse();
                            yield break;
                        }

                        // ゲーム情報をセット
                        var projDataObj = GameObject.Find("ProjectData");
                        if (projDataObj == null)
                        {
                            projDataObj = new GameObject("ProjectData");
                            // A ProjectData object created here survives scene loads through
                            // DontDestroyOnLoad; an existing one is reused and gets the component
                            // if it lacks it.
                            DontDestroyOnLoad(projDataObj);
                        }
                        var projectData = projDataObj.GetComponent<ProjectData>();
                        if (projectData == null)
                        {
                            projectData = projDataObj.AddComponent<ProjectData>();
                        }

                        // As on the downloaded-list path, downloadedPlay is true. onPlayGame runs
                        // afterwards only if a handler is attached.
                        projectData.SetFromJson(projectDataJson, downloadedPlay: true);

                        // プレイ開始ボタン押下時コールバック
                        if (this.onPlayGame != null)
                        {
                            onPlayGame();
                        }
                    }
                    else if (al.Response == false)
                    {
                        // Reached when the play prompt is declined; the game stays saved and the
                        // play-later message is shown.
                        al = CommonAlertViewModel.ShowMessageSingle(this.gameObject, _alertView,
                            null, UILocalize.GetLocalizedString("Creator_Web_Download_Later"));
                        yield return al.AwaitResponse();
                    }
                }
            }
        }

        /// <summary>
        /// グッドボタンの処理
        /// </summary>
        /// <returns></returns>
        IEnumerator SendStar()
        {
            // Web上に送信
            var star = CreatorWebAPIs.Star(CurrentModel.RpgId);
            yield return star;
            // Only on success does the button change and the alert appear. The id is added to
            // MyStars, and Apply is called, after the alert is dismissed.
            if (star.error == null)
            {
                // グッドボタンの表示変更
                _goodButton.normalSprite = "star";
                _goodButton.pressedSprite = "star";

                // 通知ダイアログを表示
                var al = CommonAlertViewModel.ShowMessageSingle(this.gameObject, _alertView,
                    null, string.Format(UILocalize.GetLocalizedString("Creator_Web_Good_Send"), CurrentModel.GameTitle));
                yield return al.AwaitResponse();

                // リストに追加
                TitlePage.UserProfile.MyStars.Add(CurrentModel.RpgId);
                TitlePage.UserProfile.Apply();
            }
        }

    }

}
