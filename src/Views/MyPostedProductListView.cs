/*
 * Fetches the user's posted games from the server and lists them newest first, with one
 * MyPostedProductListItemView per entry. Initialize clears the table, waits for the MyList request
 * and builds rows from the JSON array only when the request reports no error. Each row's delete
 * callback runs DeleteProduct. That coroutine confirms, deletes the game on the server and then
 * reruns Initialize to fetch the whole list again.
 */
using GALTETOR.API;
using GALTETOR.DataModels;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Collections;

namespace GALTETOR.Views
{
    /// <summary>
    /// 自身が投稿したゲーム情報リストビュー
    /// </summary>
    public class MyPostedProductListView : MonoBehaviour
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


        void Start()
        {

            // 子要素を再構築
            StartCoroutine(Initialize());


            // クローズボタンにイベントを設定
            EventDelegate.Add(_closeButton.onClick, () =>
            {
                this.FadeClose();
            });
        }


        /// <summary>
        /// Web上から取得し子要素を再構築
        /// </summary>
        private IEnumerator Initialize()
        {
            // テーブルを初期化
            _table.RemoveAll();

            var mylist = CreatorWebAPIs.MyList();
            yield return mylist;
            // The table was cleared before this check, so a failed request leaves it empty and
            // shows no message.
            if (mylist.error == null)
            {
                // 子要素を取得
                var list = JsonFx.Json.JsonReader.Deserialize<IEnumerable<MyPostedProductModel>>(mylist.text);
                // Enumerable.Reverse buffers the sequence and yields it from the end, so the last
                // entry the server returns gets the top row.
                list = list.Reverse();   // 降順で処理

                // 投稿済みのゲーム数分のアイテムを作成
                foreach (var d in list)
                {
                    var view = this.Create<MyPostedProductListItemView>(_table.gameObject, _itemPrefab);
                    // Yielding the new row lets a frame pass before SetData fills it.
                    yield return view;

                    // 子要素の情報を設定
                    view.SetData(d);

                    // 子要素の削除ボタン押下時コールバック設定
                    view.onDeleteMyProductButton = (MyPostedProductModel m) =>
                    {
                        StartCoroutine(DeleteProduct(m));
                    };

                }

                // スクロールビューの座標を調整
                _scrollView.GetComponent<UIPanel>().clipOffset = new Vector2(0, 0);
                // The scroll reset and Reposition run only on the success path, after every row
                // exists.
                _scrollView.transform.localPosition = new Vector2(0, 20);

                // テーブルを再構築
                _table.Reposition();
            }
        }

        /// <summary>
        /// 投稿したプロダクトをWeb上から削除
        /// </summary>
        /// <param name="m"></param>
        /// <returns></returns>
        IEnumerator DeleteProduct(MyPostedProductModel m)
        {
            const bool RET_OK = true;

            // 確認ダイアログを表示
            var al = CommonAlertViewModel.ShowMessageDouble(this.gameObject, _alertView,
                null, string.Format(UILocalize.GetLocalizedString("My_Posted_Game_Remove_Confirm"), m.title));
            yield return al.AwaitResponse();
            if (al.Response == RET_OK)
            {
                // Web上から削除
                var del = CreatorWebAPIs.Delete(int.Parse(m.rpg_id));
                yield return del;
                if (del.error == null)
                {
                    // This done alert is not awaited, so Initialize starts fetching again while
                    // the alert is still on screen.
                    CommonAlertViewModel.ShowMessageSingle(this.gameObject, _alertView,
                                null, UILocalize.GetLocalizedString("My_Posted_Game_Remove_Done"));
                    // Web上から再取得
                    StartCoroutine(Initialize());
                }
            }
        }
    }

}
