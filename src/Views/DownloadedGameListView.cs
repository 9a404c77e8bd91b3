/*
 * Lists the games saved on this device, newest first, and lets the user play or delete each one.
 * RefreshTable rebuilds the rows from TitlePage.UserProfile.DownloadProduct and hooks each row's
 * play and delete callbacks to PlayGame and DeleteProduct. Both coroutines first wait on a
 * two-button alert. DeleteProduct updates the shared profile list, removes the file and rebuilds
 * the table. PlayGame reads, decrypts and parses the file into a ProjectData object that persists
 * across scenes, then raises onPlayGame.
 */
using GALTETOR.DataModels;
using GALTETOR.Pages;
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

namespace GALTETOR.Views
{
    /// <summary>
    /// ダウンロードしたゲームリストビュー
    /// </summary>
    public class DownloadedGameListView : MonoBehaviour
    {
        /// <summary>
        /// テーブルコンポーネント
        /// スクロールビューの子要素に設定
        /// </summary>
        [SerializeField]
        UITable _table;

        /// <summary>
        /// スクロールビューオブジェクト
        /// UITableを子要素に設定
        /// </summary>
        [SerializeField]
        UIScrollView _scrollView;

        /// <summary>
        /// アイテムプレハブ
        /// </summary>
        [SerializeField]
        GameObject _itemPrefab;

        /// <summary>
        /// アラートオブジェクト
        /// </summary>
        [SerializeField]
        GameObject _alertView;

        /// <summary>
        /// クローズボタン
        /// </summary>
        [SerializeField]
        UIButton _closeButton;

        /// <summary>
        /// プレイボタン押下時コールバック
        /// </summary>
        public OnPlayGame onPlayGame;

        /// <summary>
        /// プレイボタン押下時コールバックの型
        /// </summary>
        public delegate void OnPlayGame();

        /// <summary>
        /// Start builds the list once; the only other caller of RefreshTable is DeleteProduct.
        /// </summary>
        void Start()
        {
            // 子要素を再構築
            StartCoroutine(RefreshTable());

            // クローズボタンにイベントを設定
            EventDelegate.Add(_closeButton.onClick, () =>
            {
                this.FadeClose();
            });
        }

        /// <summary>
        /// 子要素を再構築
        /// </summary>
        /// <returns></returns>
        IEnumerator RefreshTable ()
        {
            // テーブルを初期化
            _table.RemoveAll();

            // 子要素を取得
            var list = TitlePage.UserProfile.DownloadProduct.Select(x => x);

            // 降順で処理
            list = list.Reverse();

            // ダウンロード済みのゲーム数分のアイテムを作成
            foreach (var d in list)
            {
                // The list was reversed before this loop, and ProductDetailView appends each new
                // download to the end, so the latest download gets the top row. An empty list
                // creates no rows, and only the scroll reset below runs.
                var view = this.Create<DownloadedGameListItemView>(_table.gameObject, _itemPrefab);
                // Yielding the new row lets a frame pass before SetData fills it.
                yield return view;

                // 子要素の情報を設定
                view.SetData(d);

                // 子要素のプレイボタン押下時コールバック設定
                view.onPlayButton = (DownloadProductModel m) =>
                {
                    StartCoroutine(PlayGame(m));
                };

                // 子要素の削除ボタン押下時コールバック設定
                view.onDeleteButton = (DownloadProductModel m) =>
                {
                    StartCoroutine(DeleteProduct(m));
                };

            }

            // スクロールビューの座標を調整
            _scrollView.GetComponent<UIPanel>().clipOffset = new Vector2(0, 0);
            // Zeroing clipOffset together with this local position returns the scroll view to its
            // starting position after the rows change; the Vector2 becomes a position with z of 0.
            _scrollView.transform.localPosition = new Vector2(0, 20);

            // テーブルを再構築
            _table.Reposition();
        }

        /// <summary>
        /// プロダクト削除
        /// </summary>
        /// <param name="m"></param>
        /// <returns></returns>
        IEnumerator DeleteProduct (DownloadProductModel m)
        {
            // RET_OK is the affirmative answer of the two-button alert; any other answer leaves
            // both the list and the file untouched.
            const bool RET_OK = true;

            // 確認ダイアログを表示
            var al = CommonAlertViewModel.ShowMessageDouble(this.gameObject, _alertView,
                null, string.Format(UILocalize.GetLocalizedString("Downloaded_Game_Delete_Confirm"), m.GameTitle));
            yield return al.AwaitResponse();
            if (al.Response == RET_OK)
            {
                // DL済みリストから削除
                TitlePage.UserProfile.DownloadProduct.Remove(m);
                // The entry is removed and Apply is called before the file is deleted. The
                // RefreshTable started afterwards clears every row and rebuilds the rest.
                TitlePage.UserProfile.Apply();

                // データファイルを削除
                SaveFunction.Delete(m.FileName);

                // 子要素を再構築
                StartCoroutine(RefreshTable());
            }
        }
        /// <summary>
        /// プレイボタンタップ時の処理
        /// </summary>
        /// <param name="m"></param>
        /// <returns></returns>
        IEnumerator PlayGame (DownloadProductModel m)
        {
            const bool RET_OK = true;

            // 確認ダイアログを表示
            var al = CommonAlertViewModel.ShowMessageDouble(this.gameObject, _alertView,
                null, string.Format(UILocalize.GetLocalizedString("Downloaded_Game_Play_Confirm"), m.GameTitle));
            yield return al.AwaitResponse();
            if (al.Response == RET_OK)
            {
                // データファイルを読み出し
                var data = SaveFunction.Read(m.FileName);
                // The file is decrypted before parsing, the reverse of the EncryptString step in
                // PostCreatorWebView.PostProject.
                data = CryptedFunction.DecryptString(data);

                var failed = false;
                ProjectDataJson projectDataJson = null;
                // Only JsonDeserializationException is caught, and it only sets a flag. The error
                // alert is awaited after the try because a yield return is not allowed inside a
                // try block that has a catch.
                try
                {
                    // JSONに変換
                    projectDataJson = JsonFx.Json.JsonReader.Deserialize<ProjectDataJson>(data);
                } catch (JsonFx.Json.JsonDeserializationException)
                {
                    failed = true;
                }

                // 変換に失敗した時の処理
                if (failed)
                {
                    // エラーのアラートを表示
                    al = CommonAlertViewModel.ShowMessageDouble(this.gameObject, _alertView,
                        null, UILocalize.GetLocalizedString("Downloaded_Game_Read_Failed"));
                    yield return al.AwaitResponse();
                    yield break;
                }

                // ゲーム情報をセット
                var projDataObj = GameObject.Find("ProjectData");
                // An existing GameObject named ProjectData is reused. One created here is passed
                // to DontDestroyOnLoad, so the loaded project outlives a scene change.
                if (projDataObj == null)
                {
                    projDataObj = new GameObject("ProjectData");
                    DontDestroyOnLoad(projDataObj);
                }
                var projectData = projDataObj.GetComponent<ProjectData>();
                if (projectData == null)
                {
                    projectData = projDataObj.AddComponent<ProjectData>();
                }

                projectData.SetFromJson(projectDataJson, downloadedPlay: true);

                // プレイボタン押下時コールバック
                if (this.onPlayGame != null)
                {
                    // onPlayGame runs only after SetFromJson has filled the project data, and only
                    // when a handler is attached.
                    onPlayGame();
                }
            }
        }

    }
}
